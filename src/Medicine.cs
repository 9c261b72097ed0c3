/*
 * Tracks a consumable item that can be taken a fixed number of times, applying a health change
 * chosen by its item type on each use. Awake caches the player's managers and builds the item's
 * audio source. Start restores the saved use count. Activate spends a use, then saves the new
 * count and the global intake counters. Once the count reaches the limit, the item swaps to its
 * empty mesh. The use count is stored in game data under the object's GUID with a "_medicine"
 * suffix, so it survives reloads.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class Medicine : MonoBehaviour {
	public AudioClip MedicineSound;
	[Tooltip("PDK to set just once if this is taken")]
	public string SingleUsePDK;
	
	/// <summary>
	/// Both of these are applied by WaitHandleEmpty once every use is spent.
	/// </summary>
	public AudioClip EmptySound;
	public Mesh EmptyMesh;
	
	private Transform _transform;

	private InventoryItem inventoryItem;
	private ItemType itemType;
	private PlayerAttributes playerAttributes;
	private PlayerVocalAudio playerVocalAudio;


	private GameDataManager gameDataManager;
	private PlayerManager playerManager;
	private PlayerAttributesFeedback playerAttributesFeedback;
	
	private AudioSource medicineAudio;
	private MeshFilter meshFilter;
	
	private bool didStart;
	private bool didAwake;
	
	/// <summary>
	/// With maxUses 3, uses runs 0, 1, 2, 3; IsEmpty turns true at 3 and Activate then refuses
	/// further doses.
	/// </summary>
	private int maxUses = 3;
	private int uses;
	
	public virtual void Awake () {
		_transform = transform;

		// Checked first because the empty state cannot be shown without it; throwing here stops
		// Awake before any other reference is cached.
		if (!EmptyMesh) {
			throw new UnityException("Missing EmptyMesh for consumable item.");
		}

		inventoryItem = (InventoryItem) _transform.GetComponent(typeof(InventoryItem));
		itemType = inventoryItem.GetItemType();

		meshFilter = (MeshFilter) _transform.GetComponent(typeof(MeshFilter));

		Transform playerTransform = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		
		playerManager = (PlayerManager) playerTransform.GetComponent(typeof(PlayerManager));

		playerAttributes = playerManager.GetPlayerAttributes();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		
		gameDataManager = GameDataManager.GetInstance();
		
		Cullee cullee = (Cullee) _transform.GetComponent(typeof(Cullee));
		
		AudioManager audioManager = AudioManager.GetInstance();
		// The source is tied to this object's Cullee, and Activate and WaitHandleEmpty reuse it
		// for both the dose sound and the empty sound.
		medicineAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_medicine", cullee);
		medicineAudio.clip = MedicineSound;
		medicineAudio.priority = 50;
		
		didAwake = true;
	}
	
	public virtual bool DidAwake () {
		return didAwake;
	}
	
	public virtual int GetUses () {
		return uses;
	}
	
	public virtual int GetMaxUses () {
		return maxUses;
	}
	
	public virtual bool IsEmpty () {
		return (uses >= maxUses ? true : false);
	}
	
	public virtual void HandleEmpty () {
		// The mesh comparison keeps the empty sound from replaying once the swap is done. The
		// enabled and active checks are needed because Unity cannot start a coroutine on a
		// disabled or inactive object.
		if (IsEmpty() && meshFilter.sharedMesh != EmptyMesh && this.enabled && _transform.gameObject.activeInHierarchy) {
			StartCoroutine(WaitHandleEmpty());
		}
	}
	
	public virtual IEnumerator WaitHandleEmpty () {
	
		// Waits for a dose sound still playing to finish so the empty sound does not cut it off.
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(medicineAudio));

		medicineAudio.clip = EmptySound;
		medicineAudio.Play();
		
		meshFilter.sharedMesh = EmptyMesh;
	}
	
	public virtual void Start () {
	
		// Restores uses saved by an earlier Activate, defaulting to 0 for an untouched item; this
		// relies on gameDataManager from Awake, which Unity runs before Start.
		uses = (int) gameDataManager.GetData(GetGUID(), 0);
	
		HandleEmpty();
		didStart = true;
	}
	
	public virtual bool DidStart () {
		return didStart;
	}
	
	public virtual IEnumerator Activate () {
		// Skipped while the dose sound is still playing, so rapid repeated activations cannot
		// stack doses.
		if (uses < maxUses && !medicineAudio.isPlaying) {
		
			HealthModification healthModification = new HealthModification();
		
			if (itemType==ItemType.Medicine_Poxilin) {
				healthModification.stamina = -5f;
				healthModification.health = 10f;
				playerAttributes.ApplyHealthModification(healthModification, true);
			} else if (itemType==ItemType.Medicine_Zenilex) {
				healthModification.stamina = -5f;
				healthModification.radiation = -20f;
				playerAttributes.ApplyHealthModification(healthModification, true);
				DebugLogging.Log("Medicine: zenilex taken with soviten? " + playerAttributesFeedback.IsExperiencingSoviten());
				if (playerAttributesFeedback.IsExperiencingSoviten()) {
					playerAttributesFeedback.StopSovitenState();
				}
			} else if (itemType==ItemType.Medicine_CZPentacid) {
				healthModification.radiation = -40f;
				playerAttributes.ApplyHealthModification(healthModification, true);	
			} else if (itemType==ItemType.Medicine_Oxygen) {
				healthModification.oxygen = 50f;
				playerAttributes.ApplyHealthModification(healthModification, true);
			}
			
			
			// In a menu the clip goes through the player's speech channel instead of the item's
			// own source.
			if (playerManager.IsPlayerInMenu()) {
				playerVocalAudio.Speech(medicineAudio.clip);
			} else {
				medicineAudio.Play();
			}
			
			
			uses += 1;
			
			gameDataManager.SetData(GetGUID(), uses);
			
			int numTaken = gameDataManager.GetPlayerData("medicine_taken", 0);
			numTaken += 1;
			gameDataManager.SetPlayerData("medicine_taken", numTaken);
			// The counter is shared by all medicine, so the sixth dose taken in total is the first
			// to pass this check; the key is only written while it is absent.
			if (numTaken > 5 && !gameDataManager.HasPlayerDataKey("questions_addiction")) {
				gameDataManager.SetPlayerData("questions_addiction", 1); // set the trigger
			}
			
			
			if (!string.IsNullOrEmpty(SingleUsePDK) && !gameDataManager.HasPlayerDataValue(SingleUsePDK)) {
				gameDataManager.SetPlayerData(SingleUsePDK, true);
			}
			
			if (!playerManager.IsPlayerInMenu()) {
				StartCoroutine(ReactWithVocal());
			
				if (!playerManager.IsInspectingExamineObject()) {
					// Turn the object to present it partially to the player
					StartCoroutine(playerManager.InspectExamineObject(0.5f, 0.2f));
				}
			}
		}
		
		// In a menu the mesh is swapped at once, without the wait or the empty sound; otherwise
		// HandleEmpty applies its guards.
		if (playerManager.IsPlayerInMenu()) {
			if (uses >= maxUses && meshFilter.sharedMesh != EmptyMesh) {
				meshFilter.sharedMesh = EmptyMesh;
			}
		} else {
			HandleEmpty();
		}
		
		yield return null;
	}
	
	public virtual IEnumerator ReactWithVocal () {
	
		yield return new WaitForSeconds(0.25f);

	}
	
	public virtual string GetGUID () {
		return gameDataManager.GetGUID(_transform.gameObject) + "_medicine";
	}
}
