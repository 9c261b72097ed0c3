/*
 * Counts bites taken from an edible item, saves the count through GameDataManager under a key
 * built from the object's GUID, and swaps meshes as the count rises. Awake caches player
 * components and an audio source, and Start restores the saved counts and sets the mesh. Activate
 * is the entry point for eating: after a two-second gap it calls PerformBite for health, sound,
 * logging and saving, then updates the mesh directly in the menu or through HandleEmpty otherwise.
 */
using UnityEngine;
using System.Collections;
using Rewired;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class FoodPack : MonoBehaviour {
	public AudioClip[] BiteSounds;
	public bool IsEmpty = false;
	public Mesh EmptyMesh;
	public AudioClip EmptySound;
	public Mesh[] BiteMeshes;
	public string PlayerDataKeyName;
	/// <summary>
	/// Start clamps this to 0–3, a fixed bound that doesn't follow maxBites, and replaces it with
	/// the stored value once one has been saved.
	/// </summary>
	[Tooltip("If provided, this will be added to the total number of bites already taken")]
	public int StartingBites = 0;

	private Transform _transform;

	// Cached Components
	private PlayerAttributes playerAttributes;
	private PlayerManager playerManager;
	private PlayerVocalAudio playerVocalAudio;
	private PlayerHistory playerHistory;
	private PlayerHelmet playerHelmet;

	// Config variables
	public int maxBites = 3;
	
	// Runtime variables
	private int bites;
	private MeshFilter meshFilter;
	private AudioSource foodAudio;
	public FoodPackableType FoodPackType = FoodPackableType.Nutritious;
	private GameDataManager gameDataManager;
	private Headbob headbob;
	private bool didStart = false;
	private bool didAwake = false;
	
	/* 
	 * Initialization
	 */
	public virtual void Awake () {
		_transform = transform;
		meshFilter = (MeshFilter)_transform.GetComponent (typeof(MeshFilter));

		if (!EmptyMesh)
			throw new UnityException("Missing EmptyMesh for consumable item.");

		gameDataManager = GameDataManager.GetInstance ();
		
		// These lookups expect a Player-tagged object and objects at the paths Neck, PlayerVocals,
		// PlayerHistory and Neck/PlayerCamera/PlayerHelmet; if one is missing, calling
		// GetComponent on the null result throws.
		GameObject player = GameObject.FindWithTag ("Player");
		playerManager = (PlayerManager)player.GetComponent (typeof(PlayerManager));
		headbob = (Headbob)GameObject.Find ("Neck").GetComponent (typeof(Headbob));
		playerAttributes = (PlayerAttributes)player.GetComponent (typeof(PlayerAttributes));
		playerVocalAudio = (PlayerVocalAudio)GameObject.Find ("PlayerVocals").GetComponent (typeof(PlayerVocalAudio));
		playerHistory = (PlayerHistory)GameObject.Find ("PlayerHistory").GetComponent (typeof(PlayerHistory));
		playerHelmet = (PlayerHelmet)GameObject.Find ("Neck/PlayerCamera/PlayerHelmet").GetComponent (typeof(PlayerHelmet));
		
		// Audio
		Cullee extCullee = (Cullee)_transform.GetComponent (typeof(Cullee));
		AudioManager audioManager = AudioManager.GetInstance ();
		foodAudio = audioManager.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_food", extCullee);
		foodAudio.priority = 10;

		didAwake = true;
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual bool DidAwake() {
		return didAwake;
	}

	public virtual void OnDestroy() {
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}
	
	public virtual int GetBites() {
		return bites;
	}

	public virtual int GetMaxBites() {
		return maxBites;
	}
	
	public virtual string GetGUID() {
		return gameDataManager.GetGUID (_transform.gameObject) + "_foodpack";
	}
	
	public virtual void Start () {
		// Handle Starting Bites
		string startingBitsKey = GetGUID () + "_starting_bites";
		// The first Start stores the clamped value under the _starting_bites key, and every later
		// Start takes the stored value instead.
		StartingBites = Mathf.Clamp (StartingBites, 0, 3);
		if (!gameDataManager.HasData (startingBitsKey, StartingBites)) {
			gameDataManager.SetData (startingBitsKey, StartingBites);
		} else {
			StartingBites = (int)gameDataManager.GetData (startingBitsKey, StartingBites);
		}
		
		// Checked before the read so the clamp below knows whether the count came from storage. An
		// IsEmpty pack ignores the stored count and starts full: with maxBites 3, StartingBites 1
		// and nothing stored, 3+1 clamps back to 3.
		bool hasSavedBites = gameDataManager.HasData (GetGUID (), bites);
		if (IsEmpty) {
			bites = maxBites;
		} else {
			bites = (int)gameDataManager.GetData (GetGUID (), bites);
		}
		// A saved count already includes the starting bites, so they are added only when nothing
		// is stored yet.
		bites = Mathf.Clamp (hasSavedBites ? bites : bites+StartingBites, 0, maxBites);

		HandleEmpty ();

		didStart = true;
	}
	
	public virtual bool DidStart() {
		return didStart;
	}

	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
		// Death and ExitGame end the subscription. Any other scene except Introduction copies the
		// stored bite count into bites without touching the mesh.
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame") {
			SceneManager.sceneLoaded -= OnSceneLoaded;
		} else if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction") {
			bites = (int)gameDataManager.GetData (GetGUID (), bites);
		}
	}

	/*
	 * Public Methods
	 */
	public virtual bool IsFoodPackEmpty() {
		return bites >= maxBites;
	}
	
	// Handles changing meshes of the object based on bites
	public virtual void HandleEmpty() {
		if (IsFoodPackEmpty ()) {
			// The coroutine only starts while the mesh isn't already EmptyMesh and the component
			// and object are active, because Unity can't run coroutines on an inactive object.
			if (meshFilter.sharedMesh != EmptyMesh && enabled && _transform.gameObject.activeInHierarchy) {
				StartCoroutine (WaitHandleEmpty ());
			}
		} else if (bites > 0 && BiteMeshes.Length > 0) {
			// Bite meshes are indexed by bites-1, so after 2 bites BiteMeshes[1] is shown. A
			// non-empty array therefore needs at least maxBites-1 entries.
			meshFilter.sharedMesh = BiteMeshes [bites-1];
		}
	}

	public virtual IEnumerator WaitHandleEmpty() {
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(foodAudio));

		foodAudio.clip = EmptySound;
		foodAudio.Play ();
		meshFilter.sharedMesh = EmptyMesh;
	}

	private float lastBite;
	public virtual void PerformBite() {
		lastBite = Time.time;
		bites++;
		
		// Apply effects of food
		HealthModification healthModification = new HealthModification();
		// Nutritious gives 10 health and 5 stamina and Junk gives 5 and 2. Any other type applies
		// nothing.
		if (FoodPackType == FoodPackableType.Nutritious) {
			healthModification.health = 10;
			healthModification.stamina = 5;
			playerAttributes.ApplyHealthModification(healthModification, true);
		} else if (FoodPackType == FoodPackableType.Junk)
		{
			healthModification.health = 5;
			healthModification.stamina = 2;
			playerAttributes.ApplyHealthModification(healthModification, true);
		}
		
		if (!playerManager.IsPlayerInMenu () && !playerManager.IsInspectingExamineObject ())
			StartCoroutine(playerManager.InspectExamineObject (0.5f, 0.2f));
		
		// Play audio
		playerVocalAudio.Speech(BiteSounds [Random.Range (0, BiteSounds.Length)]);
		playerHistory.LogPlayerEvent (PlayerEvent.EatNutritionPack);
		gameDataManager.SetData (GetGUID (), bites);

		// Update player data keys
		if (_transform.gameObject.activeInHierarchy) {
			// An active object sets the key after the 1.5 s delay in WaitToSetPlayerDataKey. An
			// inactive one can't run that coroutine, so it sets the key at once. Either way an
			// existing key is left alone.
			if(!string.IsNullOrEmpty(PlayerDataKeyName))
				StartCoroutine(WaitToSetPlayerDataKey ());
		} else {
			if(!string.IsNullOrEmpty(PlayerDataKeyName) && !gameDataManager.HasPlayerDataKey (PlayerDataKeyName))
			   gameDataManager.SetPlayerData (PlayerDataKeyName, true);
		}
	}

	public virtual IEnumerator WaitToSetPlayerDataKey () {
		yield return new WaitForSeconds(1.5f);
		if (!gameDataManager.HasPlayerDataKey (PlayerDataKeyName))
			gameDataManager.SetPlayerData (PlayerDataKeyName, true);
	}

	public virtual IEnumerator Activate () {
		// In the menu the mesh is swapped directly, with no empty sound; outside it HandleEmpty
		// waits on foodAudio and plays EmptySound. Both paths need more than 2 s since lastBite,
		// and because lastBite starts at 0 the first bite also needs Time.time above 2.
		if (playerManager.IsPlayerInMenu()) {
			if(bites < maxBites && Time.time - lastBite > 2.0f) {
				PerformBite();
				if (bites >= maxBites) {
					if(meshFilter.sharedMesh != EmptyMesh) {
						meshFilter.sharedMesh = EmptyMesh;
					}
				} else if(BiteMeshes.Length > 0) {
					meshFilter.sharedMesh = BiteMeshes[bites-1]; // current bites minus 1
				}
			}
		} else {
			if(bites < maxBites && Time.time - lastBite > 2.0f) {
				PerformBite();
				HandleEmpty ();
			}
		}

		yield return null;
	}

	public virtual void Main(){}
}
