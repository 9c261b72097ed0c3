using System;
using System.Reflection;
using Rewired;
using Rewired.UI.ControlMapper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

// What the start registers for the menus: the Introduction scene (the main menu) with the manager
// prefabs that MainMenu instantiates (also used by the levels' LoadPlayerTest), the game's Rewired
// action names, and the Death, ExitGame and EscapeLoadGame scenes.
public static class MenuScenes
{
	public const string GameDataMgrPrefab = "Prefabs/GameDataMgr";
	public const string PlayerDataMgrPrefab = "Prefabs/PlayerDataMgr";
	public const string RewiredInputMgrPrefab = "Prefabs/RewiredInputMgr";
	public const string ControlMapperPrefab = "Prefabs/ControlMapper";
	// The escape menu's options tablet (EscapeMenu.SettingsTablet): a ComputerInterface whose name holds
	// "SettingsTablet", with the settings of JSON/<lang>_ComputerInterfaceOptions' "SettingsTablet" entry.
	public const string SettingsTabletPrefab = "Prefabs/SettingsTablet";

	// The levels the main menu lists, by scene name.
	public static readonly string[] LevelNames = { "Hibernation", "LandingSite", "Bioreserve1", "Storage2", "CaveSmall",
		"Canyon", "Storage1", "CaveMain", "Lab1", "Cyririx Facility" };

	public static void Register()
	{
		RegisterActions();
		RegisterBindings();
		// The audio mixer that AudioManager loads: the stand-in makes its groups as they are asked for.
		Resources.RegisterAsset("CyririxAudioMixer", () => new UnityEngine.Audio.AudioMixer());
		Resources.RegisterPrefab(GameDataMgrPrefab, BuildGameDataMgr);
		Resources.RegisterPrefab(PlayerDataMgrPrefab, BuildPlayerDataMgr);
		Resources.RegisterPrefab(RewiredInputMgrPrefab, BuildRewiredInputMgr);
		Resources.RegisterPrefab(ControlMapperPrefab, BuildControlMapper);
		Resources.RegisterPrefab(SettingsTabletPrefab, BuildSettingsTablet);
		Scenes.Register("InputDetection", BuildInputDetection);
		Scenes.Register("Introduction", BuildIntroduction);
		Scenes.Register("Death", () => BuildRestart("Death", false));
		Scenes.Register("ExitGame", () => BuildRestart("ExitGame", false));
		Scenes.Register("EscapeLoadGame", () => BuildRestart("EscapeLoadGame", true));
		// The escape menu's settings tablet as it shows in the main quarters (put away while the menu keeps it).
		Scenes.AddTo("Hibernation", () => Watch.Add("Settings tablet", () =>
		{
			GameObject shown = GameObject.Find("SettingsTablet(Clone)");
			return shown ? WorldObjects.Plain(shown.GetComponent<ComputerInterface>().ScreenText.text) : "put away";
		}));
	}

	// The Rewired input manager's action names, so an input file can say "Interact" or "MenuDown".
	// An id with several names (RewiredConsts lists aliases after the actions) keeps its first.
	static void RegisterActions()
	{
		System.Collections.Generic.HashSet<int> named = new System.Collections.Generic.HashSet<int>();
		foreach (FieldInfo f in typeof(RewiredConsts.Action).GetFields(BindingFlags.Public | BindingFlags.Static))
		{
			if (!f.IsLiteral || f.FieldType != typeof(int))
				continue;
			int id = (int)f.GetRawConstantValue();
			if (named.Add(id))
				ReInput.mapping.AddAction(id, f.Name);
		}
	}

	// The keyboard and mouse elements of the input manager's default map, which the key prompts show.
	static void RegisterBindings()
	{
		string[,] keys = {
			{ "Menu", "Tab" }, { "Interact", "E" }, { "MoveVertical", "W" }, { "MoveHorizontal", "D" },
			{ "SlotUp", "V" }, { "SlotDown", "G" }, { "SlotLeft", "F" }, { "SlotRight", "T" }, { "Esc", "Escape" },
			{ "Jump", "Space" }, { "Crouch", "Left Control" }, { "Run", "Left Shift" }, { "MenuTab", "Tab" },
			{ "Cancel", "Escape" }, { "InventoryMenu", "3" }, { "HealthMenu", "1" }, { "MediaMenu", "2" },
			{ "QuickMenu", "Q" }, { "AltThrow", "R" }, { "TargetAssist", "Caps Lock" },
			{ "MenuUp", "Up Arrow" }, { "MenuDown", "Down Arrow" }, { "MenuLeft", "Left Arrow" }, { "MenuRight", "Right Arrow" } };
		for (int i = 0; i < keys.GetLength(0); i++)
			ReInput.mapping.AddBinding(ControllerType.Keyboard, ActionId(keys[i, 0]), keys[i, 1]);
		ReInput.mapping.AddBinding(ControllerType.Mouse, RewiredConsts.Action.Fire, "Left Mouse Button");
		ReInput.mapping.AddBinding(ControllerType.Mouse, RewiredConsts.Action.Investigate, "Right Mouse Button");
	}

