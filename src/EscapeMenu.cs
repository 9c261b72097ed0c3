/*
 * Runs the in-game pause menu, which has four options: Resume, Options, Load Save and Exit Game.
 * Awake caches the player's components through Initialize and subscribes to scene loads. Start
 * creates a hidden settings tablet. ShowEscapeMenu and HideEscapeMenu toggle isActive, the blur,
 * the meters and the panel. While the menu is active, Update reads Rewired input each frame, moves
 * a 1-based index that wraps around, redraws the option labels through UpdateMenuOptionText and,
 * on Action, dispatches by index. The isBusy flag blocks all menu input while HandleSave runs. The
 * Options entry hands the tablet to the PlayerManager as the examined object, and a second press
 * takes it back.
 */
using UnityEngine.Rendering;
using UnityEngine.Audio;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Rewired;
using UnityEngine.SceneManagement;
using TMPro;

[Serializable]
public class EscapeMenu : MonoBehaviour {
	public Transform EscapePanel;
	public TextMeshProUGUI[] MenuOptions;
	public AudioClip NavigateSoundFX;
	public TextMeshProUGUI NavigateOptionText;
	public TextMeshProUGUI SelectOptionText;
	public TextMeshProUGUI RunModifierText;
	public TextMeshProUGUI CrouchText;
	public TextMeshProUGUI MoveText;
	public TextMeshProUGUI ThrowText;
	public TextMeshProUGUI RotateObjectText;
	public TextMeshProUGUI InventoryMenuText;
	public TextMeshProUGUI HealthMenuText;
	public TextMeshProUGUI PhotoGalleryMenuText;
	public TextMeshProUGUI QuickInventoryText;
	public TextMeshProUGUI InstructionText;
	public TextMeshProUGUI StatsText;
	public Transform SettingsTablet;
	private Transform settingsTablet;
	private ComputerInterface settingsComputer;
	private Transform _transform;
	private bool isActive = false;
	private GameDataManager gameDataManager;
	private SceneManagerHelper sceneManagerHelper;
	private MouseController mouseController;
	private MenuUIHandler menuUIHandler;
	private PlayerHelmet playerHelmet;
	private Transform player;
	private Player replayer;
	private PlayerManager playerManager;
	private PlayerAttributes playerAttributes;
	private PlayerImageEffects playerImageEffects;
	private Rigidbody playerRigidbody;
	[NonSerialized]
	public static float TotalPlayTime = 0f;
	private AudioSource menuAudio;
	private int index;
	private List<int> gameSaveIndexes = new List<int>();
	private bool isShowingSettingsTablet = false;
	/// <summary>
	/// Initialize runs here, before Start, and reads _transform, so _transform has to be assigned
	/// first. The navigation sound plays from an AudioSource added to this game object.
	/// </summary>
	public void Awake() {
		_transform = transform;    
		Initialize();
		AudioManager audioManager = AudioManager.GetInstance();
		menuAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_soundfx");
		menuAudio.clip = NavigateSoundFX;
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public void OnDestroy() {

	}

	private bool initialized = false;
	/// <summary>
	/// Takes the player as the great-grandparent of this transform and pulls every cached component
	/// from its PlayerManager. The method needs _transform, so it only works once Awake has set it.
	/// It can run more than once, because scene loads and UpdateInstructionText call it again.
	/// </summary>
	public void Initialize() {
		replayer = ReInput.players.GetPlayer(0);
		player = _transform.parent.parent.parent;
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerRigidbody = playerManager.GetPlayerRigidbody();
		playerAttributes = playerManager.GetPlayerAttributes();
		playerHelmet = playerManager.GetPlayerHelmet();
		menuUIHandler = playerManager.GetMenuUIHandler();
		mouseController = playerManager.GetMouseController();
		playerImageEffects = playerManager.GetPlayerImageEffects();
		initialized = true;
	}

	public bool IsInitialized() {
		return initialized;
	}

	/// <summary>
	/// For scenes other than the four named ones, this refreshes gameDataManager only when the
	/// level is playable, clears isBusy and re-caches the components. Death, ExitGame and
	/// EscapeLoadGame unsubscribe this handler. Introduction neither re-initializes nor
	/// unsubscribes.
	/// </summary>
	public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" 
			&& loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame") {
			if (GameDataManager.IsLevelPlayable()) {
				gameDataManager = GameDataManager.GetInstance();
			}
			
			isBusy = false;
			
			Initialize(); 
		}

		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" 
			|| loadedScene.name == "EscapeLoadGame") {
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
	}

	/// <summary>
	/// Builds three help lines: navigate, choose and show/hide. On keyboard the MenuUp and MenuDown
	/// descriptions are joined back to back; on controllers the VerticalMovement description stands
	/// for both. The method then refreshes the player's help text and redraws the options at the
	/// current index.
	/// </summary>
	public void UpdateInstructionText() {
		if (!IsInitialized()) {
			Initialize();
		}
		StringBuilder instructionText = new StringBuilder();
		if (InputHandler.GetControllerType() == ControllerType.Keyboard) {
			instructionText.Append(InputHandler.GetInputTypeDescription(InputHandlerTypes.MenuUp));
			instructionText.Append(InputHandler.GetInputTypeDescription(InputHandlerTypes.MenuDown));
		} else {
			instructionText.Append(InputHandler.GetInputTypeDescription(InputHandlerTypes.VerticalMovement));
		}

		instructionText.Append(" Navigate Options");
		instructionText.Append("\n");
		instructionText.Append(InputHandler.GetInputTypeDescription(InputHandlerTypes.Action));
		instructionText.Append(" Choose Option");
		instructionText.Append("\n");
		instructionText.Append(InputHandler.GetInputTypeDescription(InputHandlerTypes.EscapeMenu));
		instructionText.Append(" Show/Hide Menu");
		InstructionText.text = instructionText.ToString();
		playerManager.UpdateHelpControlText();
		UpdateMenuOptionText(index);
	}

	/// <summary>
	/// gameDataManager must be set before UpdateMenuOptionText, which reads total_play_time from
	/// it. The tablet is instantiated here and parked 2 units behind this transform, parented to it
	/// and inactive, until ShowSettingsTablet moves it.
	/// </summary>
	public void Start() {
		gameDataManager = GameDataManager.GetInstance();
		sceneManagerHelper = (SceneManagerHelper)_transform.parent.parent.parent.GetComponent(typeof(SceneManagerHelper));
		index = 1;
		UpdateMenuOptionText(index);
		UpdateInstructionText();
		settingsTablet = (Transform)Instantiate(SettingsTablet, _transform.position, Quaternion.identity);
		settingsComputer = (ComputerInterface)settingsTablet.GetComponent(typeof(ComputerInterface));
		settingsTablet.parent = _transform;
		settingsTablet.position = _transform.position + _transform.forward * -2f;
		settingsTablet.gameObject.SetActive(false);
	}

	public void HideEscapeMenu() {
		isActive = false;
		playerImageEffects.DisableBlurEffects();
		playerAttributes.HideMeters();
		EscapePanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Resets the cursor to Resume. It loads and sorts the save indexes before redrawing, so the
	/// Load Save entry's grey state matches the saves that exist now.
	/// </summary>
	public void ShowEscapeMenu() {
		isActive = true;
		index = 1;
		gameSaveIndexes = gameDataManager.GetSaveIndexes();
		playerImageEffects.EnableBlurEffects();
		playerAttributes.ShowMeters();
		gameSaveIndexes.Sort();
		UpdateInstructionText();
		UpdateMenuOptionText(index);
		EscapePanel.gameObject.SetActive(true);
	}

	public bool IsMenuOpen() {
		return isActive;
	}

	/// <summary>
	/// Prefixes a red "&gt;" when the entry is selected and wraps the label in a 5% indent. An
	/// action of -2 marks the Load Save entry, which turns grey (#808080) while gameSaveIndexes is
	/// empty. Example: (true, " Resume", -1) gives
	/// "&lt;color=red&gt;&lt;alpha=#FF&gt;&gt;&lt;/color&gt;&lt;indent=5%&gt;
	/// Resume&lt;/indent&gt;".
	/// </summary>
	private string GetInventoryMenuText(bool indexActive, string menuText, int action) {
		StringBuilder data = new StringBuilder();
		string text = String.Empty;
		if (indexActive) {
			text = "<color=red><alpha=#FF>></color>";			
			data.Append(text);
		}
		data.Append("<indent=5%>");
		if (action == -2) {
			if (gameSaveIndexes.Count == 0) {
				data.Append("<color=#808080>"); 
				data.Append(menuText); 
				data.Append("</color>");
			}else{ 
				data.Append(menuText);
			}
		} else {
			data.Append(menuText);
		}
		data.Append("</indent>");
		return data.ToString();
	}

	/// <summary>
	/// An unselected entry always gets just the indent. A selected entry gets the red "&gt;" unless
	/// the level is playable and the player rigidbody is kinematic; in that case it gets a grey
	/// "x".
	/// </summary>
	public String GetSaveStateIndentText(bool selected) {
		if (!GameDataManager.IsLevelPlayable()) {
			return !selected ? "<indent=5%>" : "<color=red><alpha=#FF>></color><indent=5%>";
		}
		if (!playerRigidbody.isKinematic) {
			return !selected ? "<indent=5%>" : "<color=red><alpha=#FF>></color><indent=5%>";
		}
		return !selected ? "<indent=5%>" : "<color=#808080><alpha=#FF>x</color><indent=5%>";
	}

	/// <summary>
	/// Formats seconds as HH:MM:SS from the TimeSpan components, so 3725.4 gives "01:02:05". Days
	/// are not shown, so 90000 s (25 h) gives "01:00:00".
	/// </summary>
	public String ConvertTimestamp(float dur) {
		TimeSpan ts = TimeSpan.FromSeconds(dur);
		StringBuilder str = new StringBuilder();
		str.Append(ts.Hours.ToString("00"));
		str.Append(":");
		str.Append(ts.Minutes.ToString("00"));
		str.Append(":");
		str.Append(ts.Seconds.ToString("00"));
		return str.ToString();
	}

	/// <summary>
	/// First rewrites the stats block. Total time comes from player data (default 0), current time
	/// is Time.time, in seconds since the game started, and the version follows. Then only entry i
	/// is highlighted. MenuOptions is indexed 0 to 3, so it needs at least four elements.
	/// </summary>
	public void UpdateMenuOptionText(int i) {
		EscapeMenu ctx = this;
		float level_time = gameDataManager.GetPlayerData("total_play_time", 0f);
		StringBuilder levelTime = new StringBuilder();
		levelTime.Append("Total Play Time: ");
		levelTime.Append(ConvertTimestamp(level_time));
		levelTime.Append("\n");
		levelTime.Append("Current Play Time: ");
		levelTime.Append(ConvertTimestamp(Time.time));
		levelTime.Append("\n");
		levelTime.Append("<color=orange>Version: ");
		levelTime.Append(BuildDate.Version());
		levelTime.Append("</color>");
		StatsText.text = levelTime.ToString();
		// Any i outside 1 to 4 falls to default, which draws the same as case 1, with Resume
		// highlighted.
		switch (i) { 
			case 1:{
				MenuOptions[0].text = ctx.GetInventoryMenuText(true, " Resume", -1);
				MenuOptions[1].text = ctx.GetInventoryMenuText(false, " Options", -1);
				MenuOptions[2].text = ctx.GetInventoryMenuText(false, " Load Save", -2);
				MenuOptions[3].text = ctx.GetInventoryMenuText(false, " Exit Game", -1);
				break;
			}
			case 2:{
				MenuOptions[0].text = ctx.GetInventoryMenuText(false, " Resume", -1);
				MenuOptions[1].text = ctx.GetInventoryMenuText(true, " Options", -1);
				MenuOptions[2].text = ctx.GetInventoryMenuText(false, " Load Save", -2);
				MenuOptions[3].text = ctx.GetInventoryMenuText(false, " Exit Game", -1);
				break;
			}
			case 3:{
				MenuOptions[0].text = ctx.GetInventoryMenuText(false, " Resume", -1);
				MenuOptions[1].text = ctx.GetInventoryMenuText(false, " Options", -1);
				MenuOptions[2].text = ctx.GetInventoryMenuText(true, " Load Save", -2);
				MenuOptions[3].text = ctx.GetInventoryMenuText(false, " Exit Game", -1);
				break;
			}
			case 4:{
				MenuOptions[0].text = ctx.GetInventoryMenuText(false, " Resume", -1);
				MenuOptions[1].text = ctx.GetInventoryMenuText(false, " Options", -1);
				MenuOptions[2].text = ctx.GetInventoryMenuText(false, " Load Save", -2);
				MenuOptions[3].text = ctx.GetInventoryMenuText(true, " Exit Game", -1);
				break;
			}
			default: {
				MenuOptions[0].text = ctx.GetInventoryMenuText(true, " Resume", -1);
				MenuOptions[1].text = ctx.GetInventoryMenuText(false, " Options", -1);
				MenuOptions[2].text = ctx.GetInventoryMenuText(false, " Load Save", -2);
				MenuOptions[3].text = ctx.GetInventoryMenuText(false, " Exit Game", -1);
				break;
			}
		}
	}

    /// <summary>
    /// Does nothing while the menu is closed. Every branch also checks isBusy, so no input is taken
    /// during HandleSave. On controllers, a negative press on the vertical axis counts as down and
    /// a positive press as up.
    /// </summary>
    public void Update() {
        if (isActive) {
			bool logUp = false;
			bool logDown = false;
			if (InputHandler.GetControllerType() == ControllerType.Keyboard) {
				logUp = replayer.GetButtonDown(InputHandlerTypes.MenuUp);
				logDown = replayer.GetButtonDown(InputHandlerTypes.MenuDown);
			} else {
				logDown = replayer.GetNegativeButtonDown(InputHandlerTypes.VerticalMovement);
				logUp = replayer.GetButtonDown(InputHandlerTypes.VerticalMovement);
			}
			// The index wraps at both ends. With four options, down from 4 gives 5, which becomes
			// 1, and up from 1 gives 0, which becomes 4.
			if (logDown && !isBusy) {
				index = index + 1;
				if (index > MenuOptions.Length) {
					index = 1;
				}
				// The click restarts only when it is not already playing, so quick presses don't
				// cut it off.
				if (!menuAudio.isPlaying) {
					menuAudio.Play();
				}
				UpdateMenuOptionText(index);
			} else if (logUp && !isBusy) {
				index = index - 1;
				if (index < 1) {
					index = MenuOptions.Length;
				}
				if (!menuAudio.isPlaying) {
					menuAudio.Play();
				}
				UpdateMenuOptionText(index);
			} else if (replayer.GetButtonDown(InputHandlerTypes.Action) && !isBusy) {
				switch (index) {   
					case 1: { 
						menuUIHandler.CloseMenu();
						break;
					}
					case 2: {
						// Options toggles the tablet. Hiding runs as a coroutine because it spans
						// frames.
						if (isShowingSettingsTablet) {
							StartCoroutine(HideSettingsTablet());
						}else {
							ShowSettingsTablet();
						}
						break;
					}
					case 3: {
						LoadLastSave();
						break;
					}
					case 4: {
						Application.Quit();
						break;
					}
					default: {
						menuUIHandler.CloseMenu();
						break;
					}
				}   
			} else if (replayer.GetButtonDown(InputHandlerTypes.Pause) && !isBusy) {
				menuUIHandler.CloseMenu();
			}
		}
	}

	/// <summary>
	/// Acts only if a save index was found when the menu last opened. It stores the load type
	/// "save", restores the default time scale and loads the EscapeLoadGame scene.
	/// </summary>
	public void LoadLastSave() {
		if (gameSaveIndexes.Count > 0) {
			gameDataManager.SetPlayerData("escape_menu_load_type", "save");
			Time.timeScale = TimeUtility.GetDefaultTimeScale();
			sceneManagerHelper.LoadLevel("EscapeLoadGame");
		}
	}

	/// <summary>
	/// Same as LoadLastSave, but it stores "checkpoint" and leaves Time.timeScale unchanged.
	/// </summary>
	public void LoadLastCheckpoint() {
		if (gameSaveIndexes.Count > 0) {
			gameDataManager.SetPlayerData("escape_menu_load_type", "checkpoint");
			sceneManagerHelper.LoadLevel("EscapeLoadGame");
		}
	}

	/// <summary>
	/// Closes both menus and tries to put away any object being examined. If one is still held, it
	/// shows a warning, with only one warning running at a time. Otherwise it detaches the tablet,
	/// places it 2 units in front and makes it the examined object.
	/// </summary>
	public void ShowSettingsTablet() {
		menuUIHandler.HideEscapeMenu();
		menuUIHandler.HideMenu();
		if (playerManager.HasExamineObject()) {
			playerManager.InventoryExamineObject();
		}
		if (!playerManager.HasExamineObject()) {
			settingsTablet.parent = null;
			settingsTablet.gameObject.SetActive(true);
			settingsTablet.position = _transform.position + _transform.forward * 2f;
			playerManager.FindExamineObject(settingsTablet, UIAction.Interact);
			isShowingSettingsTablet = true;
		} else if (!isShowingSettingsWarning) {
			StartCoroutine(HandleSettingsWarning());
		}
	}

	private bool isShowingSettingsWarning = false;
	/// <summary>
	/// The flag stops stacked warnings. After 0.25 s the message shows on the helmet's left console
	/// for 3.5 s, and the flag clears only when that coroutine finishes.
	/// </summary>
	public IEnumerator HandleSettingsWarning() {
		isShowingSettingsWarning = true;
		yield return new WaitForSeconds(0.25f);
		var ct = new ConsoleText("Please drop/take your currently held object before using the Settings Tablet", 
			"escape_menu_drop_message", ConsoleTextSound.None);
		yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 3.5f));
		isShowingSettingsWarning = false;
	}
	
	private bool isHidingSettingsTablet = false;
	/// <summary>
	/// Returns at once if a hide is already running. It waits one frame before and one frame after
	/// resetting the examine object, then re-parks the tablet behind this transform, hides it and
	/// closes both menus.
	/// </summary>
	public IEnumerator HideSettingsTablet() {
		if (isHidingSettingsTablet) {
			yield break;
		}
		isHidingSettingsTablet = true;
		yield return null;
		playerManager.ResetExamineObject();
		yield return null;
		settingsTablet.parent = _transform;
		settingsTablet.position = _transform.position + _transform.forward * -2f;
		settingsTablet.gameObject.SetActive(false);
		playerManager.HideExamineCamera();
		isHidingSettingsTablet = false;
		isShowingSettingsTablet = false;
		menuUIHandler.HideEscapeMenu();
		menuUIHandler.HideMenu();
	}

	private bool isBusy = false;
	/// <summary>
	/// isBusy blocks menu input until the end. Once the save completes, the first option's label
	/// goes from "Saving" to "Saved" to "Save" over about 2 s. ShowSavingVisual runs alongside and
	/// is not awaited.
	/// </summary>
	public IEnumerator HandleSave() {
		isBusy = true;

		ResourceManager.BroadcastFacilityMessage(
			new FacilityBroadcastMessage("NeuralMemorySaved",
				FacilityBroadcastMessageType.Speakers));
		
		MenuOptions[0].text = "<color=red><alpha=#FF>></color><indent=5%>Saving Session: " + 
				gameDataManager.GetSessionId() + "</indent>";
		StartCoroutine(sceneManagerHelper.ShowSavingVisual());
		yield return StartCoroutine(gameDataManager.Save());
		yield return new WaitForSeconds(1);
		MenuOptions[0].text = "<color=red><alpha=#FF>></color><indent=5%>Saved Session: " + 
				gameDataManager.GetSessionId() + "</indent>";
		yield return new WaitForSeconds(1);
		MenuOptions[0].text = "<color=red><alpha=#FF>></color><indent=5%>Save Session: " + 
				gameDataManager.GetSessionId() + "</indent>";
		isBusy = false;
	}

	public void Main() {

	}
}
