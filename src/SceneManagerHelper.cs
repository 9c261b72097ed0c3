using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using Thinksquirrel.TastyUI;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[System.Serializable]
public class SceneManagerHelper : MonoBehaviour
{
	[NonSerialized]
	static public Vector3 CustomSpawnPosition = Vector3.zero;
	[NonSerialized]
	static public string CustomSceneSpawnPointName = null;
	[NonSerialized]
	public string LastSceneName;
	[NonSerialized]
	static public int SceneLoadCount = 0;

	List<Canvas> overlayCanvases = new List<Canvas>(); // any extra canvases connected to the player (not located in the player prefab)

	Transform _transform;
	Rigidbody _rigidbody;
	Vector3 lastCraterPosition;
	Vector3 lastLabPosition;
	Vector3 lastCavePosition;
	Texture currentIntroSplash;

	string[] loadingTips = { 
		"Press [V] to open a helmet and disable the filtering process.  This conserves the helmet's energy.",
		"Use the mouse right+click to enable datagraphs to view more information about the object you're looking at.",
		"Press [G] to pick up and view an object more closely.  Use the mouse scrollwheel to rotate the object horizontally (combine with [CTRL] to rotate vertically).",
		"Eating an uncooked critter can be quite dangerous.",
		"Eating a cooked critter can be replenishing.  And it tastes good too.",
		"Studies have shown that drinking water replenishes the body.",
		"Stand still to regain stamina.  Crouch or lay prone to regain even more stamina.",
		"Laying prone in certain areas such as grass increases your chances of hiding.",
		"Studies have shown that running decreases stamina.",
		"Find clues by picking up objects and inspecting them.", 
		"Navigate in-game menu options by using the [TAB] key.",
		"Quickly put an object into your inventory by pressing the [T] key.",
		"View your inventory by pressing the [3] key.  What you decide to carry is up to you.",
		"View some in-game stats by pressing the [1] key.",
		"View your in-game photographs by pressing the [2] key.",
		"Turn on your helmet's flashlight by pressing the [F] key.",
		"Use your helmet's zoom camera by holding down the [Z] key.  Zoom in more by pressing [Z].",
		"Take an in-game photograph by pressing the [Q] key.  You must be wearing a helmet though.",
		"Naic Canyon was discovered by Dr. Mallanson during the Phya Expedition.",
		"The Montauk Laboratory was named after an experiment that took place on planet Earth.",
		"Sand Beetles are harmless.  They also contain a good amount of protein.",
		"Security Bots can be decommissioned the old fashioned way.",
		"Naic Canyon is in pertpetual daylight due to the celestial body's orbit."
		};

	bool isFadingOutBlackScreen = false;
	bool loadingLevel = false;

	RoboticVoice roboticVoice;

	bool isResettingPlayer = false;

	PlayerManager playerManager;
	PlayerAttributes playerAttributes;
	PlayerAttributesFeedback playerAttributesFeedback;
	PhysicsFPSWalker physicsFPSWalker;
	PlayerHelmet playerHelmet;
	AudioManager audioManager;
	ResourceManager resourceManager;
	GameTask gameTask;
	GameDataManager gameDataManager;
	VisualTransition visualTransition;
	MenuUIHandler menuUIHandler;
	GameMusicManager gameMusicManager;
	PlayerProfile playerProfile;
	PlayerAudio playerAudio;
	RectTransform sceneChangeVisual;
	TMPro.TextMeshProUGUI sceneChangeText;

	Dictionary<string,int> healthDesc = new Dictionary<string, int>();
	Dictionary<string,int> sanityDesc = new Dictionary<string, int>();
	Dictionary<string,int> staminaDesc = new Dictionary<string, int>();

	SpawnType spawnType = SpawnType.InEditor;

	Transform scene;
	RectTransform prologueTransform;
	Image prologueBlackImage;
	public TMPro.TextMeshProUGUI PrologueText;
	Texture splashImage;

	bool doShowIntroSplash;
	float introSplashModifier;

	float guiXOffset = 0;
	float guiYOffset = 0;

	string loadingScreenTip = null;

	virtual public void SetSpawnType(SpawnType st) {
		spawnType = st;
	}

	virtual public SpawnType GetSpawnType() {
		return spawnType;
	}
	
