/*
 * Routes a player's interaction with a scene object to whichever supported behaviour component
 * sits on the same GameObject, and keeps the object's toggle state in saved player data. Awake
 * caches one reference per supported component type, Start loads the saved toggle, and Update
 * polls the optional prerequisite key and clears a run that has lasted too long. HandleActivate is
 * the entry point callers run as a coroutine: it records the attempt, stops with a spoken warning
 * while the prerequisite is unmet, and otherwise sets busy, flips and saves the toggle, and awaits
 * exactly one behaviour's Activate coroutine. The busy, startTime and activated fields are shared
 * between HandleActivate and Update, so a stalled behaviour is released by Update's timeout rather
 * than by HandleActivate itself.
 */
using UnityEngine; 
using System; 
using System.Collections;
using System.Runtime.CompilerServices;
[Serializable]
public class Activatable : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Static table pairing each behaviour type with the UI action label tied to it; it is
        /// shared by every instance and exposed for other code to look up. Nothing in this class
        /// reads it, because HandleActivate chooses its target from the cached fields and its own
        /// fixed order instead.
        /// </summary>
        [NonSerialized]
        public static UIActionTypeMapping[] Activatables = new UIActionTypeMapping[]
        {
            new UIActionTypeMapping(typeof(Activate_BatteryCell), UIAction.Activate),
            new UIActionTypeMapping(typeof(Activate_LabCargoTransport), UIAction.Activate),
            new UIActionTypeMapping(typeof(Activate_oldlabdisplaypanels1), UIAction.NextScreen),
            new UIActionTypeMapping(typeof(Activate_oldlabrecorddisplay1), UIAction.Operate),
            new UIActionTypeMapping(typeof(Activate_tablelamp), UIAction.TurnLightOn),
            new UIActionTypeMapping(typeof(Activate_WallAttachment), UIAction.Activate),
            new UIActionTypeMapping(typeof(Activate_wallcomputer1), UIAction.Interact),
            new UIActionTypeMapping(typeof(Animate_door), UIAction.Open),
            new UIActionTypeMapping(typeof(AnimateButton), UIAction.Interact),
            new UIActionTypeMapping(typeof(Animate_oldlabfloorcleaner1), UIAction.TurnOn),
            new UIActionTypeMapping(typeof(Ammo), UIAction.Interact),
            new UIActionTypeMapping(typeof(AudioLogTransmitter), UIAction.Interact),
            new UIActionTypeMapping(typeof(CargoTransportControls), UIAction.Activate),
            new UIActionTypeMapping(typeof(CargoTransportActivator), UIAction.Activate),
            new UIActionTypeMapping(typeof(ComputerInterface), UIAction.Interact),
            new UIActionTypeMapping(typeof(CryoPlatformTrigger), UIAction.Raise),
            new UIActionTypeMapping(typeof(CullingDoor), UIAction.Interact),
            new UIActionTypeMapping(typeof(CullingDoorHandler), UIAction.Interact),
            new UIActionTypeMapping(typeof(Detonator), UIAction.Operate),
            new UIActionTypeMapping(typeof(ElectronMicroscopeDial), UIAction.TurnKnob),
            new UIActionTypeMapping(typeof(BombControlPanelDial), UIAction.TurnKnob),
            new UIActionTypeMapping(typeof(CommTowerRebootDial), UIAction.TurnKnob),
            new UIActionTypeMapping(typeof(ElectricalSpark), UIAction.Activate),
            new UIActionTypeMapping(typeof(ElevatorControl), UIAction.Interact),
            new UIActionTypeMapping(typeof(ElevatorStationControl), UIAction.Interact),
            new UIActionTypeMapping(typeof(ExamineObjectTrigger), UIAction.Interact),
            new UIActionTypeMapping(typeof(EMPBombTrigger), UIAction.Activate),
            new UIActionTypeMapping(typeof(IonEmulsifierBomb), UIAction.Arm),
            new UIActionTypeMapping(typeof(BridgeStationControl), UIAction.Interact),
            new UIActionTypeMapping(typeof(EnergyTransferDial), UIAction.TurnKnob),
            new UIActionTypeMapping(typeof(EnergyTransferHandle), UIAction.PullLever),
            new UIActionTypeMapping(typeof(FirstAid), UIAction.UseFirstAid),
            new UIActionTypeMapping(typeof(FoodPack), UIAction.Eat),
            new UIActionTypeMapping(typeof(FloatingOrb), UIAction.Activate),
            new UIActionTypeMapping(typeof(HardDrive), UIAction.Interact),
            new UIActionTypeMapping(typeof(HibernationPodMonitor), UIAction.Interact),
            new UIActionTypeMapping(typeof(HibernationPodController), UIAction.Interact),
            new UIActionTypeMapping(typeof(CyririxPullBar), UIAction.PullToMove),
            new UIActionTypeMapping(typeof(CyririxFacilityJoystick), UIAction.PushUp),
            new UIActionTypeMapping(typeof(CyririxFacilityController), UIAction.Interact),
            new UIActionTypeMapping(typeof(HumanController), UIAction.Interact),
            new UIActionTypeMapping(typeof(ItemShooter), UIAction.Equip),
            new UIActionTypeMapping(typeof(ItemTool), UIAction.Hold),
            new UIActionTypeMapping(typeof(InventoryActivatable), UIAction.Use),
            new UIActionTypeMapping(typeof(LeverHandler), UIAction.Interact),
            new UIActionTypeMapping(typeof(Ladder), UIAction.Use),
            new UIActionTypeMapping(typeof(Lightswitch), UIAction.TurnLightOn),
            new UIActionTypeMapping(typeof(MagazineTablet), UIAction.SwipeScreen),
            new UIActionTypeMapping(typeof(MaintenanceRadio), UIAction.Interact),
            new UIActionTypeMapping(typeof(MediaTransfer), UIAction.ImportMedia),
            new UIActionTypeMapping(typeof(Medicine), UIAction.UseMedication),
            new UIActionTypeMapping(typeof(MedicineDispenser), UIAction.BuyMedicine),
            new UIActionTypeMapping(typeof(MiningFeeder), UIAction.Open),
            new UIActionTypeMapping(typeof(MiningFeederControlPanel), UIAction.Operate),
            new UIActionTypeMapping(typeof(MonitorInputTrigger), UIAction.Interact),
            new UIActionTypeMapping(typeof(LucieDoor), UIAction.Open),
            new UIActionTypeMapping(typeof(NutritionDispenser), UIAction.BuyNutritionPack),
            new UIActionTypeMapping(typeof(ObjectInteractionTrigger), UIAction.Use),
            new UIActionTypeMapping(typeof(PickablePlant), UIAction.PickPlant),
            new UIActionTypeMapping(typeof(PipeValve), UIAction.TurnValve),
            new UIActionTypeMapping(typeof(PinEntry), UIAction.Interact),
            new UIActionTypeMapping(typeof(PinEntryRigidbody), UIAction.Interact),
            new UIActionTypeMapping(typeof(PlaceObject), UIAction.Use),
            new UIActionTypeMapping(typeof(PlaybackAudio), UIAction.PlayMessage),
            new UIActionTypeMapping(typeof(PlayerDialogueZone), UIAction.Talk),
            new UIActionTypeMapping(typeof(RestArea), UIAction.Sleep),
            new UIActionTypeMapping(typeof(RequisitionItem), UIAction.Interact),
            new UIActionTypeMapping(typeof(RotateDoor), UIAction.Interact),
            new UIActionTypeMapping(typeof(SaveGameConsole), UIAction.Interact),
            new UIActionTypeMapping(typeof(SceneHandler), UIAction.Use),
            new UIActionTypeMapping(typeof(SmokeGrenade), UIAction.Interact),
            new UIActionTypeMapping(typeof(SoapDispenser), UIAction.Use),
            new UIActionTypeMapping(typeof(StandardDoor), UIAction.Open),
            new UIActionTypeMapping(typeof(StoveControl), UIAction.TurnOn),
            new UIActionTypeMapping(typeof(SurveillanceMonitor), UIAction.Interact),
            new UIActionTypeMapping(typeof(VideoCamera), UIAction.Operate),
            new UIActionTypeMapping(typeof(WallAttachmentClamp), UIAction.Open),
            new UIActionTypeMapping(typeof(WaterBottle), UIAction.Drink),
            new UIActionTypeMapping(typeof(WaterSource), UIAction.TurnOn),
            new UIActionTypeMapping(typeof(WaterTransferDial), UIAction.TurnKnob),
            new UIActionTypeMapping(typeof(WaterTransferHandle), UIAction.PullLever),
            new UIActionTypeMapping(typeof(Explosive), UIAction.Activate),
            new UIActionTypeMapping(typeof(Health), UIAction.Eat),
        };
        // set once on activation, value saved
        [Tooltip("A PDK to set (only once) if the player interacts with this item")]
        public string OnActivatePDK;
        /// <summary>
        /// A non-empty value switches on the polling in Update, which sets isActivatable from
        /// whether the game data holds a value for this key; the check happens only at Awake, so
        /// changing the field at run time does not turn polling on or off.
        /// </summary>
        [Tooltip("Don't activate until this PDK is set")]
        public string PrerequisitePDK;
        /// <summary>
        /// Written as true on every call to HandleActivate, including calls blocked by the
        /// prerequisite, but only when no value is stored yet, so the first attempt is what counts.
        /// </summary>
        [Tooltip("A PDK to set on just the attempt")]
        public string AttemptedPDK;
        /// <summary>
        /// Played by the warning coroutine unless set to None, which skips the phrase.
        /// </summary>
        [Tooltip("A phrase Seb says when encountering a not working event")]
        public PlayerVocalAudioType SebPhraseNotWorking = PlayerVocalAudioType.Crap;
        /// <summary>
        /// Played by the warning coroutine when assigned; a null clip is skipped, and it can play
        /// in addition to the phrase above.
        /// </summary>
        [Tooltip("A Seb dialogue he could say when encountering a not working event")]
        public AudioClip SebDialogueNotWorking;
        // deprecated
        [Tooltip("Deprecated: A hint to share with the player when attempting something")]
        public string ConsoleHintNotWorking = "It doesn't appear to be working yet...";
        /// <summary>
        /// Optional component supplying the GUID that keys the saved toggle; without it the
        /// activated flag works only in memory and is neither loaded in Start nor saved in
        /// SetActivated.
        /// </summary>
        private GameDataSerializable gameDataSerializable;
        private PlayerHelmet playerHelmet;
        /// <summary>
        /// Taken from the player's PlayerManager in Awake and used only by the warning coroutine,
        /// which is why that coroutine is gated on hasPlayer.
        /// </summary>
        private PlayerVocalAudio playerVocalAudio;
        /// <summary>
        /// Cached references to the supported behaviour components, one field per type; each is
        /// null when this GameObject lacks that component, and the first non-null one in
        /// HandleActivate's else-if order is the one that runs.
        /// </summary>
        private Activate_BatteryCell activate_BatteryCell;
        private Activate_LabCargoTransport activate_LabCargoTransport;
        private Activate_oldlabdisplaypanels1 activate_oldlabdisplaypanels1;
        private Activate_oldlabrecorddisplay1 activate_oldlabrecorddisplay1;
        private Activate_tablelamp activate_tablelamp;
        private Activate_WallAttachment activate_WallAttachment;
        private Activate_wallcomputer1 activate_wallcomputer1;
        private Ammo ammo;
        private Animate_door animate_door;
        private AnimateButton animateButton;
        private Animate_oldlabfloorcleaner1 animate_oldlabfloorcleaner1;
        private AudioLogTransmitter audioLogTransmitter;
        private CargoTransportControls cargoTransportControls;
        private CargoTransportActivator cargoTransportActivator;
        private ComputerInterface computerInterface;
        private CryoPlatformTrigger cryoPlatformTrigger;
        private CullingDoor cullingDoor;
        private CullingDoorHandler cullingDoorHandler;
        private Detonator detonator;
        private ElectronMicroscopeDial electronMicroscopeDial;
        private BombControlPanelDial bombControlPanelDial;
        private CommTowerRebootDial commTowerRebootDial;
        private ElectricalSpark electricalSpark;
        private EnergyTransferDial energyTransferDial;
        private EnergyTransferHandle energyTransferHandle;
        private ElevatorControl elevatorControl;
        private ElevatorStationControl elevatorStationControl;
        private EMPBombTrigger empBomb;
        private ExamineObjectTrigger examineObjectTrigger;
        private BridgeStationControl bridgeStationControl;
        private Explosive explosive;
        private FirstAid firstAid;
        private FoodPack foodPack;
        private FloatingOrb floatingOrb;
        private HackingDevice hackingDevice;
        private HardDrive hardDrive;
        private HandFlare handFlare;
        private Health health;
        private CyririxPullBar cyririxPullBar;
        private CyririxFacilityController cyririxFacilityController;
        private CyririxFacilityJoystick cyririxFacilityJoystick;
        private HumanController humanController;
        private HibernationPodMonitor hibernationPodMonitor;
        private HibernationPodController hibernationPodController;
        private ItemShooter itemShooter;
        private IonEmulsifier ionEmulsifier;
        private IonEmulsifierBomb ionEmulsifierBomb;
        private InteractiveRobot interactiveRobot;
        private InventoryActivatable inventoryActivatable;
        /// <summary>
        /// Not part of the exclusive chain: it is called on every activation attempt, and its
        /// console hint decides whether the spoken warning is played when the prerequisite is
        /// unmet.
        /// </summary>
        private InventoryItemEvent inventoryItemEvent;
        private Ladder ladder;
        private LeverHandler leverHandler;
        private Lightswitch lightswitch;
        private MagazineTablet magazineTablet;
        private MaintenanceRadio maintenanceRadio;
        private MediaTransfer mediaTransfer;
        private Medicine medicine;
        private MedicineDispenser medicineDispenser;
        private MiningFeeder miningFeeder;
        private MiningFeederControlPanel miningFeederControlPanel;
        private MonitorInputTrigger monitorInputTrigger;
        private LucieDoor lucieDoor;
        private NutritionDispenser nutritionDispenser;
        private ObjectInteractionTrigger objectInteractionTrigger;
        private PickablePlant pickablePlant;
        private PipeValve pipeValve;
        private PinEntry pinEntry;
        private PinEntryRigidbody pinEntryRigidbody;
        private PlaybackAudio playbackAudio;
        private PlaceObject placeObject;
        /// <summary>
        /// Runs before, and in addition to, whichever behaviour the chain selects.
        /// </summary>
        private PlayerInteractionEvent playerInteractionEvent;
        private PlayerDialogueZone playerDialogueZone;
        private RestArea restArea;
        private RequisitionItem requisitionItem;
        private RotateDoor rotateDoor;
        private SaveGameConsole saveGameConsole;
        private SceneHandler sceneHandler;
        private SmokeGrenade smokeGrenade;
        private SoapDispenser soapDispenser;
        private StandardDoor standardDoor;
        private StoveControl stoveControl;
        private SurveillanceMonitor surveillanceMonitor;
        private TriggerLevelPower triggerLevelPower;
        private VideoCamera videoCamera;
        private WallAttachmentClamp wallAttachmentClamp;
        private WaterBottle waterBottle;
        private WaterSource waterSource;
        private WaterTransferDial waterTransferDial;
        private WaterTransferHandle waterTransferHandle;
        /// <summary>
        /// Cached transform used for all GetComponent lookups in Awake.
        /// </summary>
        private Transform _transform;
        /// <summary>
        /// Singleton store used for every read and write of saved keys in this class.
        /// </summary>
        private GameDataManager gameDataManager;
        /// <summary>
        /// True only when an object tagged Player existed at Awake; later-spawned players are not
        /// picked up.
        /// </summary>
        private bool hasPlayer;
        /// <summary>
        /// Fixed in Awake from whether PrerequisitePDK is non-empty; Update uses it to choose
        /// between polling and forcing isActivatable to true.
        /// </summary>
        private bool hasPrerequisitePDK;
        /// <summary>
        /// Held true for the 3.3 seconds of the warning coroutine, so repeated attempts inside that
        /// window do not stack audio.
        /// </summary>
        private bool isHandlingPrerequisiteWarning;
        // checks the prerequisite at a random interval between 1.01 and 1.25 seconds
        private float counter;
        /// <summary>
        /// Current random check interval; Start sets it before the first Update and each completed
        /// check draws a new one.
        /// </summary>
        private float counterMax;
        // actual activation boolean
        private bool isActivatable = true;
        // set on activation and by ResetStartTime from the activating script
        private float startTime = -1;
        // gameplay object state
        private bool busy;
        /// <summary>
        /// Toggled on each successful activation and persisted, so behaviours can read it as an
        /// on/off switch; it starts false until Start loads the saved value.
        /// </summary>
        private bool activated;
        #endregion Variables

        /// <summary>
        /// Runs before Start, so every cached reference and hasPrerequisitePDK are ready before
        /// Update or HandleActivate can use them. Missing components leave their fields null, which
        /// the presence tests later treat as false.
        /// </summary>
        public virtual void Awake()
        {
            // gather some components on this gameobject
            _transform = transform;
            // Finds the player by tag; when none exists the player helpers stay null and the
            // warning path is skipped later.
            if (GameObject.FindWithTag("Player"))
                hasPlayer = true;
            if (hasPlayer)
            {
                // Looks the player up again and fetches its PlayerManager, which must exist on
                // that object for the helmet and vocal audio to be assigned.
                Transform playerTransform = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
                PlayerManager playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));
                playerHelmet = playerManager.GetPlayerHelmet();
                playerVocalAudio = playerManager.GetPlayerVocalAudio();
            }
            // An empty or null PrerequisitePDK leaves the flag false, so the object is always
            // activatable.
            if (!string.IsNullOrEmpty(PrerequisitePDK))
                hasPrerequisitePDK = true;
            gameDataManager = GameDataManager.GetInstance();
            // GetComponent returns null when the component is absent, and Unity's implicit bool
            // conversion on components is what every later if (field) test relies on.
            gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
            // Each line below fills one field from this GameObject; adding a supported type needs
            // a field here, a line here and a branch in HandleActivate at the right place in its
            // order.
            activate_BatteryCell = (Activate_BatteryCell)_transform.GetComponent(typeof(Activate_BatteryCell));
            activate_LabCargoTransport = (Activate_LabCargoTransport)_transform.GetComponent(typeof(Activate_LabCargoTransport));
            activate_oldlabdisplaypanels1 = (Activate_oldlabdisplaypanels1)_transform.GetComponent(typeof(Activate_oldlabdisplaypanels1));
            activate_oldlabrecorddisplay1 = (Activate_oldlabrecorddisplay1)_transform.GetComponent(typeof(Activate_oldlabrecorddisplay1));
            activate_tablelamp = (Activate_tablelamp)_transform.GetComponent(typeof(Activate_tablelamp));
            activate_WallAttachment = (Activate_WallAttachment)_transform.GetComponent(typeof(Activate_WallAttachment));
            activate_wallcomputer1 = (Activate_wallcomputer1)_transform.GetComponent(typeof(Activate_wallcomputer1));
            ammo = (Ammo)_transform.GetComponent(typeof(Ammo));
            animate_door = (Animate_door)_transform.GetComponent(typeof(Animate_door));
            animateButton = (AnimateButton)_transform.GetComponent(typeof(AnimateButton));
            animate_oldlabfloorcleaner1 = (Animate_oldlabfloorcleaner1)_transform.GetComponent(typeof(Animate_oldlabfloorcleaner1));
            audioLogTransmitter = (AudioLogTransmitter)_transform.GetComponent(typeof(AudioLogTransmitter));
            cargoTransportControls = (CargoTransportControls)_transform.GetComponent(typeof(CargoTransportControls));
            cargoTransportActivator = (CargoTransportActivator)_transform.GetComponent(typeof(CargoTransportActivator));
            computerInterface = (ComputerInterface)_transform.GetComponent(typeof(ComputerInterface));
            cryoPlatformTrigger = (CryoPlatformTrigger)_transform.GetComponent(typeof(CryoPlatformTrigger));
            cullingDoor = (CullingDoor)_transform.GetComponent(typeof(CullingDoor));
            cullingDoorHandler = (CullingDoorHandler)_transform.GetComponent(typeof(CullingDoorHandler));
            detonator = (Detonator)_transform.GetComponent(typeof(Detonator));
            electronMicroscopeDial = (ElectronMicroscopeDial)_transform.GetComponent(typeof(ElectronMicroscopeDial));
            bombControlPanelDial = (BombControlPanelDial)_transform.GetComponent(typeof(BombControlPanelDial));
            electricalSpark = (ElectricalSpark)_transform.GetComponent(typeof(ElectricalSpark));
            commTowerRebootDial = (CommTowerRebootDial)_transform.GetComponent(typeof(CommTowerRebootDial));
            elevatorControl = (ElevatorControl)_transform.GetComponent(typeof(ElevatorControl));
            elevatorStationControl = (ElevatorStationControl)_transform.GetComponent(typeof(ElevatorStationControl));
            empBomb = (EMPBombTrigger)_transform.GetComponent(typeof(EMPBombTrigger));
            examineObjectTrigger = (ExamineObjectTrigger)_transform.GetComponent(typeof(ExamineObjectTrigger));
            bridgeStationControl = (BridgeStationControl)_transform.GetComponent(typeof(BridgeStationControl));
            energyTransferDial = (EnergyTransferDial)_transform.GetComponent(typeof(EnergyTransferDial));
            energyTransferHandle = (EnergyTransferHandle)_transform.GetComponent(typeof(EnergyTransferHandle));
            explosive = (Explosive)_transform.GetComponent(typeof(Explosive));
            firstAid = (FirstAid)_transform.GetComponent(typeof(FirstAid));
            floatingOrb = (FloatingOrb)_transform.GetComponent(typeof(FloatingOrb));
            hackingDevice = (HackingDevice)_transform.GetComponent(typeof(HackingDevice));
            hardDrive = (HardDrive)_transform.GetComponent(typeof(HardDrive));
            foodPack = (FoodPack)_transform.GetComponent(typeof(FoodPack));
            handFlare = (HandFlare)_transform.GetComponent(typeof(HandFlare));
            hibernationPodMonitor = (HibernationPodMonitor)_transform.GetComponent(typeof(HibernationPodMonitor));
            hibernationPodController = (HibernationPodController)_transform.GetComponent(typeof(HibernationPodController));
            health = (Health)_transform.GetComponent(typeof(Health));
            cyririxPullBar = (CyririxPullBar)_transform.GetComponent(typeof(CyririxPullBar));
            cyririxFacilityController = (CyririxFacilityController)_transform.GetComponent(typeof(CyririxFacilityController));
            cyririxFacilityJoystick = (CyririxFacilityJoystick)_transform.GetComponent(typeof(CyririxFacilityJoystick));
            humanController = (HumanController)_transform.GetComponent(typeof(HumanController));
            itemShooter = (ItemShooter)_transform.GetComponent(typeof(ItemShooter));
            ionEmulsifier = (IonEmulsifier)_transform.GetComponent(typeof(IonEmulsifier));
            ionEmulsifierBomb = (IonEmulsifierBomb)_transform.GetComponent(typeof(IonEmulsifierBomb));
            interactiveRobot = (InteractiveRobot)_transform.GetComponent(typeof(InteractiveRobot));
            inventoryActivatable = (InventoryActivatable)_transform.GetComponent(typeof(InventoryActivatable));
            inventoryItemEvent = (InventoryItemEvent)_transform.GetComponent(typeof(InventoryItemEvent));
            ladder = (Ladder)_transform.GetComponent(typeof(Ladder));
            leverHandler = (LeverHandler)_transform.GetComponent(typeof(LeverHandler));
            lightswitch = (Lightswitch)_transform.GetComponent(typeof(Lightswitch));
            magazineTablet = (MagazineTablet)_transform.GetComponent(typeof(MagazineTablet));
            maintenanceRadio = (MaintenanceRadio)_transform.GetComponent(typeof(MaintenanceRadio));
            mediaTransfer = (MediaTransfer)_transform.GetComponent(typeof(MediaTransfer));
            medicine = (Medicine)_transform.GetComponent(typeof(Medicine));
            medicineDispenser = (MedicineDispenser)_transform.GetComponent(typeof(MedicineDispenser));
            miningFeeder = (MiningFeeder)_transform.GetComponent(typeof(MiningFeeder));
            miningFeederControlPanel = (MiningFeederControlPanel)_transform.GetComponent(typeof(MiningFeederControlPanel));
            monitorInputTrigger = (MonitorInputTrigger)_transform.GetComponent(typeof(MonitorInputTrigger));
            lucieDoor = (LucieDoor)_transform.GetComponent(typeof(LucieDoor));
            nutritionDispenser = (NutritionDispenser)_transform.GetComponent(typeof(NutritionDispenser));
            objectInteractionTrigger = (ObjectInteractionTrigger)_transform.GetComponent(typeof(ObjectInteractionTrigger));
            pickablePlant = (PickablePlant)_transform.GetComponent(typeof(PickablePlant));
            pinEntry = (PinEntry)_transform.GetComponent(typeof(PinEntry));
            pinEntryRigidbody = (PinEntryRigidbody)_transform.GetComponent(typeof(PinEntryRigidbody));
            pipeValve = (PipeValve)_transform.GetComponent(typeof(PipeValve));
            placeObject = (PlaceObject)_transform.GetComponent(typeof(PlaceObject));
            playbackAudio = (PlaybackAudio)_transform.GetComponent(typeof(PlaybackAudio));
            playerInteractionEvent = (PlayerInteractionEvent)_transform.GetComponent(typeof(PlayerInteractionEvent));
            playerDialogueZone = (PlayerDialogueZone)_transform.GetComponent(typeof(PlayerDialogueZone));
            restArea = (RestArea)_transform.GetComponent(typeof(RestArea));
            requisitionItem = (RequisitionItem)_transform.GetComponent(typeof(RequisitionItem));
            rotateDoor = (RotateDoor)_transform.GetComponent(typeof(RotateDoor));
            saveGameConsole = (SaveGameConsole)_transform.GetComponent(typeof(SaveGameConsole));
            sceneHandler = (SceneHandler)_transform.GetComponent(typeof(SceneHandler));
            smokeGrenade = (SmokeGrenade)_transform.GetComponent(typeof(SmokeGrenade));
            soapDispenser = (SoapDispenser)_transform.GetComponent(typeof(SoapDispenser));
            standardDoor = (StandardDoor)_transform.GetComponent(typeof(StandardDoor));
            stoveControl = (StoveControl)_transform.GetComponent(typeof(StoveControl));
            surveillanceMonitor = (SurveillanceMonitor)_transform.GetComponent(typeof(SurveillanceMonitor));
            triggerLevelPower = (TriggerLevelPower)_transform.GetComponent(typeof(TriggerLevelPower));
            videoCamera = (VideoCamera)_transform.GetComponent(typeof(VideoCamera));
            wallAttachmentClamp = (WallAttachmentClamp)_transform.GetComponent(typeof(WallAttachmentClamp));
            waterBottle = (WaterBottle)_transform.GetComponent(typeof(WaterBottle));
            waterSource = (WaterSource)_transform.GetComponent(typeof(WaterSource));
            waterTransferDial = (WaterTransferDial)_transform.GetComponent(typeof(WaterTransferDial));
            waterTransferHandle = (WaterTransferHandle)_transform.GetComponent(typeof(WaterTransferHandle));
        }
        /// <summary>
        /// Loads the saved toggle over whatever the scene held, using the key built from the GUID
        /// followed by _activatable with a default of false, and seeds the first prerequisite
        /// interval. Unity's float Random.Range includes both ends, so the interval lies in 1.01 to
        /// 1.25 seconds.
        /// </summary>
        public virtual void Start()
        {
            // get saved enable boolean (and override setting state in the editor)
            if (gameDataSerializable)
                activated = gameDataManager.GetPlayerData(gameDataSerializable.GUID + "_activatable", false);
            // check the PDK at a random interval between 1.01 seconds and 1.25 seconds
            counterMax = UnityEngine.Random.Range(1.01f, 1.25f);
        }
        /// <summary>
        /// Returns the cached WaterSource, or null when this object has none.
        /// </summary>
        public virtual WaterSource GetWaterSource()
        {
            return this.waterSource;
        }
        /// <summary>
        /// Returns the cached ComputerInterface, or null when absent, letting other code reach it
        /// through this component.
        /// </summary>
        public virtual ComputerInterface GetComputerInterface()
        {
            return this.computerInterface;
        }
        /// <summary>
        /// Returns the cached InteractiveRobot, or null when absent.
        /// </summary>
        public virtual InteractiveRobot GetInteractiveRobot()
        {
            return this.interactiveRobot;
        }
        /// <summary>
        /// Returns the cached CyririxFacilityJoystick, or null when absent.
        /// </summary>
        public virtual CyririxFacilityJoystick GetCyririxFacilityJoystick()
        {
            return this.cyririxFacilityJoystick;
        }
        /// <summary>
        /// Returns the cached PickablePlant, or null when absent.
        /// </summary>
        public virtual PickablePlant GetPickablePlant()
        {
            return this.pickablePlant;
        }
        /// <summary>
        /// Reports the toggle as last flipped by HandleActivate, set by SetActivated or loaded in
        /// Start.
        /// </summary>
        public virtual bool IsActivated()
        {
            return activated;
        }
        /// <summary>
        /// Sets the toggle and, when a GameDataSerializable is present, writes it under the same
        /// key Start reads, so the value survives a reload; without that component the change is
        /// lost on reload.
        /// </summary>
        public virtual void SetActivated(bool a)
        {
            activated = a;
            if (gameDataSerializable)
                gameDataManager.SetPlayerData((gameDataSerializable.GUID + "_activatable"), activated);
        }
        /// <summary>
        /// True from the start of a permitted activation until the chosen behaviour finishes or
        /// Update's 30 second timeout clears it.
        /// </summary>
        public virtual bool IsBusy()
        {
            return busy;
        }
        /// <summary>
        /// Plays the not-working feedback and keeps isHandlingPrerequisiteWarning raised for 3.3
        /// seconds so HandleActivate will not start another copy meanwhile. It assumes
        /// playerVocalAudio was found, which HandleActivate ensures by checking hasPlayer first.
        /// </summary>
        IEnumerator HandlePrerequisiteWarningMessage()
        {
            isHandlingPrerequisiteWarning = true;
            // Skipped when the phrase is set to None.
            if (SebPhraseNotWorking != PlayerVocalAudioType.None)
                playerVocalAudio.PlayVocalAudioType(SebPhraseNotWorking);
            // The clip and the phrase can both play; the clip is skipped when null.
            if (SebDialogueNotWorking)
                playerVocalAudio.PlaySebastianDialogue(SebDialogueNotWorking);
            // Fixed cooldown before another warning can be started, regardless of clip length.
            yield return new WaitForSeconds(3.3f);
            isHandlingPrerequisiteWarning = false;
        }
        /// <summary>
        /// Each frame either polls the prerequisite key or forces isActivatable to true, then
        /// applies the 30 second timeout to a running activation.
        /// </summary>
        public virtual void Update()
        {
            // check if prerequisite PDK has been set within the random check time
            if (hasPrerequisitePDK)
            {
                // The comparison runs before this frame's delta is added, so the first check lands
                // on the frame after counter passes counterMax. Example: with counterMax 1.1 and
                // frames of about 0.0167 seconds, the check runs after about 67 frames. Until the
                // first check, isActivatable keeps its initial true.
                if (counter > counterMax)
                {
                    // Restarts the count from zero so each interval is measured fresh.
                    counter = 0;
                    // reset counter and get new random time between 1.01 seconds and 1.25 seconds
                    counterMax = UnityEngine.Random.Range(1.01f, 1.25f);
                    // Activatable only while the game data holds a value for the prerequisite key;
                    // removing the value later blocks activation again at the next check.
                    isActivatable = gameDataManager.HasPlayerDataValue(PrerequisitePDK);
                }
                // count up to a random interval
                counter += Time.deltaTime;
            }
            // no prerequisite, always activatable
            else
                isActivatable = true;
            // reset if an activation has been running for more than 30 seconds
            if (startTime > 0 && Time.time - startTime > 30)
            {
                // Back to -1, the idle marker, so this reset fires only once per stalled
                // activation. Example: an activation started at 12.0 seconds is cleared on the
                // first frame after 42.0 seconds, unless ResetStartTime moved the start.
                startTime = -1;
                // Releases the busy state that HandleActivate would otherwise clear only on
                // reaching its end.
                busy = false;
                // Stops HandleActivate and the behaviour coroutines it started through this
                // component, since they were all started with this component's StartCoroutine.
                StopAllCoroutines();
            }
        }
        /// <summary>
        /// Reflects the latest prerequisite check from Update, or true when there is no
        /// prerequisite.
        /// </summary>
        public virtual bool IsActivatable()
        {
            return isActivatable;
        }
        /// <summary>
        /// Returns the cached StandardDoor, or null when absent.
        /// </summary>
        public virtual StandardDoor GetStandardDoor()
        {
            return this.standardDoor;
        }
        /// <summary>
        /// Moves the start of the 30 second window to now. Example: an activation started at 10
        /// seconds and extended at 35 seconds is cleared after 65 seconds instead of 40.
        /// </summary>
        public virtual void ResetStartTime()
        {
            // called by the referencing script if it decides the item still needs to be activated (otherwise a long time could pass before the startTime resets)
            this.startTime = Time.time;
        }
        /// <summary>
        /// Run as a coroutine by callers; the order of steps matters. The attempt key and
        /// inventoryItemEvent fire even when blocked, then the prerequisite gate may stop
        /// everything. Otherwise the method marks busy, starts the timeout clock, flips and saves
        /// the toggle, writes OnActivatePDK once, awaits playerInteractionEvent, and awaits exactly
        /// one behaviour chosen by the else-if order, so an object carrying two supported
        /// components only ever runs the earlier one in this list.
        /// </summary>
        public virtual IEnumerator HandleActivate()
        {
            // set the attempted PDK once
            if (!string.IsNullOrEmpty(AttemptedPDK) && !gameDataManager.HasPlayerDataValue(AttemptedPDK))
                gameDataManager.SetPlayerData(AttemptedPDK, true);
            // Called directly on every attempt, before the prerequisite gate, so it runs even when
            // activation is refused.
            if (inventoryItemEvent)
                inventoryItemEvent.Activate();
            // PDK prerequisite
            if (!isActivatable)
            {
                // The else binds to the inner if: the warning plays when there is no
                // inventoryItemEvent, or when there is one whose console hint is empty. It is
                // never started without a player or while a previous warning is still in its 3.3
                // second window.
                if (!isHandlingPrerequisiteWarning && hasPlayer)
                    if (!inventoryItemEvent)
                        StartCoroutine(HandlePrerequisiteWarningMessage());
                    else if (string.IsNullOrEmpty(inventoryItemEvent.InventoryItemConsoleHint))
                        StartCoroutine(HandlePrerequisiteWarningMessage());
                // A refused attempt leaves busy, startTime and the toggle untouched.
                yield break;
            }
            // set state for external use in case something else is listening to it or external logic needs to evaluate inactivity(busy) or activity
            busy = true;
            // start time used to reset this if something is taking too long
            startTime = Time.time;
            // this simple boolean can be used as a switch too
            SetActivated(!activated);
            // Written only when the key is absent, so it records the first successful activation
            // and later toggles do not rewrite it.
            if (!string.IsNullOrEmpty(OnActivatePDK) && !gameDataManager.HasPlayerDataKey(OnActivatePDK))
                gameDataManager.SetPlayerData(OnActivatePDK, true);
            // this is a convenience script that complements a generally targeted activatable and is usually called from other scripts
            if (playerInteractionEvent)
                yield return StartCoroutine(playerInteractionEvent.Activate());
            // continue onto the attached activate object until you run out
            if (activate_BatteryCell)
                yield return StartCoroutine(activate_BatteryCell.Activate());
            else if (activate_LabCargoTransport)
                yield return StartCoroutine(activate_LabCargoTransport.Activate());
            else if (activate_oldlabdisplaypanels1)
                yield return StartCoroutine(activate_oldlabdisplaypanels1.Activate());
            else if (activate_oldlabrecorddisplay1)
                yield return StartCoroutine(activate_oldlabrecorddisplay1.Activate());
            else if (activate_tablelamp)
                yield return StartCoroutine(activate_tablelamp.Activate());
            else if (activate_WallAttachment)
                yield return StartCoroutine(activate_WallAttachment.Activate());
            else if (activate_wallcomputer1)
                yield return StartCoroutine(activate_wallcomputer1.Activate());
            else if (ammo)
                yield return StartCoroutine(ammo.Activate());
            else if (animate_door)
                yield return StartCoroutine(animate_door.Activate());
            else if (animateButton)
                yield return StartCoroutine(animateButton.Activate());
            else if (animate_oldlabfloorcleaner1)
                yield return StartCoroutine(animate_oldlabfloorcleaner1.Activate());
            else if (cargoTransportControls)
                yield return StartCoroutine(cargoTransportControls.Activate());
            else if (audioLogTransmitter)
                yield return StartCoroutine(audioLogTransmitter.Activate());
            else if (cargoTransportActivator)
                yield return StartCoroutine(cargoTransportActivator.Activate());
            else if (computerInterface)
                yield return StartCoroutine(computerInterface.Activate());
            else if (cryoPlatformTrigger)
                yield return StartCoroutine(cryoPlatformTrigger.Activate());
            else if (cullingDoor)
                yield return StartCoroutine(cullingDoor.Activate());
            else if (cullingDoorHandler)
                yield return StartCoroutine(cullingDoorHandler.Activate());
            else if (detonator)
                yield return StartCoroutine(detonator.Activate());
            else if (electronMicroscopeDial)
                yield return StartCoroutine(electronMicroscopeDial.Activate());
            else if (bombControlPanelDial)
                yield return StartCoroutine(bombControlPanelDial.Activate());
            else if (commTowerRebootDial)
                yield return StartCoroutine(commTowerRebootDial.Activate());
            else if (elevatorControl)
                yield return StartCoroutine(elevatorControl.Activate());
            else if (elevatorStationControl)
                yield return StartCoroutine(elevatorStationControl.Activate());
            else if (bridgeStationControl)
                yield return StartCoroutine(bridgeStationControl.Activate());
            else if (electricalSpark)
                yield return StartCoroutine(electricalSpark.Activate());
            else if (empBomb)
                yield return StartCoroutine(empBomb.Activate());
            else if (energyTransferDial)
                yield return StartCoroutine(energyTransferDial.Activate());
            else if (energyTransferHandle)
                yield return StartCoroutine(energyTransferHandle.Activate());
            else if (examineObjectTrigger)
                yield return StartCoroutine(examineObjectTrigger.Activate());
            else if (explosive)
                yield return StartCoroutine(explosive.Activate());
            else if (firstAid)
                yield return StartCoroutine(firstAid.Activate());
            else if (floatingOrb)
                yield return StartCoroutine(floatingOrb.Activate());
            else if (foodPack)
                yield return StartCoroutine(foodPack.Activate());
            else if (handFlare)
                yield return StartCoroutine(handFlare.Activate());
            else if (hackingDevice)
                yield return StartCoroutine(hackingDevice.Activate());
            else if (hardDrive)
                yield return StartCoroutine(hardDrive.Activate());
            else if (cyririxPullBar)
                yield return StartCoroutine(cyririxPullBar.Activate());
            else if (cyririxFacilityController)
                yield return StartCoroutine(cyririxFacilityController.Activate());
            else if (hibernationPodMonitor)
                yield return StartCoroutine(hibernationPodMonitor.Activate());
            else if (hibernationPodController)
                yield return StartCoroutine(hibernationPodController.Activate());
            else if (humanController)
                yield return StartCoroutine(humanController.Activate());
            else if (itemShooter)
                yield return StartCoroutine(itemShooter.Activate());
            else if (ionEmulsifier)
                yield return StartCoroutine(ionEmulsifier.Activate());
            else if (ionEmulsifierBomb)
                yield return StartCoroutine(ionEmulsifierBomb.Activate());
            else if (interactiveRobot)
                yield return StartCoroutine(interactiveRobot.Activate());
            else if (inventoryActivatable)
                yield return StartCoroutine(inventoryActivatable.Activate());
            else if (ladder)
                yield return StartCoroutine(ladder.Activate());
            else if (leverHandler)
                yield return StartCoroutine(leverHandler.Activate());
            else if (lightswitch)
                yield return StartCoroutine(lightswitch.Activate());
            else if (magazineTablet)
                yield return StartCoroutine(magazineTablet.Activate());
            else if (maintenanceRadio)
                yield return StartCoroutine(maintenanceRadio.Activate());
            else if (mediaTransfer)
                yield return StartCoroutine(mediaTransfer.Activate());
            else if (medicine)
                yield return StartCoroutine(medicine.Activate());
            else if (medicineDispenser)
                yield return StartCoroutine(medicineDispenser.Activate());
            else if (miningFeeder)
                yield return StartCoroutine(miningFeeder.Activate());
            else if (miningFeederControlPanel)
                yield return StartCoroutine(miningFeederControlPanel.Activate());
            else if (monitorInputTrigger)
                yield return StartCoroutine(monitorInputTrigger.Activate());
            else if (lucieDoor)
                yield return StartCoroutine(lucieDoor.Activate());
            else if (nutritionDispenser)
                yield return StartCoroutine(nutritionDispenser.Activate());
            else if (objectInteractionTrigger)
                yield return StartCoroutine(objectInteractionTrigger.Activate());
            else if (pickablePlant)
            {
                // A plant already picked hands later activations to Health when present, and does
                // nothing otherwise; an unpicked plant runs its own pick. So an object with both
                // components is picked on the first use and uses Health afterwards.
                if (pickablePlant.WasPicked())
                {
                    // Health is also the final fallback of the chain, for objects that carry
                    // Health without a plant.
                    if (health)
                        yield return StartCoroutine(health.Activate());
                }
                else
                    yield return StartCoroutine(pickablePlant.Activate());
            }
            else if (pinEntry)
                yield return StartCoroutine(pinEntry.Activate());
            else if (pinEntryRigidbody)
            { }
            else if (pipeValve)
                yield return StartCoroutine(pipeValve.Activate());
            else if (placeObject)
                yield return StartCoroutine(placeObject.Activate());
            else if (playbackAudio)
                yield return StartCoroutine(playbackAudio.Activate());
            else if (restArea)
                yield return StartCoroutine(restArea.Activate());
            else if (playerDialogueZone)
                yield return StartCoroutine(playerDialogueZone.Activate());
            else if (requisitionItem)
                yield return StartCoroutine(requisitionItem.Activate());
            else if (rotateDoor)
                yield return StartCoroutine(rotateDoor.Activate());
            else if (saveGameConsole)
                yield return StartCoroutine(saveGameConsole.Activate());
            else if (sceneHandler)
                yield return StartCoroutine(sceneHandler.Activate());
            else if (smokeGrenade)
                yield return StartCoroutine(smokeGrenade.Activate());
            else if (soapDispenser)
                yield return StartCoroutine(soapDispenser.Activate());
            else if (standardDoor)
                yield return StartCoroutine(standardDoor.Activate());
            else if (stoveControl)
                yield return StartCoroutine(stoveControl.Activate());
            else if (surveillanceMonitor)
                yield return StartCoroutine(surveillanceMonitor.Activate());
            else if (triggerLevelPower)
                yield return StartCoroutine(triggerLevelPower.Activate());
            else if (videoCamera)
                yield return StartCoroutine(videoCamera.Activate());
            else if (wallAttachmentClamp)
                yield return StartCoroutine(wallAttachmentClamp.Activate());
            else if (waterBottle)
                yield return StartCoroutine(waterBottle.Activate());
            else if (waterSource)
                yield return StartCoroutine(waterSource.Activate());
            else if (waterTransferDial)
                yield return StartCoroutine(waterTransferDial.Activate());
            else if (waterTransferHandle)
                yield return StartCoroutine(waterTransferHandle.Activate());
            else if (health)
                yield return StartCoroutine(health.Activate());
            // state reset in case the next script doesn't take
            startTime = -1;
            // Reached only when the chain finishes; if Update's timeout stopped this coroutine
            // first, its reset has already cleared busy and startTime.
            busy = false;
        }
    }
