/*
 * Drives the player's on-screen action prompts and helmet hints: it turns lists of ItemSlotAction
 * into labelled slots and turns button presses into UIAction requests. Actions arrive through
 * SetItemSlotActions. LoadItemSlots places them either into one world prompt or into four
 * directional examine slots, and Show, Hide, HideFromView and ShowInView switch which of those is
 * on screen. Each frame Update reads the Rewired player and starts HandleAction for the pressed
 * slot. HandleAction waits on PerformUIAction, which offers the action to the player manager and
 * then to every subsystem that accepts it. Flags such as isHandlingAction, isPerformingUIAction
 * and lockFocusUIAction are shared by these coroutines to keep their work from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Boo.Lang.Runtime;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UnityScript.Lang;

/// <summary>
/// Unity component that sits on the same object as PlayerManager, which Awake looks up with
/// GetComponent. Awake finds the UI children and collaborators, and Start then records their
/// default positions and colours, so Start relies on everything Awake has found.
/// </summary>
[Serializable]
public class PlayerUI : MonoBehaviour
{
	/// <summary>
	/// Actions that operate something in the world. IsActivatableUIAction scans this list in order,
	/// so a lookup costs one comparison per entry.
	/// </summary>
	[NonSerialized]
	public static UIAction[] ActivatableUIActions = new UIAction[]
	{
		UIAction.Activate,
		UIAction.Deactivate,
		UIAction.Arm,
		UIAction.Disarm,
		UIAction.Interact,
		UIAction.PullLever,
		UIAction.ImportMedia,
		UIAction.Talk,
		UIAction.TurnKnob,
		UIAction.TurnValve,
		UIAction.Eat,
		UIAction.Drink,
		UIAction.Open,
		UIAction.Close,
		UIAction.Sleep,
		UIAction.Listen,
		UIAction.TurnLightOn,
		UIAction.TurnLightOff,
		UIAction.TurnOn,
		UIAction.TurnOff,
		UIAction.NextScreen,
		UIAction.Raise,
		UIAction.Lower,
		UIAction.BuyNutritionPack,
		UIAction.BuyMedicine,
		UIAction.Use,
		UIAction.PlayMessage,
		UIAction.OpenDoor,
		UIAction.Operate,
		UIAction.UseFirstAid,
		UIAction.UseMedication,
		UIAction.PickPlant,
		UIAction.PullToMove,
		UIAction.SwipeScreen
	};

	/// <summary>
	/// After PerformUIAction finishes one of these actions, the prompt closes, but only when the
	/// action is not in FocusUIActions, the UI is showing and the player manager reported that it
	/// handled the action.
	/// </summary>
	[NonSerialized]
	public static UIAction[] HidePostUIActions = new UIAction[]
	{
		UIAction.Drop,
		UIAction.Inventory,
		UIAction.Sleep,
		UIAction.OpenHelmet,
		UIAction.Equip,
		UIAction.Operate,
		UIAction.Hold,
		UIAction.Open,
		UIAction.Close,
		UIAction.TurnLightOff,
		UIAction.TurnLightOn,
		UIAction.TurnOn,
		UIAction.TurnOff
	};

	/// <summary>
	/// Actions that keep the prompt open after they run, even if they also appear in
	/// HidePostUIActions.
	/// </summary>
	[NonSerialized]
	public static UIAction[] FocusUIActions = new UIAction[]
	{
		UIAction.Talk,
		UIAction.Interact,
		UIAction.CompassOn
	};

	public AudioClip NavigationSound;

	private AudioSource uiAudio;
	/// <summary>
	/// Rewired player 0. It is fetched again in OnSceneLoaded so that input keeps working after
	/// scene changes.
	/// </summary>
	private Player replayer;

	[NonSerialized]
	private static Dictionary<UIAction, UIAction> toggleUIActions = new Dictionary<UIAction, UIAction>();

	public RectTransform ActionsUI;
	public RectTransform ExamineScreenPanel;

	public PowerMeter HelmetFlashlightHoldButton;
	public PowerMeter HelmetOpenCloseHoldButton;

	public TextMeshProUGUI HelmetFlashlightInstruction;
	public TextMeshProUGUI HelmetOpenCloseInstruction;
	public TextMeshProUGUI HelmetSmartHealInstruction;
	public Image HelmetUseInstructionsBackground;
	public Image HelmetSmartHealInstructionUnderline;
	private Image helmetSmartHealBackground;

	public AudioClip HelmetSmartHealSoundFX;

	public TextMeshProUGUI ReloadText;
	private Image reloadBackground;

	public bool DoDebug = false;

	public TextMeshProUGUI keyOptionName;
	public Image keyOptionGradient;

	/// <summary>
	/// The single prompt shown in the world, used when exactly one action is available outside the
	/// examine camera.
	/// </summary>
	private ItemSlotObject interactWorldItemSlot = new ItemSlotObject();
	private TextMeshProUGUI interactWorldSprite;
	private RectTransform interactWorldRectTransform;
	private Vector3 interactWorldAnchoredPositionDefault;
	private Image interactWorldUIActionLine;

	/// <summary>
	/// Default anchored x positions that ShowInView restores: index 0 for the world prompt, index 1
	/// for the examine panel. Start casts them to int, so a stored -200.6 comes back as -200.
	/// </summary>
	private int[] defaultAnchoredXPositions = new int[3];

	/// <summary>
	/// Four examine slots. The array index is the slot index returned by GetActivateInputSlotIndex
	/// and shown by UpdateItemSlotCenter.
	/// </summary>
	private ItemSlotObject[] itemSlots = new ItemSlotObject[4];

	private Color scrollActivateColor;

	private Color itemSlotDefaultColor;
	private Vector3 itemSlotParentAnchoredPositionDefault;

	private Color interactWorldDefaultColor;

	private Vector3 examineScreenPanelPointerDefault;
	private Color examineScreenPanelDefaultColor;

	public float ScrollIconMovementRate = 0.08f;

	private PhysicsFPSWalker physicsFPSWalker;

	private MenuUIHandler menuUIHandler;

	private GameTask gameTask;

	private GameDataManager gameDataManager;

	private JSONManager jsonManager;

	private InteractiveUIElementJSON interactiveUIElementJSON = new InteractiveUIElementJSON();
	private InteractiveUIElementHandler interactiveUIElementHandler;

	/// <summary>
	/// While set, Hide and Initialize leave the prompt untouched, so a focus action keeps its UI
	/// open.
	/// </summary>
	private bool lockFocusUIAction;

	private UIItemSlotTransform[] itemSlotTransforms;

	/// <summary>
	/// Set for the 0.3 second center flash so that Update does not start a second flash on top of
	/// it.
	/// </summary>
	private bool flashingItemSlotCenter;

	private ItemSlotAction[] itemSlotActions;
	private float lastTimeLoadItemSlots;

	private Transform _transform;

	private PlayerManager playerManager;
	private PlayerHelmet playerHelmet;
	private PlayerInventory playerInventory;
	private Flashlight flashlight;
	private PlayerDatagraph playerDatagraph;
	private PlayerCamera playerCamera;
	private Camera playerRealCamera;
	private RoboticVoice roboticVoice;
	private PlayerInteractiveRobot playerInteractiveRobot;
	private ProjectionMap compassMap;

	private Image interactWorldUIActionGradient;
	private TextMeshProUGUI itemSlotUICenter;

	/// <summary>
	/// Set at the end of Start. Hide does nothing until it is true, because Hide touches objects
	/// that Start sets up.
	/// </summary>
	private bool started;
	
	public virtual void LockFocusUIAction()
	{
		lockFocusUIAction = true;
	}
	
	public virtual void UnlockFocusUIAction()
	{
		lockFocusUIAction = false;
	}
	
	/// <summary>
	/// Switches off the helmet hints, world sprite and center icon. It does not change isShowing or
	/// the examine panel.
	/// </summary>
	public virtual void HideHUD()
	{
		UIUtility.SetEnabled(HelmetFlashlightInstruction, false);
		UIUtility.SetEnabled(HelmetOpenCloseInstruction, false);
		UIUtility.SetEnabled(interactWorldSprite, false);
		UIUtility.SetEnabled(itemSlotUICenter, false);
		UIUtility.SetEnabled(HelmetSmartHealInstruction, false);
	}
	
	public virtual bool IsFocusUIActionLocked() => lockFocusUIAction;

	public static bool IsActivatableUIAction(UIAction action)
	{
		foreach (UIAction activateUIAction in ActivatableUIActions)
		{
			if (action == activateUIAction)
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an action with no opposite, and for any action before the
	/// first Awake has filled the map, so check IsToggleableUIAction first.
	/// </summary>
	public static UIAction GetToggleUIAction(UIAction onAction) => toggleUIActions[onAction];

	public static bool IsToggleableUIAction(UIAction action) => toggleUIActions.ContainsKey(action);

	/// <summary>
	/// Ignored while an option-menu action is active, so the slots the player is acting on are not
	/// replaced in the middle of that action.
	/// </summary>
	public virtual void SetItemSlotActions(ItemSlotAction[] isa)
	{
		if (!isFromOption)
			LoadItemSlots(isa);
	}

	/// <summary>
	/// Clears all four slots. On keyboard it labels them with input types 4 to 7 in slot order; on
	/// other controllers it leaves the labels empty. It also hides the world prompt parts and marks
	/// the UI as not showing. LoadItemSlots calls it before filling slots.
	/// </summary>
	public virtual void ResetItemSlots()
	{
		ControllerType controller = InputHandler.GetControllerType();
		// Index i of this array becomes the instruction of itemSlots[i], so the order must stay
		// aligned with Update's buttons 4 to 7 for slots 0 to 3.
		string[] keyDescriptions =
		{
			InputHandler.GetInputTypeDescription(4),
			InputHandler.GetInputTypeDescription(5),
			InputHandler.GetInputTypeDescription(6),
			InputHandler.GetInputTypeDescription(7)
		};
		
		for (int i = 0; i < itemSlots.Length; i++)
		{
			ItemSlotObject iso = itemSlots[i];
			iso.Reset();
			
			if (controller == ControllerType.Keyboard)
				iso.inputInstruction = keyDescriptions[i];
			else
				iso.inputInstruction = string.Empty;
		}
		
		UpdateItemSlotCenter(-1);
		
		interactWorldItemSlot.Reset();
		
		interactWorldItemSlot.textMeshPro.gameObject.SetActive(false);
		
		UIUtility.SetEnabled(interactWorldSprite, false);
		
		UIUtility.SetEnabled(interactWorldUIActionGradient, false);
		UIUtility.SetEnabled(interactWorldUIActionLine, false);
		
		UIUtility.SetEnabled(keyOptionName, false);
		UIUtility.SetEnabled(keyOptionGradient, false);
		
		playerHelmet.HideInstructionGradient();
		
		isShowing = false;
	}

	/// <summary>
	/// Lights the directional icon for a slot for 0.3 seconds, then returns it to the neutral icon.
	/// </summary>
	public virtual IEnumerator FlashItemSlotCenter(int index)
	{
		flashingItemSlotCenter = true;
		
		UpdateItemSlotCenter(index);
		
		yield return new WaitForSeconds(0.3f);
		
		UpdateItemSlotCenter(-1);
		
		flashingItemSlotCenter = false;
	}

	/// <summary>
	/// Index 0 to 3 picks up, down, left or right, and any other value, such as -1, picks the
	/// neutral icon. The atlas depends on whether the current controller is a keyboard or a pad.
	/// </summary>
	public virtual void UpdateItemSlotCenter(int index)
	{
		if (InputHandler.GetControllerType() == ControllerType.Keyboard)
		{
			switch (index)
			{
				case 0:
					itemSlotUICenter.text = "<sprite=\"Controller_Atlas\" name=\"keyboard_arrows_up\">";
					break;
				case 1:
					itemSlotUICenter.text = "<sprite=\"Controller_Atlas\" name=\"keyboard_arrows_down\">";
					break;
				case 2:
					itemSlotUICenter.text = "<sprite=\"Controller_Atlas\" name=\"keyboard_arrows_left\">";
					break;
				case 3:
					itemSlotUICenter.text = "<sprite=\"Controller_Atlas\" name=\"keyboard_arrows_right\">";
					break;
				default:
					itemSlotUICenter.text = "<sprite=\"Controller_Atlas\" name=\"keyboard_arrows\">";
					break;
			}
		}
		else
		{
			switch (index)
			{
				case 0:
					itemSlotUICenter.text = "<sprite=\"Controller_Atlas\" name=\"controller_d_pad_up\">";
					break;
				case 1:
					itemSlotUICenter.text = "<sprite=\"Controller_Atlas\" name=\"controller_d_pad_down\">";
					break;
				case 2:
					itemSlotUICenter.text = "<sprite=\"Controller_Atlas\" name=\"controller_d_pad_left\">";
					break;
				case 3:
					itemSlotUICenter.text = "<sprite=\"Controller_Atlas\" name=\"controller_d_pad_right\">";
					break;
				default:
					itemSlotUICenter.text = "<sprite=\"Controller_Atlas\" name=\"controller_d_pad\">";
					break;
			}
		}
	}
	
	/// <summary>
	/// Inserts a space before every uppercase letter after the first character, so "TurnLightOn"
	/// becomes "Turn Light On". The first character is read directly, so the input needs at least
	/// one character.
	/// </summary>
	public static string ConvertToCamelCase(string camelCase)
	{
		List<char> output = new List<char>();
		output.Add(camelCase[0]);
		
		foreach (char c in camelCase.Substring(1))
		{
			if (Char.IsUpper(c))
			{
				// Character code 32 is a space.
				output.Add(Convert.ToChar(32));
				output.Add(c);
			}
			else
				output.Add(c);
		}
		
		return new string(output.ToArray());
	}

	public virtual bool HasItemSlotActions() => (itemSlotActions != null && itemSlotActions.Length > 0);

	public virtual ItemSlotAction[] GetItemSlotActions() => itemSlotActions;

	public virtual string FormatItemSlotText(string s) => s;

	/// <summary>
	/// Maps an action to the examine slot it occupies: Eat, Drink, UseMedication and UseFirstAid go
	/// to 0, Drop and Examine to 1, Hold, Equip and any action without its own case to 2, Inventory
	/// to 3, and None to -1, which LoadItemSlots skips. For example, Talk falls through to 2.
	/// </summary>
	public static int GetActivateInputSlotIndex(UIAction uiAction)
	{
		int i;
		switch (uiAction)
		{
			case UIAction.None:
				i = -1;
				break;
			
			case UIAction.Inventory:
				i = 3;
				break;
			
			case UIAction.Drop:
			case UIAction.Examine:
				i = 1;
				break;
			
			case UIAction.Hold:
			case UIAction.Equip:
				i = 2;
				break;
			
			case UIAction.Eat:
			case UIAction.Drink:
			case UIAction.UseMedication:
			case UIAction.UseFirstAid:
				i = 0;
				break;
			
			default:
				i = 2;
				break;
		}
		
		return i;
	}

	/// <summary>
	/// Builds the slot label from the description of the action in interactiveUIElementHandler. On
	/// keyboard the key hint sits on the side facing the slot's direction: description above the
	/// key for slot 0, key above description for slot 1, description then key for slot 2, key then
	/// description for slot 3. On a pad only the description is shown. Any index outside 0 to 3
	/// returns null.
	/// </summary>
	private string FormatInputInstructions(int index, UIAction uiAction)
	{
		string actionDescription = uiAction.ToString();
		string inputDescription = null;
		
		if (InputHandler.GetControllerType() == ControllerType.Keyboard)
		{
			switch (index)
			{
				case 0:
					inputDescription = FormatItemSlotText(interactiveUIElementHandler.GetUIElementDescription(actionDescription)) + "\n" + itemSlots[index].inputInstruction;
					break;
				case 1:
					inputDescription = itemSlots[index].inputInstruction + "\n" + FormatItemSlotText(interactiveUIElementHandler.GetUIElementDescription(actionDescription));
					break;
				case 2:
					inputDescription = FormatItemSlotText(interactiveUIElementHandler.GetUIElementDescription(actionDescription)) + " " + itemSlots[index].inputInstruction;
					break;
				case 3:
					inputDescription = itemSlots[index].inputInstruction + " " + FormatItemSlotText(interactiveUIElementHandler.GetUIElementDescription(actionDescription));
					break;
				default:
					break;
			}
		}
		else
		{
			switch (index)
			{
				case 0:
					inputDescription = FormatItemSlotText(interactiveUIElementHandler.GetUIElementDescription(actionDescription));
					break;
				case 1:
					inputDescription = FormatItemSlotText(interactiveUIElementHandler.GetUIElementDescription(actionDescription));
					break;
				case 2:
					// Appends a fully transparent underscore, which takes up width without being
					// visible.
					inputDescription = FormatItemSlotText(interactiveUIElementHandler.GetUIElementDescription(actionDescription)) + "<alpha=#00>_</color>";
					break;
				case 3:
					inputDescription = FormatItemSlotText(interactiveUIElementHandler.GetUIElementDescription(actionDescription));
					break;
				default:
					break;
			}
		}
		
		return inputDescription;
	}

	/// <summary>
	/// Stores the actions and then fills either the examine slots or the world prompt, depending on
	/// whether the examine camera is up. It only sets text; Show decides what becomes visible.
	/// </summary>
	private void LoadItemSlots(ItemSlotAction[] actions)
	{
		itemSlotActions = actions;
		
		// Clears old labels first, so slots without an action in the new list end up blank rather
		// than showing a stale action.
		ResetItemSlots();
		
		if (playerManager.IsShowingExamineCamera())
		{
			if (itemSlotActions != null && itemSlotActions.Length > 0)
			{
				int index;
				
				foreach (ItemSlotAction isa in itemSlotActions)
				{
					// Two actions that map to the same slot, such as Hold and Equip, share slot 2,
					// so the later one in the array wins.
					index = GetActivateInputSlotIndex(isa.uiAction);
					if (index > -1)
					{
						itemSlots[index].uiAction = isa.uiAction;
						itemSlots[index].textMeshPro.text = FormatInputInstructions(index, isa.GetUIAction());
					}
				}
				
				playerHelmet.ShowInstructionGradient();
				// Records when the slots were last filled. Nothing shown in this class reads the
				// value.
				lastTimeLoadItemSlots = Time.time;
			}
		}
		else
		{
			// The world prompt only shows a single action; with several actions outside the
			// examine camera, no label is written here.
			if (itemSlotActions.Length == 1)
			{
				interactWorldItemSlot.uiAction = itemSlotActions[0].uiAction;
				interactWorldItemSlot.textMeshPro.text =
					interactWorldItemSlot.inputInstruction + FormatItemSlotText(interactiveUIElementHandler.GetUIElementDescription(itemSlotActions[0].GetDescription()));
			}
		}
	}

	/// <summary>
	/// Finds the UI children by fixed names under ActionsUI, its parent and ExamineScreenPanel. A
	/// renamed child makes Find return null and the GetComponent call fail.
	/// </summary>
	public virtual void InitializeItemSlotObjects()
	{
		keyOptionName = (TextMeshProUGUI)ActionsUI.Find("KeyOptionName").GetComponent(typeof(TextMeshProUGUI));
		keyOptionGradient = (Image)ActionsUI.Find("KeyOptionGradient").GetComponent(typeof(Image));
		
		UIUtility.SetEnabled(keyOptionName, false);
		UIUtility.SetEnabled(keyOptionGradient, false);
		
		interactWorldItemSlot.textMeshPro = (TextMeshProUGUI)ActionsUI.parent.Find("InteractWorldUIAction").GetComponent(typeof(TextMeshProUGUI));
		interactWorldUIActionGradient = (Image)ActionsUI.parent.Find("InteractWorldUIActionGradient").GetComponent(typeof(Image));
		interactWorldUIActionLine = (Image)ActionsUI.parent.Find("InteractWorldUIActionLine").GetComponent(typeof(Image));
		
		for (int i = 0; i < itemSlots.Length; i++)
		{
			itemSlots[i] = new ItemSlotObject();
			// Slot objects are named with a 1-based suffix, so itemSlots[0] binds to
			// "ItemSlotUIAction1".
			itemSlots[i].textMeshPro = (TextMeshProUGUI)ExamineScreenPanel.Find("ItemSlotUIAction" + (i + 1)).GetComponent(typeof(TextMeshProUGUI));
		}
		
		itemSlotUICenter = (TextMeshProUGUI)ExamineScreenPanel.Find("ItemSlotUICenter").GetComponent(typeof(TextMeshProUGUI));
	}

	/// <summary>
	/// Caches the components this class depends on, hides the smart heal and reload backgrounds,
	/// and subscribes to scene loads. The collaborators come from PlayerManager on this same object
	/// and from objects tagged GameDataManager and PlayerDataManager.
	/// </summary>
	public virtual void Awake()
	{
		_transform = transform;
		
		InitializeItemSlotObjects();
		
		interactWorldRectTransform = (RectTransform)interactWorldItemSlot.textMeshPro.transform.GetComponent(typeof(RectTransform));
		
		helmetSmartHealBackground = (Image)HelmetSmartHealInstructionUnderline.transform.parent.GetComponent(typeof(Image));
		reloadBackground = (Image)ReloadText.transform.parent.GetComponent(typeof(Image));
		
		helmetSmartHealBackground.enabled = false;
		reloadBackground.enabled = false;
		
		HelmetSmartHealInstruction.enabled = false;
		HelmetSmartHealInstructionUnderline.enabled = false;
		
		replayer = ReInput.players.GetPlayer(0);
		
		jsonManager = (JSONManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager));
		gameDataManager = GameDataManager.GetInstance();
		
		playerManager = (PlayerManager)_transform.GetComponent(typeof(PlayerManager));
		playerHelmet = playerManager.GetPlayerHelmet();
		flashlight = playerManager.GetFlashlight();
		playerDatagraph = playerManager.GetPlayerDatagraph();
		playerInventory = playerManager.GetPlayerInventory();
		playerCamera = playerManager.GetPlayerCamera();
		roboticVoice = (RoboticVoice)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice));
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		
		playerRealCamera = playerManager.GetPlayerGameCamera();

		physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		menuUIHandler = playerManager.GetMenuUIHandler();
		compassMap = (ProjectionMap)playerHelmet.transform.GetComponent(typeof(ProjectionMap));

		gameTask = (GameTask)gameDataManager.GetTransform().GetComponent(typeof(GameTask));
		
		AudioManager audioManager = AudioManager.GetInstance();
		
		// A single audio source plays both the navigation sound and the smart heal sound, so each
		// one can replace the other's clip.
		uiAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Narration, "_ui");

		// Filled only once because the dictionary is static. Without the count check, a second
		// PlayerUI would call Add with keys that already exist and throw.
		if (toggleUIActions.Count == 0)
		{
			toggleUIActions.Add(UIAction.Activate,				UIAction.Deactivate);
			toggleUIActions.Add(UIAction.Arm,					UIAction.Disarm);
			toggleUIActions.Add(UIAction.TurnOn,				UIAction.TurnOff);
			toggleUIActions.Add(UIAction.TurnLightOn,			UIAction.TurnLightOff);
			toggleUIActions.Add(UIAction.Open,					UIAction.Close);
			toggleUIActions.Add(UIAction.Raise,					UIAction.Lower);
			toggleUIActions.Add(UIAction.TurnMusicOn,			UIAction.TurnMusicOff);
			toggleUIActions.Add(UIAction.Examine,				UIAction.Drop);
			toggleUIActions.Add(UIAction.FlashlightOn,			UIAction.FlashlightOff);
			toggleUIActions.Add(UIAction.OpenHelmet,			UIAction.CloseHelmet);
			toggleUIActions.Add(UIAction.CompassOn,				UIAction.CompassOff);
			
			toggleUIActions.Add(UIAction.Deactivate,			UIAction.Activate);
			toggleUIActions.Add(UIAction.Disarm,				UIAction.Arm);
			toggleUIActions.Add(UIAction.TurnOff,				UIAction.TurnOn);
			toggleUIActions.Add(UIAction.TurnLightOff,			UIAction.TurnLightOn);
			toggleUIActions.Add(UIAction.Close,					UIAction.Open);
			toggleUIActions.Add(UIAction.Lower,					UIAction.Raise);
			toggleUIActions.Add(UIAction.Drop,					UIAction.Examine);
			toggleUIActions.Add(UIAction.TurnMusicOff,			UIAction.TurnMusicOn);
			toggleUIActions.Add(UIAction.FlashlightOff,			UIAction.FlashlightOn);
			toggleUIActions.Add(UIAction.ScreenOff,				UIAction.ScreenOn);
			toggleUIActions.Add(UIAction.CloseHelmet,			UIAction.OpenHelmet);
			toggleUIActions.Add(UIAction.CompassOff,			UIAction.CompassOn);
		}
		
		// The element handler supplies every slot description. Registering its JSON listener lets
		// jsonManager deliver the "UIElements" data to it.
		interactiveUIElementHandler = new InteractiveUIElementHandler("UIElements", jsonManager, gameDataManager, playerManager, this);
		interactiveUIElementJSON.interactiveUIElementHandler = interactiveUIElementHandler;
		jsonManager.AddJSONListener(interactiveUIElementJSON);

		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	/// <summary>
	/// Unsubscribes on the Death, ExitGame and EscapeLoadGame scenes. For any scene other than
	/// those and Introduction it refreshes the Rewired player and clears isHandlingAction, so a
	/// handler that was stopped by the scene change cannot block input. The hold meters are hidden
	/// on every load.
	/// </summary>
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
			SceneManager.sceneLoaded -= OnSceneLoaded;
		
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame")
		{
			replayer = ReInput.players.GetPlayer(0);
			isHandlingAction = false;
		}
		
		HideHoldButtonMeters();
	}

	/// <summary>
	/// Captures the default positions and colours once the layout exists, hides every prompt, and
	/// registers for controller changes so the instruction texts can follow the active device.
	/// </summary>
	public virtual void Start()
	{
		interactWorldAnchoredPositionDefault = interactWorldRectTransform.anchoredPosition3D;
		itemSlotParentAnchoredPositionDefault = ExamineScreenPanel.anchoredPosition3D;
		
		defaultAnchoredXPositions[0] = (int)interactWorldAnchoredPositionDefault.x;
		defaultAnchoredXPositions[1] = (int)itemSlotParentAnchoredPositionDefault.x;
		defaultAnchoredXPositions[2] = (int)examineScreenPanelPointerDefault.x;
		
		itemSlotDefaultColor = itemSlots[0].textMeshPro.color;
		
		interactWorldDefaultColor = interactWorldItemSlot.textMeshPro.color;
		SetTextColorLight();
		
		playerHelmet.HideInstructionGradient();
		interactWorldSprite = (TextMeshProUGUI)interactWorldItemSlot.textMeshPro.transform.Find("InteractWorldSpriteUIAction").GetComponent(typeof(TextMeshProUGUI));
		
		Hide();
		
		HideHoldButtonMeters();

		// The listener is given a back reference to this object before it is registered with
		// InputHandler.
		helmetUseControllerDetectionListener.playerUI = this;
		
		InputHandler inputHandler = (InputHandler)GameObject.FindWithTag("RewiredInputManager").GetComponent(typeof(InputHandler));
		inputHandler.AddControllerDetectionListener(helmetUseControllerDetectionListener);

		UpdateInstructionTexts();
		
		started = true;
	}

	float lastScrollTime = 0;
	public virtual float GetLastScrollTime() => lastScrollTime;

	private bool isShowing;
	private float lastShowTime;
	private bool active = true;
	private bool isShowingWorld;
	private bool isShowingExamine;
	private bool isHiding;

	public Color UIActivatedColor;

	public virtual bool IsShowing() => isShowing;

	public virtual float GetLastShowTime() => lastShowTime;

	public virtual bool IsShowingWorld() => isShowingWorld;

	public virtual bool IsShowingExamine() => isShowingExamine;

	/// <summary>
	/// Does nothing while inactive. With exactly one action outside the examine camera it shows the
	/// world prompt and key option name. In every other case, including an empty array, it shows
	/// the examine panel and its slots. lastShowTime is updated even when itemSlotActions is null.
	/// </summary>
	public virtual void Show()
	{
		if (active)
		{
			if (itemSlotActions != null)
			{
				isShowing = true;
				
				if (itemSlotActions.Length == 1 && !playerManager.IsShowingExamineCamera())
				{
					interactWorldItemSlot.textMeshPro.gameObject.SetActive(true);
					
					UIUtility.SetEnabled(interactWorldUIActionGradient, true);
					UIUtility.SetEnabled(interactWorldUIActionLine, true);
					
					ExamineScreenPanel.gameObject.SetActive(false);

					interactWorldSprite.SetText(InputHandler.GetInputTypeDescription(1));
					
					UIUtility.SetEnabled(interactWorldSprite, true);
					
					KeyOption keyOption = playerManager.GetDisplayKeyOption();
					
					if (keyOption != null)
					{
						string keyOptionBaseName = keyOption.GetBaseName();
						
						// The label uses the name of the captured datagraph object when one exists
						// for the base name, and falls back to the raw base name otherwise.
						if (!string.IsNullOrEmpty(keyOptionBaseName))
						{
							if (playerDatagraph.getCaptureDatagraph().HasDatagraphObject(keyOptionBaseName))
								keyOptionName.text = playerDatagraph.getCaptureDatagraph().GetDatagraphObject(keyOptionBaseName).name;
							else
								keyOptionName.text = keyOptionBaseName;
							
							UIUtility.SetEnabled(keyOptionName, true);
							UIUtility.SetEnabled(keyOptionGradient, true);
						}
					}
					
					playerHelmet.HideInstructionGradient();
					
					isShowingWorld = true;
				}
				else
				{
					ExamineScreenPanel.gameObject.SetActive(true);
					
					interactWorldItemSlot.textMeshPro.gameObject.SetActive(false);
					
					UIUtility.SetEnabled(interactWorldSprite, false);
					
					UIUtility.SetEnabled(keyOptionName, false);
					UIUtility.SetEnabled(keyOptionGradient, false);
					
					UIUtility.SetEnabled(interactWorldUIActionGradient, false);
					UIUtility.SetEnabled(interactWorldUIActionLine, false);
					
					StringBuilder sb = new StringBuilder();
					sb.Append(InputHandler.GetInputTypeDescription(2));
					sb.Append(" Navigate\n");
					sb.Append(InputHandler.GetInputTypeDescription(1));
					sb.Append(" Select\n");
					
					isShowingExamine = true;
					
					playerHelmet.ShowInstructionGradient();
					
					// While the UI is slid offscreen, the slot texts stay as they are; ShowInView
					// brings the panel back.
					if (!isHiding)
					{
						ShowItemSlots();
						ShowScrollIcon();
					}
				}
			}
			
			lastShowTime = Time.time;
		}
	}
	
	public virtual Transform GetItemSlotsTransform() => itemSlots[0].textMeshPro.rectTransform.parent;

	/// <summary>
	/// Closes the examine panel unless a focus action holds the UI open.
	/// </summary>
	public virtual void Initialize()
	{
		if (!lockFocusUIAction)
		{
			isShowing = false;
			ExamineScreenPanel.gameObject.SetActive(false);
		}
	}

	public virtual void ResetIsFromOption() => isFromOption = false;

	/// <summary>
	/// Slots are turned off only when there were several actions. The world prompt, gradients, key
	/// option and panel are always turned off, and every showing flag is cleared.
	/// </summary>
	public virtual void Hide()
	{
		if (started && !lockFocusUIAction)
		{
			if (itemSlotActions != null && itemSlotActions.Length > 1)
			{
				SetTextColorLight();
				HideItemSlots();
			}
		
			interactWorldItemSlot.textMeshPro.gameObject.SetActive(false);
			UIUtility.SetEnabled(interactWorldSprite, false);
			
			UIUtility.SetEnabled(interactWorldUIActionGradient, false);
			UIUtility.SetEnabled(interactWorldUIActionLine, false);
			
			UIUtility.SetEnabled(keyOptionName, false);
			UIUtility.SetEnabled(keyOptionGradient, false);
			
			playerHelmet.HideInstructionGradient();
			
			ExamineScreenPanel.gameObject.SetActive(false);
			
			isShowingWorld = false;
			isShowingExamine = false;
			isShowing = false;
		}
	}

	/// <summary>
	/// Moves both prompts offscreen by setting their x to 1000 instead of deactivating them, so
	/// their content and active state survive. ShowInView moves them back.
	/// </summary>
	public virtual void HideFromView()
	{
		isHiding = true;
		
		float hiddenX = 1000;
		
		Vector3 temp = interactWorldRectTransform.anchoredPosition3D;
		temp.x = hiddenX;
		interactWorldRectTransform.anchoredPosition3D = temp;
		
		temp = ExamineScreenPanel.anchoredPosition3D;
		temp.x = hiddenX;
		ExamineScreenPanel.anchoredPosition3D = temp;

		UIUtility.SetEnabled(interactWorldUIActionGradient, false);
		UIUtility.SetEnabled(interactWorldUIActionLine, false);
		UIUtility.SetEnabled(keyOptionName, false);
		UIUtility.SetEnabled(keyOptionGradient, false);
		
		playerHelmet.HideInstructionGradient();
	}

	public virtual bool IsHiding() => isHiding;

	public virtual void ShowInView() => ShowInView(false);

	/// <summary>
	/// Restores the x positions saved in Start. Outside the examine camera it also brings back the
	/// gradient and key option when the UI was showing or when showInstructions asks for it. It
	/// always clears isHiding.
	/// </summary>
	public virtual void ShowInView(bool showInstructions)
	{
		Vector3 temp = interactWorldRectTransform.anchoredPosition3D;
		temp.x = defaultAnchoredXPositions[0];
		interactWorldRectTransform.anchoredPosition3D = temp;
		
		temp = ExamineScreenPanel.anchoredPosition3D;
		temp.x = defaultAnchoredXPositions[1];
		ExamineScreenPanel.anchoredPosition3D = temp;

		if (IsShowing() || showInstructions)
		{
			if (HasItemSlotActions() && !playerManager.IsShowingExamineCamera())
			{
				playerHelmet.ShowInstructionGradient();
				
				UIUtility.SetEnabled(interactWorldUIActionGradient, true);
				UIUtility.SetEnabled(interactWorldUIActionLine, true);
				
				KeyOption keyOption = playerManager.GetDisplayKeyOption();
				
				if (keyOption != null)
				{
					string keyOptionBaseName = keyOption.GetBaseName();
					
					if (!string.IsNullOrEmpty(keyOptionBaseName))
					{
						if (playerDatagraph.getCaptureDatagraph().HasDatagraphObject(keyOptionBaseName))
							keyOptionName.text = playerDatagraph.getCaptureDatagraph().GetDatagraphObject(keyOptionBaseName).name;
						else
							keyOptionName.text = keyOptionBaseName;
						
						UIUtility.SetEnabled(keyOptionName, true);
						UIUtility.SetEnabled(keyOptionGradient, true);
					}
				}
			}
		}

		isHiding = false;
	}

	/// <summary>
	/// Relabels any slot holding fromAction. The running index i keeps each slot's directional text
	/// layout. PerformUIAction uses this so a toggled slot shows its opposite, for example Open
	/// becomes Close.
	/// </summary>
	public virtual void ReplaceItemSlotText(UIAction fromAction, UIAction toAction)
	{
		int i = 0;
		
		foreach (ItemSlotObject iso in itemSlots)
		{
			if (iso.uiAction == fromAction)
			{
				iso.uiAction = toAction;
				iso.textMeshPro.text = FormatInputInstructions(i, toAction);
			}
			
			i++;
		}
	}

	private void HideItemSlots()
	{
		foreach (ItemSlotObject iso in itemSlots)
			UIUtility.SetEnabled(iso.textMeshPro, false);
	}

	private void ShowItemSlots()
	{
		foreach (ItemSlotObject iso in itemSlots)
		{
			UIUtility.SetEnabled(iso.textMeshPro, true);
		}
		UIUtility.SetEnabled(itemSlotUICenter, true);
	}
	
	public virtual void SetTextColorLight()
	{
	}
	
	public virtual void SetTextColorDark()
	{
	}
	
	public virtual void ShowScrollIcon()
	{
	}

	private bool isHighlightingUIAction = false;
	public virtual bool IsHighlightingUIAction() => isHighlightingUIAction;

	/// <summary>
	/// Fades the text to yellow over 0.12 seconds with a smootherstep curve, then linearly back to
	/// its own colour over 0.12 seconds.
	/// </summary>
	private IEnumerator HighlightUIAction(TextMeshProUGUI tmp)
	{
		isHighlightingUIAction = true;
		
		Color defaultColor = tmp.color;
		Color toColor = Color.yellow;
		
		float duration = 0.12f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep 6t^5 - 15t^4 + 10t^3 eases at both ends: t = 0.25 gives about 0.10 and
			// t = 0.5 gives 0.5. On the last frame t can pass 1, and Color.Lerp clamps it.
			amount = amount * amount * amount * (amount * (6 * amount - 15) + 10);
			tmp.color = Color.Lerp(defaultColor, toColor, amount);

			yield return null;
		}
		
		duration = 0.12f;
		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			tmp.color = Color.Lerp(toColor, defaultColor, amount);

			yield return null;
		}

		isHighlightingUIAction = false;
	}

	/// <summary>
	/// Runs only while the UI is showing and the action is not None. It plays feedback unless the
	/// UI is hidden or already highlighting, then waits for PerformUIAction. isHandlingAction stays
	/// true for the whole time, which stops Update from starting another slot action.
	/// </summary>
	private IEnumerator HandleAction(UIAction uiAction, TextMeshProUGUI textMeshPro)
	{
		if (IsShowing() && uiAction != UIAction.None)
		{
			isHandlingAction = true;

			if (!isHiding)
			{
				if (!isHighlightingUIAction)
				{
					uiAudio.clip = NavigationSound;
					uiAudio.volume = 1;
					uiAudio.Play();
					
					if (playerManager.IsShowingExamineCamera())
					{
						if (textMeshPro)
							StartCoroutine(HighlightUIAction(textMeshPro));
					}
					else
					{
						if (textMeshPro)
							StartCoroutine(HighlightUIAction(textMeshPro));
					}
				}
			}
			
			lastExecutedUIAction = uiAction;
			
			yield return StartCoroutine(PerformUIAction(uiAction));
			
			isHandlingAction = false;
		}
	}

	private bool isPerformingUIAction = false;
	public virtual bool IsPerformingUIAction() => isPerformingUIAction;

	/// <summary>
	/// A call made while another action is still performing exits at once, so the request is
	/// dropped rather than queued. The player manager handles the action first, unless it is adding
	/// an inventory item. After that, each subsystem that reports the action as valid handles it in
	/// turn, so one action can reach several handlers.
	/// </summary>
	private IEnumerator PerformUIAction(UIAction uiAction)
	{
		if (isPerformingUIAction)
			yield break;
		
		if (uiAction != UIAction.None)
		{
			isPerformingUIAction = true;
			
			if (!playerManager.IsAddingInventoryItem())
				yield return StartCoroutine(playerManager.HandleUIAction(uiAction));
			
			// Read even when the player manager was skipped above. This value alone decides
			// whether the prompt may close afterwards.
			bool handledPlayerManagerAction = playerManager.DidHandleLastUIAction();
			
			if (playerHelmet.IsValidUIAction(uiAction))
				yield return StartCoroutine(playerHelmet.HandleUIAction(uiAction));

			if (playerInventory.IsValidUIAction(uiAction))
				yield return StartCoroutine(playerInventory.HandleUIAction(uiAction));

			if (flashlight.IsValidUIAction(uiAction))
				yield return StartCoroutine(flashlight.HandleUIAction(uiAction));
			
			if (compassMap.IsValidUIAction(uiAction))
				yield return StartCoroutine(compassMap.HandleUIAction(uiAction));
			
			if (playerCamera.IsValidUIAction(uiAction))
				yield return StartCoroutine(playerCamera.HandleUIAction(uiAction));

			if (playerInteractiveRobot.IsValidUIAction(uiAction))
			{
				// This handler runs synchronously; yielding one frame keeps the order with the
				// handlers that follow.
				playerInteractiveRobot.HandleUIAction(uiAction);
				yield return null;
			}

			// Swaps the slot label to the opposite action so the next press toggles back.
			if (toggleUIActions.ContainsKey(uiAction))
				ReplaceItemSlotText(uiAction, toggleUIActions[uiAction]);
			
			if (CollectionUtility.IndexOf(FocusUIActions, uiAction) == -1 && CollectionUtility.IndexOf(HidePostUIActions, uiAction) != -1 && IsShowing())
			{
				if (handledPlayerManagerAction)
					Hide();
			}
			
			isPerformingUIAction = false;
			lastUIAction = uiAction;
		}
	}
	
	private bool isHandlingAction = false;
	
	private UIAction lastExecutedUIAction;
	private UIAction lastUIAction;

	private bool disableMenu = false;

	private List<ItemSlotAction> _examineItemSlotActions = new List<ItemSlotAction>();

	private Dictionary<UIAction, ItemSlotAction> _itemSlotActionCache = new Dictionary<UIAction, ItemSlotAction>();

	/// <summary>
	/// Returns one ItemSlotAction per UIAction, created on first request and reused after that.
	/// </summary>
	private ItemSlotAction GetCachedItemSlotAction(UIAction action)
	{
		if (_itemSlotActionCache.ContainsKey(action))
			return _itemSlotActionCache[action];
		else
		{
			ItemSlotAction isa = new ItemSlotAction(action);
			_itemSlotActionCache.Add(action, isa);
			return isa;
		}
	}
	
	private bool isFromOption = false;
	public virtual bool IsFromOption() => isFromOption;
	
	private Transform fromOptionTransform;
	public virtual Transform GetFromOptionTransform() => fromOptionTransform;
	
	private InventoryItem fromOptionInventoryItem;
	public virtual InventoryItem GetFromOptionInventoryItem() => fromOptionInventoryItem;
	
	private bool isHandlingActionFromOptionMenu = false;

	/// <summary>
	/// Only one option-menu action runs at a time. Later presses exit while the first is running.
	/// After the action, if it came from an option, option state is cleared, except for None and
	/// the talk and compass actions, which keep the examine view open.
	/// </summary>
	public virtual IEnumerator HandleActionFromOptionMenu(ItemSlotObject iso)
	{
		if (isHandlingActionFromOptionMenu)
			yield break;
		
		isHandlingActionFromOptionMenu = true;
		
		UIAction uiAction = iso.uiAction;
		
		yield return StartCoroutine(HandleAction(uiAction, iso.textMeshPro));
		
		if (isFromOption)
		{
			if (uiAction != UIAction.None)
			{
				if (uiAction != UIAction.TalkToMQ && uiAction != UIAction.Talk && uiAction != UIAction.CompassOn && uiAction != UIAction.CompassOff)
					ResetFromOption();
			}
		}
		
		isHandlingActionFromOptionMenu = false;
	}
	
	/// <summary>
	/// Closes the examine camera unless the robot talk UI is showing, then clears the option flag
	/// and its target transform and item.
	/// </summary>
	public virtual void ResetFromOption()
	{
		if (playerManager.IsShowingExamineCamera() && !playerInteractiveRobot.IsPlayerTalkShowing())
			CloseExamineScreen();
		
		isFromOption = false;
		fromOptionTransform = null;
		fromOptionInventoryItem = null;
	}
	
	public virtual void ResetExamineScreenPanel(bool resetPointer)
	{
		if (resetPointer)
			ExamineScreenPanel.anchoredPosition3D = itemSlotParentAnchoredPositionDefault;
	}
	
	/// <summary>
	/// Turns the compass off before closing the examine camera so it does not stay on outside that
	/// view.
	/// </summary>
	public virtual void CloseExamineScreen()
	{
		if (compassMap.IsOn())
			StartCoroutine(compassMap.HandleUIAction(UIAction.CompassOff));
		
		playerManager.HideExamineCamera();
	}
	
	/// <summary>
	/// Turns a 0 to 1 fraction into a 0 to 100 meter value: 0.42 gives 42, and 1.3 is clamped to
	/// 100.
	/// </summary>
	private void ShowHoldButtonMeter(PowerMeter pm, float percentage, string desc)
	{
		pm.Show();
		
		percentage = Mathf.Clamp(percentage * 100, 0, 100);
		pm.Value = percentage;
	}

	/// <summary>
	/// Two separate visibility checks run every frame. The helmet hints need a helmet and none of
	/// the blocking states, and the flashlight hint is left off for an oxygen mask. Smart heal and
	/// reload use a longer list of blocking states that includes terminal focus and free roam, and
	/// reload also needs the examined object to be an item.
	/// </summary>
	private void HandleHelmetUseInstructions(float deltaTime)
	{
		if (playerManager.DisabledPlayerUIKeyInput() || playerManager.IsShowingExamineCamera() || playerManager.IsQuickInventoryMenuOpen() || menuUIHandler.IsMenuActive() || playerManager.IsDream())
		{
			UIUtility.SetEnabled(HelmetUseInstructionsBackground, false);
			UIUtility.SetEnabled(HelmetFlashlightInstruction, false);
			UIUtility.SetEnabled(HelmetOpenCloseInstruction, false);
		}
		else
		{
			if (playerHelmet.HasHelmet())
			{
				UIUtility.SetEnabled(HelmetUseInstructionsBackground, true);
				
				if (playerHelmet.IsOxygenMask())
					UIUtility.SetEnabled(HelmetFlashlightInstruction, false);
				else
					UIUtility.SetEnabled(HelmetFlashlightInstruction, true);
				
				UIUtility.SetEnabled(HelmetOpenCloseInstruction, true);
			}
			else
			{
				UIUtility.SetEnabled(HelmetUseInstructionsBackground, false);
				UIUtility.SetEnabled(HelmetFlashlightInstruction, false);
				UIUtility.SetEnabled(HelmetOpenCloseInstruction, false);
			}
		}
		
		
		if (playerManager.DisabledPlayerUIKeyInput() || playerManager.IsShowingExamineCamera() || playerManager.IsQuickInventoryMenuOpen() || playerManager.IsBusyFocussingOnTerminal() || playerManager.IsFocussedOnTerminal() || menuUIHandler.IsMenuActive() || playerManager.IsFreeRoam())
		{
			UIUtility.SetEnabled(HelmetSmartHealInstructionUnderline, false);
			UIUtility.SetEnabled(HelmetSmartHealInstruction, false);
			UIUtility.SetEnabled(helmetSmartHealBackground, false);
			
			UIUtility.SetEnabled(ReloadText, false);
			UIUtility.SetEnabled(reloadBackground, false);
		}
		else
		{
			UIUtility.SetEnabled(HelmetSmartHealInstructionUnderline, true);
			UIUtility.SetEnabled(HelmetSmartHealInstruction, true);
			UIUtility.SetEnabled(helmetSmartHealBackground, true);
			
			if (playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItem())
			{
				UIUtility.SetEnabled(ReloadText, true);
				UIUtility.SetEnabled(reloadBackground, true);
			}
			else
			{
				UIUtility.SetEnabled(ReloadText, false);
				UIUtility.SetEnabled(reloadBackground, false);
			}
		}
	}

	private string lastReloadText;
	private bool isFlashingReloadText = false;

	/// <summary>
	/// Builds "&lt;input 18&gt; Reload (n)" using the player's ammo count for the held power
	/// consumer's ammo type, rounded with no decimals, or 0 for an unlisted type. A change in the
	/// text, for example from (12) to (11), starts a flash, but not when the previous text was
	/// empty or a flash is already running.
	/// </summary>
	public virtual void UpdateReloadText()
	{
		string s = null;
		
		if (playerManager.HasExamineObject())
		{
			ExamineObject examineObject = playerManager.GetExamineObject();

			InventoryItem inventoryItem = examineObject.GetInventoryItem();

			if (inventoryItem && inventoryItem.GetPowerConsumer())
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(InputHandler.GetInputTypeDescription(18));
				sb.Append(" Reload (");
				
				AmmoType ammoType = inventoryItem.GetPowerConsumer().TypeOfAmmo;
				if (ammoType == AmmoType.Energy)
					sb.Append(playerInventory.GetAmmoEnergyUnits().ToString("f0"));
				else if (ammoType == AmmoType.Fuel)
					sb.Append(playerInventory.GetAmmoFuelUnits().ToString("f0"));
				else if (ammoType == AmmoType.Battery)
					sb.Append(playerInventory.GetAmmoBatteryUnits().ToString("f0"));
				else if (ammoType == AmmoType.Chemicals)
					sb.Append(playerInventory.GetAmmoChemicalsUnits().ToString("f0"));
				else
					sb.Append("0");
				
				sb.Append(")");
				
				s = sb.ToString();
				
				if (!isFlashingReloadText && !string.IsNullOrEmpty(lastReloadText))
				{
					if (s != lastReloadText)
					{
						StartCoroutine(FlashReloadText());
					}
				}
				
				ReloadText.text = s;
				lastReloadText = s;
			}
			else
			{
				ReloadText.text = string.Empty;
				// s is still null here, so the next non-empty text will not trigger a flash.
				lastReloadText = s;
			}
		}
		else
		{
			ReloadText.text = string.Empty;
			lastReloadText = s;
		}
	}

	/// <summary>
	/// Two yellow pulses, each 0.25 seconds up and 0.25 seconds down, so about one second in total.
	/// </summary>
	public virtual IEnumerator FlashReloadText()
	{
		isFlashingReloadText = true;
		
		Color start = ReloadText.color;
		Color end = Color.yellow;

		yield return StartCoroutine(UIUtility.ChangeColor(ReloadText, start, end, .25f));
		yield return StartCoroutine(UIUtility.ChangeColor(ReloadText, end, start, .25f));
		yield return StartCoroutine(UIUtility.ChangeColor(ReloadText, start, end, .25f));
		yield return StartCoroutine(UIUtility.ChangeColor(ReloadText, end, start, .25f));

		isFlashingReloadText = false;
	}
	
	private void HideHoldButtonMeters()
	{
		HelmetFlashlightHoldButton.Hide();
		HelmetOpenCloseHoldButton.Hide();
	}
	
	bool pressedFirst = false;
	bool pressedSecond = false;
	bool pressedThird = false;
	bool pressedFourth = false;
	
	float activateFirstDownTime = 0;
	float activateSecondDownTime = 0;
	float activateThirdDownTime = 0;
	float activateFourthDownTime = 0;
	
	float holdButtonMaxTime = 0.5f;
	float statusCount = 0;
	
	float offCounter = 0;
	
	private void PrintStatus()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("PlayerUI: status - DisabledPlayerUIKeyInput=");
		sb.Append(playerManager.DisabledPlayerUIKeyInput());
		sb.Append(", isHandlingAction=");
		sb.Append(isHandlingAction);
		sb.Append(", IsVisible=");
		sb.Append(IsVisible());
		Debug.Log(sb.ToString());
	}
	
	/// <summary>
	/// Runs the helmet hints every frame. While key input is enabled and the quick inventory is
	/// closed, it dispatches slot presses and the helmet shortcuts. Otherwise it counts time so
	/// that the compass turns off after about a second of disabled input.
	/// </summary>
	public virtual void Update()
	{
		HandleHelmetUseInstructions(Time.deltaTime);
		
		if (!playerManager.DisabledPlayerUIKeyInput() && !playerManager.IsQuickInventoryMenuOpen())
		{
			if (!isHandlingAction)
			{
				// Slot input is only read while one of the prompts is active in the hierarchy.
				// Buttons 4 to 7 map to slots 0 to 3 in the examine camera, and because of the
				// else-if chain at most one of them runs per frame.
				if (IsVisible())
				{
					if (replayer.GetButtonDown(1))
						StartCoroutine(HandleActionFromOptionMenu(interactWorldItemSlot));
					
					if (playerManager.IsShowingExamineCamera())
					{
						if (replayer.GetButtonDown(4))
						{
							StartCoroutine(HandleActionFromOptionMenu(itemSlots[0]));
							if (!flashingItemSlotCenter)
								StartCoroutine(FlashItemSlotCenter(0));
						}
						else if (replayer.GetButtonDown(5))
						{
							StartCoroutine(HandleActionFromOptionMenu(itemSlots[1]));
							if (!flashingItemSlotCenter)
								StartCoroutine(FlashItemSlotCenter(1));
						}
						else if (replayer.GetButtonDown(6))
						{
							StartCoroutine(HandleActionFromOptionMenu(itemSlots[2]));
							if (!flashingItemSlotCenter)
								StartCoroutine(FlashItemSlotCenter(2));
						}
						else if (replayer.GetButtonDown(7))
						{
							StartCoroutine(HandleActionFromOptionMenu(itemSlots[3]));
							
							if (!flashingItemSlotCenter)
								StartCoroutine(FlashItemSlotCenter(3));
						}
					}
				}
			}
			
			bool equippedSuitCase = false;
			if (playerManager.HasExamineObject())
			{
				equippedSuitCase = playerManager.GetExamineObject().IsItemEquipped();
			}

			// Outside the examine camera and menus, buttons 4 to 7 act as shortcuts. A press sets
			// exactly one pressed flag and flashes that slot's icon. Buttons 4 and 6 also require
			// a helmet.
			if (!playerManager.IsShowingExamineCamera() && !menuUIHandler.IsMenuActive())
			{
				if (playerHelmet.HasHelmet() && replayer.GetButtonDown(4))
				{
					activateFirstDownTime = Time.time;
					pressedFirst = true;
					pressedSecond = false;
					pressedThird = false;
					pressedFourth = false;
					
					if (!flashingItemSlotCenter)
						StartCoroutine(FlashItemSlotCenter(0));
				}
				else if (replayer.GetButtonDown(5))
				{
					activateSecondDownTime = Time.time;
					pressedFirst = false;
					pressedSecond = true;
					pressedThird = false;
					pressedFourth = false;
					
					if (!flashingItemSlotCenter)
						StartCoroutine(FlashItemSlotCenter(1));
				}
				else if (playerHelmet.HasHelmet() && replayer.GetButtonDown(6))
				{
					activateThirdDownTime = Time.time;
					pressedFirst = false;
					pressedSecond = false;
					pressedThird = true;
					pressedFourth = false;
					
					if (!flashingItemSlotCenter)
						StartCoroutine(FlashItemSlotCenter(2));
				}
				else if (replayer.GetButtonDown(7))
				{
					activateFourthDownTime = Time.time;
					pressedFirst = false;
					pressedSecond = false;
					pressedThird = false;
					pressedFourth = true;
					
					if (!flashingItemSlotCenter)
						StartCoroutine(FlashItemSlotCenter(3));
				}
				
				// The toggle runs on the first frame the button reads as held. The flag is then
				// cleared, so holding the button does not toggle it again.
				if (pressedFirst)
				{
					if (replayer.GetButton(4))
					{
						if (playerHelmet.IsClosed())
							StartCoroutine(PerformUIAction(UIAction.OpenHelmet));
						else
							StartCoroutine(PerformUIAction(UIAction.CloseHelmet));
						
						activateFirstDownTime = Time.time;
						pressedFirst = false;
					}
				}
				else if (pressedThird)
				{
					// The flashlight only toggles when the helmet is closed and powered. Otherwise
					// pressedThird stays set until another shortcut press clears it.
					if (playerHelmet.IsClosed() && playerHelmet.IsPowered())
					{
						if (replayer.GetButton(6))
						{
							if (flashlight.IsOn())
								StartCoroutine(PerformUIAction(UIAction.FlashlightOff));
							else
								StartCoroutine(PerformUIAction(UIAction.FlashlightOn));
							
							activateFirstDownTime = Time.time;
							pressedThird = false;
						}
					}
				}
			}
			else
			{
				// Slides the prompts offscreen once when a menu opens. The isHiding check stops it
				// from being repeated every frame.
				if (menuUIHandler.IsMenuActive() || playerManager.IsQuickInventoryMenuOpen())
				{
					if (!IsHiding())
						HideFromView();
				}
			}
		}
		else
		{
			// The counter keeps growing while input is disabled. For example, at 60 frames per
			// second it passes 1.063 after about 64 frames, turns the compass off if it is on, and
			// starts again.
			if (offCounter > 1.063f)
			{
				offCounter = 0;

				if (compassMap.IsOn())
					StartCoroutine(PerformUIAction(UIAction.CompassOff));
			}
			
			offCounter += Time.deltaTime;
		}
	}	

	/// <summary>
	/// Plays only when the shared source is idle, so it never cuts off the navigation sound.
	/// </summary>
	public virtual void PlaySmartHealSoundFX()
	{
		if (!uiAudio.isPlaying)
		{
			uiAudio.clip = HelmetSmartHealSoundFX;
			uiAudio.volume = 0.9f;
			uiAudio.Play();
		}
	}

	/// <summary>
	/// Shuts down any computer or robot that registered as an examine listener. It then unlocks the
	/// focus lock before Hide, because Hide does nothing while that lock is held.
	/// </summary>
	public virtual void Abort()
	{
		if (computerInterfaceExamineListener)
			StartCoroutine(computerInterfaceExamineListener.LogOut(true));
		
		if (interactiveRobotExamineListener)
			interactiveRobotExamineListener.Quit();
		
		if (playerInteractiveRobotExamineListener)
			playerInteractiveRobotExamineListener.Quit();
		
		UnlockFocusUIAction();
		Hide();
	}

	private ComputerInterface computerInterfaceExamineListener;
	/// <summary>
	/// Uses Unity's object truth test, so a listener that has been destroyed counts as absent.
	/// </summary>
	public virtual bool HasComputerInterfaceExamineListener() => computerInterfaceExamineListener ? true : false;
	public virtual void SetComputerInterfaceExamineListener(ComputerInterface ci) => computerInterfaceExamineListener = ci;

	private InteractiveRobot interactiveRobotExamineListener;
	public virtual void SetInteractiveRobotExamineListener(InteractiveRobot ir) => interactiveRobotExamineListener = ir;

	private PlayerInteractiveRobot playerInteractiveRobotExamineListener;
	public virtual void SetPlayerInteractiveRobotExamineListener(PlayerInteractiveRobot pir) => playerInteractiveRobotExamineListener = pir;

	/// <summary>
	/// True when either the world prompt or the examine panel is active in the hierarchy.
	/// HideFromView keeps them active, so a UI slid offscreen still counts as visible.
	/// </summary>
	public virtual bool IsVisible()
	{
		bool visible = interactWorldItemSlot.textMeshPro.gameObject.activeInHierarchy ? true : false;
		
		if (!visible)
		{
			visible = ExamineScreenPanel.gameObject.activeInHierarchy ? true : false;
		}

		return visible;
	}

	private HelmetUseControllerDetectionListener helmetUseControllerDetectionListener = new HelmetUseControllerDetectionListener();

	/// <summary>
	/// Rebuilds the helmet, flashlight and quick menu hints from the current input descriptions.
	/// The open/close label reads Helmet when the helmet is powered and Mask when it is not.
	/// </summary>
	public virtual void UpdateInstructionTexts()
	{
		HelmetFlashlightInstruction.text = "<size=125%>" + InputHandler.GetInputTypeDescription(6) + "</size> Flashlight";

		if (playerHelmet.IsPowered())
			HelmetOpenCloseInstruction.text = "<size=125%>" + InputHandler.GetInputTypeDescription(4) + "</size> Open/Close Helmet";
		else
			HelmetOpenCloseInstruction.text = "<size=125%>" + InputHandler.GetInputTypeDescription(4) + "</size> Open/Close Mask";

		HelmetSmartHealInstruction.text = "<size=125%>" + InputHandler.GetInputTypeDescription(26) + "</size> Quick Menu";
	}

	public virtual void Main()
	{
	}
}