	static int ActionId(string name)
	{
		return (int)typeof(RewiredConsts.Action).GetField(name).GetRawConstantValue();
	}

	public static Transform Prefab(string path)
	{
		return ((GameObject)Resources.Load(path, typeof(GameObject))).transform;
	}

	// How long each music theme plays; GameMusicManager starts the next 5 s after one ends.
	const float ThemeSeconds = 20f;

	// GameDataMgr: the game's data and the managers found on it by tag or through GameDataManager.
	static GameObject BuildGameDataMgr()
	{
		GameObject root = Scenes.Make("GameDataMgr", null, typeof(GameDataManager), typeof(GameTask), typeof(TextManager),
			typeof(AudioManager), typeof(AudioFilterManager), typeof(GameMusicManager), typeof(JSONManager), typeof(GameTime));
		root.tag = "GameDataManager";
		root.AddComponent<GameDataSerializable>().GUID = "game-data-manager";
		GameMusicManager music = root.GetComponent<GameMusicManager>();
		music.CinematicThemes = new CinematicTheme[LevelNames.Length];
		for (int i = 0; i < LevelNames.Length; i++)
		{
			music.CinematicThemes[i] = new CinematicTheme();
			music.CinematicThemes[i].ThemeSetting = new CinematicThemeSetting();
			music.CinematicThemes[i].ThemeSetting.Theme = new AudioClip();
			music.CinematicThemes[i].ThemeSetting.Theme.name = LevelNames[i] + "Theme";
			music.CinematicThemes[i].ThemeSetting.Theme.length = ThemeSeconds;
			music.CinematicThemes[i].ThemeSetting.LevelName = LevelNames[i];
			music.CinematicThemes[i].ThemeSetting.GUID = "theme-" + LevelNames[i];
		}
		music.AlternateThemes = new AudioClip[] { new AudioClip() };
		music.AlternateThemes[0].length = ThemeSeconds;
		music.CombatThemes = new AudioClip[] { new AudioClip() };
		GameObject canvas = Scenes.Make("Canvas", root.transform, typeof(Canvas));
		Scenes.Wake(Scenes.Wire(Scenes.Make("FullScreenColorImage", canvas.transform, typeof(Image))));
		Scenes.Wake(Scenes.Wire(canvas));
		return Scenes.Wake(Scenes.Wire(root));
	}

	static GameObject BuildPlayerDataMgr()
	{
		GameObject root = Scenes.Make("PlayerDataMgr", null, typeof(RoboticVoice), typeof(ResourceManager),
			typeof(NarrativePlayerDataKeyManager), typeof(GameStats), typeof(HealthDamageParticleManager));
		root.tag = "PlayerDataManager";
		return Scenes.Wake(Scenes.Wire(root));
	}

	static GameObject BuildRewiredInputMgr()
	{
		GameObject root = Scenes.Make("RewiredInputMgr", null, typeof(InputManager), typeof(InputHandler));
		root.tag = "RewiredInputManager";
		return Scenes.Wake(Scenes.Wire(root));
	}

	static GameObject BuildControlMapper()
	{
		return Scenes.Wake(Scenes.Wire(Scenes.Make("ControlMapper", null, typeof(ControlMapper))));
	}