	virtual public void Awake() {

		// PrologueText must be assigned in the inspector. Its parent's RectTransform and Image
		// make up the black screen.
		prologueTransform = PrologueText.GetComponent<RectTransform>().parent.GetComponent<RectTransform>();
		prologueBlackImage = prologueTransform.GetComponent<Image>();
		_transform = transform;
		_rigidbody = _transform.GetComponent<Rigidbody>();

		playerManager = _transform.GetComponent<PlayerManager>();

		sceneChangeVisual = _transform.Find("SceneChangeVisual").GetComponent<RectTransform>();
		sceneChangeText = sceneChangeVisual.GetComponentInChildren<TMPro.TextMeshProUGUI>();
		sceneChangeVisual.gameObject.SetActive(false);

		playerAttributes = playerManager.GetPlayerAttributes();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		playerHelmet = playerManager.GetPlayerHelmet();
		visualTransition = playerManager.GetVisualTransition();
		menuUIHandler = playerManager.GetMenuUIHandler();
		playerAudio = playerManager.GetPlayerAudio();
		playerProfile = playerManager.GetPlayerProfile();
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker();

		GameObject gdm = GameObject.FindWithTag("GameDataManager");

		gameMusicManager = gdm.GetComponent<GameMusicManager>();
		gameTask = gdm.GetComponent<GameTask>();

		// The lower value is listed first for each attribute, in steps of 10 from 10 to 40.
		healthDesc.Add("Idealistic", 10);
		healthDesc.Add("Sensible", 20);
		healthDesc.Add("Simple", 30);
		healthDesc.Add("Foul", 40);

		sanityDesc.Add("Observant", 10);
		sanityDesc.Add("Rational", 20);
		sanityDesc.Add("Skeptical", 30);
		sanityDesc.Add("Irrational", 40);

		staminaDesc.Add("Agile", 10);
		staminaDesc.Add("Hardy", 20);
		staminaDesc.Add("Homely", 30);
		staminaDesc.Add("Frail", 40);

		LoadOverlayCanvases();

		// This is attached once per instance and detached only in OnSceneLoaded, for terminal
		// scenes.
		SceneManager.sceneLoaded += OnSceneLoaded;

	}

	virtual public void OnDestroy() {
	}

	virtual public void LoadOverlayCanvases() {

		Canvas helmetHUDCanvas = _transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas").GetComponent<Canvas>();

		overlayCanvases.Add(helmetHUDCanvas);

	}

	virtual public void UnparentOverlayCanvases() {

		foreach (Canvas c in overlayCanvases) {
			c.transform.SetParent (null);
		}

	}

	virtual public void DisableStatusBar() {
		playerAttributes.GetHealthBarPanel().gameObject.SetActive(false);
	}
	
	virtual public void FadeInStatusBar() {
		playerAttributes.GetHealthBarPanel().gameObject.SetActive(true);
	}

	virtual public void EnableOverlayCanvases() {
	
		foreach (Canvas c in overlayCanvases) {
			c.enabled = true;
		}

	}

	virtual public void DisableOverlayCanvases() {
	
		foreach (Canvas c in overlayCanvases) {
			c.enabled = false;
		}

	}

	virtual public void ParentOverlayCanvases() {
		
		foreach (Canvas c in overlayCanvases) {
			c.transform.SetParent (_transform);
		}
		
	}

	virtual public void Start() {

		gameDataManager = GameDataManager.GetInstance();
		audioManager = AudioManager.GetInstance();
		resourceManager = GameObject.FindWithTag("PlayerDataManager").GetComponent<ResourceManager>();

		// The overlay canvases are detached from the player while in play, and reparented only
		// around scene loads.
		UnparentOverlayCanvases();

		if (GameDataManager.IsLevelPlayable()) {
			EnableOverlayCanvases();
			FadeInStatusBar();
		} else {
			DisableStatusBar();
		}

		if (PlayerManager.IsEditor) {
			if (SceneManager.GetActiveScene().name != "Dream") {
				if (SceneManager.GetActiveScene().name != "Introduction") {
					// When run from the editor in a scene other than Dream or Introduction, the
					// intro is marked as done.
					gameDataManager.SetPlayerData("did_game_intro", true);
				}
			}
		}

	}

