/*
 * Runs a quick-inventory overlay on the HUD with a center smart-heal slot and four panels of three
 * item slots, driven by keyboard or gamepad through Rewired player 0. Awake finds the UI objects,
 * the player components and a 2D audio source. Start binds the slots, builds a 13-entry index map
 * over them and hides the overlay. Show fills the panels from the player inventory by fixed menu
 * names, resets the selection to the center and starts a pulse coroutine. While the center slot is
 * active, Update reads input, moves navIndex through four lookup tables, rebuilds the instruction
 * text and, on select, sets a favourite throwable, equips or unequips an item, or starts a smart
 * heal.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using TMPro;    
using Rewired;

[System.Serializable]
public class QuickInventoryMenu : MonoBehaviour {

	/// <summary>
	/// All clips are played through the single menuAudio source, so starting any one of them cuts
	/// off whichever was playing.
	/// </summary>
	public AudioClip NavigateMenuSound;
	public AudioClip OpenMenuSound;
	public AudioClip CloseMenuSound;
	public AudioClip EquipThrowableSound;
	public AudioClip EquipWeaponSound;

	private Transform _transform;
	private RectTransform quickInventoryPanel;
	/// <summary>
	/// Player components are resolved once in Awake from the object tagged Player and reused by
	/// every later method.
	/// </summary>
	private PlayerManager playerManager;
	private PlayerInventory playerInventory;
	private PlayerUI playerUI;
	private PlayerHelmet playerHelmet;
	private AudioSource menuAudio;

	private RectTransform hudCanvas;
	/// <summary>
	/// All button reads in Update go through this player, except the number-row hot keys, which
	/// read Unity's Input directly.
	/// </summary>
	private Player replayer;
	private TextMeshProUGUI instructions;
	private UnityEngine.UI.Image instructionLine;
	private RectTransform instructionGradient;
	/// <summary>
	/// Holds the second instruction block, which describes the equipped examine item and is active
	/// only while one exists.
	/// </summary>
	private RectTransform instructionCurrentGradient;
	private RectTransform instructionCurrentLine;
	private TextMeshProUGUI instructionsCurrent;
	private UnityEngine.UI.Image centerSlotBackground;

	/// <summary>
	/// Index 6 in qslotMap; it can always be selected even when empty, because it stands for smart
	/// heal rather than an item.
	/// </summary>
	private QInventorySlot centerSlot = new QInventorySlot();
	private QInventoryPanel topPanel = new QInventoryPanel();
	private QInventoryPanel bottomPanel = new QInventoryPanel();
	private QInventoryPanel leftPanel = new QInventoryPanel();
	private QInventoryPanel rightPanel = new QInventoryPanel();

	/// <summary>
	/// Together these make the console hint play once: the first blocks a restart while it is
	/// playing, the second blocks it for good afterwards.
	/// </summary>
	private bool showedConsoleTextInstruction;
	private bool isShowingConsoleTextInstruction;
	/// <summary>
	/// Set by Show and cleared by Hide; IsShowing and IsClosing read it, while Update checks the
	/// center slot's active state instead.
	/// </summary>
	private bool isShowing;

	// Navigation Map
	private int[][] upKeyMap = new int[][] {
		new int[]{ 0, 0 },
		new int[]{ 1, 0 },
		new int[]{ 2, 1 },
		new int[]{ 3, 2 },
		new int[]{ 4, 2 },
		new int[]{ 5, 2 },
		new int[]{ 6, 2 },
		new int[]{ 7, 2 },
		new int[]{ 8, 2 },
		new int[]{ 9, 2 },
		new int[]{ 10, 6 },
		new int[]{ 11, 10 },
		new int[]{ 12, 11 }
	};

	/// <summary>
	/// Each map row is {from, to}: the Get*NavIndex methods find the row whose first value equals
	/// navIndex and return the second. Indices follow LoadQSlotMap, so moving down from center 6
	/// leads to 10, the first bottom slot; a row that points to itself, such as 12 here, means the
	/// move stays put.
	/// </summary>
	private int[][] downKeyMap = new int[][] {
		new int[]{ 0, 1 },
		new int[]{ 1, 2 },
		new int[]{ 2, 6 },
		new int[]{ 3, 10 },
		new int[]{ 4, 10 },
		new int[]{ 5, 10 },
		new int[]{ 6, 10 },
		new int[]{ 7, 10 },
		new int[]{ 8, 10 },
		new int[]{ 9, 10 },
		new int[]{ 10, 11 },
		new int[]{ 11, 12 },
		new int[]{ 12, 12 }
	};

	/// <summary>
	/// Left from the center goes to 5, the left-panel slot nearest it, then to 4 and 3; 3 maps to
	/// itself, so the outer edge stops there. Top and bottom slots all jump to 5.
	/// </summary>
	private int[][] leftKeyMap = new int[][] {
		new int[]{ 0, 5 },
		new int[]{ 1, 5 },
		new int[]{ 2, 5 },
		new int[]{ 3, 3 },
		new int[]{ 4, 3 },
		new int[]{ 5, 4 },
		new int[]{ 6, 5 },
		new int[]{ 7, 6 },
		new int[]{ 8, 7 },
		new int[]{ 9, 8 },
		new int[]{ 10, 5 },
		new int[]{ 11, 5 },
		new int[]{ 12, 5 }
	};

	/// <summary>
	/// Mirrors the left map: 6 goes to 7, then 8 and 9, and 9 stays. From 3 or 4, right steps back
	/// toward the center through 4 and 5.
	/// </summary>
	private int[][] rightKeyMap = new int[][] {
		new int[]{ 0, 7 },
		new int[]{ 1, 7 },
		new int[]{ 2, 7 },
		new int[]{ 3, 4 },
		new int[]{ 4, 5 },
		new int[]{ 5, 6 },
		new int[]{ 6, 7 },
		new int[]{ 7, 8 },
		new int[]{ 8, 9 },
		new int[]{ 9, 9 },
		new int[]{ 10, 7 },
		new int[]{ 11, 7 },
		new int[]{ 12, 7 }
	};

	/// <summary>
	/// Flat index over every slot, filled by LoadQSlotMap: 0-2 top, 3-5 left, 6 center, 7-9 right,
	/// 10-12 bottom. These ranges drive the category labels, the hot keys and the throwable test,
	/// so changing the layout means changing all of them.
	/// </summary>
	private QInventorySlot[] qslotMap = new QInventorySlot[13];

	/// <summary>
	/// Index into qslotMap of the highlighted slot. A lastNavIndex of -1 means nothing has been
	/// processed since Show, which forces Update to refresh the highlight and text on the first
	/// frame.
	/// </summary>
	private int navIndex = 6;
	private int lastNavIndex = -1;
	private QInventorySlot selectedQSlot;
	/// <summary>
	/// Holds the index from before a move so Update can undo a step onto an empty slot.
	/// </summary>
	private int preNavIndex;
	/// <summary>
	/// True for 0.3 s after the menu is closed with the exit button; see WaitToClose.
	/// </summary>
	private bool isClosing;
	/// <summary>
	/// Keeps a second AnimateSelection from starting mid-animation, where it would take the
	/// shrunken scale as its starting size.
	/// </summary>
	private bool isAnimatingSelection;

	/// <summary>
	/// Resolves every scene reference by name or path under HUDCanvas and the Player-tagged object;
	/// later methods read these fields without checking them.
	/// </summary>
	public virtual void Awake () {
		_transform = transform;

		if (GameObject.Find("HUDCanvas"))
			hudCanvas = (RectTransform) GameObject.Find("HUDCanvas").GetComponent(typeof(Transform));

		quickInventoryPanel = (RectTransform) hudCanvas.Find("QuickInventoryMenu").GetComponent(typeof(RectTransform));
		centerSlotBackground = (UnityEngine.UI.Image) quickInventoryPanel.Find("InventorySlotCenterBackground").GetComponent(typeof(UnityEngine.UI.Image));
		instructionGradient = (RectTransform) quickInventoryPanel.Find("QuickInventoryInstructionPanel/QuickInventoryInstructionsGradient").GetComponent(typeof(RectTransform));
		instructions = (TextMeshProUGUI) instructionGradient.Find("QuickInventoryInstructions").GetComponent(typeof(TextMeshProUGUI));
		instructionLine = (UnityEngine.UI.Image) instructionGradient.Find("QuickInventoryLine").GetComponent(typeof(UnityEngine.UI.Image));
		instructionCurrentGradient = (RectTransform) quickInventoryPanel.Find("QuickInventoryInstructionPanel/QuickInventoryInstructionCurrent").GetComponent(typeof(RectTransform));
		instructionsCurrent = (TextMeshProUGUI) instructionCurrentGradient.Find("QuickInventoryInstructions").GetComponent(typeof(TextMeshProUGUI));
		instructionCurrentLine = (RectTransform) instructionCurrentGradient.Find("QuickInventoryLine").GetComponent(typeof(RectTransform));

		Transform player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
		playerInventory = playerManager.GetPlayerInventory();
		playerUI = playerManager.GetPlayerUI();
		playerHelmet = playerManager.GetPlayerHelmet();

		// The source is registered with the audio manager on the helmet low-pass layer, then made
		// fully 2D (spatialBlend 0, dopplerLevel 0), so menu sounds do not depend on where the
		// listener is.
		AudioManager amgr = AudioManager.GetInstance();
		menuAudio = amgr.AddAudioSource(gameObject, LowPassFilterLayer.Helmet, "_quick_menu");
		menuAudio.dopplerLevel = 0;
		menuAudio.spatialBlend = 0;
		menuAudio.volume = 0.15f;
		menuAudio.panStereo = 0.7f;

		replayer = ReInput.players.GetPlayer(0);
	}

	/// <summary>
	/// Wires the center slot and the four panels to their UI children. It must run before
	/// LoadQSlotMap, which indexes the slot lists that BindPanel fills.
	/// </summary>
	public virtual void Bind () {
		// Center Slot
		RectTransform qslot = (RectTransform) quickInventoryPanel.Find("InventorySlotCenter");
		centerSlot.rectTransform = qslot;
		centerSlot.rawImage = (UnityEngine.UI.RawImage) qslot.GetComponent(typeof(UnityEngine.UI.RawImage));
		centerSlot.text = (TextMeshProUGUI) qslot.Find("InventorySlotText").GetComponent(typeof(TextMeshProUGUI));
		centerSlot.selectionIndicator = (UnityEngine.UI.Image) qslot.Find("InventorySlotSelected").GetComponent(typeof(UnityEngine.UI.Image));

		if (!qslot)
			throw new System.Exception("Missing InventorySlotCenter");

		if (!centerSlot.rawImage)
			throw new System.Exception("Missing center RawImage");

		// Panels
		BindPanel("LeftPanel", leftPanel);
		BindPanel("RightPanel", rightPanel);
		BindPanel("TopPanel", topPanel);
		BindPanel("BottomPanel", bottomPanel);
	}
	
	/// <summary>
	/// Appends three slots from the children InventorySlot1 to InventorySlot3 in that order, so
	/// slots[0] is InventorySlot1. The panel's own Image is kept so Show and Hide can disable it.
	/// </summary>
	public virtual void BindPanel(string panelName, QInventoryPanel panel) {
		RectTransform obj = (RectTransform) quickInventoryPanel.Find(panelName);
		panel.image = (UnityEngine.UI.Image) obj.GetComponent(typeof(UnityEngine.UI.Image));

		// Skip qslot0, center
		for (int i = 1; i < 4; i++) {
			RectTransform qslot = (RectTransform) obj.Find("InventorySlot" + i);
			QInventorySlot panelSlot = new QInventorySlot();
			panelSlot.rectTransform = qslot;
			panelSlot.rawImage = (UnityEngine.UI.RawImage) qslot.GetComponent(typeof(UnityEngine.UI.RawImage));
			panelSlot.text = (TextMeshProUGUI) qslot.Find("InventorySlotText").GetComponent(typeof(TextMeshProUGUI));
			panelSlot.selectionIndicator = (UnityEngine.UI.Image) qslot.Find("InventorySlotSelected").GetComponent(typeof(UnityEngine.UI.Image));
			panel.slots.Add(panelSlot);
		}
	}

	/// <summary>
	/// Order matters: Bind creates the slot objects, LoadQSlotMap copies references to them, and
	/// Hide then deactivates everything so the overlay starts closed, playing the close clip once.
	/// </summary>
	public virtual void Start () {
		Bind();
		LoadQSlotMap();
		Hide();
	}

	/// <summary>
	/// Shows a hint on the helmet's left console for 3.5 seconds the first time the menu opens. The
	/// flags are set around the wait, so reopening the menu during or after the hint does not queue
	/// another one.
	/// </summary>
	public virtual IEnumerator ShowConsoleTextInstruction() {
		isShowingConsoleTextInstruction = true;
		ConsoleText ct = new ConsoleText("Manage your weapons, throwables, and healing from your Quick Menu", "quick_menu_instructions", ConsoleTextSound.None);
		yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 3.5f));
		isShowingConsoleTextInstruction = false;
		showedConsoleTextInstruction = true;
	}

	// Public
	public virtual bool IsShowing() {
		return isShowing;
	}
	
	/// <summary>
	/// Opens the overlay. navIndex goes back to the center and lastNavIndex to -1, so the next
	/// Update registers a change and redraws the highlight and text. The panel background images
	/// stay disabled.
	/// </summary>
	public virtual void Show() {
		isShowing = true;

		if (playerManager.IsInvestigateScreenOn())
			playerManager.DisableInvestigateScreen();

		menuAudio.clip = OpenMenuSound;
		menuAudio.Play();

		if (!isShowingConsoleTextInstruction && !showedConsoleTextInstruction)
			StartCoroutine(ShowConsoleTextInstruction());

		// The equipped-item instruction block appears only when the player holds an examine object
		// that is an equipped item.
		if (playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItem() && playerManager.GetExamineObject().IsItemEquipped())
			instructionCurrentGradient.gameObject.SetActive(true);
		else
			instructionCurrentGradient.gameObject.SetActive(false);

		// The regular player UI stays hidden while the menu is open; Update hides it again if it
		// is shown.
		playerUI.Hide();
		playerUI.ResetItemSlots();

		lastNavIndex = -1;
		navIndex = 6;
		selectedQSlot = centerSlot;

		centerSlot.rectTransform.gameObject.SetActive(true);

		// make every panel visible
		foreach (QInventoryPanel ui in new QInventoryPanel[] { topPanel, bottomPanel, leftPanel, rightPanel }) {
			foreach (QInventorySlot qslot in ui.slots) {
				qslot.rectTransform.gameObject.SetActive(true);
			}
			ui.image.enabled = false;
		}

		instructionGradient.gameObject.SetActive(true);
		centerSlotBackground.enabled = false;

		// FillPanels has to run before the pulse coroutine and the text update, because both read
		// the inventoryItem values it assigns.
		FillPanels();
		StartCoroutine(HandleSelectedPresentation());
		UpdateInstructionText();
	}

	/// <summary>
	/// Clears every slot first so items no longer in the inventory disappear, then refills the
	/// center and the four panels.
	/// </summary>
	public virtual void FillPanels() {
		EmptyAllPanelsAndSlots();
		FillCenterSlot();
		FillTopPanel();
		FillBottomPanel();
		FillLeftPanel();
		FillRightPanel();	
	}

	/// <summary>
	/// The center always shows the smart-heal image, drawn at 0.70 alpha when CanSmartHeal is true
	/// and dimmed to 0.10 otherwise, on both image and label. Labels, which show hot keys, are
	/// visible only with keyboard input.
	/// </summary>
	public virtual void FillCenterSlot() {
		centerSlot.rawImage.texture = playerInventory.GetPresetInventoryItemImage("player_inventory_smartheal");
		if (playerInventory.CanSmartHeal()) {
			float alpha = 0.70f;
			Color clr = centerSlot.rawImage.color;
			clr.a = alpha;
			centerSlot.rawImage.color = clr;
			alpha = 0.70f;
			clr = centerSlot.text.color;
			clr.a = alpha;
			centerSlot.text.color = clr;	
		}
		else {
			float alpha = 0.10f;
			Color clr = centerSlot.rawImage.color;
			clr.a = alpha;
			centerSlot.rawImage.color = clr;
			alpha = 0.10f;
			clr = centerSlot.text.color;
			clr.a = alpha;
			centerSlot.text.color = clr;	
		}

		if (InputHandler.GetControllerType() == ControllerType.Keyboard)
			centerSlot.text.enabled = true;
		else
			centerSlot.text.enabled = false;
	}

	public virtual void EmptyAllPanelsAndSlots() {
		centerSlot.Clear();

		foreach (QInventoryPanel ui in new QInventoryPanel[] { topPanel, bottomPanel, leftPanel, rightPanel }) {
			foreach (QInventorySlot slot in ui.slots) {
				slot.Clear();
			}
		}
	}

	/// <summary>
	/// Puts the item into the first slot whose inventoryItem is empty and stops there; if all three
	/// slots are taken, the item is not shown. A filled slot gets the preset image and 0.70 alpha.
	/// </summary>
	public virtual void FillNextSlotForPanel(QInventoryPanel panel, InventoryItem ii) {
		foreach (QInventorySlot slot in panel.slots) {
			if (!slot.inventoryItem) {
				slot.inventoryItem = ii;

				if (InputHandler.GetControllerType() == ControllerType.Keyboard)
					slot.text.enabled = true;
				else
					slot.text.enabled = false;

				slot.rawImage.texture = playerInventory.GetPresetInventoryItemImage(ii);

				float alpha = 0.70f;
				Color clr = slot.rawImage.color;
				clr.a = alpha;
				slot.rawImage.color = clr;
				alpha = 0.70f;
				clr = slot.text.color;
				clr.a = alpha;
				slot.text.color = clr;
				break;
			}
		}
	}
	
	/// <summary>
	/// Each panel asks the inventory for a fixed list of menu names, in order; items not found are
	/// skipped, so later ones move toward slots[0]. Example: if only the second and third top items
	/// are owned, they land in top slots[0] and [1], which are map indices 2 and 1.
	/// </summary>
	public virtual void FillTopPanel() {
		string[] itemsToAdd = new string[] {
			"Edna's Hacking Device",        // i = 0
			"Smoke Grenade",                // i = 1
			"Sonic Confusion Grenade"       // i = 2
		};

		foreach (string item in itemsToAdd) {
			InventoryItem ii = playerInventory.FindSimilarItemByMenuName(item);
			if (ii)
				FillNextSlotForPanel(topPanel, ii);
		}
	}

	/// <summary>
	/// Bottom-panel items fill map indices 10-12; selecting any of them sets the favourite
	/// throwable instead of equipping it.
	/// </summary>
	public virtual void FillBottomPanel() {
		string[] itemsToAdd = new string[] {
			"NX-TS Explosive",              // i = 0
			"Sticky Bomb",                  // i = 1
			"Electronic Mine"               // i = 2
		};

		foreach (string item in itemsToAdd) {
			InventoryItem ii = playerInventory.FindSimilarItemByMenuName(item);
			if (ii)
				FillNextSlotForPanel(bottomPanel, ii);
		}
	}

	/// <summary>
	/// Left slots[0] is index 5, next to the center, so the first owned item in this list is one
	/// step left of the center.
	/// </summary>
	public virtual void FillLeftPanel() {
		string[] itemsToAdd = new string[] {
			"Power Sledge",                 // i = 0
			"DEF-8 Defibrillator",          // i = 1
			"Firex-5"                       // i = 2
		};

		foreach (string item in itemsToAdd) {
			InventoryItem ii = playerInventory.FindSimilarItemByMenuName(item);
			if (ii)
				FillNextSlotForPanel(leftPanel, ii);
		}
	}

	/// <summary>
	/// Right slots[0] is index 7, one step right of the center.
	/// </summary>
	public virtual void FillRightPanel() {
		string[] itemsToAdd = new string[] {
			"Ballistic Drill",              // i = 0
			"Ion Emulsifier +",             // i = 1
			"Flamethrower"                  // i = 2
		};

		foreach (string item in itemsToAdd) {
			InventoryItem ii = playerInventory.FindSimilarItemByMenuName(item);
			if (ii)
				FillNextSlotForPanel(rightPanel, ii);
		}
	}

	/// <summary>
	/// Top and left are stored in reverse so that indices 2 and 5, the slots nearest the center,
	/// are the ones the up and left maps reach from 6.
	/// </summary>
	public virtual void LoadQSlotMap() {
		qslotMap[0] = topPanel.slots[2];
		qslotMap[1] = topPanel.slots[1];
		qslotMap[2] = topPanel.slots[0];

		qslotMap[3] = leftPanel.slots[2];
		qslotMap[4] = leftPanel.slots[1];
		qslotMap[5] = leftPanel.slots[0];
		qslotMap[6] = centerSlot;
		qslotMap[7] = rightPanel.slots[0];
		qslotMap[8] = rightPanel.slots[1];
		qslotMap[9] = rightPanel.slots[2];
		
		qslotMap[10] = bottomPanel.slots[0];
		qslotMap[11] = bottomPanel.slots[1];
		qslotMap[12] = bottomPanel.slots[2];
	}

	/// <summary>
	/// Deactivating the center slot is what IsQuickInventoryMenuOpen reads, so it stops Update's
	/// input handling and ends HandleSelectedPresentation on its next frame. The close clip plays
	/// on every call, including the one from Start.
	/// </summary>
	public virtual void Hide() {
		isShowing = false;

		menuAudio.clip = CloseMenuSound;
		menuAudio.Play();

		instructionCurrentGradient.gameObject.SetActive(false);
		instructionGradient.gameObject.SetActive(false);

		centerSlotBackground.enabled = false;
		centerSlot.rectTransform.gameObject.SetActive(false);

		foreach (QInventoryPanel ui in new QInventoryPanel[] { topPanel, bottomPanel, leftPanel, rightPanel }) {
			foreach (QInventorySlot qslot in ui.slots) {
				qslot.rectTransform.gameObject.SetActive(false);
			}
			ui.image.enabled = false;
		}
	}

	/// <summary>
	/// Searches the up map for navIndex; an index with no row returns 0, the outermost top slot.
	/// The other three lookups work the same way.
	/// </summary>
	public virtual int GetUpNavIndex() {
		for (int i = 0; i < upKeyMap.Length; i++)
			if (upKeyMap[i][0] == navIndex)
				return upKeyMap[i][1];
		return 0;
	}

	public virtual int GetDownNavIndex() {
		for (int i = 0; i < downKeyMap.Length; i++)
			if (downKeyMap[i][0] == navIndex)
				return downKeyMap[i][1];
		return 0;
	}

	public virtual int GetLeftNavIndex() {
		for (int i = 0; i < leftKeyMap.Length; i++)
			if (leftKeyMap[i][0] == navIndex)
				return leftKeyMap[i][1];
		return 0;
	}

	public virtual int GetRightNavIndex() {
		for (int i = 0; i < rightKeyMap.Length; i++)
			if (rightKeyMap[i][0] == navIndex)
				return rightKeyMap[i][1];
		return 0;
	}

	/// <summary>
	/// Open state comes from the center slot's active flag rather than isShowing; Show and Hide set
	/// both together.
	/// </summary>
	public virtual bool IsQuickInventoryMenuOpen() {
		return centerSlot.rectTransform.gameObject.activeSelf;
	}

	/// <summary>
	/// Pulses the highlighted slot's indicator and the instruction line every frame while the menu
	/// is open. PingPong(counter, 0.5) rises from 0 to 0.5 and back over one second, and the clamp
	/// lifts the low end to 0.1, so alpha swings between 0.1 and 0.5. navIndex is read each frame,
	/// so the pulse follows navigation without restarting.
	/// </summary>
	public virtual IEnumerator HandleSelectedPresentation () {
		float counter = 0;
		while (IsQuickInventoryMenuOpen()) {
			float val = Mathf.Clamp(Mathf.PingPong(counter, 0.5f), 0.1f, 0.8f);

			float alpha = val;
			Color clr = qslotMap[navIndex].selectionIndicator.color;
			clr.a = alpha;
			qslotMap[navIndex].selectionIndicator.color = clr;

			alpha = val;
			clr = instructionLine.color;
			clr.a = alpha;
			instructionLine.color = clr;

			counter += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Hot-key labels are shown only for occupied slots and only while the keyboard is the active
	/// controller. This runs on every text update, so switching devices updates the labels.
	/// </summary>
	public virtual void CheckKeyboardHotKeysForPanel(QInventoryPanel panel) {
		foreach (QInventorySlot qslot in panel.slots) {
			if (qslot.inventoryItem) {
				if (InputHandler.GetControllerType() == ControllerType.Keyboard)
					qslot.text.enabled = true;
				else
					qslot.text.enabled = false;
			}
			else {
				qslot.text.enabled = false;
			}
		}
	}

	/// <summary>
	/// Rebuilds both instruction blocks as TextMeshPro rich text from navIndex and the equipped
	/// examine object. The category comes from the index range: 0-2 Passive, 3-5 Short-range, 7-9
	/// Long-range, 10-12 Throwable. Example: navIndex 8 holding an item gives its menu name
	/// followed by Long-range.
	/// </summary>
	public virtual void UpdateInstructionText() {
		CheckKeyboardHotKeysForPanel(topPanel);
		CheckKeyboardHotKeysForPanel(bottomPanel);
		CheckKeyboardHotKeysForPanel(leftPanel);
		CheckKeyboardHotKeysForPanel(rightPanel);

		if (InputHandler.GetControllerType() == ControllerType.Keyboard)
			centerSlot.text.enabled = true;
		else
			centerSlot.text.enabled = false;

		StringBuilder sb = new StringBuilder();
		sb.Append("<size=110%><color=orange>");

		// The center is handled before the item check because its slot never holds an
		// inventoryItem.
		if (navIndex == 6) {
			sb.Append("Smart Heal");
			if (!playerInventory.CanSmartHeal())
				sb.Append("\n<size=80%><i>No items in inventory that can heal</i></size>\n");
			else
				sb.Append("\n<size=80%><i>Automatically consume items to heal</i></size>\n");
		}
		else if (qslotMap[navIndex].inventoryItem) {
			sb.Append(playerInventory.GetInventoryItemMenuName(qslotMap[navIndex].inventoryItem));
			if (navIndex >= 0 && navIndex <= 2)
				sb.Append("\n<size=80%><i>Passive</i></size>\n");
			else if (navIndex >= 3 && navIndex <= 5)
				sb.Append("\n<size=80%><i>Short-range</i></size>\n");
			else if (navIndex >= 7 && navIndex <= 9)
				sb.Append("\n<size=80%><i>Long-range</i></size>\n");
			else if (navIndex >= 10 && navIndex <= 12)
				sb.Append("\n<size=80%><i>Throwable</i></size>\n");
		}
		else {
			sb.Append("No Data Available");
		}

		sb.Append("</color></size>\n");

		// Select is bound to LookLeft on both devices; the words after it describe the action for
		// the highlighted slot.
		sb.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.LookLeft));
		// The bottom row reads Set Throwable. Otherwise Unequip is offered only when the
		// highlighted slot holds the same item as the equipped examine object.
		if (navIndex >= 10)
			sb.Append(" Set Throwable");
		else if (playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItem() && playerManager.GetExamineObject().IsItemEquipped()) {
			if (qslotMap[navIndex].inventoryItem && qslotMap[navIndex].inventoryItem == playerManager.GetExamineObject().GetInventoryItem())
				sb.Append(" Unequip");
			else
				sb.Append(" Equip");
		}
		else
			sb.Append(" Equip");

		sb.Append("\n");
		
		// Keyboard lists the four directional inputs; gamepad lists the Look stick.
		if (InputHandler.GetControllerType() == ControllerType.Keyboard) {
			sb.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.Up));
			sb.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.Down));
			sb.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.Left));
			sb.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.Right));
			sb.Append(" Navigate\n");
			sb.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.Drop));
			sb.Append(" Exit\n");
		}
		else {
			sb.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.Look));
			sb.Append(" Navigate\n");
			sb.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.Examine));
			sb.Append(" Exit\n");
		}

		instructions.text = sb.ToString();

		// The second block names the equipped item and lists the inventory and drop buttons, which
		// Update reads as Heal and Reset on keyboard, InspectItem and Drop on gamepad. It is
		// activated only while the menu is open, and it is hidden and emptied whenever nothing is
		// equipped.
		if (playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItem() && playerManager.GetExamineObject().IsItemEquipped()) {
			StringBuilder sb2 = new StringBuilder();
			sb2.Append("<color=orange>Equipped: ");
			sb2.Append(playerInventory.GetInventoryItemMenuName(playerManager.GetExamineObject().GetInventoryItem()));
			sb2.Append("</color>\n\n");

			if (InputHandler.GetControllerType() == ControllerType.Keyboard) {
				sb2.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.Heal));
				sb2.Append(" Inventory\n");
				sb2.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.Reset));
				sb2.Append(" Drop");
			}
			else {
				sb2.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.InspectItem));
				sb2.Append(" Inventory\n");
				sb2.Append(InputHandler.GetInputTypeDescription(InputHandler.Inputs.Drop));
				sb2.Append(" Drop");
			}

			if (IsQuickInventoryMenuOpen()) {
				instructionCurrentGradient.gameObject.SetActive(true);
			}

			instructionsCurrent.text = sb2.ToString();
		}
		else {
			instructionCurrentGradient.gameObject.SetActive(false);
			instructionsCurrent.text = string.Empty;
		}
	}

	/// <summary>
	/// Jumps the selection to index and returns true only when that slot holds an item. The result
	/// becomes Update's select flag, so a hot key on an empty slot neither moves nor selects. The
	/// new slot's indicator alpha is zeroed so its pulse starts from blank.
	/// </summary>
	public virtual bool HandleHotKey(int index) {
		if (qslotMap[index].inventoryItem) {
			navIndex = index;

			if (navIndex >= 0 && navIndex != lastNavIndex) {
				float alpha = 0;
				Color clr = qslotMap[navIndex].selectionIndicator.color;
				clr.a = alpha;
				qslotMap[navIndex].selectionIndicator.color = clr;
			}
			return true;
		}
		else
			return false;
	}

	/// <summary>
	/// Runs only while the overlay is open. Each frame it handles the equipped-item buttons, reads
	/// direction, select and exit input, moves navIndex, refreshes the highlight and text on a
	/// change, then acts on select and on exit, in that order.
	/// </summary>
	public virtual void Update () {
		if (IsQuickInventoryMenuOpen()) {

			// Hide player ui when the menu is being shown
			if (playerUI.IsShowing())
				playerUI.Hide();

			// Keyboard
			if (InputHandler.GetControllerType() == ControllerType.Keyboard) {
				
				// handle why the examine screen is shown from this overlay
				if (playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItem() && playerManager.GetExamineObject().IsItemEquipped()) {
					// Moves the equipped item back into the inventory and redraws the text, so the
					// equipped block disappears.
					if (replayer.GetButtonDown((int) InputHandler.Inputs.Heal)) {
						playerManager.InventoryExamineObject();
						playerManager.ResetLastHeldExamineObject();
						UpdateInstructionText();
					}

					// After the drop, Hide then Show rebuild the slots from the changed inventory
					// and return the selection to the center.
					if (replayer.GetButtonDown((int) InputHandler.Inputs.Reset)) {
						playerManager.HandleDropExamineObject();
						Hide();
						Show();
						UpdateInstructionText();
					}
				}
			}
			else { // Gamepad

				// handle why the examine screen is shown from this overlay
				if (playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItem() && playerManager.GetExamineObject().IsItemEquipped()) {
					if (replayer.GetButtonDown((int) InputHandler.Inputs.InspectItem)) {
						playerManager.InventoryExamineObject();
						playerManager.ResetLastHeldExamineObject();
						UpdateInstructionText();
					}

					if (replayer.GetButtonDown((int) InputHandler.Inputs.Drop)) {
						playerManager.HandleDropExamineObject();
						Hide();
						Show();
						UpdateInstructionText();
					}
				}
			}

			// Can switch and select on keyboard and gamepad
			bool left = false;
			bool right = false;
			bool up = false;
			bool down = false;
			// Select and quick exit read the same bindings on both devices; the keyboard hot keys
			// below can override select.
			bool select = replayer.GetButtonDown((int) InputHandler.Inputs.LookLeft);
			bool quick = replayer.GetButtonDown((int) InputHandler.Inputs.Examine);

			// Read gamepad input and update navigation
			if (InputHandler.GetControllerType() != ControllerType.Keyboard) {
				// On gamepad, the negative direction of Look is left and the positive direction of
				// LookVertical is up.
				left = replayer.GetNegativeButtonDown((int) InputHandler.Inputs.Look);
				right = replayer.GetButtonDown((int) InputHandler.Inputs.Look);
				up = replayer.GetButtonDown((int) InputHandler.Inputs.LookVertical);
				down = replayer.GetNegativeButtonDown((int) InputHandler.Inputs.LookVertical);
			}
			else {
				left = replayer.GetButtonDown((int) InputHandler.Inputs.Left);
				right = replayer.GetButtonDown((int) InputHandler.Inputs.Right);
				up = replayer.GetButtonDown((int) InputHandler.Inputs.Up);
				down = replayer.GetButtonDown((int) InputHandler.Inputs.Down);

				// Read keyboard hot keys
				if (Input.GetKeyDown(KeyCode.BackQuote)) {
					select = HandleHotKey(3);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha1)) {
					select = HandleHotKey(4);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha2)) {
					select = HandleHotKey(5);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha3)) {
					// This is the center slot so we can key off the enter key
					navIndex = 6;
					if (navIndex >= 0 && navIndex != lastNavIndex) {
						float alpha = 0;
						Color clr = qslotMap[navIndex].selectionIndicator.color;
						clr.a = alpha;
						qslotMap[navIndex].selectionIndicator.color = clr;
					}

					// The center is selected without a check, since smart heal needs no item in
					// the slot.
					select = true;
				}
				else if (Input.GetKeyDown(KeyCode.Alpha4)) {
					select = HandleHotKey(7);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha5)) {
					select = HandleHotKey(8);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha6)) {
					select = HandleHotKey(9);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha7)) {
					select = HandleHotKey(0);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha8)) {
					select = HandleHotKey(1);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha9)) {
					select = HandleHotKey(2);
				}
				else if (Input.GetKeyDown(KeyCode.Alpha0)) {
					select = HandleHotKey(10);
				}
				else if (Input.GetKeyDown(KeyCode.Minus)) {
					select = HandleHotKey(11);
				}
				else if (Input.GetKeyDown(KeyCode.Equals)) {
					select = HandleHotKey(12);
				}
			}

			// Each direction plays the navigate clip, blanks the current indicator, looks up the
			// neighbour and reverts to preNavIndex if that slot is empty and is not the center.
			// Example: from 6, left gives 5; if 5 is empty, navIndex stays 6. Only one direction
			// counts per frame, left first.
			if (left) {
				menuAudio.clip = NavigateMenuSound;
				menuAudio.Play();
				if (navIndex >= 0 && navIndex != lastNavIndex) {
					float alpha = 0;
					Color clr = qslotMap[navIndex].selectionIndicator.color;
					clr.a = alpha;
					qslotMap[navIndex].selectionIndicator.color = clr;
				}
				preNavIndex = navIndex;
				navIndex = GetLeftNavIndex();
				// Empty slots cannot be entered, but the center always can.
				if (!qslotMap[navIndex].inventoryItem && navIndex != 6)
					navIndex = preNavIndex;
			}
			else if (right) {
				menuAudio.clip = NavigateMenuSound;
				menuAudio.Play();
				if (navIndex >= 0 && navIndex != lastNavIndex) {
					float alpha = 0;
					Color clr = qslotMap[navIndex].selectionIndicator.color;
					clr.a = alpha;
					qslotMap[navIndex].selectionIndicator.color = clr;
				}
				preNavIndex = navIndex;
				navIndex = GetRightNavIndex();
				if (!qslotMap[navIndex].inventoryItem && navIndex != 6)
					navIndex = preNavIndex;
			}
			else if (up) {
				menuAudio.clip = NavigateMenuSound;
				menuAudio.Play();
				if (navIndex >= 0 && navIndex != lastNavIndex) {
					float alpha = 0;
					Color clr = qslotMap[navIndex].selectionIndicator.color;
					clr.a = alpha;
					qslotMap[navIndex].selectionIndicator.color = clr;
				}
				preNavIndex = navIndex;
				navIndex = GetUpNavIndex();
				if (!qslotMap[navIndex].inventoryItem && navIndex != 6)
					navIndex = preNavIndex;
			}
			else if (down) {
				menuAudio.clip = NavigateMenuSound;
				menuAudio.Play();
				if (navIndex >= 0 && navIndex != lastNavIndex) {
					float alpha = 0;
					Color clr = qslotMap[navIndex].selectionIndicator.color;
					clr.a = alpha;
					qslotMap[navIndex].selectionIndicator.color = clr;
				}
				preNavIndex = navIndex;
				navIndex = GetDownNavIndex();
				if (!qslotMap[navIndex].inventoryItem && navIndex != 6)
					navIndex = preNavIndex;
			}

			// Update the selected slot if navigation has changed
			if (lastNavIndex != navIndex) {
				// Runs once per change, including the first frame after Show when lastNavIndex is
				// -1: the previous slot's indicator is blanked and the new slot recorded before
				// the text is rebuilt.
				if (navIndex >= 0) {
					// reset last to zero
					if (lastNavIndex > -1) {
						float alpha = 0;
						Color clr = qslotMap[lastNavIndex].selectionIndicator.color;
						clr.a = alpha;
						qslotMap[lastNavIndex].selectionIndicator.color = clr;
					}

					selectedQSlot = qslotMap[navIndex];
				}

				UpdateInstructionText();
				lastNavIndex = navIndex;
			}

			// Update selected throwable, equip selected weapon, or smart heal
			if (select) {
				float alpha = 1f;
				Color clr = qslotMap[navIndex].selectionIndicator.color;
				clr.a = alpha;
				qslotMap[navIndex].selectionIndicator.color = clr;

				if (!isAnimatingSelection)
					StartCoroutine(AnimateSelection());

				if (navIndex >= 10 || IsAlternateThrowable(qslotMap[navIndex].inventoryItem))
					SetFavThrowable();
				else 
					EquipSelectedItem();

				UpdateInstructionText();
			}

			// Close the UI and go back to normal view
			if (quick) {
				Hide();

				if (!isClosing)
					StartCoroutine(WaitToClose());
			}
		}
	}

	/// <summary>
	/// True while showing; after Hide, true only during the WaitToClose window.
	/// </summary>
	public virtual bool IsClosing() {
		return !isShowing ? isClosing : true;
	}

	public virtual IEnumerator WaitToClose() {
		isClosing = true;
		yield return new WaitForSeconds(0.3f);
		isClosing = false;
	}

	/// <summary>
	/// Matches the two top-panel items that count as throwables by menu name; a null item returns
	/// false.
	/// </summary>
	public virtual bool IsAlternateThrowable(InventoryItem inventoryItem) {
		string[] VALID = new string[] { "Smoke Grenade", "Sonic Confusion Grenade" };
		for (int i = 0; i < VALID.Length; i++)
			if (inventoryItem && inventoryItem.GetMenuName() == VALID[i])
				return true;
		return false;
	}

	/// <summary>
	/// Scales the selected slot to 90% over 0.07 s and back over 0.1 s. Vector3.Lerp clamps its
	/// factor, so the last frame of each phase lands exactly on end and then on start even when
	/// timeDiff overshoots. The slot is captured at the start, so moving the selection
	/// mid-animation does not change the target.
	/// </summary>
	public virtual IEnumerator AnimateSelection() {
		isAnimatingSelection = true;

		// shrink
		float duration = 0.07f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;

		RectTransform selected = qslotMap[navIndex].rectTransform;
		Vector3 start = selected.localScale;
		Vector3 end = selected.localScale * 0.9f;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = (timeDiff / duration);
			selected.localScale = Vector3.Lerp(start, end, amount);
			yield return null;
		}

		// expand
		duration = 0.1f;
		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0;
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = (timeDiff / duration);
			selected.localScale = Vector3.Lerp(end, start, amount);
			yield return null;
		}

		isAnimatingSelection = false;
	}

	/// <summary>
	/// Stores the selected item's menu name as the favourite throwable and passes 2.1 s to the
	/// player manager's counter, starting the label flash only if it is not already running.
	/// </summary>
	public virtual void SetFavThrowable() {
		Debug.Log("QuickInventoryMenu: setting fav throwable");

		playerInventory.SetFavThrowableName(qslotMap[navIndex].inventoryItem.GetMenuName());
		playerManager.HandleFavThrowCounter(2.1f);
		
		if (!playerManager.IsFlashingFavThrowLabels())
			StartCoroutine(playerManager.FlashFavThrowLabels());

		menuAudio.clip = EquipThrowableSound;
		menuAudio.Play();
	}

	/// <summary>
	/// The center starts a smart heal unless one is already running. If the selected item is the
	/// held examine object, it goes back into the inventory; otherwise it becomes the equipped
	/// weapon. The equip clip plays in every case, including a heal that was skipped.
	/// </summary>
	public virtual void EquipSelectedItem() {
		if (navIndex == 6) {
			if (!playerManager.IsSmartHealing())
				StartCoroutine(playerManager.DoSmartHeal());
		}
		else if (playerManager.HasExamineObject() && (qslotMap[navIndex].inventoryItem && qslotMap[navIndex].inventoryItem == playerManager.GetExamineObject().GetInventoryItem())) {
			Debug.Log("QuickInventoryMenu: unequipping item");
			playerManager.InventoryExamineObject();
		}
		else {
			Debug.Log("QuickInventoryMenu: setting equipped item");
			playerManager.SetInventoryItemWeapon(qslotMap[navIndex].inventoryItem);
		}

		menuAudio.clip = EquipWeaponSound;
		menuAudio.Play();
	}

}