	static GameObject BuildSettingsTablet()
	{
		GameObject tablet = Scenes.Make("SettingsTablet", null, typeof(ComputerInterface), typeof(Rigidbody), typeof(BoxCollider));
		tablet.GetComponent<ComputerInterface>().TerminalDescription = "Settings";
		tablet.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.05f);
		GameObject screen = Scenes.Make("ScreenText", tablet.transform, typeof(TextMeshPro));
		tablet.GetComponent<ComputerInterface>().ScreenText = screen.GetComponent<TextMeshPro>();
		Scenes.Wake(Scenes.Wire(screen));
		return Scenes.Wake(Scenes.Wire(tablet));
	}

	// The game's first scene: the input manager that InputDetection finds by tag, and InputDetection with its
	// music and sound (SceneChangeAudio) and the meter it hides; then the quote, and on to the main menu.
	static void BuildInputDetection()
	{
		UnityEngine.Object.Instantiate(Prefab(RewiredInputMgrPrefab));
		GameObject go = Scenes.Make("InputDetection", null, typeof(AudioSource), typeof(InputDetection));
		InputDetection detection = go.GetComponent<InputDetection>();
		detection.BackgroundMusic = Scenes.Wake(Scenes.Wire(Scenes.Make("BackgroundMusic", null, typeof(AudioSource), typeof(SceneChangeAudio)))).GetComponent<SceneChangeAudio>();
		detection.OGERSoundFX = Scenes.Wake(Scenes.Wire(Scenes.Make("OGERSoundFX", null, typeof(AudioSource), typeof(SceneChangeAudio)))).GetComponent<SceneChangeAudio>();
		GameObject meter = Scenes.Make("WaitResetPowerMeter", go.transform, typeof(PowerMeter));
		new GameObject("Image", typeof(RectTransform), typeof(Image)).transform.SetParent(meter.transform, false);
		// Its texts on the screen's canvas (UIUtility scales the OGER text by its RectTransform).
		foreach (string n in new[] { "ResolutionText", "QualityText", "QuoteText", "InstructionText", "QuoteTextOGER" })
		{
			GameObject text = new GameObject(n, typeof(RectTransform), typeof(TextMeshProUGUI));
			text.transform.SetParent(go.transform, false);
			typeof(InputDetection).GetField(n).SetValue(detection, text.GetComponent<TextMeshProUGUI>());
		}
		detection.WaitResetPowerMeter = meter.GetComponent<PowerMeter>();
		Scenes.Wake(Scenes.Wire(go));
		Watch.Shown(detection.QuoteText, "Quote");
		Watch.Shown(detection.InstructionText, "Instructions");
	}

	// The main menu: MainMenu with the camera, the options tablet and the prefabs it instantiates.
	static void BuildIntroduction()
	{
		GameObject menuGo = Scenes.Make("MainMenu", null, typeof(MainMenu));
		MainMenu menu = menuGo.GetComponent<MainMenu>();

		// Where the player waits while the menu shows; the player's parts find the CullingManager.
		menu.PlayerSpawn = Scenes.SpawnPoint("SpawnPointIntroduction", Vector3.zero);
		GameObject culling = Scenes.Make("CullingManager", null, typeof(CullingManager));
		// TimeUtility records the time scale the scene starts with, which the player's menus restore.
		GameObject time = Scenes.Make("TimeUtility", null, typeof(TimeUtility));

		GameObject camera = Scenes.Make("MainCamera", null, typeof(Camera), typeof(DeluxeTonemapper),
			typeof(VolumetricFogAndMist.VolumetricFog), typeof(HxVolumetricCamera), typeof(TiltShift), typeof(LensFlareManager), typeof(Smaa.SMAA), typeof(GameSettingsHandler));
		camera.tag = "MainCamera";
		menu.MainCamera = camera.GetComponent<Camera>();
		menu.TiltShiftEffect = camera.GetComponent<TiltShift>();

		GameObject tablet = Scenes.Make("IntroductionTablet", null, typeof(ComputerInterface));
		tablet.GetComponent<ComputerInterface>().TerminalDescription = "Options";
		menu.IntroductionTablet = tablet.transform;
		GameObject sebastian = Scenes.Make("Sebastian", null, typeof(Person), typeof(GameDataSerializable));
		sebastian.GetComponent<GameDataSerializable>().GUID = "sebastian";
		menu.SebastianPerson = sebastian.GetComponent<Person>();

		GameObject splash = Scenes.Make("CyririxSplashScreen", null, typeof(MeshRenderer));
		menu.CyririxSplashScreen = splash.transform;

		GameObject audio = Scenes.Make("MenuAudio", menuGo.transform, typeof(AudioSource), typeof(SceneChangeAudio));
		menu.MenuSelectionAudio = audio.GetComponent<SceneChangeAudio>();
		menu.HeartbeatSound = audio.GetComponent<SceneChangeAudio>();

		// The menu room's light, with its lens flare (LensFlareManager on the camera takes flares off).
		GameObject light = Scenes.Make("MenuLight", null, typeof(Light));
		light.GetComponent<Light>().flare = new Flare();
		menu.LightDisabledLights = new Light[] { light.GetComponent<Light>() };

		menu.GameDataMgr = Prefab(GameDataMgrPrefab);
		menu.PlayerDataMgr = Prefab(PlayerDataMgrPrefab);
		menu.RewiredInputMgr = Prefab(RewiredInputMgrPrefab);
		menu.ControlMapperObj = Prefab(ControlMapperPrefab);

		// The menu's own subtitle line (named apart from the helmet's SubtitleText, which the robotic voice
		// finds by name).
		GameObject subtitle = new GameObject("IntroductionSubtitles", typeof(RectTransform));
		subtitle.transform.SetParent(menuGo.transform, false);
		menu.SubtitleText = subtitle.AddComponent<TextMeshProUGUI>();
		Scenes.Wire(menu);
		Watch.Shown(menu.MenuText, "Menu");
		Watch.Shown(menu.SubtitleText, "Subtitle");
		foreach (AudioSource a in menuGo.GetComponentsInChildren<AudioSource>(true))
		{
			a.playOnAwake = false;
			// Each of the menu's sources has its clip (the menu waits for some to be played out).
			if (a.clip == null)
				a.clip = new AudioClip { name = a.name };
		}
		menu.MainMenuCanvas.SetActive(false);

		// MainMenu.Awake makes the managers the others find, so it wakes first.
		time.SetActive(true);
		menuGo.SetActive(true);
		culling.SetActive(true);
		Scenes.Wake(Scenes.Wire(light));
		Scenes.Wake(Scenes.Wire(camera));
		Scenes.Wake(Scenes.Wire(splash));
		Scenes.Wake(Scenes.Wire(audio));
		Scenes.Wake(Scenes.Wire(sebastian));
		Scenes.Wake(Scenes.Wire(tablet));
		MainQuartersRemote(Vector3.zero);
		Watch.Shown(tablet.GetComponent<ComputerInterface>().ScreenText, "Tablet");
		// The key binding screen (Rewired's ControlMapper, made by MainMenu.Awake) as it opens and closes.
		bool opened = false;
		Watch.Shown(menuGo, "KeyBinding", () =>
		{
			ControlMapper mapper = UnityEngine.Object.FindObjectOfType<ControlMapper>();
			opened |= mapper != null && mapper.isOpen;
			return !opened ? null : mapper.isOpen ? "open" : "closed";
		});
	}

	// The main quarters robot's remote voice, which the player finds (PlayerInteractiveRobot) once it
	// is shown as a game begins.
	public static void MainQuartersRemote(Vector3 position)
	{
		GameObject mq = Scenes.Make("InteractiveRobotMainQuartersRemote", null, typeof(InteractiveRobot), typeof(BoxCollider));
		mq.transform.position = position;
		mq.GetComponent<InteractiveRobot>().JSONKeyName = "MainQuartersRobot";
		GameObject head = Scenes.Make("Head", mq.transform, typeof(Light), typeof(RobotSpeechLight));
		Scenes.Make("Lens", head.transform, typeof(InteractiveRobotAperture));
		foreach (MonoBehaviour mb in mq.GetComponentsInChildren<MonoBehaviour>(true))
			Scenes.Wire(mb);
		foreach (Transform t in mq.GetComponentsInChildren<Transform>(true))
			t.gameObject.SetActive(true);
	}

	// Death and ExitGame: a RestartManager takes down the managers and the player and, after a
	// moment, loads the main menu. EscapeLoadGame: it makes them anew and loads the newest save.
	static void BuildRestart(string scene, bool escapeLoadGame)
	{
		GameObject go = Scenes.Make("RestartManager", null, typeof(RestartManager));
		RestartManager restart = go.GetComponent<RestartManager>();
		restart.HandleEscapeLoadGame = escapeLoadGame;
		restart.GameDataMgr = Prefab(GameDataMgrPrefab);
		restart.PlayerDataMgr = Prefab(PlayerDataMgrPrefab);
		restart.RewiredInputMgr = Prefab(RewiredInputMgrPrefab);
		// The player EscapeLoadGame makes waits at its spawn point, and its parts find the CullingManager.
		restart.PlayerSpawn = Scenes.SpawnPoint("PlayerSpawn", Vector3.zero);
		Scenes.Make("CullingManager", null, typeof(CullingManager)).SetActive(true);
		go.SetActive(true);
		if (escapeLoadGame)
			MainQuartersRemote(Vector3.zero);
	}
}
