/*
 * Holds the player controller's Inspector tuning values and runtime state, and builds the HUD
 * helper objects that the rest of the class uses. LoadHealthMeters and LoadObjectIcons search
 * named children under "Neck/PlayerCamera" and fill fixed-size arrays, with FindObjectIcon doing
 * the lookup for each icon panel. Both loaders search beneath _transform, so that field must be
 * assigned before either runs. ApplySensitivityAdjustments sets the object-rotation modifier from
 * the active controller type. AddExamineCameraListener collects listeners into a shared list, and
 * AnimationObjectIcon starts a fading colour coroutine on a text element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;
using Boo.Lang.Runtime;
using UnityEngine.Internal;

[System.Serializable]
[RequireComponent(typeof(PhysicsFPSWalker))]
public partial class PlayerManager : MonoBehaviour
{
	private MouseController cameraMouseController;

	private Headbob headbobber;

	private HealthMenu healthMenu;

	private PhysicsFPSWalker physicsFPSWalker;

	private PlayerInventory playerInventory;

	private PlayerHelmet playerHelmet;

	private SceneManagerHelper sceneManagerHelper;

	private PlayerAttributes playerAttributes;

	private PlayerCamera inGamePlayerCamera;

	private PlayerAttributesFeedback playerAttributesFeedback;

	private PlayerInteractiveRobot playerInteractiveRobot;

	private PlayerVocalAudio playerVocalAudio;

	private PlayerAudio playerAudio;

	private PlayerUI playerUI;

	private Conversations conversations;

	private Person person;

	private Rigidbody playerRigidbody;

	private PlayerHistory playerHistory;

	private GameTime gameTime;

	private PlayerProfile playerProfile;

	private Transform playerCamera;

	private PlayerImageEffects playerImageEffects;

	private AudioFilterManager audioFilterManager;

	private GameMusicManager gameMusicManager;

	private ExamineCamera examineCamera;

	private PlayerDatagraph playerDatagraph;

	private PlayerTalk playerTalk;

	private Transform examineCameraTransform;

	private GameTask gametask;

	private MenuUIHandler menuUIHandler;

	private EscapeMenu escapeMenu;

	private PlayerEventManager playerEventManager;

	private VisualTransition visualTransition;
	
	private DynamicFogPresets dynamicFogPresets;

	private Flashlight flashlight;
	
	private QuickInventoryMenu quickInventoryMenu;

	private ProjectionMap projectionMap;

	[System.NonSerialized]
	public static bool IsEditor;

	private Player replayer;

	private Collider[] playerColliders;
	
	private CullingManager cullingManager;

	private AudioManager audioManager;
	
	private GameDataManager gameDataManager;

	/// <summary>
	/// Cached own Transform. LoadHealthMeters and LoadObjectIcons use it as the root for their Find
	/// paths, so a null here makes both throw on their first line.
	/// </summary>
	private Transform _transform;

	private Rigidbody _rigidbody;

	private Transform _cameraTransform;
	
	private CapsuleCollider _collider;

	private Image scanlinesHUD;

	private Image scanlinesInvestigateHUD;

	private Collider playerCollider;

	private Collider playerCameraCollider;

	private Image combatStatus;

	private TextMeshProUGUI investigateText;

	private Image investigateBackground;

	private Color investigateBackgroundDefaultColor;
	
	private Color investigateTextDefaultColor;

	/// <summary>
	/// Public fields like this one are serialized, so a value set in the Inspector on a scene or
	/// prefab overrides the initializer shown here.
	/// </summary>
	public float DropForce = 50f;

	[Tooltip("The rotation modifier when picking up an object for Mouse/Keyboard")]
	public float PickObjRotationModifier = 1000f;

	public float PickObjMaxDistanceFromPlayer = 1.5f;

	public float PickObjDistanceFromPlayerRate = 10f;

	public float PickObjEquippedDuration = 1.9f;

	[Tooltip("The rotation modifier when picking up an object for Joystick/Controller")]
	public float PickObjJoystickRotationModifier = 0.5f;

	/// <summary>
	/// Camera component, kept separately from the playerCamera Transform field.
	/// </summary>
	private Camera playerGameCamera;

	private bool doDropExamineObject;

	public float CorrectionForce = 500f;

	private float defaultCorrectionForce;

	public float ClearWayPickObjForce = 25f;

	public float ClearWayRaycastWidth = 1f;

	public float ClearWayPickObjForceRadius = 1.5f;

	[Tooltip("The distance of the investigation mechanism")]
	public float ShowIconDistance = 25f;

	public Vector3 ShowIconBoxCastSizeHalfExtents = new Vector3(1.25f, 1.25f, 1.25f);

	/// <summary>
	/// Private, so 1.5 is fixed in code and cannot be tuned per scene in the Inspector, unlike the
	/// public distances above.
	/// </summary>
	private float pointDistance = 1.5f;

	public ParticleSystem DustParticleSystem;

	private float defaultDustEmissionRate;

	private int equippedLayer;

	private RoboticVoice roboticVoice;

	private Transform examineFocus;

	private Transform examineMoveRight;

	private Transform examineMoveLeft;

	private Transform examineThrow;

	private Vector3 defaultReticuleLocalScale;

	private RectTransform reticuleRectTransform;

	private Vector3 defaultReticuleAnchorPosition;

	private RectTransform softLockPanelRectTransform;

	private RectTransform innerReticuleRectTransform;

	private Vector3 defaultInnerReticuleLocalScale;

	public Text FPSText;

	public Transform MiningDevicePlacement;

	public Transform FireExtinguisherPlacement;

	public Transform DefibrillatorPlacement;

	public Collider miningDeviceCollider;

	public Collider fireExtinguisherCollider;

	public Collider defibrillatorCollider;

	public Transform HammerPlacement;

	public Transform HacksawPlacement;

	public Transform IonEmulsifierPlacement;

	public Transform MonkeyWrenchPlacement;

	public Transform HandFlarePlacement;

	public Transform HackingDevicePlacement;

	public Transform CenterTargeting;

	public Transform ElectricSpannerPlacement;

	public Transform PowerSledgePlacement;

	public Transform ScrapShieldPlacement;

	public Collider hammerCollider;

	public Collider hacksawCollider;

	public Collider ionEmulsifierCollider;

	public Collider monkeyWrenchCollider;

	public Collider handFlareCollider;

	public Collider hackingDeviceCollider;

	public Collider centerTargetingCollider;

	public Collider electricSpannerCollider;

	public Collider powerSledgeCollider;

	public Collider scrapShieldCollider;

	[Tooltip("Just a way to help get a lob effect going, instead of an instant throw")]
	public Vector3 ThrowForceAngleModifier = Vector3.up;

	[Tooltip("Adjust where the throw will happen from")]
	public Vector3 ThrowForcePositionModifier = Vector3.up;

	[Tooltip("A modifier that works in conjunction with ThrowForceAngleModifier to have a lob effect, rather than a super fast throw")]
	public float ThrowForcePowerModifier = 0.65f;

	[Tooltip("Ensure that there's always some torque to every throw")]
	public float TorqueThrowModifier = 10f;

	private RectTransform autoAssistCanvas;

	private RectTransform autoAssistText;

	private TextMeshProUGUI autoAssistTextMesh;

	/// <summary>
	/// Default text for the auto-assist label. It is a single space rather than empty, so the text
	/// element is never given a zero-length string.
	/// </summary>
	private string autoAssistDefaultValue = " ";

	private RectTransform softLockCanvas;

	private RectTransform softLockText;

	private TextMeshProUGUI softLockTextMesh;

	/// <summary>
	/// Default text for the soft-lock label, shown in place of any target text.
	/// </summary>
	private string softLockDefaultValue = "( )";

	private bool isSoftLocking;

	private RectTransform guiRotatorRectTransform;

	public Light ExamineLight;

	private float jitterCounter;

	/// <summary>
	/// Five slots, matching the Panel1 to Panel5 children read by LoadHealthMeters. Adding a panel
	/// needs both this size and that loop bound changed, or the loop writes past the end of the
	/// array.
	/// </summary>
	private HealthMeter[] healthMeters = new HealthMeter[5];

	/// <summary>
	/// Each icon array of size five is indexed 0 to 4 by the first loop in LoadObjectIcons, from
	/// panels numbered 1 to 5. Every slot stays null until that method runs.
	/// </summary>
	private ObjectIcon[] foodIcons = new ObjectIcon[5];

	private ObjectIcon[] healthIcons = new ObjectIcon[5];

	private ObjectIcon[] interactIcons = new ObjectIcon[5];

	private ObjectIcon[] floatingIcons = new ObjectIcon[5];

	private ObjectIcon[] exploreIcons = new ObjectIcon[5];

	private ObjectIcon[] lightningIcons = new ObjectIcon[5];

	private ObjectIcon[] documentIcons = new ObjectIcon[5];

	private ObjectIcon[] timerIcons = new ObjectIcon[5];

	/// <summary>
	/// Seven slots rather than five, because LoadObjectIcons has a separate loop that reads
	/// HandPanel1 to HandPanel7.
	/// </summary>
	private ObjectIcon[] handIcons = new ObjectIcon[7];

	private ObjectIcon[] moneyIcons = new ObjectIcon[5];

	private ObjectIcon[] readingGlassIcons = new ObjectIcon[5];

	private ObjectIcon[] emptyHandIcons = new ObjectIcon[5];

	private ObjectIcon[] enemyIcons = new ObjectIcon[5];

	private Transform itemTools;

	private Vector3 itemToolsStartPosition;

	private int examineLayer;

	private int invisibleLayer;

	private int uiLayer;

	private float defaultExamineLightIntensity;

	private ExamineObject examineObject;

	/// <summary>
	/// Listeners are appended by AddExamineCameraListener without a duplicate check, so the same
	/// listener can appear more than once.
	/// </summary>
	private List<ExamineCameraListener> examineCameraListeners = new List<ExamineCameraListener>();

	private PlayerManagerDetectionListener playerManagerDetectionListener = new PlayerManagerDetectionListener();

	/// <summary>
	/// Active rotation modifier for a held object. It stays 0 until ApplySensitivityAdjustments
	/// copies in either the mouse/keyboard value or the joystick value.
	/// </summary>
	private float pickObjRotationModifier;

	private Transform softLockPanel;

	private Image topSoftLock;

	private Image bottomSoftLock;

	private Image leftSoftLock;

	private Image rightSoftLock;

	private TextMeshProUGUI favThrowIcon;

	private TextMeshProUGUI favThrowText;

	private TextMeshProUGUI favThrowLabelText;

	private Transform helpInformationPanel;

	private TextMeshProUGUI helpLeftHandInformation;

	private TextMeshProUGUI helpRightHandInformation;

	private GameTask gameTask;
	
	private PowerMeter helpInformationProgressBar;

	private float pointDistanceFieldOfViewMod = 1f;

	private List<GeoTagAudio> geoTags = new List<GeoTagAudio>();

	private bool inSovitenZone;

	private bool initailizedFromSpawn;

	private Vector3 targetPoint;

	private float altCorrectionForce;

	public float CorrectionForceModifier = 20f;

	private Vector3 examineObjectHoldForce;

	private bool showFPS;

	private float examineObjectHoldCounter;

	[Tooltip("Reticules for combat and to indicate player crouch/prone state")]
	public Image Reticule;

	[Tooltip("Reticule that is more visible when nothing is going on")]
	public Image InnerReticule;

	[Tooltip("What should the color of the inner reticule be in the Examine screen")]
	public Color InnerReticuleExamineColor = Color.white;

	[Tooltip("What should the scale be for the inner reticule in the examine screen, based off the default scale")]
	public float InnerReticuleExamineLocalScaleModifier = 10f;

	[Tooltip("The speed at which the reticule should rotate when firing")]
	public float ReticuleRotationSpeed = 100f;

	[Tooltip("When soft lock isn't engaged but player has a weapon, what should the scale be")]
	public float ReticuleNoSoftLockScaleModifier = 0.2f;

	[Tooltip("What should the color be when locked")]
	public Color ReticuleSoftLockColor = Color.white;

	[Tooltip("What color should the reticule be when something takes damage")]
	public Color ReticuleSoftLockDamageColor = Color.red;

	[Tooltip("What should the color be when not locked")]
	public Color ReticuleSoftNoLockColor = Color.grey;

	private float inspectExamineObjectDistanceModifier = 1f;

	private float monitorExamineCounter;

	[Tooltip("Rate at which item tools and shooters will move into position")]
	public float ItemMovementModifierRate = 0.12f;

	private Vector3 examineObjectHoldLocalPosition;

	private float handleKeyOptionsCounter;

	private float dustParticleCounter;

	private float targetCorrectionForceModifier;

	private float targetCorrectionForce;

	private Canvas easyTouchControls;

	private int devModeCounter = -1;

	private bool doVsync;

	private bool doPassTime;

	private bool allowInput = true;

	private bool displayedHelpInformationMsg;

	private bool doFreezeKeyboard;

	private bool doFreezeMouse;

	private bool isFlashingFavThrowLabels;

	private float favThrowCounter;

	private List<EnemyCritterOnNavMesh> enemies = new List<EnemyCritterOnNavMesh>();

	private Color targetCombatStatusColor = Color.yellow;

	private float combatStatusCounter;

	private Vector3 itemShooterDampHitModifier;

	private Vector3 itemShooterDampNoHitModifier;

	private Vector3 itemToolDampHitModifier;

	private Vector3 itemToolDampNoHitModifier;

	private Transform worldCollider;

	private bool cursorLocked = true;

	private bool freeRoam;

	private bool pausePlayer;
	
	private GameObject graphyStats;

	private float fpsCounter = -1f;

	private bool holdMouseControls;

	private float keyCodeManagerCounter = -1f;

	private bool isRotatingObject;

	private bool doForceShowReticule;

	private Color targetReticuleColor;

	private bool bypassReticules;

	private Vector3 targetReticuleSize;

	private float targetReticuleVisibility;

	private Vector3 reticuleModifier;

	private float reticuleVisibilityModifier;

	private Vector2 innerReticuleRectTransformModifier;

	private Color reticuleInnerTargetColor = Color.white;

	private Vector2 defaultInnerReticuleAnchoredPosition;

	private Vector3 innerReticuleLocalScaleModifier;

	private Vector3 targetInnerReticuleLocalScale;

	private Vector2 targetReticuleAnchorPosition;

	private Vector2 reticuleRectTransformModifier;

	public float FocusTerminalFOVLowModifier = 1.15f;

	public float FocusTerminalFOVHighModifier = 1.55f;

	private bool isFocussedOnTerminal;

	private bool isBusyFocussing;

	private Quaternion preFocusCameraRotation;

	private Transform computerInterfaceTerminal;

	private Vector3 preFocusNeckPosition;

	private Quaternion preFocusNeckRotation;

	/// <summary>
	/// Initial capacity of two characters; the builder grows automatically if longer text is
	/// appended.
	/// </summary>
	private StringBuilder fpsStringBuilder = new StringBuilder(2);

	public float ThrowHorizontalAdjustmentForce = -0.08f;

	public float ThrowPowerModifier = 500f;

	public float BionicRightArmModifier = 0.1f;

	private bool isShowingPowerLossMessage;

	[Tooltip("Applied to ItemTools when swinging - increasing means swinging or lunging farther out forward")]
	public float ItemToolSwingDistanceModifier = 1.3f;

	private bool isReadyToThrow;

	private bool isHandlingTossExamineObject;

	public LayerMask PickUpLayerMasks;

	public LayerMask ActivateLayerMasks;

	public LayerMask UnchangeLayerMasks;

	/// <summary>
	/// Maps each GameObject to an int, keyed by the object itself. A GameObject can appear only
	/// once, and a second add with the same key throws.
	/// </summary>
	private Dictionary<GameObject, int> objectLayers = new Dictionary<GameObject, int>();

	private Dictionary<string, float> lastCombatStartTimes = new Dictionary<string, float>();

	private List<Rigidbody> rigidbodiesAroundExamineObject = new List<Rigidbody>();

	/// <summary>
	/// Fixed three-slot buffer that is allocated once. Any code filling it can hold at most three
	/// hits.
	/// </summary>
	private RaycastHit[] clearHits = new RaycastHit[3];

	private bool isShowingExamine;

	private float examineObjectSetTime = -1f;

	private float inventoryItemCounter;

	private RaycastHit activateRaycastHit;

	private RaycastHit pickUpRaycastHit;

	private RaycastHit keyOptionRaycastHit;

	private bool hasActivateRaycastHit;

	private bool hasPickUpRaycastHit;

	private bool hasKeyOptionRaycastHit;

	private float keyOptionObjDistance = 5.5f;

	private RaycastHit softLockRaycastHit;

	private bool hasSoftLockRaycastHit;

	public LayerMask KeyOptionLayerMask;

	private Dictionary<Transform, KeyOption> keyOptionObjMapping = new Dictionary<Transform, KeyOption>();

	private bool forceHandleKeyOptions;

	private Dictionary<int, string> healthBarColorMap = new Dictionary<int, string>();

	private bool isFlashingHealthMeter;

	private bool isFlashingHealthDeathMeter;

	private float cachedDistanceKeyOptionCounter;

	private float cachedKeyOptionCounter;

	private float fovMaxModifier = 0.8f;

	private float topSoftLockAlphaTarget;

	private float bottomSoftLockAlphaTarget;

	private float leftSoftLockAlphaTarget;

	private float rightSoftLockAlphaTarget;

	private float boundsHealthDeathCountModifier;

	private float boundsHealthDeathCounter;

	private bool hasSoftLockTarget;

	private KeyOption softLockKeyOption;

	private Vector3 defaultSoftLockAnchoredPosition;

	private Vector2 smoothDampModifier;

	private float topSoftLockModifier;

	private float bottomSoftLockModifier;

	private float leftSoftLockModifier;

	private float rightSoftLockModifier;

	[Tooltip("The speed at which the auto assist corrects itself each frame to maintain position as the reticule moves")]
	public float AutoAssistCorrectionSpeed = 10f;

	[Tooltip("The bounds around the reticule to determine if the auto assist has drifted too far")]
	public float AutoAssistCorrectionBounds = 55f;

	[Tooltip("The bounds around the reticule to determine if the soft lock has drifted too far")]
	public float SoftLockCorrectionBounds = 90f;

	private bool isShowingSquares;

	private bool isShowingX;

	private Vector2 innerReticuleTarget;

	private Vector2 autoAssistScreenPosition;

	private Vector2 autoAssistModifier;

	private bool playerUIEnabled = true;

	private KeyOption displayKeyOption;

	private KeyOption lastDisplayKeyOption;

	private bool enableUIActions = true;

	private bool disablePlayerUIKeyInput;

	private Transform examineFocusTransform;

	private ExamineScreenHandler examineScreenHandler;

	private InventoryItem examineInventoryItemTalkToMQ;

	private int showExamineCameraCount = 1;

	private float lastHideExamineCameraTime;

	private float hideExamineCameraTime = -1f;

	[System.NonSerialized]
	public static CullingArea PreviousCullingArea;

	[System.NonSerialized]
	public static CullingArea NextCullingArea;

	private bool isPlayerExploding;

	private bool isShowingInvestigateScreenConsoleText;

	private float investigateCounter;

	[Tooltip("The speed at which camera field of view changes occur")]
	public float FieldOfViewSpeedModifier = 8f;

	private bool isMovingTargetFieldOfView;

	private bool isSmartHealing;

	private bool isDream;

	private float fieldOfViewModifier = 1f;

	private float defaultFieldOfView = 75f;

	private float runFieldOfView;

	private float escapeKeyDownTime;

	private bool freezeDropVelocity;	

	private float examineLeftRight;

	private float examineUpDown;

	private bool isInvestigating;

	[Tooltip("The distance by which an examine object is automatically released because it's too far away from the player (possibly stuck in a collider)")]
	public float ExamineObjectAutoReleaseDistanceMagnitude = 35f;

	private float smartHealMaxTime = 1.4f;

	private bool isHandlingFavThrowable;

	private bool isEquippingItem;

	private bool isHoldingHelmetInstructions;

	private int lastHoldHelmetId = -1;

	private bool isShowingSoftLockInstructions;

	private float itemRaycastForwardDistanceModifier = 1f;

	private Collider disableItemCollider;

	private bool isOrientingItem;

	private ExamineObject lastHeldExamineObject;

	private bool didHandleLastUIAction;

	private bool isHandlingUIAction;

	private bool isHandlingTake;

	private bool isWarningAboutNotDroppingInventoryItem;

	private bool isWarningAboutZoom;

	private bool isLoadingLastInventoryItemToolOrShooter;

	private Dictionary<RaycastHit, Transform> bestActivatableObjects = new Dictionary<RaycastHit, Transform>();

	private bool isAddingInventoryItem;

	private bool isInventoryingObject;

	private bool isShowingImportantMessage;

	private float statusBarTotalDuration;

	private float statusBarCurrentDuration;

	private string currentGeoTagKey;

	private bool paused;

	private float mouseFireCounter;

	private bool showHealth;

	private RaycastHit hit;

	private float dist;

	private Vector3 newPos;

	private float deadCounter;

	private float lastTimeToSpawnPoint;

	private bool isVisible;

	private bool doControllerVibration = true;

	private bool isJoystickVibrating;

	private bool isHidden;

	public float IsDetectedCrouchingDist = 40f;

	public float IsDetectedProneDist = 15f;

	/// <summary>
	/// Color is a struct, so both locals are independent copies, and changing their alpha leaves
	/// tmp.color untouched until the coroutine applies them. For example, with a white label both
	/// colours stay white while the alpha values become 0.3 and 0.1. The coroutine runs on this
	/// MonoBehaviour, so Unity stops it if this GameObject is deactivated or destroyed.
	/// </summary>
	public virtual void AnimationObjectIcon(TextMeshProUGUI tmp)
	{
		Color color = tmp.color;
		Color color2 = tmp.color;
		color.a = 0.3f;
		color2.a = 0.1f;
		// Passes the 0.3-alpha colour and the 0.1-alpha colour with a duration of 1.2, keeping the
		// label's RGB and changing only its transparency.
		StartCoroutine(UIUtility.ChangeColor(tmp, color, color2, 1.2f));
	}

	/// <summary>
	/// Appends the listener with no null or duplicate check, so passing the same listener twice
	/// adds two entries.
	/// </summary>
	public virtual void AddExamineCameraListener(ExamineCameraListener ecl)
	{
		examineCameraListeners.Add(ecl);
	}

	/// <summary>
	/// Only ControllerType.Joystick selects the joystick value. Keyboard, mouse and any other
	/// controller type fall to the else branch. With the defaults that means 0.5 for a joystick and
	/// 1000 otherwise, a factor of 2000 between them.
	/// </summary>
	public virtual void ApplySensitivityAdjustments(ControllerType nct)
	{
		if (nct == global::Rewired.ControllerType.Joystick)
		{
			pickObjRotationModifier = PickObjJoystickRotationModifier;
		}
		else
		{
			pickObjRotationModifier = PickObjRotationModifier;
		}
	}

	public virtual void LoadHealthMeters()
	{
		// Transform.Find returns null when the path is missing, so a renamed or moved canvas ends
		// in a NullReferenceException from GetComponent. The cast also throws if the found object
		// has no RectTransform.
		RectTransform rectTransform = (RectTransform)_transform.Find("Neck/PlayerCamera/HealthMeterCanvas").GetComponent(typeof(RectTransform));
		// i runs from 1 to 5 so that the panel names are built one-based ("Panel1" to "Panel5").
		// Each meter is then stored at i - 1 to fit the zero-based array of five.
		for (int i = 1; i < 6; i++)
		{
			// Builds the child name from "Panel" and the index. For example, i = 3 gives "Panel3",
			// which must be a direct child of the canvas because Find with a plain name searches
			// only immediate children.
			RectTransform rectTransform2 = (RectTransform)rectTransform.Find(string.Format("{0}{1}", "Panel", i)).GetComponent(typeof(RectTransform));
			// Each panel is expected to have a "Target" child for the bar and a "TargetBackground"
			// child for its backdrop. If either is missing, the cast or the GetComponent call
			// throws.
			RectTransform rectTransform3 = (RectTransform)rectTransform2.Find("Target").GetComponent(typeof(RectTransform));
			// The meter receives the one-based panel number, not the array slot it is stored in.
			HealthMeter healthMeter = new HealthMeter(i);
			healthMeter.canvasRectTransform = rectTransform;
			healthMeter.panelRectTransform = rectTransform2;
			healthMeter.imageRectTransform = rectTransform3;
			healthMeter.imageHealthBar = (Image)rectTransform3.GetComponent(typeof(Image));
			healthMeter.imageHealthBarBackground = (Image)rectTransform2.Find("TargetBackground").GetComponent(typeof(Image));
			// Reset is called only after every reference has been assigned, so it can use the
			// canvas, panel and image fields.
			healthMeter.Reset();
			healthMeters[i - 1] = healthMeter;
		}
	}

	public virtual void LoadObjectIcons()
	{
		RectTransform rectTransform = (RectTransform)_transform.Find("Neck/PlayerCamera/IconCanvas").GetComponent(typeof(RectTransform));
		// One pass per panel number from 1 to 5, loading all twelve five-slot icon types at that
		// number. This covers Food to Enemy, with "Hand" excluded. A missing panel for any type
		// stops the whole load with an exception, leaving later slots null.
		for (int i = 1; i < 6; i++)
		{
			ObjectIcon objectIcon = FindObjectIcon("Food", i, ObjectIconType.Food, rectTransform);
			foodIcons[i - 1] = objectIcon;
			ObjectIcon objectIcon2 = FindObjectIcon("Health", i, ObjectIconType.Health, rectTransform);
			healthIcons[i - 1] = objectIcon2;
			ObjectIcon objectIcon3 = FindObjectIcon("Interact", i, ObjectIconType.Interact, rectTransform);
			interactIcons[i - 1] = objectIcon3;
			ObjectIcon objectIcon4 = FindObjectIcon("Explore", i, ObjectIconType.Explore, rectTransform);
			exploreIcons[i - 1] = objectIcon4;
			ObjectIcon objectIcon5 = FindObjectIcon("Floating", i, ObjectIconType.Floating, rectTransform);
			floatingIcons[i - 1] = objectIcon5;
			ObjectIcon objectIcon6 = FindObjectIcon("Lightning", i, ObjectIconType.Lightning, rectTransform);
			lightningIcons[i - 1] = objectIcon6;
			ObjectIcon objectIcon7 = FindObjectIcon("Document", i, ObjectIconType.Document, rectTransform);
			documentIcons[i - 1] = objectIcon7;
			ObjectIcon objectIcon8 = FindObjectIcon("Timer", i, ObjectIconType.Timer, rectTransform);
			timerIcons[i - 1] = objectIcon8;
			ObjectIcon objectIcon9 = FindObjectIcon("Money", i, ObjectIconType.Money, rectTransform);
			moneyIcons[i - 1] = objectIcon9;
			// The filter name "ReadingGlasses" is used both for the panel name and for the enum
			// value, while the array it fills is named readingGlassIcons.
			ObjectIcon objectIcon10 = FindObjectIcon("ReadingGlasses", i, ObjectIconType.ReadingGlasses, rectTransform);
			readingGlassIcons[i - 1] = objectIcon10;
			ObjectIcon objectIcon11 = FindObjectIcon("EmptyHand", i, ObjectIconType.EmptyHand, rectTransform);
			emptyHandIcons[i - 1] = objectIcon11;
			ObjectIcon objectIcon12 = FindObjectIcon("Enemy", i, ObjectIconType.Enemy, rectTransform);
			enemyIcons[i - 1] = objectIcon12;
		}
		// Hand icons get their own loop because there are seven hand panels. With j from 1 to 7 it
		// reads "HandPanel1" to "HandPanel7" and stores them at indices 0 to 6.
		for (int j = 1; j < 8; j++)
		{
			ObjectIcon objectIcon13 = FindObjectIcon("Hand", j, ObjectIconType.Hand, rectTransform);
			handIcons[j - 1] = objectIcon13;
		}
	}

	/// <summary>
	/// Looks up one icon panel by a composed name, wires its RectTransforms and text into a new
	/// ObjectIcon, and resets it. The index i is one-based and is used both in the name and in the
	/// icon's constructor, and canRT must be the icon canvas.
	/// </summary>
	public virtual ObjectIcon FindObjectIcon(string filterName, int i, ObjectIconType type, RectTransform canRT)
	{
		// Concatenates filter, "Panel" and index. For example, filterName "Timer" with i = 2
		// yields "TimerPanel2", looked up among the direct children of canRT only.
		RectTransform rectTransform = (RectTransform)canRT.Find(string.Format("{0}{1}{2}", filterName, "Panel", i)).GetComponent(typeof(RectTransform));
		// Each panel must have an "Icon" child holding the image. Without one, Find returns null
		// and GetComponent throws.
		RectTransform rectTransform2 = (RectTransform)rectTransform.Find("Icon").GetComponent(typeof(RectTransform));
		// Passes this manager into every icon, together with its one-based index and type.
		ObjectIcon objectIcon = new ObjectIcon(i, type, this);
		objectIcon.canvasRectTransform = canRT;
		objectIcon.panelRectTransform = rectTransform;
		objectIcon.imageRectTransform = rectTransform2;
		// GetComponentInChildren searches the panel itself and then its descendants, returning the
		// first TextMeshProUGUI found. If a panel holds more than one, hierarchy order decides
		// which is used. If none is found, textMeshPro is null rather than an exception.
		objectIcon.textMeshPro = (TextMeshProUGUI)rectTransform.GetComponentInChildren(typeof(TextMeshProUGUI));
		// As with the health meters, Reset runs only after all four references are set.
		objectIcon.Reset();
		return objectIcon;
	}
}