	virtual public IEnumerator FadeInPrologueText(string text, float duration) {
		
		Color startColor = PrologueText.color;
		startColor.a = 0f;
		Color endColor = PrologueText.color;
		endColor.a = 1f;
		
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		
		PrologueText.text = text;
		PrologueText.enabled = true;
		
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep 6t^5 - 15t^4 + 10t^3 maps 0..1 to 0..1 with zero slope and zero
			// curvature at both ends. At t = 0.5 it gives 0.5. The last frame can push timeDiff
			// past duration, so t may exceed 1, but Color.Lerp clamps it.
			amount = amount * amount * amount * (amount * (6f*amount - 15f) + 10f); // smootherstep
			PrologueText.color = Color.Lerp(startColor, endColor, amount);
			yield return null;
		}
		
	}
	
	virtual public IEnumerator FadeOutPrologueText(float duration) {
		
		Color startColor = PrologueText.color;
		startColor.a = 1f;
		Color endColor = PrologueText.color;
		endColor.a = 0f;
		
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * (amount * (6f*amount - 15f) + 10f); // smootherstep
			PrologueText.color = Color.Lerp(startColor, endColor, amount);
			yield return null;
		}
		
		PrologueText.enabled = false;
		
	}
	
	virtual public void HidePrologueText() {
		PrologueText.enabled = false;
	}
	
	virtual public void HideBlackScreen() {
		prologueTransform.gameObject.SetActive(false);
	}
	
	virtual public IEnumerator FadeOutBlackScreen(float duration) {

		// This flag is true only while the fade coroutine runs. It stays set if the coroutine is
		// stopped part way.
		isFadingOutBlackScreen = true;

		prologueTransform.gameObject.SetActive(true);
		
		Color startColor = Color.black;
		startColor.a = 1f;
		Color endColor = Color.black;
		endColor.a = 0f;
		
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * (amount * (6f*amount - 15f) + 10f); // smootherstep
			prologueBlackImage.color = Color.Lerp(startColor, endColor, amount);
			yield return null;
		}
		
		// The overlay is deactivated when the fade ends, but its colour is left transparent. A
		// later fade resets it to opaque black at its first step.
		prologueTransform.gameObject.SetActive(false);

		isFadingOutBlackScreen = false;
		
	}
	
	// For debugging & misc purposes

	static public int GetActiveSceneIndex() {
		return SceneManager.GetActiveScene().buildIndex;
	}
	
	static public Scene GetActiveScene() {
		return SceneManager.GetActiveScene();
	}
	
	virtual public void LoadLevel(string sceneName) {
		LoadLevel(sceneName, true, VisualTransitionColor.Black);
	}

	virtual public void FindPlaySceneChangeAudioTransition() {
		
		GameObject go = GameObject.Find("SceneChangeAudioTransition");

		if (go) {
			SceneChangeAudio sca = go.GetComponent<SceneChangeAudio>();
			if (sca) {
				sca.PlayAudio();
			}
		}
		
	}
	
	virtual public void LoadLevel(string sceneName, bool doCutToColor, VisualTransitionColor visualTransitionColor) {

		Debug.Log(Time.time + ": SceneManagerHelper - loading scene " + sceneName + " from current level " + SceneManager.GetActiveScene().name);

		// The guard drops repeat calls while a load is being set up. A dropped call is lost, not
		// queued.
		if (!loadingLevel) {

			loadingLevel = true;

			FindPlaySceneChangeAudioTransition();

			StartCoroutine(gameMusicManager.HandleCinematicFadeOut());

			// Avoid weird console errors "An object is trying to use a graphic RaycastTarget marked as dirty but is not part of a valid graphic raycast source list"
			DisableOverlayCanvases();

			playerManager.FreezeKeyboard();

			// This must run before the load, while the active scene is still the one being left.
			UpdateLastSceneName();

			NavigationMeshManager.Reset();

			GameDataManager gdm = playerManager.GetGameDataManager();

			// Game data is reset before unique_levels is read back from the same manager below.
			gdm.Reset();

			roboticVoice = GameObject.FindWithTag("PlayerDataManager").GetComponent<RoboticVoice>();

			roboticVoice.Reset();

			if (audioManager == null) audioManager = AudioManager.GetInstance ();

			// Hides and resets objects in AudioManager / AudioSourceComponents
			
			audioManager.Reset();

			// Resets resources

			if (resourceManager == null) 
				resourceManager = GameObject.FindWithTag("PlayerDataManager").GetComponent<ResourceManager>();

			resourceManager.Reset();

			Headbob headbob = playerManager.GetHeadbob();

			headbob.Reset();

			List<string> uniqueLevels = new List<string>();

			uniqueLevels = gdm.GetPlayerData ("unique_levels", uniqueLevels);

			// Only scene names not already listed are added, so unique_levels holds no duplicates.
			if (!uniqueLevels.Contains(sceneName)) uniqueLevels.Add(sceneName);
			// The flag is set once, when more than 5 distinct scenes are listed, so on the sixth
			// unique level. HasPlayerDataKey keeps it from being rewritten.
			if (uniqueLevels.Count > 5 && !gdm.HasPlayerDataKey("realizing_might_be_trapped")) gdm.SetPlayerData("realizing_might_be_trapped", 1);

			gdm.SetPlayerData ("unique_levels", uniqueLevels);

			var playerUI = (PlayerUI)GetComponent(typeof(PlayerUI));
			
			playerUI.Hide();

			// Loads started from Introduction are not counted.
			if (SceneManager.GetActiveScene().name != "Introduction") {
				SceneLoadCount++;
			}

			// This re-applies the player low-pass layer, in case a restart stopped a filter
			// coroutine before it finished.
			audioManager.DebugLayer(LowPassFilterLayer.Player); // this is to ensure that the layer was set when the .Filter coroutine was canceled by level restart

			if (roboticVoice.IsConfigured()) {
				if (roboticVoice.HasSubtitles()) {
					roboticVoice.HideSubtitles();
				}
			}

			// The overlay canvases are put back under the player before the scene unloads, so they
			// travel with it. OnSceneLoaded unparents them again.
			ParentOverlayCanvases();

			if (menuUIHandler.IsMenuActive()) {
				menuUIHandler.HideMenu();
			}

			DoLoadScene(sceneName, doCutToColor, visualTransitionColor);

		}
		
	}
	
	virtual public IEnumerator ShowSavingVisual() {

		sceneChangeVisual.gameObject.SetActive(true);
		sceneChangeText.text = "Saving...";
	
		// The notice is shown for a fixed 2.5 s, whether or not the save has finished.
		yield return new WaitForSeconds(2.5f);
		
		sceneChangeVisual.gameObject.SetActive(false);

	}

	void DoLoadScene(string sceneName, bool doCutToColor, VisualTransitionColor visualTransitionColor) {

		sceneChangeVisual.gameObject.SetActive(true);
		sceneChangeText.text = "Loading...";

		DisableStatusBar();
		
		if (doCutToColor) {
			if (visualTransitionColor == VisualTransitionColor.Black) {
				visualTransition.SetBlack();
			} else {
				visualTransition.SetWhite();
			}
		}
		
		Debug.Log(Time.time + "SceneManagerHelper: ===================================== SCENE CHANGE to " + sceneName + " ==============================================");
		
		// Reloading the active scene does not fire sceneLoaded, so OnSceneLoaded is called by
		// hand. The custom spawn point is applied here only, because a reload does not rebuild the
		// scene objects.
		if (sceneName == SceneManager.GetActiveScene().name) {
			OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);

			if (!string.IsNullOrEmpty(SceneManagerHelper.CustomSceneSpawnPointName)) {
				GameObject spawnPoint = GameObject.Find(SceneManagerHelper.CustomSceneSpawnPointName);
				if (spawnPoint) playerManager.ToSpawnPoint(spawnPoint.transform);
			}

		} else {
			SceneManager.LoadSceneAsync(sceneName).completed += op => { loadingLevel = false; };
			return;
		}

		// For a reload loadingLevel is cleared here. For an async load it is cleared when the load
		// completes, so a second LoadLevel call during the async load is blocked by this flag.
		loadingLevel = false;
		
	}
	
	virtual public void LoadFromDeath() {
	
		string sceneName = "Hibernation";
	
		GameDataManager gdm = GameDataManager.GetInstance();
		gdm.SetPlayerData("is_dead", true);
		
		// if we are NOT in the Hibernation hub
		if (sceneName != SceneManager.GetActiveScene().name) {
			
			LoadLevel(sceneName);
			
		} else { // but if we ARE in the Hibernation hub, make the player respawn.
	
			Transform player = GameObject.FindWithTag("Player").transform;
			PlayerManager playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
			PhysicsFPSWalker physicsWalker = (PhysicsFPSWalker) player.GetComponent(typeof(PhysicsFPSWalker));

			GameMusicManager gameMusicManager = (GameMusicManager) GameObject.FindWithTag("GameDataManager").GetComponent(typeof(GameMusicManager));

			gameMusicManager.DisableNarrativeMusicZones ();

			Transform spawnPoint = GameObject.Find("SpawnPointTerminalRecoveryUnit").transform;
			playerManager.ToSpawnPoint(spawnPoint);

			// Culling is reset for the respawn position, because the player may have died in a
			// different building of the hub.
			HandleHibernationSpawn (spawnPoint.position);

			StartCoroutine(physicsWalker.StandUp());

		}
		
	}
	
	virtual public void HandleHibernationSpawn(Vector3 pos) {

		CullingManager cullingManager = (CullingManager) GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));

		List<CullingArea> cullingAreasInSameBuilding = new List<CullingArea>();
		CullingArea establishingCullingArea = null;

		CullingArea[] cas = cullingManager.GetSortedCullingAreas();

		// The culling areas are taken in sorted order. The first enabled area that contains pos is
		// taken as the building, and the loop stops there.
		foreach (CullingArea ca in cas) {
			if (ca.enabled) {
				if (ca.IsInBounds(pos)) {
					establishingCullingArea = ca; // This represents the parent hierarchy building the player is standing in
					cullingAreasInSameBuilding.Add(establishingCullingArea);
					break;
				}
			}
		}
		
		// These represent specific child indoor culling areas which can be toggled on/off in line of sight of establishingCullingArea
		foreach (CullingDoorHandler cdh in (CullingDoorHandler[]) GameObject.FindObjectsOfType(typeof(CullingDoorHandler))) {
			// If no area contained pos, establishingCullingArea is null. In that case only a
			// handler that lists a null entry matches. Only the first matching handler's indoor
			// areas are added.
			if (System.Array.IndexOf(cdh.ExclusiveIndoorCullingAreas, establishingCullingArea) != -1) {
				foreach (CullingArea ca in cdh.ExclusiveIndoorCullingAreas) {
					if (!cullingAreasInSameBuilding.Contains(ca)) {
						cullingAreasInSameBuilding.Add(ca);
					}
				}
				break;
			}
		}
		
		// Enable/disable which culling areas need enabling/disabling
		foreach (CullingArea ca in cas) {
			if (!cullingAreasInSameBuilding.Contains(ca)) {
				ca.SetCullingAreaState(CullingAreaState.Hide);
			} else {
				ca.SetCullingAreaState(CullingAreaState.Show);
			}
		}

		EnableOverlayCanvases();

	}
	
	virtual public IEnumerator ResetPlayer() {

		// A reset already in progress makes this call finish at once, without waiting for that
		// reset.
		if (!isResettingPlayer)
			yield return StartCoroutine(HandleResetPlayer());

	}

	virtual public IEnumerator HandleResetPlayer() {

		// The flag stays set for about 5 s of waits and fade. It is cleared again by OnSceneLoaded
		// on a playable scene.
		isResettingPlayer = true;
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine( visualTransition.FadeOut(1f, true, VisualTransitionColor.Black) );
		yield return new WaitForSeconds(3f);
		// LoadLevel does nothing if a load is already under way, and the flag is still cleared
		// either way.
		LoadLevel("Death");
		isResettingPlayer = false;
	
	}

	virtual public bool IsLoadingLevel() {
		return loadingLevel;
	}
	
	virtual public void UpdateLastSceneName() {
		LastSceneName = SceneManager.GetActiveScene().name;
		GameDataManager gdm = playerManager.GetGameDataManager();
		gdm.SetPlayerData("last_scene_name", LastSceneName);
	}
	
	virtual public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {

		StartCoroutine(HoldLoadingIconForPlayer());

		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame") {

			// The handler is detached for these terminal scenes. After that, no later scene load
			// reaches OnSceneLoaded on this instance, and Awake is what attaches it.
			SceneManager.sceneLoaded -= OnSceneLoaded;

		}

		// Death, ExitGame, Introduction and EscapeLoadGame skip the fade-in and the HUD restore.
		// Only Introduction of these still runs the loading icon without the handler being
		// detached.
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame") {

			StartCoroutine( visualTransition.FadeIn(4f, true) );

			DebugLogging.LogWarning("SceneManagerHelper: OnLevelWasLoaded()");

			if (GameDataManager.IsLevelPlayable() || loadedScene.name == "Dream") {
				
				loadingLevel = false;
				isResettingPlayer = false;

				if (playerManager == null) {
					playerManager = (PlayerManager)transform.GetComponent(typeof(PlayerManager));
				}
				
				audioManager = AudioManager.GetInstance();

				if (!audioManager.IsInitialized()) audioManager.Initialize();

				audioManager.DebugLayer(LowPassFilterLayer.Player);
				audioManager.RestoreVolume(LowPassFilterLayer.Player);
	
				if (playerManager == null) playerManager = (PlayerManager)_transform.GetComponent(typeof(PlayerManager));

				// This branch cannot be reached for Death, ExitGame or EscapeLoadGame, because the
				// outer check already excludes them. Any scene other than Introduction takes the
				// third branch, so the Dream branch is never reached.
				if (SceneManager.GetActiveScene().name == "Death" || SceneManager.GetActiveScene().name == "ExitGame" || SceneManager.GetActiveScene().name == "EscapeLoadGame") {

				} else if (SceneManager.GetActiveScene().name == "Introduction") {
					playerManager.FreezeKeyboard();
					_rigidbody.isKinematic = true;
				} else if (SceneManager.GetActiveScene().name != "Introduction") {
					playerManager.UnfreezeKeyboard();
					_rigidbody.isKinematic = false;
					splashImage = null;
					loadingScreenTip = null;
				} else if (SceneManager.GetActiveScene().name == "Dream") {
					playerManager.UnfreezeKeyboard();
					playerManager.UnfreezeMouse();
				}
				
				GameDataManager gdm = GameDataManager.GetInstance();

				playerAudio = playerManager.GetPlayerAudio();
				playerProfile = playerManager.GetPlayerProfile();
				
				StartCoroutine(WaitSetLoadedLevel(gdm) );
				
				HidePrologueText();
				
				UnparentOverlayCanvases();
				EnableOverlayCanvases();

				if (SceneManager.GetActiveScene().name != "Dream") FadeInStatusBar();

				StartCoroutine(playerAttributesFeedback.WakeUp(2.5f));

			} else {
				DebugLogging.LogWarning("SceneManagerHelper: loading level but it's not playable! Unable to restore player HUD.");
			}

		}
		
	}

	virtual public IEnumerator WaitSetLoadedLevel(GameDataManager gdm) {
		
		// The 1 s wait plus the 6.5 s wait delay the announcement and the save to about 7.5 s
		// after load, leaving time for the 4 s fade-in and the wake-up.
		yield return new WaitForSeconds(1.0f);

		System.GC.Collect();
		
		yield return new WaitForSeconds(6.5f);
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		// The "loaded_<scene>" key marks the first visit. Only that first visit plays the sound,
		// refreshes objectives, and shows "Location Found". Later visits show "Current Location".
		if (!gdm.HasPlayerDataValue("loaded_" + SceneManager.GetActiveScene().name)) {
			gdm.SetPlayerData("loaded_" + SceneManager.GetActiveScene().name, true);
			// sound for uncover new Cyririx locations
			gameTask.UpdateCyririxObjectivesSummary();
			playerAudio.PlayPuzzleCompleteSoundFX();
			sb.Append("<color=orange><size=60%>Location Found:</size>\n<b>");
		} else {
			sb.Append("<color=orange><size=60%>Current Location:</size>\n<b>");
		}

		CyririxLocation hl = gameTask.GetCurrentCyririxLocation();
		// With no current location, no acuity text is shown. The saving notice and the save still
		// go ahead.
		if (hl != null) {
			sb.Append(hl.GetLocationName());
			sb.Append("</b></color>");
			playerProfile.ShowAcuity(sb.ToString());
		}
			
		StartCoroutine(ShowSavingVisual() );
		
		if (!playerManager.InZeroG()) {
			// The save waits until the walker is grounded, unless the player is in zero gravity.
			// If the player never lands, the save never runs.
			while (!physicsFPSWalker.IsGrounded()) { // avoid save loading in mid-air or half into the ground
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		StartCoroutine(gdm.Save() );
		
	}

	virtual public IEnumerator HoldLoadingIconForPlayer() {

		sceneChangeVisual.gameObject.SetActive(true);
		sceneChangeText.text = "Loading...";

		while (visualTransition.IsBusy()) yield return null;

		sceneChangeVisual.gameObject.SetActive(false);

	}
}
