/*
 * Feeds energy to the listed levels until a saved quest flag is set, then turns the panel to face
 * the sun. Update polls that flag on a randomized timer and adds a small amount of energy to each
 * named LevelResource on every tick. Once the flag reads true, the polling stops and the panel
 * only rotates.
 */
using System;
using UnityEngine;

[Serializable]
public class SolarPanel : MonoBehaviour
{
	[Tooltip("The speed at which the SolarOrigin panel should rotate")]
	public float RotationSpeedMod;

	[Tooltip("Specifiy the scene names that this solar panel powers")]
	public string[] ProvidePowerToLevels;

	[Tooltip("The amount of energy added to the level resource every couple seconds or so")]
	public float PowerPerCycle;

	private Transform sun;

	private BatteryCells localBatteryCell;

	private float watts;

	private ElectricDamage electricDamage;

	private Transform _transform;

	private PowerConsumer powerConsumer;

	private float wattsPerSecond;

	private GameDataManager gameDataManager;

	private ResourceManager resourceManager;

	private bool doRotate;

	private float counter;

	private float maxCounter;

	public SolarPanel()
	{
		RotationSpeedMod = 0.75f;
		ProvidePowerToLevels = new string[1] { "Hibernation" };
		PowerPerCycle = 150f;
		// Converted in Awake to a per-second rate: 450 / 3600 = 0.125.
		watts = 450f;
	}

	public virtual void Awake()
	{
		_transform = base.transform;
		powerConsumer = (PowerConsumer)_transform.parent.GetComponent(typeof(PowerConsumer));
		electricDamage = (ElectricDamage)_transform.GetComponent(typeof(ElectricDamage));
		resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		sun = (Transform)GameObject.Find("Sun Transform").GetComponent(typeof(Transform));
		localBatteryCell = (BatteryCells)GameObject.Find("BatteryPack1").GetComponent(typeof(BatteryCells));
		string gUID = ((GameDataSerializable)_transform.parent.GetComponent(typeof(GameDataSerializable))).GUID;
		electricDamage.SetGUID(gUID);
		wattsPerSecond = watts / 3600f;
		gameDataManager = GameDataManager.GetInstance();
		// The tick interval is chosen once per panel, between 2.25 and 2.75 s.
		maxCounter = UnityEngine.Random.Range(2.25f, 2.75f);
	}

	public virtual void Update()
	{
		if (!doRotate)
		{
			if (counter > maxCounter)
			{
				// Resetting to zero drops any overshoot, so the real interval can be slightly
				// longer than maxCounter.
				counter = 0;
				// doRotate is never set back to false, so after the flag turns true, energy is no
				// longer added and the flag is no longer polled.
				doRotate = gameDataManager.GetPlayerData("q7_solar_panels_fixed", false);
				if (ProvidePowerToLevels != null && ProvidePowerToLevels.Length > 0)
				{
					int i = 0;
					string[] providePowerToLevels = ProvidePowerToLevels;
					for (int length = providePowerToLevels.Length; i < length; i++)
					{
						LevelResource levelResource = resourceManager.GetLevelResources()[providePowerToLevels[i]];
						// With the default of 150, each tick adds 150 × 0.00005 = 0.0075 energy to
						// each level.
						levelResource.AddEnergy(PowerPerCycle * 5E-05f);
					}
				}
			}
			counter += Time.deltaTime;
		}
		if (doRotate)
		{
			Vector3 vector = sun.position - _transform.position;
			// Zeroing y keeps only the horizontal direction, so the panel turns about the vertical
			// axis.
			vector.y = 0;
			Quaternion to = Quaternion.LookRotation(vector);
			// Slerp with a fraction of deltaTime × speed gives an easing approach. At 60 fps and
			// 0.75, each frame closes about 1.25% of the remaining angle.
			_transform.rotation = Quaternion.Slerp(_transform.rotation, to, Time.deltaTime * RotationSpeedMod);
		}
	}

	public virtual void Main()
	{
	}
}
