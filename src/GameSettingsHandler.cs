/*
 * Applies graphics and input settings to the components on the object this sits on. Awake caches
 * the effect components from the same transform; on an object whose name contains PlayerCamera it
 * also caches the player manager two levels up and a child menu camera. Refresh looks up the
 * shadow manager by scene object name and runs again after later scene loads. Start registers a
 * GameSettingsHandlerListener with the GameDataManager and writes a preset of default_settings_
 * values chosen from Unity's quality level. It then replays the stored settings_ values through
 * that listener.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boo.Lang;
using UnityScript.Lang;
using Random = UnityEngine.Random;
[Serializable]
public class GameSettingsHandler: MonoBehaviour
{
	/// <summary>
	/// Each component reference is read from this same transform in Awake and stays null when that
	/// component is absent, so callers check it before use.
	/// </summary>
	private Terrain _terrain = default(Terrain);
	private Smaa.SMAA _smaa = default(Smaa.SMAA);
	private AmplifyMotionEffectBase _cameraMotionBlur = default(AmplifyMotionEffectBase);
	private MouseController _mouseController = default(MouseController);
	private MainMenu _mainMenu = default(MainMenu);
	private HBAO _hbao = default(HBAO);
	private Transform _transform = default(Transform);
	private GameDataManager gameDataManager = default(GameDataManager);
	private PlayerManager playerManager = default(PlayerManager);
	/// <summary>
	/// The two cameras and the player manager are set only on a PlayerCamera object; elsewhere they
	/// stay null.
	/// </summary>
	private Camera playerCamera = default(Camera);
	private Camera menuUICamera = default(Camera);
	private GameSettingsHandlerListener settingsListener = default(GameSettingsHandlerListener);
	/// <summary>
	/// Found by Refresh on the scene object named CullingManager rather than on this transform, so
	/// it can change after each scene load.
	/// </summary>
	private ShadowRenderManager _shadowRenderManager = default(ShadowRenderManager);

	public virtual void Awake()
	{
		_transform = transform;
		_terrain = (Terrain)_transform.GetComponent(typeof(Terrain));
		_smaa = (Smaa.SMAA)_transform.GetComponent(typeof(Smaa.SMAA));
		_cameraMotionBlur = (AmplifyMotionEffectBase)_transform.GetComponent(typeof(AmplifyMotionEffectBase));
		_hbao = (HBAO)_transform.GetComponent(typeof(HBAO));
		_mouseController = (MouseController)_transform.GetComponent(typeof(MouseController));
		_mainMenu = (MainMenu)_transform.GetComponent(typeof(MainMenu));
		gameDataManager = GameDataManager.GetInstance();

		// Expects this transform to have a grandparent and a child named MenuUICamera; without
		// them the chained calls throw a NullReferenceException.
		if (_transform.name.Contains("PlayerCamera"))
		{
			playerManager = (PlayerManager)_transform.parent.parent.GetComponent(typeof(PlayerManager));
			playerCamera = (Camera)_transform.GetComponent(typeof(Camera));
			menuUICamera = (Camera)_transform.Find("MenuUICamera").GetComponent(typeof(Camera));
		}
		Refresh();
		// Refresh has already run for the current scene, and this subscription repeats it for
		// later scenes.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual void OnDestroy()
	{
	}

	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		// Death, ExitGame and EscapeLoadGame unsubscribe the handler, so no later scene load
		// reaches it. Introduction only skips the refresh and stays subscribed.
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
			SceneManager.sceneLoaded -= OnSceneLoaded;
		if ((loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame"))
		{
			Refresh();
			if (_mouseController)
				_mouseController.ApplySensitivityAdjustments();
		}
	}

	public virtual void Refresh()
	{
		GameObject cullingManagerGameObject = GameObject.Find("CullingManager");
		// If the loaded scene has no CullingManager, the previous reference is kept, not cleared.
		if (cullingManagerGameObject) _shadowRenderManager = (ShadowRenderManager)cullingManagerGameObject.GetComponent(typeof(ShadowRenderManager));
	}

	public virtual void Start()
	{
		gameDataManager = GameDataManager.GetInstance();
		// The back reference is set before registering, so any callback through the listener can
		// reach this handler's cached components.
		settingsListener = new GameSettingsHandlerListener();
		settingsListener.gameSettingsHandler = this;
		gameDataManager.AddGameSettingsListener(settingsListener);
		// Presets write only default_settings_ keys, and LoadCustomGameSettings then applies the
		// stored settings_ keys to the components.
		UpdateBasedOnQualityLevel();
		LoadCustomGameSettings(settingsListener);
		if (_mouseController) _mouseController.ApplySensitivityAdjustments();
	}

	public virtual void UpdateBasedOnQualityLevel()
	{
		int newQualityLevel = QualitySettings.GetQualityLevel();
		// Level 0 selects the performance preset and level 1 the normal preset. Any other level,
		// for example 2 or 5, selects the quality preset.
		if (newQualityLevel == 0)
			SetQualityLevelPerformance();
		else if (newQualityLevel == 1)
			SetQualityLevelNormal();
		else
			SetQualityLevelQuality();
	}

	/// <summary>
	/// The three presets differ only in anti-aliasing, motion blur, shadows, terrain draw and
	/// ambient occlusion. Frame rate 60, every_vblank vsync and medium look sensitivity are the
	/// same in all three, and each preset ends by saving.
	/// </summary>
	public virtual void SetQualityLevelPerformance()
	{
		gameDataManager.SetGameSettings("default_settings_anti_alias", "off");
		gameDataManager.SetGameSettings("default_settings_motion_blur", "disabled");
		gameDataManager.SetGameSettings("default_settings_shadows", "hard");
		gameDataManager.SetGameSettings("default_settings_frame_rate", "60");
		gameDataManager.SetGameSettings("default_settings_vsync", "every_vblank");
		gameDataManager.SetGameSettings("default_settings_terrain_draw", "performance");
		gameDataManager.SetGameSettings("default_settings_ambient_occlusion", "performance");
		gameDataManager.SetGameSettings("default_settings_look_sensitivity", "medium");
		gameDataManager.SaveGameSettings();
	}

	public virtual void SetQualityLevelNormal()
	{
		gameDataManager.SetGameSettings("default_settings_anti_alias", "normal");
		gameDataManager.SetGameSettings("default_settings_motion_blur", "disabled");
		gameDataManager.SetGameSettings("default_settings_shadows", "hard");
		gameDataManager.SetGameSettings("default_settings_frame_rate", "60");
		gameDataManager.SetGameSettings("default_settings_vsync", "every_vblank");
		gameDataManager.SetGameSettings("default_settings_terrain_draw", "performance");
		gameDataManager.SetGameSettings("default_settings_ambient_occlusion", "quality");
		gameDataManager.SetGameSettings("default_settings_look_sensitivity", "medium");
		gameDataManager.SaveGameSettings();
	}

	public virtual void SetQualityLevelQuality()
	{
		gameDataManager.SetGameSettings("default_settings_anti_alias", "high");
		gameDataManager.SetGameSettings("default_settings_motion_blur", "enabled");
		gameDataManager.SetGameSettings("default_settings_shadows", "soft");
		gameDataManager.SetGameSettings("default_settings_frame_rate", "60");
		gameDataManager.SetGameSettings("default_settings_vsync", "every_vblank");
		gameDataManager.SetGameSettings("default_settings_terrain_draw", "quality");
		gameDataManager.SetGameSettings("default_settings_ambient_occlusion", "quality");
		gameDataManager.SetGameSettings("default_settings_look_sensitivity", "medium");
		gameDataManager.SaveGameSettings();
	}

	public virtual void LoadCustomGameSettings(GameSettingsHandlerListener settingsListener)
	{
		// settings_inverted_look is handled by the listener but is not in this replay list.
		string[] settingNames = { "settings_anti_alias", "settings_motion_blur", "settings_shadows", "settings_look_sensitivity", "settings_field_of_view", "settings_frame_rate", "settings_terrain_draw", "settings_ambient_occlusion", "settings_vsync" };
		foreach (string settingName in settingNames)
		{
			// Keys that were never stored are skipped, so those components keep their scene
			// defaults.
			if (gameDataManager.HasGameSettings(settingName))
			{
				string val = gameDataManager.GetGameSettings(settingName, "none", false);
				settingsListener.HandleGameSettingsChange(settingName, val);
			}
		}
	}

	public virtual Terrain GetTerrain()
	{
		return _terrain;
	}

	public virtual Smaa.SMAA GetSMAA()
	{
		return _smaa;
	}

	public virtual AmplifyMotionEffect GetMotionBlur()
	{
		// The field's declared type is AmplifyMotionEffectBase; this cast throws
		// InvalidCastException if the found component is some other subclass.
		return (AmplifyMotionEffect)_cameraMotionBlur;
	}

	public virtual MouseController GetMouseController()
	{
		return _mouseController;
	}

	public virtual HBAO GetHBAO()
	{
		return _hbao;
	}

	public virtual Camera GetPlayerCamera()
	{
		return playerCamera;
	}

	public virtual Camera GetMenuUICamera()
	{
		return menuUICamera;
	}

	public virtual PlayerManager GetPlayerManager()
	{
		return playerManager;
	}

	public virtual ShadowRenderManager GetShadowRenderManager()
	{
		return _shadowRenderManager;
	}

	public virtual void Main()
	{
	}
}
