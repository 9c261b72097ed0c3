/*
 * Runs a vending machine that sells one kind of medicine for local currency, with a two-step
 * confirmation. The first Activate with funds and stock only asks "Purchase?". A second Activate
 * within five seconds spends the price, spawns the item and lowers the saved stock. WaitToReset
 * clears the pending confirmation and the LED message after that delay. Each Activate cancels the
 * previous reset timer with StopAllCoroutines, so the five seconds count from the latest press.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using TMPro;

[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class MedicineDispenser : MonoBehaviour {

	public TextMeshPro LEDText;
	public AudioClip DispenserSound;
	public AudioClip ErrorSound;
	
	public float Price = 210;
	public MedicineDispenserType DispenserType = MedicineDispenserType.Poxilin;
	
	private Transform _transform;
	
	private GameDataManager gameDataManager;
	private AudioManager audioManager;
	private AudioFilterManager audioFilterManager;
	private CullingManager cullingManager;
	
	private AudioSource dispenserAudio;

	private Person playerPerson;
	private PlayerVocalAudio playerVocalAudio;
	
	/// <summary>
	/// Stock defaults to 3 and is replaced in Start by the value saved under this dispenser's GUID
	/// plus "_inventory_count".
	/// </summary>
	private int inventoryCount = 3;
	
	private bool isPurchasing;
	
	private string ledMessage;
	
	/// <summary>
	/// Built in Start; Activate writes the reduced stock under this key.
	/// </summary>
	private string inventoryCountKey;
	
	public virtual void Awake () {
		_transform = transform;
		
		Transform playerTransform = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = (PlayerManager) playerTransform.GetComponent(typeof(PlayerManager));
		playerPerson = playerManager.GetPerson();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		
		gameDataManager = GameDataManager.GetInstance();
		audioManager = AudioManager.GetInstance();
		cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
		audioFilterManager = (AudioFilterManager) GameObject.FindWithTag("GameDataManager").GetComponent(typeof(AudioFilterManager));
		
		dispenserAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_dispenser");
	}
	
	public virtual void Start () {
		inventoryCountKey = GetGUID() + "_inventory_count";
		inventoryCount = (int) gameDataManager.GetData(inventoryCountKey, 3);
		
		UpdateLED();
	}
	
	public virtual string GetGUID () {
		return gameDataManager.GetGUID(_transform.gameObject);
	}
	
	/// <summary>
	/// Builds TextMeshPro rich text: the type name in bold, stock and price at 80% size, and any
	/// pending message in orange on its own line.
	/// </summary>
	public virtual void UpdateLED () {
		StringBuilder sb = new StringBuilder();
		
		sb.Append("<b>");
		sb.Append(DispenserType.ToString());
		sb.Append("</b> ©\n");
		sb.Append("<size=80%>Qty Remaining: " );
		sb.Append(inventoryCount.ToString());
		sb.Append("</size>\n");
		sb.Append("<size=80%>Price: " );
		sb.Append(Price.ToString());
		sb.Append("</size>");
		
		if (!string.IsNullOrEmpty(ledMessage)) {
			sb.Append("\n<color=orange>");
			sb.Append(ledMessage);
			sb.Append("</color>");
		}
		
		LEDText.text = sb.ToString();
	}
	
	public virtual IEnumerator WaitToReset () {

		yield return new WaitForSeconds(5f);
		
		isPurchasing = false;
		
		ledMessage = null;
		
		UpdateLED();
	}
	
	public virtual void DispensePoxilin () {
	
		playerPerson.SubtractLocalCurrency(Price);
		
		dispenserAudio.clip = DispenserSound;
		dispenserAudio.Play();
		
		
		
		// The spawned prefab is placed at the dispenser and made non-kinematic so physics drops
		// it. It is then registered with the audio, culling and audio filtering managers.
		Transform medicine = (Transform) gameDataManager.CreateObjectFromResources("ShotNeedle1_Poxilin").GetComponent(typeof(Transform));
		medicine.transform.position = _transform.position;
		Rigidbody medicineRigidbody = (Rigidbody) medicine.GetComponent(typeof(Rigidbody));
		medicineRigidbody.isKinematic = false;
		audioManager.RegisterTransform(medicine);
		
		Cullee cullee = (Cullee) medicine.GetComponent(typeof(Cullee));
		cullingManager.RegisterCullee(cullee);
		
		audioFilterManager.UpdateAudioFiltering(cullee);

	}
	
	public virtual void DispenseCZPentacid () {
	
		playerPerson.SubtractLocalCurrency(Price);
		
		dispenserAudio.clip = DispenserSound;
		dispenserAudio.Play();
		
		
		
		// Same spawn path as DispensePoxilin, using the CZPentacid prefab.
		Transform medicine = (Transform) gameDataManager.CreateObjectFromResources("ShotNeedle1_CZPentacid").GetComponent(typeof(Transform));
		medicine.transform.position = _transform.position;
		Rigidbody medicineRigidbody = (Rigidbody) medicine.GetComponent(typeof(Rigidbody));
		medicineRigidbody.isKinematic = false;
		audioManager.RegisterTransform(medicine);
		
		Cullee cullee = (Cullee) medicine.GetComponent(typeof(Cullee));
		cullingManager.RegisterCullee(cullee);
		
		audioFilterManager.UpdateAudioFiltering(cullee);

	}

	public virtual IEnumerator Activate () {
		
		// Cancels any running WaitToReset so a pending confirmation is not cleared between the two
		// presses.
		StopAllCoroutines();
		
		if (playerPerson.HasLocalCurrency(Price)) {
		
			// With no stock left nothing is sold and ledMessage keeps whatever it held before.
			if (inventoryCount > 0) {
				// For example, a first press sets isPurchasing and shows "Purchase?". A second
				// press within five seconds dispenses, shows "Purchased" and saves stock 3 as 2.
				if (isPurchasing) {
					ledMessage = "Purchased";
					if (DispenserType==MedicineDispenserType.Poxilin) {
						DispensePoxilin();
					} else if (DispenserType==MedicineDispenserType.CZPentacid) {
						DispenseCZPentacid();
					}
					inventoryCount -= 1;
					gameDataManager.SetData(inventoryCountKey, inventoryCount);
					isPurchasing = false;	
				} else {
					ledMessage = "Purchase?";
					isPurchasing = true;
				}
			}
		
		} else {
		
			ledMessage = "No funds";
			
			dispenserAudio.clip = ErrorSound;
			dispenserAudio.Play();
			
			// The flag lets the finances remark play only once for this player's data, while the
			// error sound plays on every failed press.
			if (!gameDataManager.HasPlayerDataValue("said_broke_statement")) {
				gameDataManager.SetPlayerData("said_broke_statement", true);
				playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Phrase_finances_exhausted, 2f);
			}
		
		}
	
		UpdateLED();
		
		// Restarts the five-second window that clears the message and any pending confirmation.
		StartCoroutine(WaitToReset());
	
		yield return null;
	}
}
