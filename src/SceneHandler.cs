/*
 * A scene-exit point that loads SceneName only after a confirming second press. Activate shows a
 * helmet prompt, then waits about four seconds for activate, examine or cancel. On confirmation it
 * decides from a player-data key, or else from RequireAccess, whether loading is allowed, and it
 * plays a denied broadcast or sound when it is not. It then hands the result to DoLoadLevel, which
 * plays the load sound, fades to black, loads the scene and clears the busy flags. Separately,
 * when an unlock key and clamp children are set up, Update checks player data about every 1.24
 * seconds and slides the side clamps toward their open or closed positions.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using Rewired;

// Prompts for a load/jump area
[System.Serializable]
public class SceneHandler : MonoBehaviour
{
    /// <summary>
    /// Rewired action ids read from player 0 during Activate's confirmation window.
    /// </summary>
    private const int ActionActivate = 1;
    private const int ActionExamine = 8;
    private const int ActionPlayerCancel = 18;

    public AudioClip AccessDeniedSound;
	/// <summary>
	/// When non-empty, this key's stored boolean alone decides access, and RequireAccess is not
	/// consulted.
	/// </summary>
	public string RequirePlayerDataKeyName;
	public string RequirePlayerDataKeyNameDeniedSound;
	/// <summary>
	/// Used only when RequirePlayerDataKeyName is empty: true blocks the load and plays
	/// AccessDeniedSound, false lets it proceed.
	/// </summary>
	public bool RequireAccess = true;
	public string SceneName;
    public AudioClip LoadSceneSound;

    [Header("== Level Door Side Clamp ==")]
	private Transform levelDoorSideClamp;
	private Transform levelDoorSideClampLock;
	private AudioSource levelDoorSideClampAudio;
	/// <summary>
	/// The closed positions are the clamps' positions at Start; the open positions are copied once
	/// from the "Open" marker children.
	/// </summary>
	private Vector3 closedLevelDoorSideClampPos;
	private Vector3 closedLevelDoorSideClampLockPos;
    private Vector3 openLevelDoorSideClampPos;
	private Vector3 openLevelDoorSideClampLockPos;
	[Tooltip("When this PDK happens, the clamps will automatically unlock")]
	public string LevelDoorSideClampUnlockPDK;
	/// <summary>
	/// True only when an unlock key is set and both clamp transforms are found; otherwise Update
	/// never touches the clamps.
	/// </summary>
	private bool hasLevelDoorSideClamps;

	private Transform _transform;
	private SceneManagerHelper sceneManagerHelper;
	private PlayerInventory playerInventory;
	private AudioSource sceneHandlerAudio;
	private VisualTransition visualTransition;
	private GameDataManager gameDataManager;
	private Rewired.Player replayer;
	private PlayerHelmet playerHelmet;
	/// <summary>
	/// Nothing here resets it once it turns true, so the clamps stay open and the unlock sound
	/// plays once.
	/// </summary>
	private bool levelDoorSideClampUnlocked;
	private float sideClampCounter;
	private bool isShowingPrompt;
	private bool isActivating;
	private bool isLoadingLevel;

    public void Awake()
	{
		_transform = transform;

		Transform tempPlayer = GameObject.FindWithTag("Player").transform;
        PlayerManager playerManager = (PlayerManager)tempPlayer.GetComponent(typeof(PlayerManager));

        sceneManagerHelper = playerManager.GetSceneManagerHelper();
        playerInventory = playerManager.GetPlayerInventory();
		visualTransition = playerManager.GetVisualTransition();
		playerHelmet = playerManager.GetPlayerHelmet();

		replayer = ReInput.players.GetPlayer(0);
		gameDataManager = GameDataManager.GetInstance();

        AudioManager audioManager = AudioManager.GetInstance();
        sceneHandlerAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_scenehandler");
	}

	public void Start()
	{
		if (!string.IsNullOrEmpty(LevelDoorSideClampUnlockPDK) 
				&& _transform.Find("DoorSideClamps1"))
		{
			levelDoorSideClamp = _transform.Find("DoorSideClamps1/DoorSideClamp1");
			levelDoorSideClampLock = _transform.Find("DoorSideClamps1/DoorSideClamp1Locks");

			if (levelDoorSideClamp && levelDoorSideClampLock)
			{
				hasLevelDoorSideClamps = true;
			}

			if (hasLevelDoorSideClamps)
			{
				levelDoorSideClampAudio = (AudioSource)levelDoorSideClamp.GetComponent(typeof(AudioSource));

				closedLevelDoorSideClampPos = levelDoorSideClamp.position;
				closedLevelDoorSideClampLockPos = levelDoorSideClampLock.position;

				Transform openClampPos = _transform.Find("DoorSideClamps1/DoorSideClamp1Open");
				Transform openClampLockPos = _transform.Find("DoorSideClamps1/DoorSideClamp1LocksOpen");

				openLevelDoorSideClampPos = openClampPos.position;
				openLevelDoorSideClampLockPos = openClampLockPos.position;
			}
		}
	}

	public void Update()
	{
		if (hasLevelDoorSideClamps)
		{
			HandleLevelDoorSideClamps(Time.deltaTime);

			if (levelDoorSideClampUnlocked)
			{
				// MoveTowards moves at most 0.6 units per second for the clamp and 1 unit per
				// second for the lock; for example, a clamp 1.2 units away takes 2 seconds.
				levelDoorSideClamp.position = Vector3.MoveTowards(levelDoorSideClamp.position, openLevelDoorSideClampPos, Time.deltaTime * 0.6f);
				levelDoorSideClampLock.position = Vector3.MoveTowards(levelDoorSideClampLock.position, openLevelDoorSideClampLockPos, Time.deltaTime);
			} else
			{
				levelDoorSideClamp.position = Vector3.MoveTowards(levelDoorSideClamp.position, closedLevelDoorSideClampPos, Time.deltaTime * 0.6f);
				levelDoorSideClampLock.position = Vector3.MoveTowards(levelDoorSideClampLock.position, closedLevelDoorSideClampLockPos, Time.deltaTime);
			}
		}
	}

	public void HandleLevelDoorSideClamps(float deltaTime)
	{
		// Polls player data roughly every 1.24 seconds of accumulated frame time instead of every
		// frame.
		if (sideClampCounter > 1.24f)
		{
			sideClampCounter = 0;

			if (!levelDoorSideClampUnlocked)
			{
				levelDoorSideClampUnlocked = gameDataManager.HasPlayerDataValue(LevelDoorSideClampUnlockPDK);

				if (levelDoorSideClampUnlocked)
				{
					levelDoorSideClampAudio.Play();
				}
			}
		}	

		sideClampCounter += deltaTime;
	}

	private IEnumerator ShowPrompt()
	{
		// Stops a second prompt from starting while the 4-second console text is still showing.
		isShowingPrompt = true;

		ConsoleText ct = new ConsoleText("Activate again to leave this area", "scene_handler_prompt", ConsoleTextSound.None);
		yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 4.0f));

		isShowingPrompt = false;
	}

	public IEnumerator Activate()
    {
		// Prevents multiple requests
		if (isActivating)
		{
			// `isActivating` stays true through the wait and the load, so activations during that
			// time end here.
			yield break;
		}
		isActivating = true;

		bool confirmLoad = false;

		if (!isShowingPrompt)
		{
			// Do not yield, only to be shown once per activate
			StartCoroutine(ShowPrompt());
		}

		// Need to prevent the initial request from being called infinitely
		yield return new WaitForSeconds(0.1f);

		float counter = 0f;

		// The window is about 4 seconds of summed frame time after the 0.1-second delay. Examine
		// or cancel ends it early without confirming.
		while (counter < 4f)
		{
			// Activate is checked first, so if it is pressed in the same frame as cancel, the load
			// is confirmed.
			if (replayer.GetButtonDown(ActionActivate))
			{
				confirmLoad = true;
				break;
			}

			if (replayer.GetButtonDown(ActionExamine)
                || replayer.GetButtonDown(ActionPlayerCancel)
                ) 
			{
				break;
			}

			counter += Time.deltaTime;
			yield return null;
		}
		
		// We have confirmed the load, check if it is possible
		if (confirmLoad)
		{
            bool loadLevel = true;

			// Check PDK
			if (!string.IsNullOrEmpty(RequirePlayerDataKeyName))
			{
				// When the key is missing, loadLevel is false and the scene does not load.
				if (gameDataManager.HasData(RequirePlayerDataKeyName))
				{
					// A present key's stored boolean decides, with false as the default; an absent
					// key denies.
					loadLevel = gameDataManager.GetData(RequirePlayerDataKeyName, false);
				}
				else
				{
					loadLevel = false;
				}

				if (!loadLevel)
				{
					// Play facility speaker error message
					ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(RequirePlayerDataKeyNameDeniedSound, FacilityBroadcastMessageType.Speakers));
				}
			}
			// Check: requires keycard
			else if (!RequireAccess)
			{
				loadLevel = true;
			} else
			{
				// With access required, the denied sound plays and the scene does not load.
				loadLevel = false;
				// The denied sound starts only if the source is idle, so repeated denials do not
				// restart it.
				if (!sceneHandlerAudio.isPlaying)
				{
					sceneHandlerAudio.clip = AccessDeniedSound;
					sceneHandlerAudio.Play();
				}
			}

			// Do the actual loading async
			StartCoroutine(DoLoadLevel(loadLevel));

		} else
		{
			// Only cancel or timeout resets isActivating here; a confirmed load resets it in
			// DoLoadLevel.
			isActivating = false;
		}
	}

	// We don't want to freeze the application, although it may be a really short audio clip
	public IEnumerator DoLoadLevel(bool loadLevel)
	{
		// When `loadLevel` is false, this only clears both flags so the handler can be activated
		// again.
		if (!isLoadingLevel)
		{
			isLoadingLevel = true;

			if (loadLevel)
			{
				sceneHandlerAudio.clip = LoadSceneSound;
				sceneHandlerAudio.Play();

				// The load sound plays to its end, then a 0.1-second fade to black is awaited
				// before the scene loads.
				yield return new WaitForSeconds(LoadSceneSound.length);

				yield return StartCoroutine(visualTransition.FadeOut(0.1f, true, VisualTransitionColor.Black));
				sceneManagerHelper.LoadLevel(SceneName);
			}

			isActivating = false;
			isLoadingLevel = false;
		}
	}

	public void OnDrawGizmos()
    {
        // Editor-only icon marking the handler's position in the scene view.
        Gizmos.DrawIcon(this.transform.position, "SceneHandler.png", true);
    }

} // End class
