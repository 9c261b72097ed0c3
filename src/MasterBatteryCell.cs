using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
/************ Class: Master Battery Cell *************
 * 
 *  This class keeps track of how many attachments
 *  are subscribed to this cell and how strong
 *  the power is
 * 
 *  This script should be placed on a Controller GameObject
 * 
 **************************************************/

public class MasterBatteryCell : MonoBehaviour
{
	private Transform _transform;

	private float totalPower = 0;

	private Lightswitch[] lightswitches;

	private GameDataManager gameDataManager;

	

	/** FUNCTION: Awake
	 *  This function is used to set up references
	 **/
	public virtual void Awake()
	{
		_transform = transform;
	}


	/** FUNCTION: Start
	 *  This function runs only when the component starts
	 * **/
	public virtual void Start ()
	{
		gameDataManager = GameDataManager.GetInstance();

		// Init all lightswitches
		List<Lightswitch> arr = new List<Lightswitch>();
		// Lightswitches are gathered once in Start; a tagged object without the component adds a
		// null entry.
		foreach (GameObject ui in GameObject.FindGameObjectsWithTag("Lightswitch"))
		{
			arr.Add((Lightswitch) ui.GetComponent(typeof(Lightswitch)));
		}
		lightswitches = arr.ToArray();

		StartCoroutine(CalculateBatteryPower());
	}


	/** FUNCTION: Get total power
	 *  
	 * **/
	public virtual float GetTotalPower()
	{
		return totalPower;
	}


	/** FUNCTION: HandleLightswitches
	 *  This function gets called every second and checks if total battery 
	 *  power is depleted, then turns off all lightswitches
	 * **/
	public virtual IEnumerator HandleLightswitches()
	{
		while (true)
		{
			// Treats anything at or below 0.001 as empty to absorb float rounding; this loop runs
			// only if something starts this coroutine.
			if (totalPower <= 0.001f)
			{
				foreach (Lightswitch ls in lightswitches)
					ls.DoSwitch(false);
			}

			yield return new WaitForSeconds(1);
		}
	}


	/** FUNCTION: CalculateBatteryPower 
	 *  This function loops, and gets called every second
	 *  to total the power of all connected battery cells
	 **/
	public virtual IEnumerator CalculateBatteryPower() {
		// A list of all battery attachments
		List<Transform> arr = new List<Transform>(); 

		foreach (GameObject ui in GameObject.FindGameObjectsWithTag("BatteryAttachment")) {
			arr.Add((Transform) ui.GetComponent(typeof(Transform)));
		}

		Transform[] batteryAttachments = arr.ToArray();

		Dictionary<Transform,Activate_WallAttachment> wallAttachments = new Dictionary<Transform,Activate_WallAttachment>();
		Dictionary<Transform,Activate_BatteryCell> batteryCells = new Dictionary<Transform,Activate_BatteryCell>();

		while (true) {
			int count = 0;
			float power = 0;
			Activate_WallAttachment wa = null;
			Transform t = null;
			Activate_BatteryCell bc = null;

			// Attachments are found once when the coroutine starts; attachments tagged later are
			// never counted.
			foreach (Transform battAtt in batteryAttachments) {
				if (wallAttachments.ContainsKey(battAtt)) {
					wa = wallAttachments[battAtt];
				} else {
					// Components are cached per transform so GetComponent runs only the first time
					// each attachment or cell is seen.
					wa = (Activate_WallAttachment) battAtt.GetComponent(typeof(Activate_WallAttachment));
					wallAttachments.Add(battAtt, wa);
				}

				// Only occupied attachments add power; a connected object without
				// Activate_BatteryCell makes bc null and GetPowerLevel fails.
				if (wa.HasConnectedObject() == true) {
					count++;

					t = wa.GetConnectedObject();

					// Battery cell already found
					if (batteryCells.ContainsKey(t)) {
						bc = batteryCells[t];
					} else {
						bc = (Activate_BatteryCell) t.GetComponent(typeof(Activate_BatteryCell));
						batteryCells.Add(t, bc);
					}

					power += bc.GetPowerLevel();
				}
			}

			// totalPower and the stored data are replaced each second, so a removed battery drops
			// out on the next pass.
			totalPower = power;
			
			gameDataManager.SetData("battery_power_level", power);
			gameDataManager.SetData("battery_active_count", count);
			gameDataManager.SetData("battery_attachment_count", batteryAttachments.Length);

			yield return new WaitForSeconds(1);
		}
	}

	public virtual void Main ()
	{
	}
}
