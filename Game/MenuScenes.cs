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
		Scenes.Register("Introduction", BuildIntroduction);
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

	// Wires the object's components and wakes it. The scene's audio sources don't play on awake
	// (AudioManager reports those that do).
	static GameObject Active(GameObject go)
	{
		foreach (Component c in go.GetComponents(typeof(Component)))
			if (!(c is Transform))
				Scenes.Wire(c);
		foreach (AudioSource a in go.GetComponentsInChildren<AudioSource>(true))
			a.playOnAwake = false;
		go.SetActive(true);
		return go;
	}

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
			music.CinematicThemes[i].ThemeSetting.LevelName = LevelNames[i];
			music.CinematicThemes[i].ThemeSetting.GUID = "theme-" + LevelNames[i];
		}
		music.AlternateThemes = new AudioClip[] { new AudioClip() };
		music.CombatThemes = new AudioClip[] { new AudioClip() };
		GameObject canvas = Scenes.Make("Canvas", root.transform, typeof(Canvas));
		Active(Scenes.Make("FullScreenColorImage", canvas.transform, typeof(Image)));
		Active(canvas);
		return Active(root);
	}

	static GameObject BuildPlayerDataMgr()
	{
		GameObject root = Scenes.Make("PlayerDataMgr", null, typeof(RoboticVoice), typeof(ResourceManager),
			typeof(NarrativePlayerDataKeyManager), typeof(GameStats), typeof(HealthDamageParticleManager));
		root.tag = "PlayerDataManager";
		return Active(root);
	}

	static GameObject BuildRewiredInputMgr()
	{
		GameObject root = Scenes.Make("RewiredInputMgr", null, typeof(InputManager), typeof(InputHandler));
		root.tag = "RewiredInputManager";
		return Active(root);
	}

	static GameObject BuildControlMapper()
	{
		return Active(Scenes.Make("ControlMapper", null, typeof(ControlMapper)));
	}

	// The main menu: MainMenu with the camera, the options tablet and the prefabs it instantiates.
	static void BuildIntroduction()
	{
		GameObject menuGo = Scenes.Make("MainMenu", null, typeof(MainMenu));
		MainMenu menu = menuGo.GetComponent<MainMenu>();

		GameObject camera = Scenes.Make("MainCamera", null, typeof(Camera), typeof(DeluxeTonemapper),
			typeof(VolumetricFogAndMist.VolumetricFog), typeof(HxVolumetricCamera), typeof(TiltShift), typeof(LensFlareManager));
		camera.tag = "MainCamera";
		menu.MainCamera = camera.GetComponent<Camera>();
		menu.TiltShiftEffect = camera.GetComponent<TiltShift>();

		GameObject tablet = Scenes.Make("IntroductionTablet", null, typeof(ComputerInterface));
		menu.IntroductionTablet = tablet.transform;
		GameObject sebastian = Scenes.Make("Sebastian", null, typeof(Person), typeof(GameDataSerializable));
		sebastian.GetComponent<GameDataSerializable>().GUID = "sebastian";
		menu.SebastianPerson = sebastian.GetComponent<Person>();

		GameObject splash = Scenes.Make("CyririxSplashScreen", null, typeof(MeshRenderer));
		menu.CyririxSplashScreen = splash.transform;

		GameObject audio = Scenes.Make("MenuAudio", menuGo.transform, typeof(AudioSource), typeof(SceneChangeAudio));
		menu.MenuSelectionAudio = audio.GetComponent<SceneChangeAudio>();
		menu.HeartbeatSound = audio.GetComponent<SceneChangeAudio>();

		menu.GameDataMgr = Prefab(GameDataMgrPrefab);
		menu.PlayerDataMgr = Prefab(PlayerDataMgrPrefab);
		menu.RewiredInputMgr = Prefab(RewiredInputMgrPrefab);
		menu.ControlMapperObj = Prefab(ControlMapperPrefab);

		Scenes.Wire(menu);
		foreach (AudioSource a in menuGo.GetComponentsInChildren<AudioSource>(true))
			a.playOnAwake = false;
		menu.MainMenuCanvas.SetActive(false);

		// MainMenu.Awake makes the managers the others find, so it wakes first.
		menuGo.SetActive(true);
		Active(camera);
		Active(splash);
		Active(audio);
		Active(sebastian);
		Active(tablet);
	}
}
