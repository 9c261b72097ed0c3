/*
 * Resets the game: Awake destroys the persistent player and manager objects, and Start optionally
 * plays a restart sound while showing an image. When HandleEscapeLoadGame is set, Start rebuilds
 * the input, data and player managers from the assigned prefabs, spawns a fresh player at
 * PlayerSpawn and loads the newest save or autosave; otherwise it loads the Introduction scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

[System.Serializable]
public class RestartManager : MonoBehaviour {

	private GameObject player;
	private Transform _transform;

	[Tooltip ("Optional sound to play during this restart phase.")]
	public AudioSource RestartAudio;

    [Tooltip("Optional image to play during the restart phase.")]
    public RawImage RestartImage;

    public bool HandleEscapeLoadGame;
	public Transform GameDataMgr;
	public Transform PlayerDataMgr;
	public Transform PlayerSpawn;
	public Transform RewiredInputMgr;
	/// <summary>
	/// Chooses the kind of load Start performs; it defaults to "save", and any other stored value
	/// selects the autosave.
	/// </summary>
	private string lastEscapeType = "save";

	public virtual void Awake () {
		_transform = transform;

        if(RestartImage)
            RestartImage.enabled = false;

		// The load type must be read here, before the GameDataManager object holding it is
		// destroyed further down.
		if (HandleEscapeLoadGame) {
			GameDataManager gameDataManager = GameDataManager.GetInstance ();
			lastEscapeType = gameDataManager.GetPlayerData ("escape_menu_load_type", "save");
		}

		GameDataManager.LoadedPlayerInventoryItems = false;

		player = GameObject.FindWithTag("Player");
		if (player) {

			Transform playerInventory = GameObject.Find ("PlayerInventory").transform;
			PlayerManager playerManager = (PlayerManager)player.GetComponent (typeof(PlayerManager));
			playerManager.ForceStopJoystickVibration ();

			if (playerInventory) {} else DebugLogging.LogWarning (Time.time + " RestartManager: Unable to empty player inventory");

			GameDataManager.LoadedPlayerInventoryItems = false;
			Destroy (player);
		}

		GameObject gameObjdMgr = GameObject.FindWithTag("GameDataManager");
		if (gameObjdMgr) {
			GameDataManager gameDataManager = (GameDataManager)gameObjdMgr.GetComponent (typeof(GameDataManager));
			Destroy (gameObjdMgr);
		}

		GameObject pdm = GameObject.FindWithTag ("PlayerDataManager");
		if (pdm) {
			Destroy (pdm);
		}

		GameObject rim = GameObject.FindWithTag("RewiredInputManager");
		if (rim) {
			Destroy (rim);
		}
	}

	public virtual IEnumerator Start() {

        if(RestartAudio)
        {
            RestartAudio.Play();

            if(RestartImage)
                RestartImage.enabled = true;

			// The image stays visible for the clip's full length and a further 1.5 s pause
			// follows; this needs RestartAudio to have a clip.
			yield return new WaitForSeconds(RestartAudio.clip.length);

            if(RestartImage)
                RestartImage.enabled = false;
			
			yield return new WaitForSeconds(1.5F);
        }

        if (HandleEscapeLoadGame) {

			// Objects destroyed in Awake are gone after that frame ends, so by now the tag lookups
			// below no longer find the old managers and fresh ones are created.
			yield return new WaitForSeconds (0.5F);

			GameObject rim = GameObject.FindWithTag ("RewiredInputManager");
			if (!rim) {
				Transform rimo = Transform.Instantiate (RewiredInputMgr);
			}

			if (!GameObject.FindWithTag ("GameDataManager")) {
				Transform gdm = Transform.Instantiate (GameDataMgr) as Transform;
				gdm.gameObject.name = "GameDataManager (RestartManager)";
				GameDataManager gameDataManager = (GameDataManager)gdm.GetComponent (typeof(GameDataManager));
				DontDestroyOnLoad (gdm);

				Transform playerDataManager = Transform.Instantiate (PlayerDataMgr) as Transform;
				NarrativePlayerDataKeyManager narrativePlayerDataKeyManager = (NarrativePlayerDataKeyManager)playerDataManager.GetComponent (typeof(NarrativePlayerDataKeyManager));
				DontDestroyOnLoad (playerDataManager);

				RoboticVoice roboticVoice = (RoboticVoice)playerDataManager.GetComponent (typeof(RoboticVoice));
				ResourceManager resourceManager = (ResourceManager)playerDataManager.GetComponent (typeof(ResourceManager));

				roboticVoice.DoAwake ();
				resourceManager.DoAwake ();

				GameObject playerObj = null;
				// Every platform other than the Windows editor and player loads the first prefab.
				if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer)
					playerObj = Resources.Load("Player Mac", typeof(GameObject)) as GameObject;
				else
					playerObj = Resources.Load("Player PC", typeof(GameObject)) as GameObject;

                Transform player = Transform.Instantiate (playerObj.transform, PlayerSpawn.position, PlayerSpawn.rotation) as Transform;

				narrativePlayerDataKeyManager.RefreshPlayer (player);
				DontDestroyOnLoad (player);

				PlayerManager playerManager = (PlayerManager)player.GetComponent (typeof(PlayerManager));
				PlayerAttributes playerAttributes = playerManager.GetPlayerAttributes ();

				List<int> gameSaveIndexes = gameDataManager.GetSaveIndexes ();

				// The last entry in the index list is resumed, so indexes [0, 2, 5] select 5; with
				// no saves nothing is loaded and the current scene stays.
				if (gameSaveIndexes.Count > 0) {

					gameDataManager.SetFilenameIndex (gameSaveIndexes [gameSaveIndexes.Count - 1]);

					if (lastEscapeType == "save")
						gameDataManager.Load ();
					else
						gameDataManager.LoadAutoSave ();

					SceneManagerHelper sceneManagerHelper = (SceneManagerHelper)player.GetComponentInChildren (typeof(SceneManagerHelper));
					sceneManagerHelper.SetSpawnType (SpawnType.MainMenuContinue);

					// Falls back to the "Hibernation" scene when no saved scene name exists.
					string level = gameDataManager.GetPlayerData ("saved_scene_name", "Hibernation");
					sceneManagerHelper.LoadLevel (level);
				}
			}
		} else {
			// Without escape handling, the restart simply moves on to the Introduction scene after
			// 2.5 s.
			yield return new WaitForSeconds (2.5F);
			Application.LoadLevel ("Introduction");
		}
	}

	public virtual void Main () {

	}
}
