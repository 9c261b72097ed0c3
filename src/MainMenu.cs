/*
 * Runs the game's main menu scene. Awake finds or creates the persistent input, key-binding and
 * data manager objects. Start builds the option list from the saved games, spawns an inactive
 * player and fades the menu in, and Update then reads navigation and selection from Rewired player
 * 0. Redrawing the highlight also drives the scene's doors: they open while Continue is
 * highlighted and close otherwise, and Update retries every 1.23 seconds if a door coroutine was
 * busy. Choosing an option that loads a scene runs LoadGame, which fades the menu out, darkens the
 * scene, activates the player and has its SceneManagerHelper load the level. Key input is locked
 * from Awake until the menu has faded in, and again once loading begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine.UI;

using Rewired.UI.ControlMapper;

using UnityStandardAssets.ImageEffects;

using System.Text;

[System.Serializable]
public class MainMenu : MonoBehaviour
{
	public AudioSource VolumetricLightSound;

	public Material LightDisabledMaterial;
	public Transform[] LightDisabledObjects;
	public Light[] LightDisabledLights;
	public AudioClip LightDisabledSound;

	public GameObject inputManager;

	public Transform PlayerSpawn;

	public GameObject MainMenuCanvas;

	public SceneChangeAudio HeartbeatSound;

	public Person SebastianPerson;

	public TextMeshProUGUI MenuInstructionText;

	public RawImage SplotchImage;

	public TextMeshProUGUI PatchNotes;
	/// <summary>
	/// Game-settings key checked in Start. Once it is stored, the patch notes start hidden, so a
	/// key that has not been stored yet shows them once more.
	/// </summary>
	public string PatchNotesViewedKey = "viewed_patch_notes_1";

	public Camera MainCamera;

	public Transform MainCameraOptionsDestination;

	public SceneChangeAudio MenuSelectionAudio;

	[Tooltip("Various sound effects to play in the scene")]
	public AudioSource[] SoundFX;

	public TextMeshProUGUI WatermarkText;
	public Image WatermarkImage;

	public TiltShift TiltShiftEffect;

	public Texture2D ReticuleInvisible;
	public Texture2D ReticuleVisible;

	Transform _transform;
	Transform mainCameraTransform;

	/// <summary>
	/// Toggled by typing M, I, G, O in Update. When true, every option, including the level
	/// shortcuts, is listed and navigation wraps over the whole array.
	/// </summary>
	bool testMode = false;

	public float FogFadeInDuration = 6.0f;

	AudioSource menuOptionAudio;

	MenuOption[] menuOptions;

	/// <summary>
	/// Position of the highlight in menuOptions, not in the visible list. Options hidden outside
	/// test mode still occupy slots.
	/// </summary>
	int index;

	MenuOption selectedMenuOption;

	/// <summary>
	/// False while the options tablet is shown. Up, down and select are then ignored, and the
	/// selected entry is drawn without the selection format.
	/// </summary>
	bool inMainMenu = true;

	int msgIndex = 0;
	/// <summary>
	/// Negative until first set. CheckForPlayerMessageInput sets it five seconds after Start, and
	/// left or right input stamps it with the current time.
	/// </summary>
	float lastMessageIndexChange = -1.0f;

	Resolution[] resolutions;
	Resolution selectedResolution;

	GameDataManager gameDataManager;
	Transform playerDataManager;
	RoboticVoice roboticVoice;
	Transform player;
	InputHandler inputHandler;

	ControlMapper _controlMapper;

	Rewired.Player replayer;

	Canvas easyTouchControls;

	AmplifyBloom.AmplifyBloomBase amplifyBloom;

	GameTask gameTask;

	/// <summary>
	/// Registered with the InputHandler in Start and unregistered in LoadGame just before the level
	/// loads.
	/// </summary>
	MenuControllerDetectionListener menuControllerDetectionListener = new MenuControllerDetectionListener();

	NarrativePlayerDataKeyManager narrativePlayerDataKeyManager;

	AudioManager audioManager;

	VolumetricFogAndMist.VolumetricFog volumetricFog;
	HxVolumetricCamera volumetricCamera;

	AudioSource controllerBackgroundMusic;

	// Options
	List<int> gameSaveIndexes;

	MenuState menuState = MenuState.Main;

	/// <summary>
	/// Set by each door coroutine while it runs and cleared when any of them ends. While it is set,
	/// a change of highlight starts no new door move, and the periodic check in Update tries again
	/// later.
	/// </summary>
	bool isDoorBusy = false;

	/// <summary>
	/// True while Continue is highlighted. A running OpenDoor stops as soon as this turns false,
	/// and a running CloseDoor stops as soon as it turns true.
	/// </summary>
	bool isContinuing = false;
	/// <summary>
	/// Which way the last door coroutine went. Update compares it with isContinuing to decide
	/// whether the doors still need opening or closing.
	/// </summary>
	bool areDoorsClosed = false;


	// Tablet
	public Transform IntroductionTablet;
	ComputerInterface tabletComputerInterface;

	public Transform IntroductionTabletDestination;
	public Transform GameStartCameraDestination;
	public Transform GameContinueCameraDestination;

	public Transform[] DisableTransformsOnLoad;


	public TextMeshProUGUI MenuText;
	public Image MenuBackground;
	public Image MenuOrangeBar;

	public ParticleSystem AmbientParticles;
	public AudioSource NewGameIntroductionSoundBackground;
	public AudioSource[] NewGameIntroductionSounds;

	public string[] NewGameIntroductionSubtitles;
	public TextMeshProUGUI SubtitleText;

	public Transform PlayerCameraScreenBlock;

	DeluxeTonemapper cameraTonemapping;

	public Transform GameDataMgr;
	public Transform PlayerDataMgr;
	public Transform RewiredInputMgr;
	public Transform ControlMapperObj;

	public AudioClip MenuOptionSound;
	public AudioClip MessageNavigationSound;

	public Transform CyririxSplashScreen;
	public AudioSource CyririxSplashScreenAudio;

	public FillViewport SplashViewport;

	public float CyririxSplashEndHeight = 1.8f;
	public float CyririxSplashIntensityModifier = 5.0f;
	public float ShakeAmount = 0.010f;

	Renderer cyririxSplashScreenRenderer;
	public float EmissionGainEnd = 4.0f;
	public float NormalEnd = 200.0f;
	public Vector3 CyririxSplashScreenLocalEnd = new Vector3(0, 1, 0);

	public Material CyririxSplashMaterial;

	/// <summary>
	/// Seconds since the last door check in Update. It resets to zero each time it passes 1.23.
	/// </summary>
	float doorCounter = 0;

	public Transform MenuCamera;
	public MainMenuDoor[] MainMenuDoors;
	public AudioSource OpenDoorAudio;

	/// <summary>
	/// Progress through the M, I, G, O sequence. Pressing M always restarts at 1, a key out of
	/// order leaves the count unchanged, and reaching 4 toggles testMode.
	/// </summary>
	int testModeKeyCounter = 0;

	bool isControlMapperOpen;
	/// <summary>
	/// Prevents a second HandleControlMapperOpen from starting during its 0.1 second delay.
	/// </summary>
	bool isOpeningControlMapper;

	bool showTablet;

	Vector3 initialMissionParametersPosition;

	bool isPrologueTextFadingIn;

	/// <summary>
	/// Blocks menu navigation and selection in Update. It is set in Awake, cleared only after
	/// Start's fade-in completes, and set again in LoadGame.
	/// </summary>
	bool lockKeyInput = false;

	/// <summary>
	/// Runs before Start and prepares what Start relies on: the door rest poses, the camera effect
	/// components, the audio source for menu sounds and the persistent managers.
	/// </summary>
	public void Awake()
	{		
		lockKeyInput = true;

		_transform = this.transform;

		// Captures each door's rest pose so that CloseDoor can return it there later.
		for (int i = 0; i < MainMenuDoors.Length; i++)
		{
			MainMenuDoors[i].doorDefaultPosition = MainMenuDoors[i].door.position;
			MainMenuDoors[i].doorDefaultRotation = MainMenuDoors[i].door.rotation;
		}

		mainCameraTransform = (Transform)MainCamera.GetComponent(typeof(Transform));

		amplifyBloom = (AmplifyBloom.AmplifyBloomBase)mainCameraTransform.GetComponent(typeof(AmplifyBloom.AmplifyBloomBase));

		cameraTonemapping = (DeluxeTonemapper)MainCamera.GetComponent(typeof(DeluxeTonemapper));
		volumetricFog = (VolumetricFogAndMist.VolumetricFog)MainCamera.GetComponent(typeof(VolumetricFogAndMist.VolumetricFog));
		// The fog starts invisible, and ShowFog, started from Start, eases its alpha up to 0.51.
		volumetricFog.alpha = 0;

		// With tonemapping active, a black tint starts the view dark, and DoStart later fades it
		// to white.
		if (cameraTonemapping && cameraTonemapping.enabled)
			cameraTonemapping.m_Tint = Color.black;

		tabletComputerInterface = (ComputerInterface)IntroductionTablet.GetComponent(typeof(ComputerInterface));
		tabletComputerInterface.SetPerson(SebastianPerson);

		volumetricCamera = (HxVolumetricCamera)MainCamera.transform.GetComponent(typeof(HxVolumetricCamera));

		// A value of -1 lets Unity use the platform's default frame rate.
		Application.targetFrameRate = -1;
		
		cyririxSplashScreenRenderer = (Renderer)CyririxSplashScreen.GetComponent(typeof(Renderer));

		CyririxSplashScreen.gameObject.SetActive(false);
		cyririxSplashScreenRenderer.enabled = false;

		// Added at runtime and shared by navigation and selection sounds. Its clip is swapped
		// between MenuOptionSound and MessageNavigationSound before each Play.
		menuOptionAudio = (AudioSource)_transform.gameObject.AddComponent(typeof(AudioSource));

		menuOptionAudio.minDistance = 5.0f;

		menuOptionAudio.clip = MenuOptionSound;
		menuOptionAudio.playOnAwake = false;

		GameObject rewiredInputManagerObj = GameObject.FindWithTag("RewiredInputManager");

		InputManager rewiredInputManager = null;

		// The input manager is instantiated only when no object with the RewiredInputManager tag
		// exists. Otherwise rewiredInputManager stays null.
		if (!rewiredInputManagerObj)
		{
			Transform rewiredInputManagerInstance = (Transform)Instantiate(RewiredInputMgr);
			rewiredInputManager = (InputManager)rewiredInputManagerInstance.GetComponent(typeof(InputManager));
		}

		GameObject controlMapperObj = GameObject.Find("ControlMapper");

		// Control mapper

		if (!controlMapperObj)
		{
			Transform controlMapperInstance = (Transform)Instantiate(ControlMapperObj);
			_controlMapper = (ControlMapper)controlMapperInstance.GetComponent(typeof(ControlMapper));
			// A newly created control mapper gets the input manager created above, which is null
			// when one already existed.
			_controlMapper.rewiredInputManager = rewiredInputManager;
		}
		else
			_controlMapper = (ControlMapper)controlMapperObj.GetComponent(typeof(ControlMapper));

		// Player/Game Data Manager

		if (!GameObject.FindWithTag("GameDataManager"))
		{
			// Runs only when no GameDataManager-tagged object exists. Otherwise this block is
			// skipped and gameDataManager, gameTask, playerDataManager and
			// narrativePlayerDataKeyManager are not assigned here. Both created managers survive
			// scene loads.
			Transform gameDataMgrInstance = (Transform)Instantiate(GameDataMgr);

			gameDataMgrInstance.gameObject.name = "GameDataManager (MainMenu)";

			gameDataManager = (GameDataManager)gameDataMgrInstance.GetComponent(typeof(GameDataManager));

			// Fades a full-screen black image to transparent over 4 seconds, revealing the scene
			// from black.
			Image fsColorImage = (Image)gameDataManager.transform.Find("Canvas/FullScreenColorImage").GetComponent(typeof(Image));

			Color colorTransparent = Color.black;
			colorTransparent.a = 0;

			StartCoroutine(UIUtility.ChangeColor(fsColorImage, Color.black, colorTransparent, 4.0f));

			gameTask = (GameTask)gameDataManager.GetTransform().GetComponent(typeof(GameTask));

			DontDestroyOnLoad(gameDataMgrInstance);

			playerDataManager = (Transform)Instantiate(PlayerDataMgr);

			narrativePlayerDataKeyManager = (NarrativePlayerDataKeyManager)playerDataManager.GetComponent(typeof(NarrativePlayerDataKeyManager));

			DontDestroyOnLoad(playerDataManager);
		}

		// Rewired player 0 is the source of every button read in Update.
		replayer = ReInput.players.GetPlayer(0);
	}

	/// <summary>
	/// Eases the fog alpha from 0 to 0.51 over FogFadeInDuration seconds. With the default 6
	/// seconds, at 3 seconds t = 0.5 eases to 0.5 and the alpha is 0.255; at 1.5 seconds t = 0.25
	/// eases to about 0.10.
	/// </summary>
	public IEnumerator ShowFog()
	{
		float duration = FogFadeInDuration;

		float startTime = Time.time;
		float timeDiff = Time.time - startTime;

		float amount = 0;

		float start = 0;
		float end = 0.51f;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;

			amount = timeDiff / duration;

			// Smootherstep curve 6t^5 − 15t^4 + 10t^3, which has zero slope at both ends, so the
			// change starts and stops gently.
			amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);

			// Mathf.Lerp clamps its factor, so the final frame, where timeDiff can exceed
			// duration, still lands exactly on 0.51.
			volumetricFog.alpha = Mathf.Lerp(start, end, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Runs as a coroutine so it can wait for FadeInMenu before unlocking key input. It uses the
	/// managers found or created in Awake.
	/// </summary>
	public IEnumerator Start()
	{
		SubtitleText.enabled = false;

		if (PatchNotes)
		{
			// The notes are shown only on a launch where the key is missing. The key is written
			// immediately, so later launches hide them.
			if (!gameDataManager.HasGameSettings(PatchNotesViewedKey))
			{
				PatchNotes.enabled = true;
				
				gameDataManager.SetGameSettings(PatchNotesViewedKey, "true");
			}
			else
				PatchNotes.enabled = false;
		}
		
		StartCoroutine(ShowFog());

		FadeInMenuElements();

		audioManager = AudioManager.GetInstance();

		GameObject coBackground = GameObject.Find("ControllerBackgroundMusic");
		if (coBackground)
			controllerBackgroundMusic = (AudioSource)coBackground.GetComponent(typeof(AudioSource));

		GameObject easyTouchObj = GameObject.Find("EasyTouchControlsCanvas");
		if (easyTouchObj)
		{
			if (!easyTouchControls)
			{
				easyTouchControls = (Canvas)easyTouchObj.GetComponent(typeof(Canvas));
			}
		}

		// Takes the first listed resolution as the selection. With none listed, the game is forced
		// to full screen.
		resolutions = InputDetection.Resolutions;
		if (resolutions != null && resolutions.Length > 0)
			selectedResolution = resolutions[0];
		else
			Screen.fullScreen = true;

		// Sorted ascending so that the last element is the highest save index, which Continue,
		// Previous and LoadNewGame all build on.
		gameSaveIndexes = gameDataManager.GetSaveIndexes();
		gameSaveIndexes.Sort();

		// With no saves the list has 16 entries starting at Begin. Any save adds Continue, and a
		// previous save for the highest index also adds Previous. The entries after Exit are level
		// shortcuts, listed only in test mode.
		if (gameSaveIndexes.Count > 0)
		{
			if(gameDataManager.HasPreviousSave(gameSaveIndexes[gameSaveIndexes.Count - 1]))
				menuOptions = new MenuOption[18] { MenuOption.Continue, MenuOption.Previous, MenuOption.Begin, MenuOption.Options, MenuOption.ControlMapper, MenuOption.Exit, MenuOption.Hibernation, MenuOption.LandingSite, MenuOption.Bioreserve1, MenuOption.Storage2, MenuOption.CaveSmall, MenuOption.Canyon, MenuOption.Storage1, MenuOption.CaveMain, MenuOption.Lab1, MenuOption.Cyririx_Facility, MenuOption.Credits, MenuOption.Dream };
			else
				menuOptions = new MenuOption[17] { MenuOption.Continue, MenuOption.Begin, MenuOption.Options, MenuOption.ControlMapper, MenuOption.Exit, MenuOption.Hibernation, MenuOption.LandingSite, MenuOption.Bioreserve1, MenuOption.Storage2, MenuOption.CaveSmall, MenuOption.Canyon, MenuOption.Storage1, MenuOption.CaveMain, MenuOption.Lab1, MenuOption.Cyririx_Facility, MenuOption.Credits, MenuOption.Dream };
		}
		else
			menuOptions = new MenuOption[16] { MenuOption.Begin, MenuOption.Options, MenuOption.ControlMapper, MenuOption.Exit, MenuOption.Hibernation, MenuOption.LandingSite, MenuOption.Bioreserve1, MenuOption.Storage2, MenuOption.CaveSmall, MenuOption.Canyon, MenuOption.Storage1, MenuOption.CaveMain, MenuOption.Lab1, MenuOption.Cyririx_Facility, MenuOption.Credits, MenuOption.Dream };

		// Draws the initial highlight at index 0, which also sets the door direction from that
		// option.
		HandleMenuTextUpdate();

		CyririxSplashScreenAudio.volume = 1;
		CyririxSplashScreenAudio.pitch = 1;

		StartCoroutine(DoStart());

		audioManager.Unfilter(LowPassFilterLayer.Default);
		audioManager.Unfilter(LowPassFilterLayer.Ambient);

		// Updating for localization just in case we switch local after the main menu loads

		StartCoroutine(UpdateForLocalization());

		// Load the player...
		roboticVoice = (RoboticVoice)playerDataManager.GetComponent(typeof(RoboticVoice));
		// Both components are initialised by direct DoAwake calls before the player is spawned.
		ResourceManager resourceManager = (ResourceManager)playerDataManager.GetComponent(typeof(ResourceManager));
		roboticVoice.DoAwake();
		resourceManager.DoAwake();

		GameObject playerObj = null;

		// Windows editor and player builds load the PC prefab, and every other platform loads the
		// Mac prefab.
		if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer)
			playerObj = (GameObject)Resources.Load("Player Mac", typeof(GameObject));
		else
			playerObj = (GameObject)Resources.Load("Player PC", typeof(GameObject));

		// The player is spawned now, kept across scene loads and left inactive. LoadGame activates
		// it when an option is chosen.
		player = (Transform)Instantiate(playerObj.transform, PlayerSpawn.position, PlayerSpawn.rotation);
		narrativePlayerDataKeyManager.RefreshPlayer(player);

		DontDestroyOnLoad(player);

		player.gameObject.SetActive(false);

		// Start listening for controller input detection to switch between keyboard/mouse and touchpad. We must have this setup first so localization of those messaging happens correctly

		menuControllerDetectionListener.mainMenu = this;

		inputHandler = (InputHandler)GameObject.FindWithTag("RewiredInputManager").GetComponent(typeof(InputHandler));
		inputHandler.AddControllerDetectionListener(menuControllerDetectionListener);

		// Only stamps lastMessageIndexChange, after a five-second delay.
		StartCoroutine(CheckForPlayerMessageInput()); // Don't call it too soon
		
		// Key input stays locked until the 2.5 second menu fade-in has finished.
		yield return StartCoroutine(FadeInMenu());

		lockKeyInput = false;
	}

	/// <summary>
	/// Fades the menu backdrop, orange bar, splotch and texts from transparent to their current
	/// colours over 2.5 seconds, each in its own coroutine, and returns after that time.
	/// </summary>
	public IEnumerator FadeInMenu()
	{
		float duration = 2.5f;

		Color barBackgroundColor = MenuOrangeBar.color;
		Color backgroundColor = MenuBackground.color;

		Color barBackgroundTransparent = barBackgroundColor;
		barBackgroundTransparent.a = 0;

		Color backgroundTransparent = backgroundColor;
		backgroundTransparent.a = 0;


		Color splotchColor = SplotchImage.color;
		Color splotchTransparent = splotchColor;
		splotchTransparent.a = 0;

		StartCoroutine(UIUtility.ChangeColor(MenuBackground, backgroundTransparent, backgroundColor, duration));
		StartCoroutine(UIUtility.ChangeColor(MenuOrangeBar, barBackgroundTransparent, barBackgroundColor, duration));
		StartCoroutine(UIUtility.ChangeColor(SplotchImage, splotchTransparent, splotchColor, duration));

		Color menuTextColor = MenuText.color;
		Color transparent = menuTextColor;
		transparent.a = 0;

		if(PatchNotes)
			StartCoroutine(UIUtility.ChangeColor(PatchNotes, transparent, menuTextColor, duration));

		StartCoroutine(UIUtility.ChangeColor(MenuText, transparent, menuTextColor, duration));
		StartCoroutine(UIUtility.ChangeColor(MenuInstructionText, transparent, menuTextColor, duration));

		yield return null;

		MainMenuCanvas.gameObject.SetActive(true);

		// Waiting the full duration makes Start's yield last until the fades are done.
		yield return new WaitForSeconds(duration);
	}

	/// <summary>
	/// Reverses FadeInMenu over 2.5 seconds and returns when the instruction text fade ends, which
	/// LoadGame waits on. Choosing Continue also fades the master volume over 0.5 seconds in
	/// parallel.
	/// </summary>
	public IEnumerator FadeOutMenu(MenuOption menuOption)
	{
		if (menuOption == MenuOption.Continue)
			StartCoroutine(audioManager.FadeOutMasterVolume(0.5f));

		Color barBackgroundColor = MenuOrangeBar.color;
		Color backgroundColor = MenuBackground.color;

		Color barBackgroundTransparent = barBackgroundColor;
		barBackgroundTransparent.a = 0;

		Color backgroundTransparent = backgroundColor;
		backgroundTransparent.a = 0;


		Color splotchColor = SplotchImage.color;
		Color splotchTransparent = splotchColor;
		splotchTransparent.a = 0;

		StartCoroutine(UIUtility.ChangeColor(MenuBackground, backgroundColor, backgroundTransparent, 2.5f));
		StartCoroutine(UIUtility.ChangeColor(MenuOrangeBar, barBackgroundColor, barBackgroundTransparent, 2.5f));
		StartCoroutine(UIUtility.ChangeColor(SplotchImage, splotchColor, splotchTransparent, 2.5f));

		Color menuTextColor = MenuText.color;
		Color transparent = menuTextColor;
		transparent.a = 0;

		if (PatchNotes)
			StartCoroutine(UIUtility.ChangeColor(PatchNotes, menuTextColor, transparent, 2.5f));

		StartCoroutine(UIUtility.ChangeColor(MenuText, menuTextColor, transparent, 2.5f));
		yield return StartCoroutine(UIUtility.ChangeColor(MenuInstructionText, menuTextColor, transparent, 2.5f));
	}

	/// <summary>
	/// Waits 0.1 seconds, then rebuilds the instruction text and asks the TextManager on the game
	/// data manager to relocalize static text.
	/// </summary>
	public IEnumerator UpdateForLocalization()
	{
		yield return new WaitForSeconds(0.1f);

		UpdateInstructionText();

		// Localize our static text since it is a comp

		TextManager textManager = (TextManager)gameDataManager.transform.GetComponent(typeof(TextManager));
		textManager.UpdateTextForLocalization();
	}

	/// <summary>
	/// Builds the hint under the menu: an orange description of the selected option, then
	/// navigation and select prompts. Any option other than the five named ones is described as a
	/// level test.
	/// </summary>
	public void UpdateInstructionText()
	{
		StringBuilder sb = new StringBuilder();

		sb.Append("<size=80%><color=orange>");

		if (selectedMenuOption == MenuOption.Begin)
			sb.Append("Start a new game.");
		else if (selectedMenuOption == MenuOption.Continue)
			sb.Append("Continue from last save.");
		else if (selectedMenuOption == MenuOption.Previous)
			sb.Append("Continue from previous save.");
		else if (selectedMenuOption == MenuOption.Options)
			sb.Append("View in-game options.");
		else if (selectedMenuOption == MenuOption.Exit)
			sb.Append("Exit the game.");
		else
			sb.Append("Test the selected level.");

		sb.Append("</color></size>\n\n");

		// A keyboard shows the two vertical keys, and any other controller shows the left stick's
		// vertical axis.
		if (InputHandler.GetControllerType() == ControllerType.Keyboard)
		{
			sb.Append(InputHandler.GetInputTypeDescription((int)StandardInputManagerKeys.VerticalMinus));
			sb.Append(InputHandler.GetInputTypeDescription((int)StandardInputManagerKeys.VerticalPlus)); 
		}
		else
			sb.Append(InputHandler.GetInputTypeDescription((int)StandardInputManagerKeys.LeftStickY));

		sb.Append(" Navigate\n");

		sb.Append(InputHandler.GetInputTypeDescription((int)StandardInputManagerKeys.Action1));
		sb.Append(" Choose Option\n");

		MenuInstructionText.text = sb.ToString();
	}

	/// <summary>
	/// Fades the tint from black to white when tonemapping is active, then waits half a second.
	/// </summary>
	public IEnumerator DoStart()
	{
		if (cameraTonemapping && cameraTonemapping.enabled)
			yield return StartCoroutine(IncreaseTonemapping());

		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Eases the tonemapper tint from its current value to white over 3 seconds on the smootherstep
	/// curve, then assigns white so the end value is exact.
	/// </summary>
	public IEnumerator IncreaseTonemapping()
	{
		float startTime = Time.time;

		float timeDiff = Time.time - startTime;

		float amount = 0;
		float duration = 3.0f;

		float vol = 0;

		Color exp = cameraTonemapping.m_Tint;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;

			amount = timeDiff / duration;

			amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);

			cameraTonemapping.m_Tint = Color.Lerp(exp, Color.white, amount);

			yield return null;
		}

		cameraTonemapping.m_Tint = Color.white;
	}


	/// <summary>
	/// Eases the tint toward black in the same way, but over only 0.01 seconds, so it reaches black
	/// within a frame or two. LoadGame waits on it after the lights are switched off.
	/// </summary>
	public IEnumerator DecreaseTonemapping()
	{
		float startTime = Time.time;

		float timeDiff = Time.time - startTime;

		float amount = 0;
		float duration = 0.01f;

		float vol = 1.0f;

		Color exp = cameraTonemapping.m_Tint;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;

			amount = timeDiff / duration;

			amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);

			cameraTonemapping.m_Tint = Color.Lerp(exp, Color.black, amount);

			yield return null;
		}

		cameraTonemapping.m_Tint = Color.black;
	}



	public IEnumerator CheckForPlayerMessageInput()
	{
		yield return new WaitForSeconds(5.0f); // wait for the fog to initialize

		if (lastMessageIndexChange < 0)
			lastMessageIndexChange = Time.time;
	}

	/// <summary>
	/// Maps options to display labels. Options without a special label, such as most level
	/// shortcuts, show their enum name.
	/// </summary>
	public string GetMenuOptionText(MenuOption mo)
	{
		if (mo == MenuOption.Begin)
			return "Begin Journey";
		else if (mo == MenuOption.Previous)
			return "Load Previous Save";
		else if (mo == MenuOption.Continue)
			return "Load Save";
		else if (mo == MenuOption.Exit)
			return "Exit Game";
		else if (mo == MenuOption.Cyririx_Facility)
			return "Cyririx Facility";
		else if (mo == MenuOption.ControlMapper)
			return "Key Binding";

		return mo.ToString();
	}

	/// <summary>
	/// Decides whether an option is listed. In test mode every option is listed; otherwise only
	/// Continue, Begin, Options, ControlMapper, Previous and Exit are. Unlisted options still
	/// occupy slots in menuOptions.
	/// </summary>
	bool DoIncludeMenuOption(MenuOption option)
	{
		return	(testMode ||
				 option == MenuOption.Continue ||
				 option == MenuOption.Begin ||
				 option == MenuOption.Options ||
				 option == MenuOption.ControlMapper ||
				 option == MenuOption.Previous ||
				 option == MenuOption.Exit);
	}

	/// <summary>
	/// Rebuilds the menu text from index, records selectedMenuOption and refreshes the instruction
	/// text. It also drives the doors: highlighting Continue sets isContinuing and opens every
	/// door, and any other option clears it and closes them, unless a door coroutine is still
	/// running.
	/// </summary>
	public void HandleMenuTextUpdate()
	{
		MenuText.text = string.Empty;

		// for all menu items, check if current index, if so add '>'...

		StringBuilder sb = new StringBuilder();

		for (int i = 0; i < menuOptions.Length; i++)
		{
			if (i == index)
			{
				selectedMenuOption = menuOptions[i];

				if (DoIncludeMenuOption(menuOptions[i]))
				{
					// Outside the main menu the selected entry is written plainly, without the
					// selection format.
					if (inMainMenu)
						sb.Append(StringUtility.FormatSelected(GetMenuOptionText(menuOptions[i]), true, 8));
					else
					{
						sb.Append(GetMenuOptionText(menuOptions[i]));
						sb.Append("\n");
					}
				}

				if (selectedMenuOption == MenuOption.Continue)
				{
					isContinuing = true;

					// While a door is busy no new coroutine starts here. The running one reacts to
					// isContinuing, and Update's periodic check catches up.
					if (!isDoorBusy)
					{
						for (int j = 0; j < MainMenuDoors.Length; j++)
							StartCoroutine(OpenDoor(MainMenuDoors[j]));
					}
				}
				else
				{
					isContinuing = false;

					if (!isDoorBusy)
					{
						for (int j = 0; j < MainMenuDoors.Length; j++)
							StartCoroutine(CloseDoor(MainMenuDoors[j]));
					}
				}
			}
			else
			{
				if (DoIncludeMenuOption(menuOptions[i]))
				{
					sb.Append(StringUtility.FormatUnselected(GetMenuOptionText(menuOptions[i]), 8));
					sb.Append("\n");
				}
			}
		}

		MenuText.text = sb.ToString();

		UpdateInstructionText();
	}

	/// <summary>
	/// Treats two points as equal when each axis matches after rounding to one decimal or, failing
	/// that, to a whole number. For example, 1.04 and 1.06 round to 1.0 and 1.1, but both round to
	/// 1, so they count as close; 1.4 and 1.6 round to 1 and 2, so they do not.
	/// </summary>
	public bool IsCloseEnough(Vector3 v1, Vector3 v2)
	{
		bool isCloseX = System.Math.Round(v1.x, 1) == System.Math.Round(v2.x, 1);
		bool isCloseY = System.Math.Round(v1.y, 1) == System.Math.Round(v2.y, 1);
		bool isCloseZ = System.Math.Round(v1.z, 1) == System.Math.Round(v2.z, 1);

		if (!isCloseX)
			isCloseX = System.Math.Round(v1.x) == System.Math.Round(v2.x);
		if (!isCloseY)
			isCloseY = System.Math.Round(v1.y) == System.Math.Round(v2.y);
		if (!isCloseZ)
			isCloseZ = System.Math.Round(v1.z) == System.Math.Round(v2.z);

		return isCloseX && isCloseY && isCloseZ;
	}

	/// <summary>
	/// Eases one door from its current pose to its open marker over the length of the door sound,
	/// so the motion and the audio end together. It stops early and silences the sound once
	/// Continue is no longer highlighted. Either way it clears isDoorBusy and sets areDoorsClosed
	/// to false.
	/// </summary>
	public IEnumerator OpenDoor(MainMenuDoor mmd)
	{
		isDoorBusy = true;

		float duration = OpenDoorAudio.clip.length;

		float startTime = Time.time;
		float timeDiff = Time.time - startTime;

		float amount = 0;

		Vector3 start = mmd.door.position;
		Vector3 end = mmd.doorOpenPosition.position;

		// The sound starts only when the door actually has to move and the source is not already
		// playing. All doors share this one source, so the sound starts once.
		if (!IsCloseEnough(start, end))
		{
			if (!OpenDoorAudio.isPlaying)
				OpenDoorAudio.Play();
		}

		Quaternion startRot = mmd.door.rotation;
		Quaternion endRot = mmd.doorOpenPosition.rotation;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;

			amount = timeDiff / duration;

			amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);

			mmd.door.position = Vector3.Lerp(start, end, amount);
			mmd.door.rotation = Quaternion.Lerp(startRot, endRot, amount);

			// Checked after the pose update, so an aborted door keeps the partial pose it reached.
			if (!isContinuing)
			{
				OpenDoorAudio.Stop();
				break;
			}

			yield return null;
		}

		isDoorBusy = false;
		areDoorsClosed = false;
	}

	/// <summary>
	/// Mirrors OpenDoor, moving toward the rest pose saved in Awake and aborting once Continue is
	/// highlighted again. It sets areDoorsClosed when it ends, whether it finished or was cut
	/// short.
	/// </summary>
	public IEnumerator CloseDoor(MainMenuDoor mmd)
	{
		isDoorBusy = true;

		float duration = OpenDoorAudio.clip.length;

		float startTime = Time.time;
		float timeDiff = Time.time - startTime;

		float amount = 0;

		Vector3 start = mmd.door.position;
		Vector3 end = mmd.doorDefaultPosition;

		if (!IsCloseEnough(start, end))
		{
			if (!OpenDoorAudio.isPlaying)
				OpenDoorAudio.Play();
		}

		Quaternion startRot = mmd.door.rotation;
		Quaternion endRot = mmd.doorDefaultRotation;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;

			amount = timeDiff / duration;

			amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);

			mmd.door.position = Vector3.Lerp(start, end, amount);
			mmd.door.rotation = Quaternion.Lerp(startRot, endRot, amount);

			if (isContinuing)
			{
				OpenDoorAudio.Stop();
				break;
			}

			yield return null;
		}

		isDoorBusy = false;
		areDoorsClosed = true;
	}

	/// <summary>
	/// Used at the moment of choosing. It draws the same list with the chosen entry tinted orange,
	/// and touches neither the doors nor the instruction text.
	/// </summary>
	public void HandleMenuTextSelectUpdate()
	{
		MenuText.text = string.Empty;

		// for all menu items, check if current index, if so add '>'...

		StringBuilder sb = new StringBuilder();

		for (int i = 0; i < menuOptions.Length; i++)
		{
			if (i == index)
			{
				selectedMenuOption = menuOptions[i];

				if (DoIncludeMenuOption(menuOptions[i]))
				{
					if (inMainMenu)
						sb.Append("<color=orange>" + StringUtility.FormatSelected(GetMenuOptionText(menuOptions[i]), true, 8) + "</color>");
					else
					{
						sb.Append(GetMenuOptionText(menuOptions[i]));
						sb.Append("\n");
					}
				}
			}
			else
			{
				if (DoIncludeMenuOption(menuOptions[i]))
				{
					sb.Append(StringUtility.FormatUnselected(GetMenuOptionText(menuOptions[i]), 8));
					sb.Append("\n");
				}
			}
		}

		MenuText.text = sb.ToString();
	}

	public bool IsCurrentResolution(Resolution res)
	{
		return (res.width == Screen.width && res.height == Screen.height);
	}

	/// <summary>
	/// Linear search that returns the first slot holding the option, or -1 when it is absent. Every
	/// list built in Start contains Exit.
	/// </summary>
	int FindMenuOptionIndex(MenuOption mo)
	{
		for (int i = 0; i < menuOptions.Length; i++)
			if (menuOptions[i] == mo)
				return i;

		return -1;
	}

	public void Update()
	{
		// The mapper's open state is read each frame so that the cursor handling and the input
		// gating below follow it.
		isControlMapperOpen = _controlMapper.isOpen;

		// An open key-binding window gets a free, visible cursor, and Escape or the Rewired Cancel
		// button closes it and sets the invisible reticule. While the window is closed, the cursor
		// is hidden and locked.
		if (isControlMapperOpen)
		{
			if (!Cursor.visible)
			{
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}

			if (UnityEngine.Input.GetKeyDown(KeyCode.Escape) || replayer.GetButtonDown((int)StandardInputManagerKeys.Cancel))
			{
				_controlMapper.Close(true);
				Cursor.SetCursor(ReticuleInvisible, Vector2.zero, CursorMode.Auto);
			}
		}
		else if(Cursor.visible)
		{
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
		}

		// Door anim

		if (doorCounter > 1.23f)
		{
			// Every 1.23 seconds the doors are brought into line with the highlight, covering
			// highlight changes made while a door coroutine was busy.
			doorCounter = 0;

			if (areDoorsClosed)
			{
				if (isContinuing && !isDoorBusy)
				{
					for (int j = 0; j < MainMenuDoors.Length; j++)
						StartCoroutine(OpenDoor(MainMenuDoors[j]));
				}
			}
			else
			{
				if (!isContinuing && !isDoorBusy)
				{
					for (int j = 0; j < MainMenuDoors.Length; j++)
						StartCoroutine(CloseDoor(MainMenuDoors[j]));
				}
			}
		}

		doorCounter += Time.deltaTime;

		// ------

		if(UnityEngine.Input.GetKeyDown(KeyCode.M))
		{
			testModeKeyCounter = 1;
		}
		else if(UnityEngine.Input.GetKeyDown(KeyCode.I))
		{
			if (testModeKeyCounter == 1)
				testModeKeyCounter = 2;
		}
		else if(UnityEngine.Input.GetKeyDown(KeyCode.G))
		{
			if (testModeKeyCounter == 2)
				testModeKeyCounter = 3;
		}	
		else if(UnityEngine.Input.GetKeyDown(KeyCode.O) && testModeKeyCounter == 3)
		{
			testModeKeyCounter = 4;
		}

		// Completing the sequence resets it, flips test mode, copies the mode into
		// PlayerManager.IsEditor and redraws the list so the level shortcuts appear or disappear.
		if(testModeKeyCounter == 4)
		{
			testModeKeyCounter = 0;

			testMode = !testMode;

			if (testMode)
				PlayerManager.IsEditor = true;
			else
				PlayerManager.IsEditor = false;

			DebugLogging.Log("MainMenu: setting test mode " + testMode, DebugLevel.Verbose);

			HandleMenuTextUpdate();
		}

		if(UnityEngine.Input.GetKeyDown(KeyCode.F12))
			PlayerCamera.CaptureScreenshot();

		// Menu input is ignored while locked or while the key-binding window is open.
		if (!lockKeyInput && !isControlMapperOpen)
		{
			bool wasLeftKeyDown = false;
			bool wasRightKeyDown = false;

			bool wasUpKeyDown = false;
			bool wasDownKeyDown = false;

			// A keyboard reads the four direction buttons. Other controllers read the left stick
			// axes, where the negative direction of Y means down.
			if (InputHandler.GetControllerType() == ControllerType.Keyboard)
			{
				wasUpKeyDown = replayer.GetButtonDown((int)StandardInputManagerKeys.VerticalMinus);
				wasDownKeyDown = replayer.GetButtonDown((int)StandardInputManagerKeys.VerticalPlus);

				wasLeftKeyDown = replayer.GetButtonDown((int)StandardInputManagerKeys.HorizontalMinus);
				wasRightKeyDown = replayer.GetButtonDown((int)StandardInputManagerKeys.HorizontalPlus);
			}
			else
			{
				wasLeftKeyDown = replayer.GetNegativeButtonDown((int)StandardInputManagerKeys.LeftStickX);
				wasRightKeyDown = replayer.GetButtonDown((int)StandardInputManagerKeys.LeftStickX);
				wasUpKeyDown = replayer.GetButtonDown((int)StandardInputManagerKeys.LeftStickY);
				wasDownKeyDown = replayer.GetNegativeButtonDown((int)StandardInputManagerKeys.LeftStickY);
			}

			// Left and right only play the navigation sound and stamp lastMessageIndexChange; they
			// do not move the highlight.
			if (wasLeftKeyDown)
			{
				lastMessageIndexChange = Time.time;

				menuOptionAudio.clip = MessageNavigationSound;
				menuOptionAudio.Play();
			}
			else if (wasRightKeyDown)
			{
				lastMessageIndexChange = Time.time;

				menuOptionAudio.clip = MessageNavigationSound;
				menuOptionAudio.Play();
			}
			else if (wasUpKeyDown)
			{
				// Up Arrow/W

				if (inMainMenu)
				{
					index--;

					// Moving up past the top goes to the last slot in test mode and otherwise to
					// Exit, the last listed option. With no saves, Exit is at index 3.
					if (index < 0)
					{
						// If test mode, start at the end

						if (testMode)
							index = menuOptions.Length - 1;
						else
							index = FindMenuOptionIndex(MenuOption.Exit);
					}

					menuOptionAudio.clip = MenuOptionSound;
					menuOptionAudio.Play();

					HandleMenuTextUpdate();
				}
			}
			else if (wasDownKeyDown)
			{
				// Down Arrow/S

				if (inMainMenu)
				{
					index++;

					// Test mode wraps past the end of the array. Otherwise landing on Hibernation,
					// the first unlisted slot, wraps to 0. With no saves, down from Exit at 3 goes
					// to Hibernation at 4 and then back to 0.
					if (testMode)
					{
						if (index > menuOptions.Length - 1)
							index = 0;
					}
					else
					{
						if (menuOptions[index] == MenuOption.Hibernation)
							index = 0;
					}


					menuOptionAudio.clip = MenuOptionSound;
					menuOptionAudio.Play();

					HandleMenuTextUpdate();
				}
			}

			// Handle select

			if (replayer.GetButtonDown((int)StandardInputManagerKeys.Action1))
			{
				// We don't need to handle continue. That is for the tablet page we are reading and want to continue from
				if (inMainMenu)
				{
					// The list is redrawn with the choice tinted before the choice is acted on.
					HandleMenuTextSelectUpdate();

					// Plays whichever clip the shared source last held.
					menuOptionAudio.Play();

					if(selectedMenuOption == MenuOption.Begin)
					{
						LoadNewGame();
					}
					else if (selectedMenuOption == MenuOption.Continue)
						ContinueGame();
					else if (selectedMenuOption == MenuOption.Previous)
						PreviousGame();
					else if (selectedMenuOption == MenuOption.Options)
						EnableOptionsMenu();
					else if (selectedMenuOption == MenuOption.Exit)
						Application.Quit();
					else if(selectedMenuOption == MenuOption.ControlMapper)
					{
						// Choosing Key Binding closes the mapper if it is open. Otherwise it shows
						// the visible reticule and opens the mapper through a short delayed
						// coroutine.
						if (isControlMapperOpen)
						{
							Cursor.SetCursor(ReticuleInvisible, Vector2.zero, CursorMode.Auto);
							_controlMapper.Close(true);
						}
						else if(!isOpeningControlMapper)
						{
							Cursor.SetCursor(ReticuleVisible, Vector2.zero, CursorMode.Auto);
							StartCoroutine(HandleControlMapperOpen());
						}
					}
					else if (selectedMenuOption == MenuOption.Hibernation)
					{
						// Each level shortcut sets informed_of_data_packets before loading its
						// scene by name.
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.Hibernation, "Hibernation"));
					}
					else if (selectedMenuOption == MenuOption.LandingSite)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.LandingSite, "LandingSite"));
					}
					else if (selectedMenuOption == MenuOption.Bioreserve1)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.Bioreserve1, "Bioreserve1"));
					}
					else if (selectedMenuOption == MenuOption.Storage2)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.Storage2, "Storage2"));
					}
					else if(selectedMenuOption == MenuOption.CaveSmall)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.CaveSmall, "CaveSmall"));
					}
					else if (selectedMenuOption == MenuOption.Canyon)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.Canyon, "Canyon"));
					}
					else if (selectedMenuOption == MenuOption.Storage1)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.Storage1, "Storage1"));
					}
					else if (selectedMenuOption == MenuOption.CaveMain)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.CaveMain, "CaveMain"));
					}
					else if (selectedMenuOption == MenuOption.Lab1)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.Lab1, "Lab1"));
					}
					else if (selectedMenuOption == MenuOption.Cyririx_Facility)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.Cyririx_Facility, "Cyririx Facility"));
					}
					else if (selectedMenuOption == MenuOption.Credits)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.Credits, "Credits"));
					}
					else if (selectedMenuOption == MenuOption.Dream)
					{
						gameDataManager.SetPlayerData("informed_of_data_packets", true);
						StartCoroutine(LoadGame(MenuOption.Dream, "Dream"));
					}

				}			
			}
		}
	}

	/// <summary>
	/// Opens the mapper after 0.1 seconds, with isOpeningControlMapper set during the wait.
	/// </summary>
	public IEnumerator HandleControlMapperOpen()
	{
		isOpeningControlMapper = true;

		yield return new WaitForSeconds(0.1f);

		_controlMapper.Open();

		isOpeningControlMapper = false;
	}

	/// <summary>
	/// Switches to the options tablet and turns off tilt-shift until ShowIntroductionTablet returns
	/// the view.
	/// </summary>
	public void EnableOptionsMenu()
	{
		menuState = MenuState.Options;

		TiltShiftEffect.enabled = false;

		StartCoroutine(ShowIntroductionTablet());
	}

	/// <summary>
	/// Moves the tablet and camera to their option poses and lets the tablet take input. Both
	/// return once the tablet has gone from its Menu state back to Waiting. Menu navigation is
	/// suspended through inMainMenu the whole time.
	/// </summary>
	public IEnumerator ShowIntroductionTablet()
	{
		inMainMenu = false;

		HandleMenuTextUpdate();

		Vector3 startPosition = IntroductionTablet.position;
		Quaternion startRotation = IntroductionTablet.rotation;

		Vector3 endPosition = IntroductionTabletDestination.position;
		Quaternion endRotation = IntroductionTabletDestination.rotation;


		Vector3 startCameraPosition = mainCameraTransform.position;
		Quaternion startCameraRotation = mainCameraTransform.rotation;

		Vector3 endCameraPosition = MainCameraOptionsDestination.position;
		Quaternion endCameraRotation = MainCameraOptionsDestination.rotation;

		showTablet = true;

		bool interacted = false;

		float counter = 0;

		bool autoActivated = false;

		while (showTablet)
		{
			// Each frame closes deltaTime × 3 of the remaining gap. At 60 frames per second that
			// is 5% per frame, so about 95% of the distance is covered within a second.
			IntroductionTablet.position = Vector3.Slerp(IntroductionTablet.position, endPosition, Time.deltaTime * 3);
			IntroductionTablet.rotation = Quaternion.Slerp(IntroductionTablet.rotation, endRotation, Time.deltaTime * 3);

			mainCameraTransform.position = Vector3.Slerp(mainCameraTransform.position, endCameraPosition, Time.deltaTime * 3);
			mainCameraTransform.rotation = Quaternion.Slerp(mainCameraTransform.rotation, endCameraRotation, Time.deltaTime * 3);

			// Requiring an earlier Menu state means that a Waiting state seen before any
			// interaction does not end the loop.
			if (interacted && tabletComputerInterface.GetMenuState() == ScreenState.Waiting)
			{
				break;
			}

			if (tabletComputerInterface.GetMenuState() == ScreenState.Menu)
				interacted = true;

			// Wait to activate for TOS
			if (counter >= 1.7f && !autoActivated)
			{
				// After 1.7 seconds the tablet is activated once, in its own coroutine.
				StartCoroutine(tabletComputerInterface.Activate());
				autoActivated = true;
			}

			counter += Time.deltaTime;

			yield return null;
		}

		counter = 0;

		while (true)
		{
			IntroductionTablet.position = Vector3.Slerp(IntroductionTablet.position, startPosition, Time.deltaTime * 3);
			IntroductionTablet.rotation = Quaternion.Slerp(IntroductionTablet.rotation, startRotation, Time.deltaTime * 3);

			mainCameraTransform.position = Vector3.Slerp(mainCameraTransform.position, startCameraPosition, Time.deltaTime * 3);
			mainCameraTransform.rotation = Quaternion.Slerp(mainCameraTransform.rotation, startCameraRotation, Time.deltaTime * 3);

			// The return ends only after the tablet has stayed within IsCloseEnough of its start
			// for 1.5 accumulated seconds, which lets the exponential approach settle.
			if (IsCloseEnough(IntroductionTablet.position, startPosition))
			{
				counter += Time.deltaTime;

				if (counter >= 1.5f)
					break;
			}

			yield return null;
		}

		// Restores tilt-shift, the main menu state, the menu text and the hints.
		TiltShiftEffect.enabled = true;

		inMainMenu = true;
		HandleMenuTextUpdate();
		UpdateInstructionText();
	}

	/// <summary>
	/// Loads the save with the highest index and starts LoadGame in the scene it recorded, with
	/// Hibernation as the default. Continue is listed only when gameSaveIndexes is non-empty, so
	/// the last element exists.
	/// </summary>
	public void ContinueGame()
	{
		gameDataManager.SetPlayerData("loaded_save_from_main_menu", true);

		gameDataManager.SetFilenameIndex(gameSaveIndexes[gameSaveIndexes.Count - 1]);
		gameDataManager.Load();

		string sceneName = gameDataManager.GetPlayerData("saved_scene_name", "Hibernation");

		StartCoroutine(LoadGame(MenuOption.Continue, sceneName));
	}

	/// <summary>
	/// Same as ContinueGame, but loads the previous save kept for the highest index.
	/// </summary>
	public void PreviousGame()
	{
		gameDataManager.SetPlayerData("loaded_save_from_main_menu", true);

		gameDataManager.SetFilenameIndex(gameSaveIndexes[gameSaveIndexes.Count - 1]);
		gameDataManager.LoadPrevious();

		string sceneName = gameDataManager.GetPlayerData("saved_scene_name", "Hibernation");

		StartCoroutine(LoadGame(MenuOption.Previous, sceneName));
	}

	/// <summary>
	/// Empties and hides the menu UI, and turns off the fog and the listed lights. It also puts
	/// LightDisabledMaterial in the last material slot of each listed object.
	/// </summary>
	public void HandleDisableLights()
	{
		MenuText.text = string.Empty;
		MenuInstructionText.text = string.Empty;

		MenuInstructionText.enabled = false;

		MenuBackground.enabled = false;



		volumetricFog.enabled = false;


		// Switch Materials
		foreach (Transform t in LightDisabledObjects)
		{
			Renderer rend = (Renderer)t.GetComponent(typeof(Renderer));

			// Renderer.materials returns an array copy, so the edited array must be assigned back
			// for the change to apply.
			Material[] mats = rend.materials;

			mats[mats.Length - 1] = LightDisabledMaterial;

			rend.materials = mats;
		}

		foreach (Light l in LightDisabledLights)
			l.enabled = false;
	}

	/// <summary>
	/// Fades the watermark image and text to transparent over 2 seconds, and each SoundFX source to
	/// silence over 1.9 seconds. Nothing waits for these fades.
	/// </summary>
	public void FadeOutMenuElements()
	{
		Color hideColor = WatermarkImage.color;
		hideColor.a = 0;

		Color textColor = WatermarkText.color;
		textColor.a = 0;

		StartCoroutine(UIUtility.ChangeColor(WatermarkImage, WatermarkImage.color, hideColor, 2.0f));
		StartCoroutine(UIUtility.ChangeColor(WatermarkText, WatermarkText.color, textColor, 2.0f));

		foreach (AudioSource a in SoundFX)
			StartCoroutine(FadeAudioSource(a, a.volume, 0, 1.9f));
	}

	/// <summary>
	/// Starts every SoundFX source muted and fades each back to its configured volume over 1.9
	/// seconds. The volumes must be stored before zeroing, and a source listed twice would make
	/// Dictionary.Add throw.
	/// </summary>
	public void FadeInMenuElements()
	{
		Dictionary<AudioSource, float> audioSourceVolumeDictionary = new Dictionary<AudioSource, float>();
		
		foreach (AudioSource a in SoundFX)
		{
			audioSourceVolumeDictionary.Add(a, a.volume);
			a.volume = 0;
			a.Play();
		}

		foreach (AudioSource a in SoundFX)
			StartCoroutine(FadeAudioSource(a, 0, audioSourceVolumeDictionary[a], 1.9f));
	}
	
	/// <summary>
	/// Lowers the volumetric density by 0.8 per second until it is no longer positive; for example,
	/// a density of 2 takes 2.5 seconds. It then plays the light sound, optionally waits the clip's
	/// length, and disables the volumetric camera.
	/// </summary>
	public IEnumerator FadeVolumetricCamera(bool waitForAudio)
	{
		Debug.Log("MainMenu: fading volumetric camera...");

		while (volumetricCamera.Density > 0)
		{
			volumetricCamera.Density = volumetricCamera.Density - Time.deltaTime * 0.8f;
			yield return null;
		}

		Debug.Log("MainMenu: playing one shot volumetric light sound off fx");

		VolumetricLightSound.Play();

		if (waitForAudio)
			yield return new WaitForSeconds(VolumetricLightSound.clip.length);

		volumetricCamera.enabled = false;
	}

	/// <summary>
	/// Carries the menu into a level. Input is locked, the menu fades, the lights switch off and
	/// the tint goes black; then the player is activated with input frozen, the spawn type is set
	/// by option, and levelName is loaded. Level shortcuts match none of the Begin, Continue or
	/// Previous branches, so they set no spawn type here.
	/// </summary>
	public IEnumerator LoadGame(MenuOption menuOption, string levelName)
	{
		lockKeyInput = true;

		StartCoroutine(MenuSelectionAudio.PlaySceneChangeAudio());

		DebugLogging.Log(Time.time + " MainMenu: ---------- <color=yellow>start unloading menu elements</color> ----------", DebugLevel.Verbose);

		FadeOutMenuElements();

		// Waits for the 2.5 second menu fade before switching the lights off.
		yield return StartCoroutine(FadeOutMenu(menuOption));

		HandleDisableLights();

		yield return StartCoroutine(DecreaseTonemapping());

		// Remove all unnecessary items, like canvas for menu
		foreach (Transform t in DisableTransformsOnLoad)
			t.gameObject.SetActive(false);

		DebugLogging.Log(Time.time + " MainMenu: ---------- <color=yellow>start loading player assets and next level</color> ----------", DebugLevel.Verbose);

		// Player is potentially paused/screen hidden from level spawn portal, show here
		SceneManagerHelper sceneManagerHelper = (SceneManagerHelper)player.GetComponent(typeof(SceneManagerHelper));
		
		player.gameObject.SetActive(true);

		sceneManagerHelper.UnparentOverlayCanvases();

		sceneManagerHelper.DisableOverlayCanvases();
		sceneManagerHelper.DisableStatusBar();

		mainCameraTransform.gameObject.SetActive(false);
		MenuCamera.gameObject.SetActive(false);

		PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		PlayerAttributesFeedback playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		VisualTransition visualTransition = playerManager.GetVisualTransition();
		PlayerImageEffects playerImageEffects = playerManager.GetPlayerImageEffects();
		PlayerVocalAudio playerVocalAudio = playerManager.GetPlayerVocalAudio();
		PlayerHelmet playerHelmet = playerManager.GetPlayerHelmet();
		PlayerAttributes playerAttributes = playerManager.GetPlayerAttributes();

		roboticVoice.SetPlayerHelmet(playerHelmet);

		// Both kinds of input stay frozen through the intro, and only the mouse is unfrozen before
		// the level loads.
		playerManager.FreezeMouse();
		playerManager.FreezeKeyboard();

		playerImageEffects.DisableImageEffects();
		playerImageEffects.DisableTiltShift();
		playerImageEffects.EnableEffects = false;

		if(menuOption == MenuOption.Begin)
			if(easyTouchControls)
				easyTouchControls.enabled = false; // Re-enable later after the player has seen some text

		playerVocalAudio.SetSleeping();

		if (menuOption == MenuOption.Begin)
		{
			StartCoroutine(FadeVolumetricCamera(false));

			sceneManagerHelper.SetSpawnType(SpawnType.MainMenuNew);

			// Play wakeup speech here...
			if (NewGameIntroductionSounds != null && NewGameIntroductionSounds.Length > 0)
			{
				// For a new game the screen is set black, the controller background music, if
				// present, is adjusted first, and the intro clips then play in order with
				// subtitles.
				NewGameIntroductionSoundBackground.Play();

				visualTransition.SetBlack();

				if (controllerBackgroundMusic)
					yield return StartCoroutine(audioManager.AdjustVolume(controllerBackgroundMusic, 0.05f, 1.3f));

				SubtitleText.enabled = true;

				// Each clip except the last is followed by a wait of its length plus 0.2 seconds,
				// so loading starts while the final line is still playing; clips of 3 and 4
				// seconds before the last give 7.4 seconds of waiting. Subtitles are indexed in
				// step, so there must be at least as many as sounds.
				AudioClip lastClip = NewGameIntroductionSounds[NewGameIntroductionSounds.Length - 1].clip;

				int audIndex = 0;
				foreach (AudioSource audio in NewGameIntroductionSounds)
				{
					audio.Play();

					SubtitleText.text = "<color=yellow>" + NewGameIntroductionSubtitles[audIndex] + "</color>";

					if (audio.clip != lastClip)
						yield return new WaitForSeconds(audio.clip.length + 0.2f);

					audIndex++;
				}

				SubtitleText.enabled = false;
			}
		}
		else if (menuOption == MenuOption.Continue)
		{
			// Continue waits for the volumetric fade and its sound before the level loads.
			visualTransition.SetBlack();
			yield return StartCoroutine(FadeVolumetricCamera(true));
			sceneManagerHelper.SetSpawnType(SpawnType.MainMenuContinue);
		}
		else if (menuOption == MenuOption.Previous)
		{
			visualTransition.SetBlack();
			yield return StartCoroutine(FadeVolumetricCamera(true));
			sceneManagerHelper.SetSpawnType(SpawnType.MainMenuContinue);
		}


		DebugLogging.Log(Time.time + " MainMenu: ---------- <color=yellow>loading level " + levelName + "</color> ----------", DebugLevel.Verbose);

		inputHandler.RemoveControllerDetectionListener(menuControllerDetectionListener);

		playerManager.UnfreezeMouse();

		sceneManagerHelper.LoadLevel(levelName);
	}

	/// <summary>
	/// Moves a source's volume linearly from start to end over duration, and Mathf.Lerp's clamping
	/// lands the last frame on end. For example, fading from 0 to 0.8 over 1.9 seconds gives 0.4 at
	/// 0.95 seconds.
	/// </summary>
	public IEnumerator FadeAudioSource(AudioSource audio, float start, float end, float duration)
	{
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;

		float amount = 0;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;

			amount = timeDiff / duration;

			audio.volume = Mathf.Lerp(start, end, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Fades in prologue text through SceneManagerHelper over 1.5 seconds, with
	/// isPrologueTextFadingIn true meanwhile, then shows a Continue prompt on the helmet using the
	/// select binding.
	/// </summary>
	public IEnumerator HandlePrologueText(string text, PlayerHelmet playerHelmet, SceneManagerHelper sceneManagerHelper)
	{
		isPrologueTextFadingIn = true;

		yield return StartCoroutine(sceneManagerHelper.FadeInPrologueText(text, 1.5f));

		isPrologueTextFadingIn = false;

		playerHelmet.SetHelmetInstructions(InputHandler.GetInputTypeDescription((int)StandardInputManagerKeys.Action1) + " Continue", 500);
	}

	/// <summary>
	/// Picks a new save slot one past the highest existing index, or 1 when there are no saves;
	/// indexes 1, 2 and 5 give 6. The scene comes from player data and defaults to Hibernation.
	/// </summary>
	public void LoadNewGame()
	{
		if (gameSaveIndexes.Count > 0)
			gameDataManager.SetFilenameIndex(gameSaveIndexes[gameSaveIndexes.Count - 1] + 1);
		else
			gameDataManager.SetFilenameIndex(1);

		string sceneName = gameDataManager.GetPlayerData("saved_scene_name", "Hibernation");

		StartCoroutine(LoadGame(MenuOption.Begin, sceneName));
	}
}
