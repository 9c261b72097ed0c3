/*
 * Drives the player's menu overlay: it opens and closes the inventory, health, media gallery and
 * escape menus from Rewired input or from HandleMenuAction, and keeps the shared overlay state
 * (menu camera, HUD texts, listeners, sounds) in step. Two per-frame flags, onKeyDown and
 * showMenu, are cleared at the top of Update and set by the Handle and Show methods.
 * HandleMenuVisibility reads those flags to decide whether the whole overlay opens or closes and
 * which sound plays. tabIndex (0 inventory, 1 health, 2 gallery) ties the tab cycling in Update to
 * the title text. Scene loads refresh which menus the level allows, and while the escape menu is
 * open Update slows time and lowers audio pitch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boo.Lang;
using Boo.Lang.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityScript.Lang;
using Rewired;
using UnityStandardAssets.ImageEffects;

[Serializable]
public class MenuUIHandler : MonoBehaviour
{
	public Transform ActionsUI;

	public AudioClip OpenMenuSound;

	public AudioClip CloseMenuSound;

	/// <summary>
	/// Applied to SelectedPanel whenever one of the three tabbed menus is shown.
	/// </summary>
	public Color ActiveTitleColor;

	public Color InactiveTitleColor = Color.black;

	public Color ActiveTitleTextColor = Color.white;

	public Color InactiveTitleTextColor = Color.grey;

	public Image TitleTabs;

	public Image TopTitleTabsPanel;

	public Image SelectedPanel;

	public TextMeshProUGUI SelectedTitleText;

	public RectTransform LeftBumperIcon;

	public RectTransform RightBumperIcon;

	private AudioSource menuAudio;

	/// <summary>
	/// Rewired player 0, fetched in Awake and fetched again after each playable scene load; every
	/// button poll in Update goes through it.
	/// </summary>
	private Player replayer;

	private Camera renderTextureCamera;

	private Camera menuCamera;

	private PlayerDatagraph playerDatagraph;

	private PlayerManager playerManager;

	private Fisheye fisheye;

	private Bloom bloom;

	private VignetteAndChromaticAberration vignette;

	private AmplifyColorBase amplifyColor;

	private DeluxeTonemapper tonemapper;

	private RoboticVoice roboticVoice;

	private NoiseAndGrain noiseAndGrain;

	private PhysicsFPSWalker physicsFPSWalker;

	private GameTask gameTask;

	private GameDataManager gameDataManager;

	private AudioManager audioManager;

	private Image blurBackground;

	private PlayerImageEffects playerImageEffects;

	private PlayerInventory playerInventory;

	private HealthMenu healthMenu;

	private PlayerCamera playerCamera;

	private EscapeMenu escapeMenu;

	private Transform controlsMenu;

	private PlayerHelmet playerHelmet;

	private PlayerInteractiveRobot playerInteractiveRobot;

	private PlayerAttributes playerAttributes;

	private PlayerAttributesFeedback playerAttributesFeedback;

	private Transform _transform;

	/// <summary>
	/// Receives HandleOpen from ShowMenu and HandleClose from HideMenu; AddMenuUIListener keeps
	/// entries unique.
	/// </summary>
	private System.Collections.Generic.List<MenuUIListener> menuUIListeners = new System.Collections.Generic.List<MenuUIListener>();

	/// <summary>
	/// Set only when HandleMenuAction opens the health menu; HideMenu consumes it to record the
	/// "openedhealthmenu" player flag once, then clears it.
	/// </summary>
	private bool openedByHibernationBot;

	private int menuUILayer;

	private MenuUIControllerDetectionListener menuControllerDetectionListener = new MenuUIControllerDetectionListener();

	/// <summary>
	/// Gates the three tabbed menus, while the next field gates the escape menu; both are
	/// recomputed by UpdateMenuViewableInLevel.
	/// </summary>
	private bool isMenuViewableInLevel = true;

	private bool isEscMenuViewableInLevel = true;

	/// <summary>
	/// True between ShowMenu and HideMenu; HandleMenuVisibility checks it so the overlay is not
	/// opened twice.
	/// </summary>
	private bool isActive;

	/// <summary>
	/// Per-frame flag: Update clears it first thing and the Handle methods set it, so
	/// HandleMenuVisibility acts only on frames where a menu toggle was requested; a value set
	/// outside Update stays until the next Update.
	/// </summary>
	private bool onKeyDown;

	/// <summary>
	/// Set by every Show method and cleared each Update; when false during a toggle,
	/// HandleMenuVisibility closes the overlay instead of opening it.
	/// </summary>
	private bool showMenu;

	/// <summary>
	/// Lets menu input through in Update even while DisabledPlayerUIKeyInput is true; set by
	/// HandleMenuAction and cleared once the player opens a menu by button.
	/// </summary>
	private bool isUsingMenuInConversation;

	/// <summary>
	/// Always kept in 0..2; Update wraps it when cycling tabs.
	/// </summary>
	private int tabIndex;

	/// <summary>
	/// Prevents a second WarnHelpEscapeMenu coroutine from starting while one is still showing its
	/// text.
	/// </summary>
	private bool showingWarningHelp;

	public virtual void Awake()
	{
		_transform = base.transform;
		gameDataManager = GameDataManager.GetInstance();
		// Assumes objects tagged "Player" and "PlayerDataManager" exist; a missing one makes the
		// chained call throw here.
		Transform transform = GameObject.FindWithTag("Player").transform;
		roboticVoice = (RoboticVoice)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice));
		playerDatagraph = (PlayerDatagraph)transform.GetComponent(typeof(PlayerDatagraph));
		playerManager = (PlayerManager)transform.GetComponent(typeof(PlayerManager));
		playerInventory = playerManager.GetPlayerInventory();
		healthMenu = playerManager.GetHealthMenu();
		playerCamera = playerManager.GetPlayerCamera();
		escapeMenu = playerManager.GetEscapeMenu();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		controlsMenu = (Transform)_transform.Find("Canvas/ControlsUI").GetComponent(typeof(Transform));
		playerHelmet = playerManager.GetPlayerHelmet();
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		playerAttributes = playerManager.GetPlayerAttributes();
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		playerImageEffects = playerManager.GetPlayerImageEffects();
		blurBackground = (Image)_transform.Find("Canvas/BlurBackground").GetComponent(typeof(Image));
		gameDataManager = GameDataManager.GetInstance();
		gameTask = (GameTask)gameDataManager.GetTransform().GetComponent(typeof(GameTask));
		replayer = ReInput.players.GetPlayer(0);
		menuCamera = (Camera)_transform.GetComponent(typeof(Camera));
		// The menu camera and its image effects start disabled; ShowBlur and HideBlur later toggle
		// only the camera.
		menuCamera.enabled = false;
		fisheye = (Fisheye)_transform.GetComponent(typeof(Fisheye));
		fisheye.enabled = false;
		bloom = (Bloom)_transform.GetComponent(typeof(Bloom));
		bloom.enabled = false;
		vignette = (VignetteAndChromaticAberration)_transform.GetComponent(typeof(VignetteAndChromaticAberration));
		vignette.enabled = false;
		tonemapper = (DeluxeTonemapper)_transform.GetComponent(typeof(DeluxeTonemapper));
		tonemapper.enabled = false;
		amplifyColor = (AmplifyColorBase)_transform.GetComponent(typeof(AmplifyColorBase));
		amplifyColor.enabled = false;
		noiseAndGrain = (NoiseAndGrain)_transform.GetComponent(typeof(NoiseAndGrain));
		noiseAndGrain.enabled = false;
		audioManager = AudioManager.GetInstance();
		// Zero Doppler keeps the open and close sounds at their set pitch regardless of any
		// movement of the menu object.
		menuAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Helmet, "menuaudio");
		menuAudio.dopplerLevel = 0f;
		// Subscribed here and removed only in OnSceneLoaded when a terminal scene loads.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual void OnDestroy()
	{
	}

	/// <summary>
	/// Marks the menu as opened from outside normal input so the input lock check in Update does
	/// not block it.
	/// </summary>
	public virtual void SetUsingMenuInConversation()
	{
		isUsingMenuInConversation = true;
	}

	public virtual void HandleMenuAction(MenuAction menuAction)
	{
		DebugLogging.Log("MenuUIHandler: handling menuAction " + menuAction);
		// Setting onKeyDown before the Show call lets the HandleMenuVisibility call inside that
		// Show method open the overlay and play the open sound.
		onKeyDown = true;
		SetUsingMenuInConversation();
		switch (menuAction)
		{
			case MenuAction.None:
			{
				break;
			}
			case MenuAction.ShowInventoryMenu:
			{
				tabIndex = 0;
				ShowInventoryMenu();
				ShowMenu();
				break;
			}
			case MenuAction.ShowHealthMenu:
			{
				tabIndex = 1;
				ShowHealthMenu();
				ShowMenu();
				// Set after ShowMenu so that the later HideMenu records the "openedhealthmenu"
				// player data.
				openedByHibernationBot = true;
				break;
			}
			case MenuAction.ShowMediaGalleryMenu:
			{
				tabIndex = 2;
				ShowPhotoGalleryMenu();
				ShowMenu();
				break;
			}
			case MenuAction.HideInventoryMenu:
			{
				HideInventoryMenu();
				break;
			}
			case MenuAction.HideHealthMenu:
			{
				HideHealthMenu();
				break;
			}
			case MenuAction.HideMediaGalleryMenu:
			{
				HidePhotoGalleryMenu();
				break;
			}
		}
	}

	public virtual void AddMenuUIListener(MenuUIListener muil)
	{
		if (!menuUIListeners.Contains(muil))
		{
			menuUIListeners.Add(muil);
		}
	}

	/// <summary>
	/// Runs as a coroutine: it throws at once if the Camera component is missing, registers for
	/// controller changes, then waits one second before filling in the instruction texts.
	/// </summary>
	public virtual IEnumerator Start()
	{
		if (!menuCamera)
		{
			throw new UnityException("Camera not found!");
		}
		menuUILayer = LayerMask.NameToLayer("MenuUI");
		menuControllerDetectionListener.menuUIHandler = this;
		PlayerImageEffects.InitializeNoiseAndGrainByPlatform(noiseAndGrain);
		InputHandler inputHandler = (InputHandler)GameObject.FindWithTag("RewiredInputManager").GetComponent(typeof(InputHandler));
		inputHandler.AddControllerDetectionListener(menuControllerDetectionListener);
		UpdateMenuViewableInLevel();
		// Instruction texts depend on input descriptions, so they are refreshed after a short
		// delay rather than on the first frame.
		yield return new WaitForSeconds(1f);
		UpdateInstructionTexts();
		HandleTitleTabsInstructions();
	}

	public virtual void UpdateInstructionTexts()
	{
		playerInventory.UpdateInstructionText();
		healthMenu.UpdateInstructionText();
		playerCamera.UpdateInstructionText();
		playerInteractiveRobot.UpdateInstructionText();
		escapeMenu.UpdateInstructionText();
		playerManager.GetQuickInventoryMenu().UpdateInstructionText();
		HandleTitleTabsInstructions();
	}

	public virtual void ShowBlur()
	{
		blurBackground.enabled = false;
		menuCamera.enabled = true;
	}

	/// <summary>
	/// Opens the overlay as a whole: it notifies listeners, clears subtitles, hides the action and
	/// left HUD texts, enables the menu camera and closes the quick inventory if open.
	/// </summary>
	public virtual void ShowMenu()
	{
		DebugLogging.Log("MenuUIHandler: show menu");
		System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(menuUIListeners);
		while (enumerator.MoveNext())
		{
			MenuUIListener menuUIListener = (MenuUIListener)Boo.Lang.Runtime.RuntimeServices.Coerce(enumerator.Current, typeof(MenuUIListener));
			menuUIListener.HandleOpen();
			UnityRuntimeServices.Update(enumerator, menuUIListener);
		}
		if (roboticVoice.HasSubtitles())
		{
			roboticVoice.HideSubtitles();
		}
		ActionsUI.gameObject.SetActive(false);
		playerHelmet.HideLeftHUDTexts();
		ShowBlur();
		playerManager.UpdateHelpControlText();
		if (playerManager.IsQuickInventoryMenuOpen())
		{
			playerManager.CloseQuickInventoryMenu();
		}
		isActive = true;
	}

	public virtual void HideBlur()
	{
		blurBackground.enabled = false;
		menuCamera.enabled = false;
	}

	/// <summary>
	/// Reverses ShowMenu and also hides every standard menu and the title tabs, so calling it alone
	/// leaves no submenu visible.
	/// </summary>
	public virtual void HideMenu()
	{
		DebugLogging.Log("MenuUIHandler: hide menu");
		System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(menuUIListeners);
		while (enumerator.MoveNext())
		{
			MenuUIListener menuUIListener = (MenuUIListener)Boo.Lang.Runtime.RuntimeServices.Coerce(enumerator.Current, typeof(MenuUIListener));
			menuUIListener.HandleClose();
			UnityRuntimeServices.Update(enumerator, menuUIListener);
		}
		HideStandardMenus();
		ActionsUI.gameObject.SetActive(true);
		playerHelmet.ShowLeftHUDTexts();
		HideBlur();
		playerManager.HideHelpControls();
		if (openedByHibernationBot)
		{
			if (!gameDataManager.HasPlayerDataValue("openedhealthmenu"))
			{
				gameDataManager.SetPlayerData("openedhealthmenu", true);
			}
			openedByHibernationBot = false;
		}
		isActive = false;
	}

	public virtual bool IsMenuActive()
	{
		return isActive;
	}

	/// <summary>
	/// Terminal scenes (Death, ExitGame, EscapeLoadGame) unsubscribe this handler; those scenes and
	/// Introduction skip the refresh of viewability and the Rewired player.
	/// </summary>
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		MenuUIHandler menuUIHandler = this;
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
		if (!(loadedScene.name == "Death") && !(loadedScene.name == "ExitGame") && !(loadedScene.name == "Introduction") && !(loadedScene.name == "EscapeLoadGame"))
		{
			menuUIHandler.UpdateMenuViewableInLevel();
			replayer = ReInput.players.GetPlayer(0);
		}
	}

	/// <summary>
	/// Checks run in order, so a prefix match wins over later cases; for example an active scene
	/// named "DreamA" allows the escape menu but not the tabbed menus, and any unmatched
	/// non-playable scene disables both.
	/// </summary>
	private void UpdateMenuViewableInLevel()
	{
		if (SceneManager.GetActiveScene().name.StartsWith("VR"))
		{
			isMenuViewableInLevel = false;
			isEscMenuViewableInLevel = false;
		}
		else if (SceneManager.GetActiveScene().name.StartsWith("Dream"))
		{
			isMenuViewableInLevel = false;
			isEscMenuViewableInLevel = true;
		}
		else if (SceneManager.GetActiveScene().name == "Credits")
		{
			isMenuViewableInLevel = true;
			isEscMenuViewableInLevel = true;
		}
		else if (SceneManager.GetActiveScene().name == "EmptyTest")
		{
			isMenuViewableInLevel = true;
			isEscMenuViewableInLevel = true;
		}
		else if (GameDataManager.IsLevelPlayable())
		{
			isMenuViewableInLevel = true;
			isEscMenuViewableInLevel = true;
		}
		else
		{
			isMenuViewableInLevel = false;
			isEscMenuViewableInLevel = false;
		}
	}

	public virtual void HideStandardMenus()
	{
		playerInventory.HidePlayerInventoryMenu();
		healthMenu.HideHealthMenu();
		playerCamera.HidePlayerCameraMenu();
		escapeMenu.HideEscapeMenu();
		controlsMenu.gameObject.SetActive(false);
		TitleTabs.gameObject.SetActive(false);
	}

	public virtual void HideEscapeMenu()
	{
		DebugLogging.Log("MenuUIHandler: hide escape menu");
		escapeMenu.HideEscapeMenu();
		playerAttributes.HideMeters();
		TitleTabs.gameObject.SetActive(false);
		HandleMenuVisibility();
	}

	/// <summary>
	/// Shows the escape menu and attribute meters while hiding the three tabbed menus, the controls
	/// UI and the title tabs.
	/// </summary>
	public virtual void ShowEscapeMenu()
	{
		DebugLogging.Log("MenuUIHandler: show escape menu");
		showMenu = true;
		escapeMenu.ShowEscapeMenu();
		playerAttributes.ShowMeters();
		playerInventory.HidePlayerInventoryMenu();
		healthMenu.HideHealthMenu();
		playerCamera.HidePlayerCameraMenu();
		controlsMenu.gameObject.SetActive(false);
		TitleTabs.gameObject.SetActive(false);
		HandleMenuVisibility();
	}

	public virtual void HandleEscapeMenu()
	{
		onKeyDown = true;
		if (escapeMenu.IsMenuOpen())
		{
			HideEscapeMenu();
		}
		else
		{
			ShowEscapeMenu();
		}
	}

	/// <summary>
	/// Any index outside 0..2 returns an empty string.
	/// </summary>
	public virtual string GetTabName(int index)
	{
		string result = string.Empty;
		switch (index)
		{
			case 0:
			{
				result = "Inventory";
				break;
			}
			case 1:
			{
				result = "Health";
				break;
			}
			case 2:
			{
				result = "Media Gallery";
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// On a joystick the bumper icons are shown beside the plain tab name; otherwise the icons are
	/// hidden and the name is prefixed with the input description for the tab's button, e.g.
	/// tabIndex 1 gives the description of action 23 followed by " Health". The same action ids 22,
	/// 23 and 24 are polled in Update to open the tabs.
	/// </summary>
	public virtual void HandleTitleTabsInstructions()
	{
		if (TitleTabs.gameObject.activeInHierarchy)
		{
			if (InputHandler.GetControllerType() == ControllerType.Joystick)
			{
				LeftBumperIcon.gameObject.SetActive(true);
				RightBumperIcon.gameObject.SetActive(true);
				SelectedTitleText.text = GetTabName(tabIndex);
				return;
			}
			LeftBumperIcon.gameObject.SetActive(false);
			RightBumperIcon.gameObject.SetActive(false);
			switch (tabIndex)
			{
				case 0:
				{
					SelectedTitleText.text = InputHandler.GetInputTypeDescription(22) + " Inventory";
					break;
				}
				case 1:
				{
					SelectedTitleText.text = InputHandler.GetInputTypeDescription(23) + " Health";
					break;
				}
				case 2:
				{
					SelectedTitleText.text = InputHandler.GetInputTypeDescription(24) + " Media Gallery";
					break;
				}
			}
		}
		else
		{
			LeftBumperIcon.gameObject.SetActive(false);
			RightBumperIcon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Each Show method for a tab follows one pattern: set showMenu, show its menu and the title
	/// tabs in active colours, hide the other menus, then let HandleMenuVisibility open the overlay
	/// if needed.
	/// </summary>
	public virtual void ShowInventoryMenu()
	{
		DebugLogging.Log("MenuUIHandler: showing inventory menu");
		showMenu = true;
		playerInventory.ShowPlayerInventoryMenu();
		TitleTabs.gameObject.SetActive(true);
		SelectedPanel.color = ActiveTitleColor;
		SelectedTitleText.color = ActiveTitleTextColor;
		healthMenu.HideHealthMenu();
		playerCamera.HidePlayerCameraMenu();
		escapeMenu.HideEscapeMenu();
		controlsMenu.gameObject.SetActive(false);
		HandleMenuVisibility();
	}

	public virtual void HideInventoryMenu()
	{
		DebugLogging.Log("MenuUIHandler: hiding inventory menu");
		playerInventory.HidePlayerInventoryMenu();
		TitleTabs.gameObject.SetActive(false);
		HandleMenuVisibility();
	}

	/// <summary>
	/// Toggles by current state; when it hides, showMenu is still false for the frame, so
	/// HandleMenuVisibility closes the whole overlay.
	/// </summary>
	public virtual void HandleInventoryMenu()
	{
		tabIndex = 0;
		onKeyDown = true;
		if (playerInventory.IsMenuOpen())
		{
			HideInventoryMenu();
		}
		else
		{
			ShowInventoryMenu();
		}
	}

	public virtual void ShowHealthMenu()
	{
		DebugLogging.Log("MenuUIHandler: showing health menu");
		showMenu = true;
		healthMenu.ShowHealthMenu();
		TitleTabs.gameObject.SetActive(true);
		SelectedPanel.color = ActiveTitleColor;
		SelectedTitleText.color = ActiveTitleTextColor;
		playerInventory.HidePlayerInventoryMenu();
		playerCamera.HidePlayerCameraMenu();
		escapeMenu.HideEscapeMenu();
		controlsMenu.gameObject.SetActive(false);
		HandleMenuVisibility();
	}

	public virtual void HideHealthMenu()
	{
		DebugLogging.Log("MenuUIHandler: hiding health menu");
		healthMenu.HideHealthMenu();
		TitleTabs.gameObject.SetActive(false);
		HandleMenuVisibility();
	}

	public virtual void HandleHealthMenu()
	{
		tabIndex = 1;
		onKeyDown = true;
		if (healthMenu.IsMenuOpen())
		{
			HideHealthMenu();
		}
		else
		{
			ShowHealthMenu();
		}
	}

	public virtual void ShowPhotoGalleryMenu()
	{
		DebugLogging.Log("MenuUIHandler: showing photo gallery menu");
		showMenu = true;
		playerCamera.ShowPlayerCameraMenu();
		TitleTabs.gameObject.SetActive(true);
		SelectedPanel.color = ActiveTitleColor;
		SelectedTitleText.color = ActiveTitleTextColor;
		playerInventory.HidePlayerInventoryMenu();
		healthMenu.HideHealthMenu();
		escapeMenu.HideEscapeMenu();
		controlsMenu.gameObject.SetActive(false);
		HandleMenuVisibility();
	}

	public virtual void HidePhotoGalleryMenu()
	{
		DebugLogging.Log("MenuUIHandler: hiding photo gallery menu");
		playerCamera.HidePlayerCameraMenu();
		TitleTabs.gameObject.SetActive(false);
		HandleMenuVisibility();
	}

	public virtual void HandlePhotoGalleryMenu()
	{
		HandlePhotoGalleryMenu(doZoom: false);
	}

	/// <summary>
	/// The zoom runs only when the gallery is being opened, never when it is closed.
	/// </summary>
	public virtual void HandlePhotoGalleryMenu(bool doZoom)
	{
		tabIndex = 2;
		onKeyDown = true;
		if (playerCamera.IsMenuOpen())
		{
			HidePhotoGalleryMenu();
			return;
		}
		ShowPhotoGalleryMenu();
		if (doZoom)
		{
			playerCamera.DoZoom();
		}
	}

	/// <summary>
	/// The escape menu is left out, so Update can tell apart closing a tabbed menu from toggling
	/// the escape menu.
	/// </summary>
	public virtual bool IsMenuVisible()
	{
		bool visible = playerInventory.IsMenuOpen();
		if (!visible)
		{
			visible = healthMenu.IsMenuOpen();
		}
		if (!visible)
		{
			visible = playerCamera.IsMenuOpen();
		}
		return visible;
	}

	/// <summary>
	/// Does nothing unless a toggle was requested this frame; the open sound plays even when the
	/// overlay was already active, while the close path always calls HideMenu.
	/// </summary>
	public virtual void HandleMenuVisibility()
	{
		DebugLogging.Log("MenuUIHandler: handle menu visibility - onKeyDown=" + onKeyDown + ", showMenu=" + showMenu + ", isActive=" + isActive);
		if (onKeyDown)
		{
			if (showMenu)
			{
				if (!IsMenuActive())
				{
					ShowMenu();
				}
				menuAudio.clip = OpenMenuSound;
				menuAudio.Play();
			}
			else
			{
				HideMenu();
				menuAudio.clip = CloseMenuSound;
				menuAudio.Play();
			}
			HandleTitleTabsInstructions();
		}
	}

	/// <summary>
	/// Closes the overlay first and then every individual menu, including the escape menu.
	/// </summary>
	public virtual void CloseMenu()
	{
		HideMenu();
		HideEscapeMenu();
		playerInventory.HidePlayerInventoryMenu();
		healthMenu.HideHealthMenu();
		playerCamera.HidePlayerCameraMenu();
		escapeMenu.HideEscapeMenu();
	}

	public virtual void Update()
	{
		// Clearing these first makes the flags reflect only toggles requested during this frame's
		// input handling.
		onKeyDown = false;
		showMenu = false;
		if (audioManager.IsInitialized())
		{
			if (escapeMenu.IsMenuOpen())
			{
				// The time scale eases toward slow time by deltaTime × 7 per frame; because
				// Unity's deltaTime is scaled, the steps shrink as time slows. Pitch is lowered
				// only after the target is reached and only once, guarded by DidSetPitch.
				if (!Mathf.Approximately(Time.timeScale, TimeUtility.GetSlowTime()))
				{
					Time.timeScale = Mathf.MoveTowards(Time.timeScale, TimeUtility.GetSlowTime(), Time.deltaTime * 7f);
				}
				else if (!audioManager.DidSetPitch())
				{
					audioManager.SetPitch(LowPassFilterLayer.Default, 0.05f);
					audioManager.SetPitch(LowPassFilterLayer.Ambient, 0.05f);
				}
			}
			else
			{
				// Leaving the escape menu snaps the time scale straight back rather than easing
				// it.
				if (!Mathf.Approximately(Time.timeScale, TimeUtility.GetDefaultTimeScale()))
				{
					Time.timeScale = TimeUtility.GetDefaultTimeScale();
				}
				if (audioManager.DidSetPitch())
				{
					Debug.Log("MenuUIHandler: restoring pitch audio for menu");
					audioManager.RestorePitch(LowPassFilterLayer.Default);
					audioManager.RestorePitch(LowPassFilterLayer.Ambient);
				}
			}
		}
		// While the escape menu is open only action 8 is handled: it closes a visible tabbed menu
		// and everything with it, or otherwise toggles the escape menu.
		if (escapeMenu.IsMenuOpen())
		{
			if (replayer.GetButtonDown(8))
			{
				if (IsMenuVisible())
				{
					Debug.Log("MenuUIHandler: closing menu with escape...");
					CloseMenu();
				}
				else
				{
					Debug.Log("MenuUIHandler: handling escape menu...");
					HandleEscapeMenu();
				}
			}
		}
		else if (!(playerManager.IsShowingExamineCamera() || playerManager.IsFocussedOnTerminal() || playerManager.IsListeningToRobot() || playerManager.IsBusyFocussingOnTerminal() || playerAttributesFeedback.IsDying() || (playerManager.DisabledPlayerUIKeyInput() && !isUsingMenuInConversation)))
		{
			// Keyboard users open each tab directly with its own action; other controllers toggle
			// the overlay with action 0 and cycle tabs with the bumper actions below.
			if (InputHandler.GetControllerType() == ControllerType.Keyboard)
			{
				if (isEscMenuViewableInLevel && replayer.GetButtonDown(8))
				{
					if (IsMenuVisible())
					{
						CloseMenu();
					}
					else
					{
						HandleEscapeMenu();
					}
				}
				else if (isMenuViewableInLevel)
				{
					if (replayer.GetButtonDown(22))
					{
						HandleInventoryMenu();
						isUsingMenuInConversation = false;
					}
					else if (replayer.GetButtonDown(23))
					{
						HandleHealthMenu();
						isUsingMenuInConversation = false;
					}
					else if (replayer.GetButtonDown(24))
					{
						HandlePhotoGalleryMenu();
						isUsingMenuInConversation = false;
					}
				}
				else
				{
					HandleMenuWarning();
				}
			}
			else if (isEscMenuViewableInLevel && replayer.GetButtonDown(8))
			{
				HandleEscapeMenu();
			}
			else if (isMenuViewableInLevel && replayer.GetButtonDown(0))
			{
				isUsingMenuInConversation = false;
				if (IsMenuActive())
				{
					HideMenu();
					menuAudio.clip = CloseMenuSound;
					menuAudio.Play();
				}
				else
				{
					// A fresh open from the controller always starts on the inventory tab.
					tabIndex = 0;
					HandleInventoryMenu();
				}
			}
			else
			{
				HandleMenuWarning();
			}
			// Tab cycling wraps both ways: from tab 0 action 17 goes to 2, and from tab 2 the
			// forward actions go to 0.
			if (IsMenuActive())
			{
				if (replayer.GetButtonDown(18))
				{
					CloseMenu();
				}
				if (InputHandler.GetControllerType() != ControllerType.Keyboard)
				{
					if (replayer.GetButtonDown(17))
					{
						tabIndex--;
						if (tabIndex < 0)
						{
							tabIndex = 2;
						}
						HandleTabMenu(tabIndex);
					}
					else if (replayer.GetNegativeButtonDown(13) || replayer.GetButtonDown(28))
					{
						tabIndex++;
						if (tabIndex > 2)
						{
							tabIndex = 0;
						}
						HandleTabMenu(tabIndex);
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the warning only when one of the menu actions was pressed this frame, and not while a
	/// warning is already shown.
	/// </summary>
	public virtual void HandleMenuWarning()
	{
		MenuUIHandler menuUIHandler = this;
		if ((replayer.GetButtonDown(8) || replayer.GetButtonDown(0) || replayer.GetButtonDown(22) || replayer.GetButtonDown(23) || replayer.GetButtonDown(24)) && !showingWarningHelp)
		{
			StartCoroutine(menuUIHandler.WarnHelpEscapeMenu());
		}
	}

	private IEnumerator WarnHelpEscapeMenu()
	{
		showingWarningHelp = true;
		string msg = null;
		// "Drop item to access menu" is shown only when holding an examine object outside a dream;
		// every other case gets the generic message.
		msg = ((!playerManager.HasExamineObject()) ? ((!playerManager.IsDream()) ? "Unable to open menu at the moment" : "Unable to open menu at the moment") : ((!playerManager.IsDream()) ? "Drop item to access menu" : "Unable to open menu at the moment"));
		ConsoleText ct = new ConsoleText(msg, "menu_ui_drop_item", ConsoleTextSound.None);
		// The flag clears only after the helmet text coroutine finishes, which keeps the warning
		// from being retriggered during its 4 second display.
		yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 4f));
		showingWarningHelp = false;
	}

	/// <summary>
	/// Runs the tab's toggle and then HandleMenuVisibility again; with the frame flags unchanged,
	/// the second call repeats the decision the toggle made.
	/// </summary>
	public virtual void HandleTabMenu(int index)
	{
		switch (index)
		{
			case 0:
			{
				HandleInventoryMenu();
				break;
			}
			case 1:
			{
				HandleHealthMenu();
				break;
			}
			case 2:
			{
				HandlePhotoGalleryMenu();
				break;
			}
		}
		HandleMenuVisibility();
	}

	public virtual void Main()
	{
	}
}
