using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Rewired;
using System.Text;
using TMPro;
using UnityEngine.Serialization;

/// <summary>
/// Player helmet.
/// </summary>
[Serializable]
public class PlayerHelmet : MonoBehaviour 
{
    /// Position cache.
    private Transform _transform;
    /// Is helmet active.
    private bool isActive = false;
    /// Helmet transform.
    private Transform helmetTransform = null;
    /// Audio volume.
    private float audioVolume = 1.0F;
    /// Player attributes.
    private PlayerAttributes playerAttributes = null;
    /// Game time.
    private GameTime gameTime = null;
    /// Player inventory.
    private PlayerInventory playerInventory = null;
    /// Player talk.
    private PlayerTalk playerTalk = null;
    /// Helmet ambient light.
    private Light helmetAmbientLight = null;
    /// Robotic voice.
    private RoboticVoice roboticVoice = null;
    /// Player camera.
    private Camera playerCamera = null;
    /// Player walker.
    private PhysicsFPSWalker physicsFPSWalker = null;
    /// Audio filter manager.
    private AudioFilterManager audioFilterManager = null;
    /// Resource manager.
    private ResourceManager resourceManager = null;
    /// Culling manager.
    private CullingManager cullingManager = null;
    /// Player interactive robot.
    private PlayerInteractiveRobot playerInteractiveRobot = null;
    /// Player vocal audio.
    private PlayerVocalAudio playerVocalAudio = null;
    /// Menu UI handler.
    private MenuUIHandler menuUIHandler = null;
    /// Game task.
    private GameTask gameTask = null;

    /// Blacklight renderers.
    private List<Renderer> blacklightRenderers = new List<Renderer>();

    /// Blacklight helmet material.
    private Material blacklightHelmetMaterial = null;
    /// Blacklight object material.
    private Material blacklightObjectMaterial = null;

    /// FOV 75 transform positions.
    public Transform FOV75 = null;
    /// FOV 85 transform positions.
    public Transform FOV85 = null;
    /// FOV 95 transform positions.
    public Transform FOV95 = null;
    /// FOV 105 transform positions.
    public Transform FOV105 = null;

    /// Helmet connection instructions.
    public TextMeshProUGUI HelmetInstructions = null;
    /// Helmet connection instructions gradient.
    public Image HelmetInstructionsGradient = null;
    /// Helmet connection instructions Line.
    public Image HelmetInstructionsLine = null;

    /// Helmet power consumer.
    private PowerConsumer helmetPowerConsumer = null;
    /// Helmet instruction color.
    private Color helmetInstructionColor;
    /// Filter capacity.
    private float filterCapacity = 0;
    /// Scene manager helper.
    private SceneManagerHelper sceneManagerHelper = null;
    /// Power meter.
    private PowerMeter powerMeter = null;
    /// Filter meter.
    private PowerMeter filterMeter = null;
    /// Rewired replayer.
    private Player replayer = null;
    /// Helmet dirt.
    private Image helmetDirt = null;

    /// Left HUD texts.
    public TextMeshProUGUI[] LeftHUDTexts = null;
    /// Left HUD text default positions.
    private List<Vector3> leftHUDTextDefaultPositions = new List<Vector3>();
    /// Left HUD text containers.
    private List<LeftHUDTextContainer> leftHUDTextContainers = new List<LeftHUDTextContainer>();
    /// Left HUD text transform.
    private List<Transform> leftHUDTextTransform = new List<Transform>();
    /// Left console text.
    public TextMeshProUGUI LeftConsoleText = null;
    /// Datagraph text.
    public TextMeshProUGUI DatagraphText = null;
    /// Datagraph text background.
    public Image DatagraphTextBackground = null;
    /// Datagraph text top line.
    public Image DatagraphTextTopLine = null;
    /// Datagraph text UI sci-fi line.
    public Image DatagraphTextUISciFiLine = null;

    /// Left console text background.
    private Image leftConsoleTextBackground = null;
    /// Datagraph gradient top image.
    private Image datagraphGradientTop = null;
    /// Datagraph gradient bottom image.
    private Image datagraphGradientBottom = null;
    /// Datagraph text default alpha.
    private float datagraphTextDefaultAlpha;
    /// Datagraph text target alpha.
    private float datagraphTextTargetAlpha;

    /// Bloom intensity.
    public float BloomIntensity = 0.11F;
    /// HUD Alert sound.
    public AudioClip HUDAlertSound = null;

    /// Helmet instruction scaled.
    public RectTransform HelmetInstructionScaled = null;
    /// Helmet instruction scaled transform.
    private RectTransform helmetInstructionRectTransform = null;

    /// Is the player wearing a oxygen mask.
    private bool isOxygenMask = false;
    /// Left HUD glow.
    private GameObject leftHUDGlow = null;

    /// Point of interest collection.
    private PointOfInterest[] pointOfInterests = null;

    [Tooltip("The helmets that the player is able to use. These are children to this object.")]
    /// Helmets.
    public Transform[] Helmets = null;
    [Tooltip("These are the opened position and rotation for each of the helmets above.")]
    /// Helmet opened state transforms.
    public Transform[] HelmetsOpened = null;

    /// Open sound.
    public AudioClip OpenSound = null;
    /// Close sound.
    public AudioClip CloseSound = null;
    /// Close seal sound.
    public AudioClip CloseSealSound = null;
    /// Open mask sound.
    public AudioClip OpenMaskSound = null;
    /// Close mask sound.
    public AudioClip CloseMaskSound = null;
    /// Close seal mask sound.
    public AudioClip CloseSealMaskSound = null;
    /// Glass collide sounds.
    public AudioClip[] GlassCollideSounds = null;
    /// Glass collide pitch.
    public float GlassCollidePitch = 1.5F;
    /// Modifier to enhance the bloom of objects that have been hit with the helmet.
    public float HelmetBloomIntensityModifier = 1.5F;
    /// Connection sound.
    public AudioClip ConnectionSound = null;

    /// Broken robot event name.
    public string BrokenEventName = "replaced_main_spooky_circuit_board";
    /// Connected to network flag.
    private bool connectedToNetwork = false;

    /// Console text sound alert.
    public AudioClip ConsoleTextSoundAlert = null;
    /// Console text sound reward.
    public AudioClip ConsoleTextSoundReward = null;
    /// Console text sound attention.
    public AudioClip ConsoleTextSoundAttention = null;
    /// Console text sound print.
    public AudioClip PrintTextSound = null;
    /// Geo tag hold sound.
    public AudioClip GeoTagHoldSound = null;

    /// Fixed far clip plane.
    public float FixedFarClipPlane = 0;
    /// Lab1 far clip plane.
    private float lab1FarClipPlane = 150;
    /// Cave1 far clip plane.
    private float cave1FarClipPlane = 100;
    /// Cave2 far clip plane.
    private float cave2FarClipPlane = 100;
    /// Outdoor far clip plane.
    private float outdoorFarClipPlane = 4000;
    /// Dream far clip plane.
    private float dreamFarClipPlane = 8000;
    /// Indoor level names.
    [NonSerialized]
    public static string[] IndoorLevels = new string[] { "Lab1", "Storage1", "Storage2", "Hibernation", "CaveMain", "CaveSmall", "Bioreserve1", "Cyririx Facility" };
    /// OPen rotation adj.
    public Vector3 OpenRotationAdj = new Vector3(60, 0, 0);
    /// Open position adj.
    public Vector3 OpenPositionAdj = new Vector3(0, 0, 0);
    /// Gas levels.
    [NonSerialized]
    public static string[] GasLevels = new string[] { "Storage1", "CaveMain", "CaveSmall" };

    /// Resolve explanation console text.
    [NonSerialized]
    public static ConsoleText ResolveExplainConsoleText = new ConsoleText("Certain actions can increase your <color=#6C7CABFF>Resolve</color>. Resolve is your determination to complete your mission and is added to your health. When damaged, your resolve is used first.", "ct_health_death_resolve_explanation", ConsoleTextSound.None, true);
    /// Dossier resolve console text.
    [NonSerialized]
    public static ConsoleText ResolveDossierConsoleText = new ConsoleText("Each dossier retrieved increases your <color=#6C7CABFF>Resolve</color>", "ct_dossier_resolve_explanation", ConsoleTextSound.None, true);
    /// Radiation explanation console text.
    [NonSerialized]
    public static ConsoleText RadiationExplainConsoleText = new ConsoleText("Take CZ Pentacid or Zenilex to reduce your radiation levels", "ct_radiation_medicine_explanation", ConsoleTextSound.None, true);
    /// Throw mechanic console text.
    [NonSerialized]
    public static ConsoleText ThrowMechanicConsoleText = new ConsoleText("Certain items in your inventory can be marked as throwable. Once marked, those items can be thrown.", "ct_throw_mechanic_explanation", ConsoleTextSound.None, true);
    /// Quick heal mechanic console text.
    [NonSerialized]
    public static ConsoleText QuickHealMechanicConsoleText = new ConsoleText("Food, drinks, and medication can all be used to quickly heal yourself. Once inventoried, you can Smart Heal from the Quick Menu to improve your overall condition.", "ct_quick_heal_mechanic_explanation", ConsoleTextSound.None, true);

    /// Default left console text color.
    private Color defaultLeftConsoleTextColor;
    /// Initialized flag.
    private bool initialized = false;
    /// Default bloom intensity.
    private float defaultBloomIntensity;
    /// Player manager.
    private PlayerManager playerManager = null;
    /// Audio manager.
    private AudioManager audioManager = null;
    /// Helmet audio audio fx.
    private AudioSource helmetAudioFX = null;
    /// Helmet audio right speaker.
    private AudioSource helmetAudioRightSpeaker = null;
    /// Helmet audio left speaker.
    private AudioSource helmetAudioLeftSpeaker = null;
    /// Game data manager.
    private GameDataManager gameDataManager = null;
    /// Start local position z.
    private float startLocalPositionZ = 0;
    /// Player UI.
    private PlayerUI playerUI = null;
    /// Terrains.
    private Terrain[] terrains = null;
    /// Terrain pixel errors held while indoors.
    private Dictionary<Terrain, float> terrainPixelErrors = new Dictionary<Terrain, float>();
    /// Left console text parent.
    private GameObject leftConsoleParent = null;
    /// Left console edge.
    private Image leftConsoleTextEdge = null;
    /// Helmet positions.
    private Dictionary<Transform, HelmetPosition> helmetPositions = new Dictionary<Transform, HelmetPosition>();

    /// Default local position.
    private Vector3 defaultLocalPosition;
    /// Default local rotation.
    private Quaternion defaultLocalRotation;
    /// Default left console text background color.
    private Color defaultLeftConsoleTextBackgroundColor;
    /// Default left console text edge color.
    private Color defaultLeftConsoleTextEdgeColor;

    /// In ear volume.
    private float inEarVolume = 0.22F;
    /// Network connection counter.
    private float networkConnCounter = 0.0F;
    /// Time of day counter.
    private float timeOfDayCounter = 0.0F;
    /// Did day notification.
    private bool didDayNotification = false;
    /// Did night notification.
    private bool didNightNotification = false;
    /// Is console text busy.
    private bool isConsoleTextBusy = false;

    /// Has left console text value.
    private bool hasLeftConsoleTextValue = false;
    /// Left console text.
    private ConsoleText leftConsoleText = null;
    /// Lock left console text.
    private bool lockLeftConsoleText = false;
    /// Stop left console text.
    private bool stopLeftConsoleText = false;
    /// Fadeout modifier.
    private float fadeOutModifier = 0.0F;
    /// Fadein modifier.
    private float fadeInModifier = 0.0F;
    /// Pulsate left console text edge.
    private bool doPulsateLeftConsoleTextEdge = false;
    /// Pulsate left console text edge counter.
    private float pulsateLeftConsoleTextEdgeCounter = 0.0F;
    /// Pulsate left console text edge mode.
    private bool pulsateLeftConsoleTextEdgeMode = false;
    /// Target left console text edge color.
    private Color targetLeftConsoleTextEdgeColor;

    /// Helmet instruction counter.
    private float helmetInstructionCounter = 0.0F;
    /// Type index.
    private int typeIndex = 0;
    /// tab count.
    private int tabCount = 0;

    /// Is player in indoor level.
    private bool isInIndoorLevel = false;
    /// Current culling door handler.
    private CullingDoorHandler currentCullingDoorHandler = null;
    /// Force indoor level detection.
    private bool forceIndoorLevelDetection = false;
    /// Is indoor counter.
    private float isIndoorsCounter = 0.0F;
    /// Is busy.
    private bool isBusy = false;
    /// Loaded level name.
    private string loadedLevelName = null;
    /// Helmet index.
    private int helmetIndex = -1;
    /// Is indoors.
    private bool isIndoors = false;
    /// Hide examine screen time.
    private float hideExamineScreenTime = -1.0F;
    /// Consume filter counter.
    private int consumeFilterCounter = 0;
    /// Is showing a warning.
    private bool isShowingWarning = false;
    /// Reached low energy.
    private bool reachedLowEnergy = false;
    /// Reached low filter.
    private bool reachedLowFilter = false;
    /// Sound icon.
    public Image GUISound = null;
    /// Showing the sound icon.
    private bool showingSoundIcon = false;
    /// Energy counter.
    private float energyCounter = 0.0F;
    /// Powered helmet flag.
    private bool isPowered = false;
    /// Inventory item.
    private InventoryItem inventoryItem = null;
    /// Show connection msg.
    private bool showConnectionMsg = false;

    /// Helmet instruction fade out duration.
    private float helmetInstructionFadeOutDuration = 7f;

    /// Point of interest headings in view.
    private PointOfInterestHeading[] pointOfInterestHeadingsInView = new PointOfInterestHeading[6];
    /// Angle.
    private float angle = 0;
    /// Is east flag.
    private bool isEast = false;
    /// Has geo tag available.
    private bool hasGeoTagAvailable = false;
    /// Geo tag text.
    private LeftHUDText geoTagText = new LeftHUDText();
    /// Mail message text.
    private LeftHUDText mailMessageText = new LeftHUDText();
    /// Message text.
    private LeftHUDText messageText = new LeftHUDText();
    /// Geo tag left HUD text container.
    private LeftHUDTextContainer geoTagLeftHUDTextContainer = null;
    /// Mail left HUD text container.
    private LeftHUDTextContainer mailMessageLeftHUDTextContainer = null;
    /// Is hiding left HUD texts.
    private bool isHidingLeftHUDTexts = false;
    /// Left HUD text counter.
    private float leftHUDTextCounter = 0.0F;

    /// Last set datagraph text.
    private float lastSetDatagraphText = 0.0F;
    /// Is printing datagraph text.
    private bool isPrintingDatagraphText = false;
    /// Is handling coroutine.
    private bool isHandlingCoroutine = false;
    /// Is VR helmet.
    private bool isVRHelmet = false;
    /// Is tilting.
    private bool isTilting = false;

    /// Helmet examine screen tilt modifier.
    public float HelmetExamineScreenTiltModifier = 0.5F;

    /// Helmet state.
    private HelmetState helmetState = HelmetState.None;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    public virtual void Awake()
    {
        _transform = transform;

        this.loadedLevelName = SceneManager.GetActiveScene().name;

        this.cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));

        // These lookups need the named children under LeftConsoleText's parent; a missing one
        // throws here.
        this.leftConsoleTextBackground = ((Image)LeftConsoleText.transform.parent.Find("LeftConsoleTextBackground").
            GetComponent(typeof(Image)));

        this.leftConsoleTextEdge = ((Image)LeftConsoleText.transform.parent.Find("LeftConsoleTextEdge").
            GetComponent(typeof(Image)));

        this.defaultLeftConsoleTextBackgroundColor = this.leftConsoleTextBackground.color;
        this.defaultLeftConsoleTextEdgeColor = this.leftConsoleTextEdge.color;
        this.targetLeftConsoleTextEdgeColor = 
            this.defaultLeftConsoleTextEdgeColor;
        // The edge starts fully transparent and fades in with the first message.
        Color c = this.defaultLeftConsoleTextEdgeColor;
        c.a = 0;
        this.leftConsoleTextEdge.color = c;

        this.defaultLocalPosition = _transform.localPosition;
        this.defaultLocalRotation = _transform.localRotation;

        // Is the GO a child of Helmet
        this.leftConsoleParent = this.LeftConsoleText.gameObject;
        this.leftConsoleParent.SetActive(true);

        this.defaultLeftConsoleTextColor = LeftConsoleText.color;
        LeftConsoleText.text = null;

        DatagraphText.text = null;
        DatagraphText.enabled = false;
        DatagraphTextBackground.enabled = false;
        DatagraphTextTopLine.enabled = false;
        DatagraphTextUISciFiLine.enabled = false;

        this.datagraphGradientTop = ((Image)DatagraphText.transform.parent.parent.Find("DatagraphBackgroundImageTop").
            GetComponent(typeof(Image)));
        this.datagraphGradientBottom = ((Image)DatagraphText.transform.parent.parent.Find("DatagraphBackgroundImageBottom").
            GetComponent(typeof(Image)));
        this.datagraphGradientTop.enabled = false;
        this.datagraphGradientBottom.enabled = false;

        HelmetInstructions.enabled = false;
        this.helmetInstructionColor = HelmetInstructions.color;
        HelmetInstructionsGradient.enabled = false;
        HelmetInstructionsLine.enabled = false;
        this.helmetInstructionRectTransform = 
            (RectTransform)HelmetInstructions.gameObject.GetComponent(typeof(RectTransform));

        this.datagraphTextDefaultAlpha = this.DatagraphText.color.a;
        this.datagraphTextTargetAlpha = this.datagraphTextDefaultAlpha;

        this.powerMeter = (PowerMeter)_transform.parent.Find("HelmetHUD/HUDCanvas/HelmetPowerMeter").
            GetComponent(typeof(PowerMeter));
        this.filterMeter = (PowerMeter)_transform.parent.Find("HelmetHUD/HUDCanvas/HelmetFilterMeter").
            GetComponent(typeof(PowerMeter));
        this.HideHUD();

        this.helmetDirt = (Image)_transform.parent.Find("HelmetHUD/HUDCanvas/HelmetDirt").
            GetComponent(typeof(Image));
        this.helmetPowerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));
          

        this.helmetDirt.enabled = false;
 
        this.HelmetInstructionScaled.gameObject.SetActive(false);

        this.replayer = ReInput.players.GetPlayer(0);

        int i = 0;
        // Helmets and HelmetsOpened must be parallel arrays of at least equal length; Helmets keys
        // the pose table, and a duplicate entry throws.
        foreach(Transform ui in this.Helmets) 
        {
            HelmetPosition hp = new HelmetPosition();
            hp.closedLocalPosition = ui.localPosition;
            hp.closedLocalRotation = ui.localRotation;
            hp.openLocalPosition = this.HelmetsOpened[i].localPosition;
            hp.openLocalRotation = this.HelmetsOpened[i].localRotation;
            this.helmetPositions.Add(ui, hp);
            i++;
        }

        // The player root with PlayerManager is three levels above this transform.
        Transform parentTransform = _transform.parent.parent.parent;
        this.playerAttributes = (PlayerAttributes)parentTransform.
            GetComponent(typeof(PlayerAttributes));
        this.playerManager = (PlayerManager)parentTransform.
            GetComponent(typeof(PlayerManager));

        this.physicsFPSWalker = this.playerManager.GetPhysicsFPSWalker();
        this.playerInventory = this.playerManager.GetPlayerInventory();
        this.sceneManagerHelper = this.playerManager.GetSceneManagerHelper();
        this.playerTalk = this.playerManager.GetPlayerTalk();
        this.playerUI = this.playerManager.GetPlayerUI();
        this.playerInteractiveRobot = this.playerManager.GetPlayerInteractiveRobot();
        this.playerVocalAudio = this.playerManager.GetPlayerVocalAudio();
        this.menuUIHandler = this.playerManager.GetMenuUIHandler();

        this.playerCamera = (Camera)_transform.parent.GetComponent(typeof(Camera));

        this.audioFilterManager = (AudioFilterManager)GameObject.FindWithTag("GameDataManager").
            GetComponent(typeof(AudioFilterManager));

        this.resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").
            GetComponent(typeof(ResourceManager));

        this.roboticVoice = (RoboticVoice)GameObject.FindWithTag("PlayerDataManager").
            GetComponent(typeof(RoboticVoice));

        this.helmetAmbientLight = (Light)_transform.parent.Find("Helmet Ambient Light").
            GetComponent(typeof(Light));

        this.audioManager = AudioManager.GetInstance();

        // setup helmet audio fx 
        this.helmetAudioFX = this.audioManager.AddAudioSource(_transform.gameObject,
        LowPassFilterLayer.Helmet, "_fx");
        this.helmetAudioFX.priority = 5;

        // setup in ear r audio
        this.helmetAudioRightSpeaker = this.audioManager.AddAudioSource(
            _transform.gameObject, LowPassFilterLayer.Helmet, "_right_speaker");
        this.helmetAudioRightSpeaker.bypassReverbZones = true;
        this.helmetAudioRightSpeaker.priority = 1;
        this.helmetAudioRightSpeaker.spatialBlend = 0;
        this.helmetAudioRightSpeaker.panStereo = 0.7F;
        // Both in-ear speakers get the same distortion 0.57 and an 800 Hz high-pass. Pan ±0.7 and
        // a 2D blend keep them fixed at the ears.
        AudioDistortionFilter rightDist = (AudioDistortionFilter)this.helmetAudioRightSpeaker.
            transform.gameObject.AddComponent(typeof(AudioDistortionFilter));
        rightDist.distortionLevel = 0.57F;
        AudioHighPassFilter rightHp = (AudioHighPassFilter)this.helmetAudioRightSpeaker.
            transform.gameObject.AddComponent(typeof(AudioHighPassFilter));
        rightHp.cutoffFrequency = 800;

        // setup in ear l audio
        this.helmetAudioLeftSpeaker = this.audioManager.AddAudioSource(
            _transform.gameObject, LowPassFilterLayer.Helmet, "_left_speaker");
        this.helmetAudioLeftSpeaker.bypassReverbZones = true;
        this.helmetAudioLeftSpeaker.priority = 2;
        this.helmetAudioLeftSpeaker.spatialBlend = 0;
        this.helmetAudioLeftSpeaker.panStereo = -0.7F;
        AudioDistortionFilter leftDist = (AudioDistortionFilter)this.helmetAudioLeftSpeaker.
            transform.gameObject.AddComponent(typeof(AudioDistortionFilter));
        leftDist.distortionLevel = 0.57F;
        AudioHighPassFilter leftHp = (AudioHighPassFilter)this.helmetAudioLeftSpeaker.
            transform.gameObject.AddComponent(typeof(AudioHighPassFilter));
        leftHp.cutoffFrequency = 800;

        this.gameDataManager = GameDataManager.GetInstance();
        this.gameTime = (GameTime)this.gameDataManager.transform.GetComponent(typeof(GameTime));
        this.gameTask = (GameTask)this.gameDataManager.GetTransform().GetComponent(typeof(GameTask));
        this.terrains = (Terrain[])UnityEngine.Object.FindObjectsOfType(typeof(Terrain));

        // Subscribed once here; OnSceneLoaded removes it for scenes that destroy the player.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Ons the destroy.
    /// </summary>
    public virtual void OnDestroy()
    {

    }

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    public virtual void Start()
    {
        this.helmetPowerConsumer.Initialize();
        this.helmetPowerConsumer.SetPowerMeter(powerMeter);
        this.roboticVoice.SetPlayerHelmet(this);

        this.isInIndoorLevel = CollectionUtility.IndexOf(GetIndoorLevelNames(), 
            this.loadedLevelName) != -1;

        // LeftHUDTexts fixes how many left HUD slots exist.
        foreach (TextMeshProUGUI ui in this.LeftHUDTexts)
        {
            // left HUD default positions
            RectTransform rt = (RectTransform)ui.GetComponent(typeof(RectTransform));
            this.leftHUDTextDefaultPositions.Add(rt.anchoredPosition);
            // left HUD text containers
            LeftHUDTextContainer lhc = new LeftHUDTextContainer(ui, rt, this);
            this.leftHUDTextContainers.Add(lhc);
            // left HUD transforms
            this.leftHUDTextTransform.Add(ui.transform);
        }

        // how we disable these at start up we have to wait for the helmet to be initialized
        // to disable them
        this.GUISound.enabled = false;

        Color c = this.GUISound.color;
        c.a = 0.35F;
        this.GUISound.color = c;

        this.helmetAudioFX.volume = 0.65F;
        this.helmetAudioFX.dopplerLevel = 0;

        this.helmetAudioRightSpeaker.volume = this.inEarVolume;
        this.helmetAudioRightSpeaker.dopplerLevel = 0;

        this.helmetAudioLeftSpeaker.volume = this.inEarVolume;
        this.helmetAudioLeftSpeaker.dopplerLevel = 0;

        this.playerCamera.farClipPlane = this.GetFarClipPlane();

        // left HUD glow
        this.leftHUDGlow = this.LeftHUDTexts[0].transform.parent.Find("LeftPanelGlow").gameObject;
        this.leftHUDGlow.SetActive(false);

        if(GameDataManager.IsLevelPlayable())
            this.Refresh();

        // ensure our overlay is disabled
        this.DisableHUD();

        this.LoadPointOfInterests();

        this.LoadBlacklights();

        // Taken after the FOV setup so it records the z the helmet actually starts at.
        this.startLocalPositionZ = this._transform.localPosition.z;
    }
    
    /// <summary>
    /// Loads the blacklights.
    /// </summary>
    public virtual void LoadBlacklights()
    {
        this.blacklightRenderers.Clear();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Blacklight"))
        {
            Renderer r = (Renderer)go.GetComponent(typeof(Renderer));
            if (r)
            {
                blacklightRenderers.Add(r);
                Material rendererMat = r.sharedMaterial;
                // The first blacklight material found is the one faded. Shared materials mean the
                // alpha change affects every renderer using them, including outside this scene.
                if (rendererMat && !this.blacklightObjectMaterial)
                    this.blacklightObjectMaterial = rendererMat;

                r.enabled = false;
            }
        }

        // The helmet's own blacklight quad is always added, so HasBlacklightObjects is always true
        // after loading.
        Renderer blacklightTexture = (Renderer)_transform.parent.Find("BlacklightTexture").
        GetComponent(typeof(Renderer));
        this.blacklightRenderers.Add(blacklightTexture);
        this.blacklightHelmetMaterial = blacklightTexture.sharedMaterial;

        foreach (Renderer r in blacklightRenderers)
        {
            r.enabled = false;
        }

        // make sure the effect is disabled
        StartCoroutine(DisableBlacklight());
    }

    /// <summary>
    /// Determines whether this instance has blacklight objects.
    /// </summary>
    public virtual bool HasBlacklightObjects()
    {
        return this.blacklightRenderers.Count > 0;
    }

    /// <summary>
    /// Enables the blacklight.
    /// </summary>
    public virtual IEnumerator EnableBlacklight()
    {
        // enable the renderers
        foreach (Renderer r in this.blacklightRenderers)
        {
            r.enabled = true; 
        }

        Color originalColor = new Color();

        // play the connection sound with added alpha blend for the blacklight renderers
        float duration = this.ConnectionSound.length;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Color helmetColor = this.blacklightHelmetMaterial.GetColor("_Color");
        helmetColor.a = 0;
        // we get the first one
        if(this.blacklightObjectMaterial)
        {
            originalColor = this.blacklightObjectMaterial.GetColor("_TintColor");
            originalColor.a = 0;
        }

        // The fade-in lasts as long as ConnectionSound, which must be set.
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // suggested transition function
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            helmetColor.a = Mathf.Lerp(0, 1, amount);
            originalColor.a = Mathf.Lerp(0, 1, amount);

            this.blacklightHelmetMaterial.SetColor("_Color", helmetColor);

            if(this.blacklightObjectMaterial)
                this.blacklightObjectMaterial.SetColor("_TintColor", originalColor);

            yield return null;
        }
    }

    /// <summary>
    /// Disables the blacklight.
    /// </summary>
    public virtual IEnumerator DisableBlacklight()
    {
        this.isHandlingCoroutine = true;

        Color originalColor = new Color();

        // play the connection sound with added alpha blend for the blacklight renderers
        float duration = 0.3F;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Color helmetColor = this.blacklightHelmetMaterial.GetColor("_Color");
        helmetColor.a = 1;
        // we get the first one
        if(this.blacklightObjectMaterial)
        {
            originalColor = this.blacklightObjectMaterial.GetColor("_TintColor");
            originalColor.a = 1;
        }

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // suggested transition function
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            helmetColor.a = Mathf.Lerp(1, 0, amount);
            originalColor.a = Mathf.Lerp(1, 0, amount);

            this.blacklightHelmetMaterial.SetColor("_Color", helmetColor);

            if(this.blacklightObjectMaterial)
                this.blacklightObjectMaterial.SetColor("_TintColor", originalColor);

            yield return null;
        }

        foreach (Renderer r in this.blacklightRenderers)
        {
            r.enabled = false;
        }

        this.isHandlingCoroutine = false;
    }
    
    /// <summary>
    /// Loads the point of interests.
    /// </summary>
    public virtual void LoadPointOfInterests()
    {
        this.pointOfInterests = (PointOfInterest[])UnityEngine.Object.FindObjectsOfType(
            typeof(PointOfInterest));
    }

    /// <summary>
    /// Updates the position from field of view.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    /// <param name="fieldOfView">Field of view.</param>
    public virtual void UpdatePositionFromFieldOfView(float deltaTime, float fieldOfView)
    {
        float adjTime = deltaTime * 2;

        // Below 75, FOV75 is also used. The lerp factor is 2*deltaTime, so the helmet approaches
        // its target pose gradually rather than snapping.
        if (fieldOfView >= 105)
        {
            _transform.localPosition = Vector3.Lerp(_transform.localPosition,
                                        this.FOV105.localPosition, adjTime);
            _transform.localScale = Vector3.Lerp(_transform.localScale,
                                        this.FOV105.localScale, adjTime);
        }
        else if (fieldOfView >= 95 && fieldOfView < 105)
        {
            _transform.localPosition = Vector3.Lerp(_transform.localPosition,
                                        this.FOV95.localPosition, adjTime);
            _transform.localScale = Vector3.Lerp(_transform.localScale,
                                        this.FOV95.localScale, adjTime);

        }
        else if (fieldOfView >= 85 && fieldOfView < 95)
        {
            _transform.localPosition = Vector3.Lerp(_transform.localPosition,
                                        this.FOV85.localPosition, adjTime);
            _transform.localScale = Vector3.Lerp(_transform.localScale,
                                        this.FOV85.localScale, adjTime);
        }
        else if (fieldOfView >= 75 && fieldOfView < 85)
        {
            _transform.localPosition = Vector3.Lerp(_transform.localPosition,
                                        this.FOV75.localPosition, adjTime);
            _transform.localScale = Vector3.Lerp(_transform.localScale,
                                        this.FOV75.localScale, adjTime);
        }	
        else
        {
            _transform.localPosition = Vector3.Lerp(_transform.localPosition,
                                        this.FOV75.localPosition, adjTime);
            _transform.localScale = Vector3.Lerp(_transform.localScale,
                                        this.FOV75.localScale, adjTime);
        }

        // The default position follows the FOV pose, so later resets use the adjusted position.
        this.defaultLocalPosition = _transform.localPosition;
    }
 
    /// <summary>
    /// Handles the network connection check.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void HandleNetworkConnectionCheck(float deltaTime)
    {
        // The event flag is polled about once per second, not every frame.
        if(this.networkConnCounter > 1.0F)
        {
            this.networkConnCounter = 0;
            this.connectedToNetwork = this.gameDataManager.GetPlayerData(this.BrokenEventName, false);
        }
        this.networkConnCounter += deltaTime;
    }

    /// <summary>
    /// Handles the time of day.
    /// </summary>
    /// <param name="timeDelta">Time delta.</param>
    public virtual void HandleTimeOfDayNotifications(float deltaTime)
    {
        if(this.timeOfDayCounter > 60.0F && GameDataManager.IsLevelPlayable())
        {
            this.timeOfDayCounter = 0;
            int hour = this.gameTime.GetHours();
            // Each notification fires once per day cycle: 7 sets day and clears night, 18 the
            // reverse. The hour is checked every 60 s, so an hour shorter than 60 s of real time
            // can be missed.
            if(hour == 7 && !this.didDayNotification)
            {
                this.didDayNotification = true;
                this.didNightNotification = false;
            }
            else if(hour == 18 && !this.didNightNotification)
            {
                this.didNightNotification = true;
                this.didDayNotification = false;
            }
        }
        this.timeOfDayCounter += deltaTime;
    }

    /// <summary>
    /// Plaies the geo tag sound FX.
    /// </summary>
    public virtual void PlayGeoTagSoundFX()
    {
        this.helmetAudioFX.clip = GeoTagHoldSound;
        this.helmetAudioFX.pitch = 1.00F;
        this.helmetAudioFX.volume = 0.2F;
        this.helmetAudioFX.loop = false;
        this.helmetAudioFX.Play();
    }

    /// <summary>
    /// Plaies the geo tag reward sound FX.
    /// </summary>
    public virtual void PlayGeoTagRewardSoundFX()
    {
        this.helmetAudioFX.clip = ConsoleTextSoundReward;
        this.helmetAudioFX.pitch = 1.00F;
        this.helmetAudioFX.volume = 0.2F;
        this.helmetAudioFX.loop = false;
        this.helmetAudioFX.Play();
    }

    /// <summary>
    /// Determines if the helmet has left console text
    /// </summary>
    public virtual bool HasLeftConsoleText()
    {
        return this.leftConsoleText != null && !String.IsNullOrEmpty(this.leftConsoleText.GetText());
    }

    /// <summary>
    /// Is the left console text busy.
    /// </summary>
    /// <returns><c>true</c>, if console text busy was ised, <c>false</c> otherwise.</returns>
    public virtual bool IsLeftConsoleTextBusy()
    {
        return this.isConsoleTextBusy;
    }

    public virtual IEnumerator WaitSetLeftConsoleText(ConsoleText lct, float duration)
    {
        while (this.isConsoleTextBusy)
            yield return null;
        this.StartCoroutine(this.SetLeftConsoleText(lct, duration));
    }

    /// <summary>
    /// Locks the left console text.
    /// </summary>
    public virtual void LockLeftConsoleText()
    {
        this.lockLeftConsoleText = true;
    }

    /// <summary>
    /// Sets the left console text.
    /// </summary>
    /// <param name="msg">Message.</param>
    /// <param name="duration">Duration.</param>
    public virtual IEnumerator SetLeftConsoleText(ConsoleText lct, float duration)
    {
        // isHandlingCoroutine is a single flag that every coroutine sets and clears, so it only
        // shows the state left by the last one to touch it.
        this.isHandlingCoroutine = true;

        // A locked console returns before any state is set. Lock is cleared only when a message
        // finishes, so a lock taken while idle blocks every later message.
        if (this.lockLeftConsoleText)
            yield break;

        // if there is a left console text waiting for it ot timeout
        if (leftConsoleText != null)
        {
            // This waits until the current message is reset; two waiters can both wake on the same
            // frame and overwrite each other.
            while (leftConsoleText != null)
                yield return null;
        }

        // set busy and left console text
        this.isConsoleTextBusy = true;
        this.leftConsoleText = lct;

        // check to see if we are printing or clearing
        if (!String.IsNullOrEmpty(this.leftConsoleText.GetText()))
        {
            // show the ui
            this.LeftConsoleText.text = this.leftConsoleText.GetText();
            this.hasLeftConsoleTextValue = true;
            this.fadeInModifier = 0;
            // play the console text sound
            ConsoleTextSound lctSound = lct.GetConsoleTextSound();
            if (lctSound == ConsoleTextSound.None)
            {

            }
            else if (lctSound == ConsoleTextSound.Alert)
            {
                // play the sound
                this.helmetAudioFX.clip = ConsoleTextSoundAlert;
                this.helmetAudioFX.pitch = 1.00F;
                this.helmetAudioFX.volume = 0.2F;
                this.helmetAudioFX.loop = false;
                this.helmetAudioFX.Play();
            }
            else if (lctSound == ConsoleTextSound.Reward)
            {
                // play the sound
                this.helmetAudioFX.clip = ConsoleTextSoundReward;
                this.helmetAudioFX.pitch = 1.00F;
                this.helmetAudioFX.volume = 0.2F;
                this.helmetAudioFX.loop = false;
                this.helmetAudioFX.Play();
            }
            else if (lctSound == ConsoleTextSound.Attention)
            {
                // play the sound
                this.helmetAudioFX.clip = ConsoleTextSoundAttention;
                this.helmetAudioFX.pitch = 1.00F;
                this.helmetAudioFX.volume = 0.2F;
                this.helmetAudioFX.loop = false;
                this.helmetAudioFX.Play();
            }
        }
        else
        {
            // clear the ui
            this.LeftConsoleText.text = null;
            this.hasLeftConsoleTextValue = false;
            this.fadeOutModifier = 0;
        }

        // counter for duration
        this.stopLeftConsoleText = false;
        float counter = 0;
        // The message shows until duration passes or a stop is requested. Duration 0 still shows
        // it for at least one frame.
        while (!this.stopLeftConsoleText && counter <= duration)
        {
            counter += Time.deltaTime;
            yield return null;
        }

        // reset to none and clear busy
        this.stopLeftConsoleText = true;
        this.isConsoleTextBusy = false;
        this.lockLeftConsoleText = false;

        // set pdk
        if(this.leftConsoleText != null && 
            !String.IsNullOrEmpty(this.leftConsoleText.GetText()) &&
            !String.IsNullOrEmpty(this.leftConsoleText.GetGUID()))
                this.gameDataManager.SetPlayerData(this.leftConsoleText.GetGUID(), true);


        // reset it
        ResetLeftConsoleText();

        this.isHandlingCoroutine = false;
    }

    /// <summary>
    /// Forces the stop left console text.
    /// </summary>
    public virtual void ForceStopLeftConsoleText()
    {
        this.stopLeftConsoleText = true;
    }

    /// <summary>
    /// Stops the left console text which is identified by the consoletext objec.
    /// </summary>
    public virtual void StopLeftConsoleText(ConsoleText ct)
    {
        // Only the message currently shown is stopped, compared by reference.
        if (ct != null && this.leftConsoleText != null && this.leftConsoleText == ct)
            this.stopLeftConsoleText = true;
    }
    /// <summary>
    /// Resets the left console text.
    /// </summary>
    private void ResetLeftConsoleText()
    {
        this.LeftConsoleText.text = null;
        this.leftConsoleText = null;
        this.hasLeftConsoleTextValue = false;
        this.fadeOutModifier = 0;
    }
    /// <summary>
    /// Starts the pulsate left console text edge.
    /// </summary>
    public virtual void StartPulsateLeftConsoleTextEdge()
    {
        this.doPulsateLeftConsoleTextEdge = true;
    }
    /// <summary>
    /// Stops the pulsate left console text edge.
    /// </summary>
    public virtual void StopPulsateLeftConsoleTextEdge()
    {
        this.doPulsateLeftConsoleTextEdge = false;
    }
    /// <summary>
    /// Handles the left console text fade.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    private void HandleLeftConsoleTextFade(float deltaTime)
    {
        // While a menu is open, the console fades out even though the message remains.
        if (this.hasLeftConsoleTextValue && !this.playerManager.IsPlayerInMenu())
        {
            if (this.doPulsateLeftConsoleTextEdge)
            {
                // pulsate the alpha edge
                if (this.pulsateLeftConsoleTextEdgeCounter > 0.4F)
                {
                    this.pulsateLeftConsoleTextEdgeCounter = 0;
                    this.pulsateLeftConsoleTextEdgeMode = !this.pulsateLeftConsoleTextEdgeMode;
                }
                this.pulsateLeftConsoleTextEdgeCounter += deltaTime;

                if (this.pulsateLeftConsoleTextEdgeMode)
                    this.targetLeftConsoleTextEdgeColor.a = 0.1F;
                else
                    this.targetLeftConsoleTextEdgeColor.a = this.defaultLeftConsoleTextEdgeColor.a;

                this.leftConsoleTextEdge.color = Color.Lerp(this.leftConsoleTextEdge.color, this.targetLeftConsoleTextEdgeColor,
                    deltaTime * 5.0F);
            }
            else
                this.leftConsoleTextEdge.color = Color.Lerp(this.leftConsoleTextEdge.color, this.defaultLeftConsoleTextEdgeColor,
                    fadeInModifier);

            this.LeftConsoleText.color = Color.Lerp(this.LeftConsoleText.color, this.defaultLeftConsoleTextColor,
                fadeInModifier);
            this.leftConsoleTextBackground.color = Color.Lerp(this.leftConsoleTextBackground.color, this.defaultLeftConsoleTextBackgroundColor,
                fadeInModifier);
            // Worked numbers: the fade factor grows by 4 per second, so at 60 fps it reaches 1
            // after about 15 frames, 0.25 s.
            this.fadeInModifier = Mathf.Clamp(this.fadeInModifier + deltaTime * 4.0F, 0, 1.0F);
        }
        else
        {
            // zeroed
            Color zero = this.defaultLeftConsoleTextColor;
            zero.a = 0;

            Color zeroBG = this.defaultLeftConsoleTextBackgroundColor;
            zeroBG.a = 0;

            Color zeroEdge = this.defaultLeftConsoleTextEdgeColor;
            zeroEdge.a = 0;

            this.LeftConsoleText.color = Color.Lerp(this.LeftConsoleText.color, zero,
                this.fadeOutModifier);
            this.leftConsoleTextBackground.color = Color.Lerp(this.leftConsoleTextBackground.color, zeroBG,
                this.fadeOutModifier);
            this.leftConsoleTextEdge.color = Color.Lerp(this.leftConsoleTextEdge.color, zeroEdge,
                this.fadeOutModifier);
            this.fadeOutModifier = Mathf.Clamp(this.fadeOutModifier + deltaTime * 4.0F, 0, 1.0F);
        }
    }
    /// <summary>
    /// Handles the helmet instructions.
    /// </summary>
    public virtual void HandleHelmetInstructions(float deltaTime)
    {
        // Counter -1 holds the instruction visible. Counting up past the fade-out duration fades
        // it, and once alpha is near 0 the instruction is hidden and the duration reset to 7.
        if(this.HelmetInstructions.enabled)
        {
            // Menus and disabled input hide the instruction at once without advancing the counter.
            if(this.menuUIHandler.IsMenuActive() || 
                this.playerManager.DisabledPlayerUIKeyInput() || 
                this.playerManager.IsQuickInventoryMenuOpen())
            {
                Color zero = this.HelmetInstructions.color;
                zero.a = 0;
                this.HelmetInstructions.color = zero;
                zero = this.HelmetInstructionsGradient.color;
                zero.a = 0;
                this.HelmetInstructionsGradient.color = zero;
                zero = this.HelmetInstructionsLine.color;
                zero.a = 0;
                this.HelmetInstructionsLine.color = zero;
            }
            else if(this.helmetInstructionCounter < 0)
            {
                this.HelmetInstructions.color = Color.Lerp(HelmetInstructions.color, this.helmetInstructionColor, deltaTime * 3.5F);
                this.HelmetInstructionsGradient.color = Color.Lerp(HelmetInstructionsGradient.color, this.helmetInstructionColor, deltaTime * 3.5F);
                float lineAlpha = Mathf.Lerp(HelmetInstructionsLine.color.a, this.helmetInstructionColor.a, deltaTime * 3.5F);
                Color lineColor = this.HelmetInstructionsLine.color;
                lineColor.a = lineAlpha;
                this.HelmetInstructionsLine.color = lineColor;
            }
            else if(this.helmetInstructionCounter > this.helmetInstructionFadeOutDuration)
            {
                Color zero = this.HelmetInstructions.color;
                zero.a = 0;
                this.HelmetInstructions.color = Color.Lerp(HelmetInstructions.color, zero, deltaTime * 5.0F);
                this.HelmetInstructionsGradient.color = Color.Lerp(HelmetInstructionsGradient.color, zero, deltaTime * 5.0F);
                float lineAlpha = Mathf.Lerp(HelmetInstructionsLine.color.a, zero.a, deltaTime * 5.0F);
                Color lineColor = this.HelmetInstructionsLine.color;
                lineColor.a = lineAlpha;
                this.HelmetInstructionsLine.color = lineColor;

                // Approximately needs alpha within float epsilon, which the exponential lerp
                // reaches only after many frames.
                if(Mathf.Approximately(this.HelmetInstructions.color.a, 0))
                {
                    this.HelmetInstructions.text = null;
                    this.HelmetInstructions.enabled = false;
                    this.HelmetInstructionsGradient.enabled = false;
                    this.HelmetInstructionsLine.enabled = false;
                    this.helmetInstructionCounter = 0;
                    this.helmetInstructionFadeOutDuration = 7.0F;
                }

                this.helmetInstructionCounter += deltaTime;
            }
            else
            {
                this.HelmetInstructions.color = Color.Lerp(HelmetInstructions.color, this.helmetInstructionColor, deltaTime * 3.5F);
                this.HelmetInstructionsGradient.color = Color.Lerp(HelmetInstructionsGradient.color, this.helmetInstructionColor, deltaTime * 3.5F);
                float lineAlpha = Mathf.Lerp(HelmetInstructionsLine.color.a, this.helmetInstructionColor.a, deltaTime * 3.5F);
                Color lineColor = this.HelmetInstructionsLine.color;
                lineColor.a = lineAlpha;
                this.HelmetInstructionsLine.color = lineColor;

                this.helmetInstructionCounter += deltaTime;
            }
        }
    }
    /// <summary>
    /// Gets the default volume.
    /// </summary>
    /// <returns>The default volume.</returns>
    public virtual float GetDefaultVolume()
    {
        return this.inEarVolume;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public virtual void Update()
    {
        float deltaTime = Time.deltaTime;

        HandleIndoorLevelDetection(deltaTime);
        HandleNetworkConnectionCheck(deltaTime);
        HandleLeftHUDText(deltaTime);
        HandleHelmetInstructions(deltaTime);
        HandleTimeOfDayNotifications(deltaTime);
        HandleLeftConsoleTextFade(deltaTime);

        // The left speaker volume eases back to in-ear volume at 5 units per second after any
        // change.
        this.helmetAudioLeftSpeaker.volume = Mathf.MoveTowards(this.helmetAudioLeftSpeaker.volume, 
            this.inEarVolume, Time.deltaTime * 5.0F);

        // energy and filter, but not until helmet power methods are setup
        if(isActive && !showConnectionMsg && initialized)
            HandleEnergyAndFilter(deltaTime);
    }

    /// <summary>
    /// Sets the helmet power consumer.
    /// </summary>
    /// <param name="pc">Pc.</param>
    public virtual void SetPowerConsumer(PowerConsumer pc)
    {
        if(!pc)
            throw new UnityException("PowerConsumer is disabled!");
        this.helmetPowerConsumer.PowerRatePerSecond = pc.PowerRatePerSecond;
        this.helmetPowerConsumer.RechargePowerRatePerSecond = pc.RechargePowerRatePerSecond;
        this.helmetPowerConsumer.Initialize();
    }

    /// <summary>
    /// Gets the helmet power consumer.
    /// </summary>
    /// <returns>The helmet power consumer.</returns>
    public virtual PowerConsumer GetHelmetPowerConsumer()
    {
        return this.helmetPowerConsumer;
    }
    /// <summary>
    /// Gets the right in ear audio source.
    /// </summary>
    /// <returns>The in ear right audio speaker.</returns>
    public virtual AudioSource GetInEarRightAudioSpeaker()
    {
        return this.helmetAudioRightSpeaker;
    }
    /// <summary>
    /// Gets the left in ear audio source.
    /// </summary>
    /// <returns>The in ear left audio speaker.</returns>
    public virtual AudioSource GetInEarLeftAudioSpeaker()
    {
        return this.helmetAudioLeftSpeaker;
    }
    /// <summary>
    /// Gets indoor level names.
    /// </summary>
    /// <returns>The indoor level names.</returns>
    public virtual string[] GetIndoorLevelNames()
    {
        return IndoorLevels;
    }
    /// <summary>
    /// Is player in gas level.
    /// </summary>
    /// <returns><c>true</c>, if in gas level was ised, <c>false</c> otherwise.</returns>
    public virtual bool IsInGasLevel()
    {
         return CollectionUtility.IndexOf(GasLevels,
            this.loadedLevelName) != -1;
    }
    /// <summary>
    /// Is player inside.
    /// </summary>
    /// <returns><c>true</c>, if in indoor level was ised, <c>false</c> otherwise.</returns>
    public virtual bool IsInIndoorLevel()
    {
        return this.isInIndoorLevel;
    }

    /// <summary>
    /// Determines whether this instance is virtual reality level.
    /// </summary>
    /// <returns><c>true</c> if this instance is virtual reality level; otherwise, <c>false</c>.</returns>
    public virtual bool IsVirtualRealityLevel()
    {
        return CollectionUtility.IndexOf(new string[] { "VR1", "VR2" }, this.loadedLevelName) != -1;
    }

    /// <summary>
    /// Ons the scene loaded.
    /// </summary>
    /// <param name="loadedScene">Loaded scene.</param>
    /// <param name="mode">Mode.</param>
    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // remove this event because death will be destroyed
        if (loadedScene.name == "Death" ||
            loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
            SceneManager.sceneLoaded -= OnSceneLoaded;

        // Introduction keeps the subscription but skips the refresh; the other three listed scenes
        // do both.
        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" &&
            loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame")
        {
            this.Refresh();
            this.replayer = ReInput.players.GetPlayer(0);
            this.cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
            this.ForceIndoorLevelDetection();
            // A delta of 0 runs detection right away, because the forced flag was just set, and it
            // does not advance the counter.
            this.HandleIndoorLevelDetection(0);
            this.ResetLeftConsoleText();
        }
    }
    /// <summary>
    /// Handles the current culling door handler event.
    /// </summary>
    /// <param name="cdh">Cdh.</param>
    public virtual void HandleCurrentCullingDoorHandlerEvent(CullingDoorHandler cdh)
    {
        this.currentCullingDoorHandler = cdh;
        ForceIndoorLevelDetection();
    }
    /// <summary>
    /// Forces the indoor level detection.
    /// </summary>
    public virtual void ForceIndoorLevelDetection()
    {
        this.forceIndoorLevelDetection = true;
    }
    /// <summary>
    /// Handles the indoor level detection.
    /// </summary>
    /// <param name="time">Time.</param>
    public virtual void HandleIndoorLevelDetection(float deltaTime)
    {
        // Detection reruns every 2.5 s or on a forced request; a forced request is consumed here,
        // so one request yields one pass.
        if (this.isIndoorsCounter > 2.5F || this.forceIndoorLevelDetection)
        {
            bool hadDoorHandler = false;

            this.isIndoorsCounter = 0;
            this.forceIndoorLevelDetection = false;

            // check if level is in list of indoor levels, keep this
            // because player might be standing in culling door thats preset to closed and it will
            // be open counter clocwkwise around player prefab position with a 5 meter collider
            this.loadedLevelName = SceneManager.GetActiveScene().name;
            this.isInIndoorLevel = CollectionUtility.IndexOf(GetIndoorLevelNames(),
                this.loadedLevelName) != -1;
            // A level on the indoor list counts as indoors outright and skips the door, culling
            // and terrain checks.
            if (this.isInIndoorLevel)
                this.isIndoors = true;
            else
            {
                // check if door is closed
                if (this.currentCullingDoorHandler)
                {
                    hadDoorHandler = true;
                    // A closed door counts as indoors only when it has exclusive indoor culling
                    // areas; a door with none is a landing and stays outdoors. The handler is
                    // consumed after one use.
                    if (this.currentCullingDoorHandler.GetDoorState() == DoorState.Closed)
                    {
                        // handle doors that have 0 exclusive objects, these are just used as landings so its outdoors
                        if (this.currentCullingDoorHandler.ExclusiveIndoorCullingAreas != null &&
                            this.currentCullingDoorHandler.ExclusiveIndoorCullingAreas.Length > 0)
                            this.isIndoors = true;
                        else
                            this.isIndoors = false;
                    }
                    else
                        this.isIndoors = false;

                    this.currentCullingDoorHandler = null;
                }

                // if we don't have a door handler
                if(!hadDoorHandler)
                {
                    // With no door event, the position is tested against the bounds of each indoor
                    // culling area, and the first match ends the search. No initialized culling
                    // manager, or no areas, means outdoors.
                    if (cullingManager && cullingManager.IsInitialized())
                    {
                        CullingArea[] areas = cullingManager.GetSortedCullingAreas();
                        if (areas != null && areas.Length > 0)
                        {
                            bool inBounds = false;
                            foreach (CullingArea ca in areas)
                                if (ca.Indoors)
                                    if (ca.GetCollider().bounds.Contains(_transform.position))
                                    {
                                        inBounds = true;
                                        break;
                                    }

                            if (inBounds)
                                this.isIndoors = true;
                            else
                                this.isIndoors = false;
                        }
                        else
                            this.isIndoors = false;
                    }
                    else
                        this.isIndoors = false;
                }

                // set heightmap error resolution and shadows
                if(terrains != null)
                {
                    foreach(Terrain ter in terrains)
                    {
                        if(ter)
                        {
                            if(this.isIndoors)
                            {
                                // Indoors the terrain is coarsened to pixel error 200 and stops
                                // casting shadows. Going back outdoors restores shadows and the
                                // previous pixel error.
                                if(!this.terrainPixelErrors.ContainsKey(ter))
                                    this.terrainPixelErrors[ter] = ter.heightmapPixelError;
                                ter.heightmapPixelError = 200;
                                ter.castShadows = false;
                            }
                            else
                            {
                                float pixelError;
                                if(this.terrainPixelErrors.TryGetValue(ter, out pixelError))
                                {
                                    ter.heightmapPixelError = pixelError;
                                    this.terrainPixelErrors.Remove(ter);
                                }
                                ter.castShadows = true;
                            }
                        }
                    }
                }
            }
        }
        this.isIndoorsCounter += deltaTime;
    }
    /// <summary>
    /// Refresh this instance.
    /// </summary>
    public virtual void Refresh()
    {
        this.terrains = (Terrain[])UnityEngine.Object.FindObjectsOfType(typeof(Terrain));

        if (this.playerCamera)
            this.playerCamera.farClipPlane = this.GetFarClipPlane();

        if(!this.playerManager)
            this.playerManager = (PlayerManager)transform.parent.parent.parent.GetComponent(typeof(PlayerManager));

        this.audioManager = AudioManager.GetInstance();

        this.LoadPointOfInterests();

        this.LoadBlacklights();
    }
    /// <summary>
    /// Gets the far clip plane.
    /// </summary>
    /// <returns>The far clip plane.</returns>
    public virtual float GetFarClipPlane()
    {
        if (this.FixedFarClipPlane > 0)
            return this.FixedFarClipPlane;

        // no fixed : compute it
        this.loadedLevelName = SceneManager.GetActiveScene().name;
        // FixedFarClipPlane above 0 overrides the per-level table. Unknown scenes fall back to the
        // 4000 outdoor distance, and this also refreshes loadedLevelName as a side effect.
        return (this.loadedLevelName == "Lab1") ? lab1FarClipPlane :
                (this.loadedLevelName == "Hibernation") ? lab1FarClipPlane :
                (this.loadedLevelName == "Cyririx Facility") ? outdoorFarClipPlane :
                (this.loadedLevelName == "Canyon") ? outdoorFarClipPlane :
                (this.loadedLevelName == "FlatCrater") ? outdoorFarClipPlane :
                (this.loadedLevelName == "LandingSite") ? outdoorFarClipPlane :
                (this.loadedLevelName == "CaveMain") ? cave1FarClipPlane :
                (this.loadedLevelName == "CaveSmall") ? cave2FarClipPlane :
                (this.loadedLevelName == "Storage1" || this.loadedLevelName == "Storage2") ? lab1FarClipPlane :
        (this.loadedLevelName == "Dream") ? dreamFarClipPlane :
                outdoorFarClipPlane;
    }
    /// <summary>
    /// Gets the filter capacity.
    /// </summary>
    /// <returns>The filter capacity.</returns>
    public virtual float GetFilterCapacity()
    {
        return this.filterCapacity;
    }
    /// <summary>
    /// Is the helmet currently being worn.
    /// </summary>
    /// <returns>The active.</returns>
    public virtual bool IsActive()
    {
        return this.isActive;
    }
    /// <summary>
    /// Determines whether this instance is opening.
    /// </summary>
    public virtual bool IsOpening()
    {
        return this.helmetState == HelmetState.Opening;
    }

    /// <summary>
    /// Determines whether this instance is open.
    /// </summary>
    public virtual bool IsOpen()
    {
        return this.helmetState == HelmetState.Open;
    }

    /// <summary>
    /// Determines whether this instance is closing.
    /// </summary>
    public virtual bool IsClosing()
    {
        return this.helmetState == HelmetState.Closing;
    }

    /// <summary>
    /// Determines whether this instance is closed.
    /// </summary>
    public virtual bool IsClosed()
    {
        return this.helmetState == HelmetState.Closed;
    }


    /// <summary>
    /// Determines whether this instance is busy.
    /// </summary>
    /// <returns><c>true</c> if this instance is busy; otherwise, <c>false</c>.</returns>
    public virtual bool IsBusy()
    {
        return this.isBusy;
    }

    /// <summary>
    /// To check if the player is indoors.
    /// </summary>
    public virtual bool IsIndoors()
    {
        return this.isIndoors;
    }
    /// <summary>
    /// Determines whether this instance can breath.
    /// </summary>
    public virtual bool CanBreath()
    {
        // Breathing is possible indoors, or with a worn helmet that is active and not fully open.
        // Opening and Closing states still count as sealed.
        return this.IsIndoors() || (this.inventoryItem != null && 
            !this.IsOpen() && this.isActive);
    }
    /// <summary>
    /// Disables the HUD.
    /// </summary>
    public virtual void DisableHUD()
    {
    }
    /// <summary>
    /// Enables the HUD.
    /// </summary>
    public virtual void EnableHUD()
    {
    }
    /// <summary>
    /// Hides left HUD Glow.
    /// </summary>
    public virtual void HideLeftHUDGlow()
    {
        if (this.HasHelmet() && this.IsClosed())
        {
        }

        this.hideExamineScreenTime = -1;
    }

    /// <summary>
    /// Shows left HUD glow.
    /// </summary>
    public virtual void ShowLeftHUDGlow()
    {
        if (this.HasHelmet() && this.IsClosed())
        {
        }

        this.hideExamineScreenTime = Time.time;
    }

    /// <summary>
    /// Consumes the power.
    /// </summary>
    public virtual void ConsumePower(float deltaTime)
    {
        int helmetBatteryCount = 0;
        // The loop breaks at the first battery upgrade, so the count is only ever 0 or 1 and extra
        // batteries change nothing.
        foreach (InventoryItemUpgrade iiu in this.playerInventory.GetInventoryItemUpgrades())
        {
            if (iiu == InventoryItemUpgrade.HelmetBattery)
                helmetBatteryCount++;
            else
            {
            }

            if (helmetBatteryCount > 0)
                break;
        }

        // use less
        if (helmetBatteryCount > 0)
        {
            // With the battery upgrade, the drain factor is halved from 0.20 to 0.10.
            this.helmetPowerConsumer.UsePowerPerSecond(deltaTime * 0.10F);
            // try to drain item power if exists
            if (this.inventoryItem.GetPowerConsumer())
                this.inventoryItem.GetPowerConsumer().UsePowerPerSecond(deltaTime * 0.10F);
        }
        else
        {
            this.helmetPowerConsumer.UsePowerPerSecond(deltaTime * 0.20F);
            // try to drain item power if exists
            if (this.inventoryItem.GetPowerConsumer())
                this.inventoryItem.GetPowerConsumer().UsePowerPerSecond(deltaTime * 0.20F);
        }

        // The warning coroutine is gated by isShowingWarning, so at most one low-power or low-O2
        // message runs at a time, with a 30 s pause after each.
        if (this.helmetPowerConsumer.IsLowOnPower())
        {
            // flash background color
            this.powerMeter.FlashBackgroundColor(Color.red);
            if (!this.isShowingWarning)
                this.StartCoroutine(this.ShowHelmetConsoleWarning("Helmet is low on power"));

        }
    }

    /// <summary>
    /// Sets the filter capacity.
    /// </summary>
    /// <param name="level">Level.</param>
    public virtual void SetFilterCapacity(float f)
    {
        // Capacity is clamped to 0..100, then written to the meter and the worn item and saved, so
        // this needs a helmet to be worn.
        this.filterCapacity = Mathf.Clamp(f, 0, 100);
        this.filterMeter.Value = this.filterCapacity;
        this.inventoryItem.SetHelmetFilterCapacity(filterCapacity);
        this.inventoryItem.SaveState();
    }

    /// <summary>
    /// Consumes the filter.
    /// </summary>
    public virtual void ConsumeFilter(float deltaTime)
    {
        if (!this.IsIndoors())
        {
            // helmet level
            int helmetFilterCount = 0;
            foreach (InventoryItemUpgrade iiu in this.playerInventory.GetInventoryItemUpgrades())
            {
                if (iiu == InventoryItemUpgrade.HelmetFilter)
                    helmetFilterCount++;
                else
                {
                }

                if (helmetFilterCount > 0)
                    break;
            }

            if (helmetFilterCount > 0)
                this.filterCapacity = Mathf.Clamp(this.filterCapacity - deltaTime * 0.05F, 0, 100);
            else
                this.filterCapacity = Mathf.Clamp(this.filterCapacity - deltaTime * 0.1F, 0, 100);

            // Below 10 the player chokes, below 16 the meter flashes. The flash check runs indoors
            // too, but capacity only drops outdoors.
            if(this.filterCapacity < 10)
                this.playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Choke);

            this.filterMeter.Value = this.filterCapacity;
        }

        if (this.filterCapacity < 16)
        {
            // flash background color
            this.filterMeter.FlashBackgroundColor(Color.red);
            if (!this.isShowingWarning)
                this.StartCoroutine(this.ShowHelmetConsoleWarning("Helmet is low on O2"));

        }
    }
    /// <summary>
    /// Shows the helmet console warning.
    /// </summary>
    /// <returns>The helmet console warning.</returns>
    /// <param name="msg">Message.</param>
    public virtual IEnumerator ShowHelmetConsoleWarning(string msg)
    {
        this.isHandlingCoroutine = true;
        this.isShowingWarning = true;
        ConsoleText ct = new ConsoleText(msg, "helmet_internal_message", ConsoleTextSound.None);
        yield return this.StartCoroutine(this.SetLeftConsoleText(ct, 3));
        // isShowingWarning stays true for the 3 s display plus 30 s, which holds off repeated
        // warnings.
        yield return new WaitForSeconds(30);
        this.isShowingWarning = false;
        this.isHandlingCoroutine = false;
    }
    /// <summary>
    /// Determines whether this instance is object in front the specified t.
    /// </summary>
    /// <returns><c>true</c> if this instance is object in front the specified t; otherwise, <c>false</c>.</returns>
    /// <param name="t">T.</param>
    public virtual bool IsObjectInFront(Transform t)
    {
        // This uses the target's local-space point dotted with the world forward, which matches
        // the usual forward test only when this transform is unrotated.
        float dot = Vector3.Dot(_transform.forward, _transform.InverseTransformPoint(t.position));
        return (dot > 0);
    }
    /// <summary>
    /// Shows the sound icon.
    /// </summary>
    public virtual IEnumerator ShowSoundIcon()
    {
        this.isHandlingCoroutine = true;
        this.showingSoundIcon = true;
        Color c = this.GUISound.color;
        c.a = 0.35F;
        this.GUISound.color = c;
        this.GUISound.enabled = true;
        yield return new WaitForSeconds(2);

        // FadeOut
        float duration = 1.55f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // suggested transition function
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            // The lerp starts from the current alpha each frame, so the fade is faster than the
            // eased curve implies.
            float sca = Mathf.Lerp(this.GUISound.color.a, 0, amount);
            Color cs = this.GUISound.color;
            cs.a = sca;
            this.GUISound.color = cs;
            yield return null;
        }

        // c is the copy taken before the wait, with alpha 0.35, so only its alpha is reset here.
        c.a = 0;
        this.GUISound.color = c;
        this.GUISound.enabled = false;
        this.showingSoundIcon = false;

        this.isHandlingCoroutine = false;
    }
    /// <summary>
    /// Does display the sound icon.
    /// </summary>
    public virtual void DoDisplaySoundIcon()
    {

    }
    /// <summary>
    /// Determines whether this  is a valid UI action.
    /// </summary>
    /// <returns><c>true</c> if this is a valid UI action; otherwise, <c>false</c>.</returns>
    /// <param name="action">Action.</param>
    public virtual bool IsValidUIAction(UIAction action)
    {
        return action == UIAction.OpenHelmet || action == UIAction.CloseHelmet;
    }
    /// <summary>
    /// Handles the UIAction.
    /// </summary>
    /// <param name="action">Action.</param>
    public virtual IEnumerator HandleUIAction(UIAction action)
    {
        this.isHandlingCoroutine = true;
        if (action == UIAction.OpenHelmet)
        {
            if (!this.isBusy && this.inventoryItem)
                yield return this.StartCoroutine(this.Open());
        }
        else if (action == UIAction.CloseHelmet)
        {
            if (!this.isBusy && this.inventoryItem)
                yield return this.StartCoroutine(this.Close());
        }
        else if (action == UIAction.SelectOption)
        {
        }

        this.isHandlingCoroutine = false;
    }
    /// <summary>
    /// Handles the helmet energy and filter.
    /// </summary>
    public virtual void HandleEnergyAndFilter(float deltaTime)
    {
        // This runs every 5 s of active time. Each run passes a fixed 2 to the filter and 0.05 to
        // the power drain, whatever the real elapsed time.
        if (this.energyCounter > 5.0F)
        {
            this.energyCounter = 0;
            HealthModification hm = new HealthModification();
            if (this.inventoryItem)
            {
                if (!this.IsOpen())
                {
                    // consume filter every 5 seconds
                    this.ConsumeFilter(2);
                    // consume power every 10 seconds with time added 5, every 0.05 secs
                    this.ConsumePower(0.05F);

                    this.inventoryItem.SetHelmetFilterCapacity(this.filterCapacity);
                }
                this.inventoryItem.SaveState();
            }
            else
            {
                if (this.IsIndoors())
                {
                    // don't consume filter
                }
            }

            // An empty HealthModification is applied on each tick, whether or not a helmet is
            // worn.
            this.playerAttributes.ApplyHealthModification(hm, true);
        }
        this.energyCounter += deltaTime;
    }

    /// <summary>
    /// Determines whether this instance has helmet.
    /// </summary>
    /// <returns><c>true</c> if this instance has helmet; otherwise, <c>false</c>.</returns>
    public virtual bool HasHelmet()
    {
        return (this.inventoryItem != null);
    }

    /// <summary>
    /// Determines whether this instance is powered.
    /// </summary>
    /// <returns><c>true</c> if this instance is powered; otherwise, <c>false</c>.</returns>
    public virtual bool IsPowered()
    {
        return this.isPowered;
    }

    /// <summary>
    /// Plaies the glass collide sound.
    /// </summary>
    /// <returns>The glass collide sound.</returns>
    public virtual IEnumerator PlayGlassCollideSound(float waitDuration)
    {
        this.isHandlingCoroutine = true;
        yield return new WaitForSeconds(waitDuration);
        this.helmetAudioFX.clip = this.GlassCollideSounds[UnityEngine.Random.Range(0, this.GlassCollideSounds.Length)];
        this.helmetAudioFX.pitch = this.GlassCollidePitch;
        this.helmetAudioFX.volume = 1.00F;
        this.helmetAudioFX.loop = false;
        this.helmetAudioFX.Play();
        this.isHandlingCoroutine = false;
    }

    /// <summary>
    /// Removes the helmet.
    /// </summary>
    public virtual void RemoveHelmet()
    {
        if (this.inventoryItem)
        {
            this.helmetAmbientLight.enabled = false;
            StartCoroutine(DisableBlacklight());

            this.DisableHUD();

            // disable the HUD
            this.HideHUD();

            if (this.IsPowered())
                this.helmetAudioFX.clip = this.OpenSound;
            else
                this.helmetAudioFX.clip = this.OpenMaskSound;
            this.helmetAudioFX.pitch = 1.00F;
            this.helmetAudioFX.volume = 1.00F;
            this.helmetAudioFX.loop = false;
            this.helmetAudioFX.Play();

            this.inventoryItem = null;
            this.filterCapacity = 0;
            this.filterMeter.Value = 0;
            this.powerMeter.Value = 0;
            this.isActive = false;
            for (int i = 0; i < this.Helmets.Length; i++)
                this.Helmets[i].gameObject.SetActive(false);
            // The helmet is put back at its closed pose before its reference is dropped, so the
            // next ChangeHelmet starts from a known pose.
            this.helmetTransform.localPosition = this.helmetPositions[this.helmetTransform].closedLocalPosition;
            this.helmetTransform.localRotation = this.helmetPositions[this.helmetTransform].closedLocalRotation;
            this.helmetTransform = null;
        }
        this.initialized = false;
        this.isBusy = false;
    }
    /// <summary>
    /// Connection message timeout
    /// </summary>
    public virtual IEnumerator ResetConnectionMsg()
    {
        this.isHandlingCoroutine = true;
        this.showConnectionMsg = true;
        // Only helmets 0 and 1 play the connection sound and wait for it plus 0.3 s; others wait
        // 0.5 s. initialized turns on only at the end, which gates energy and filter drain.
        if (this.helmetIndex == 0 || this.helmetIndex == 1)
        {
            this.helmetAudioFX.clip = this.ConnectionSound;
            this.helmetAudioFX.pitch = 1.00F;
            this.helmetAudioFX.volume = 1.00F;
            this.helmetAudioFX.loop = false;
            this.helmetAudioFX.Play();
            this.EnableHUD();
            yield return new WaitForSeconds(this.ConnectionSound.length + 0.3F);

        }
        else
        {
            yield return new WaitForSeconds(0.5F);
            this.DisableHUD();
        }

        this.showConnectionMsg = false;
        this.isHandlingCoroutine = false;
        this.initialized = true;
    }

    /// <summary>
    /// Gets the helmet instruction text.
    /// </summary>
    public virtual string GetHelmetInstructionText()
    {
        return this.HelmetInstructions.text;
    }

    /// <summary>
    /// Sets the helmet instruction text.
    /// </summary>
    /// <param name="s">The string.</param>
    public virtual void SetHelmetInstructions(string s, float duration)
    {
        this.HelmetInstructions.text = s;
        this.HelmetInstructions.enabled = true;
        this.HelmetInstructionsGradient.enabled = true;
        this.HelmetInstructionsLine.enabled = true;
        this.helmetInstructionCounter = 0;

        Color c = this.helmetInstructionColor;
        c.a = 0;
        this.HelmetInstructions.color = c;
        this.HelmetInstructionsGradient.color = c;
        float lineAlpha = c.a;
        Color lineColor = this.HelmetInstructionsLine.color;
        lineColor.a = lineAlpha;
        this.HelmetInstructionsLine.color = lineColor;

        this.helmetInstructionFadeOutDuration = duration;
    }

    /// <summary>
    /// Scales the helmet instructions from its current 2D UI position to over the players neck.
    /// </summary>
    /// <returns>The helmet instructions.</returns>
    /// <param name="duration">Duration.</param>
    /// <param name="scalePDK">Scale PD.</param>
    public virtual IEnumerator ScaleHelmetInstructions(float duration, string scalePDK)
    {
        if(!String.IsNullOrEmpty(scalePDK) && !this.gameDataManager.HasPlayerDataValue(scalePDK))
        {
            this.isHandlingCoroutine = true;

            Vector3 endScaale = this.helmetInstructionRectTransform.localScale;
            Vector3 endPos = this.helmetInstructionRectTransform.position;

            this.helmetInstructionRectTransform.localScale = this.HelmetInstructionScaled.localScale;
            this.helmetInstructionRectTransform.position = this.HelmetInstructionScaled.position;

            // The instruction starts at the scaled neck pose, waits, then shrinks to its UI pose
            // over 1 s. The player data key ensures this happens only once per key, and an empty
            // key skips it.
            yield return new WaitForSeconds(duration);

            duration = 1F;
            float startTime = Time.time;
            float timeDiff = Time.time - startTime;
            float amount = 0;
            Vector3 startScale = this.HelmetInstructionScaled.localScale;
            Vector3 startPos = this.HelmetInstructionScaled.position;
            while (timeDiff < duration)
            {
                timeDiff = Time.time - startTime;
                amount = timeDiff / duration;
                // suggested transition function
                amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

                this.helmetInstructionRectTransform.localScale = Vector3.Lerp(startScale, endScaale, amount);
                this.helmetInstructionRectTransform.position = Vector3.Lerp(startPos, endPos, amount);

                yield return null;
            }

            this.gameDataManager.SetPlayerData(scalePDK, true);

            this.isHandlingCoroutine = false;
        }
    }

    /// <summary>
    /// Holds the helmet instructions.
    /// </summary>
    /// <returns>The helmet instructions.</returns>
    /// <param name="s">S.</param>
    public virtual void HoldHelmetInstructions(string s)
    {
        this.HelmetInstructions.text = s;
        this.HelmetInstructions.enabled = true;
        this.HelmetInstructionsGradient.enabled = true;
        this.HelmetInstructionsLine.enabled = true;
        this.helmetInstructionCounter = -1;

        Color c = this.helmetInstructionColor;
        c.a = 0;
        this.HelmetInstructions.color = c;
        this.HelmetInstructionsGradient.color = c;
        float lineAlpha = c.a;
        Color lineColor = this.HelmetInstructionsLine.color;
        lineColor.a = lineAlpha;
        this.HelmetInstructionsLine.color = lineColor;
    }

    /// <summary>
    /// Releases the helmet instructions.
    /// </summary>
    /// <returns>The helmet instructions.</returns>
    /// <param name="s">S.</param>
    public virtual void ReleaseHelmetInstructions()
    {
        this.helmetInstructionCounter = 0;
        // Releasing a hold fades out after 1 s instead of 7.
        this.helmetInstructionFadeOutDuration = 1.0F;
    }

    /// <summary>
    /// Gets the index of the helmet.
    /// </summary>
    /// <returns>The helmet index.</returns>
    public virtual int GetHelmetIndex()
    {
        return this.helmetIndex;
    }

    /// <summary>
    /// Dot product from a direction
    /// </summary>
    /// <returns>The product float</returns>
    /// <param name="forward">Forwa.</param>
    /// <param name="direction">Direction.</param>
    public virtual float Dot(Vector3 forward, Vector3 direction)
    {
        return forward.x * direction.x + forward.y * direction.y + forward.z * direction.z;
    }

    /// <summary>
    /// Gets the point of interest headings in view.
    /// </summary>
    /// <returns>The point of interest headings in view.</returns>
    public virtual PointOfInterestHeading[] GetPointOfInterestHeadingsInView()
    {
        // clear them out
        for (int i = 0; i < this.pointOfInterestHeadingsInView.Length; i++)
            this.pointOfInterestHeadingsInView[i].inView = false;

        int headingCounter = 0;
        foreach (PointOfInterest poi in this.pointOfInterests)
        {
            Vector3 dirToTarget = (poi.GetPosition() - this._transform.position).normalized;
            float dot = this.Dot(dirToTarget, this._transform.forward);
            // Dot above 0.9 means the target lies within about 25.8 degrees of the view direction.
            // Only 5 of the 6 array slots are ever filled, and slots not written this call keep
            // their old data with inView false.
            if (dot > 0.9F && headingCounter < 5)
            {
                float dist = Vector3.Distance(this._transform.position, poi.GetPosition());

                // build the point of interest
                PointOfInterestHeading h = new PointOfInterestHeading();
                h.name = poi.Desc;
                h.distance = dist;
                h.inView = true;
                h.visited = poi.WasVisited();

                // set it
                this.pointOfInterestHeadingsInView[headingCounter] = h;

                headingCounter++;
            }
        }

        return this.pointOfInterestHeadingsInView;
    }

    /// <summary>
    /// Gets the compass heading.
    /// </summary>
    /// <returns>The heading.</returns>
    /// <param name="transform">Transform.</param>
    public virtual string GetHeading(Vector3 angles)
    {
        this.angle = angles.y;

        // The z component acts as a flip marker. When z is not positive, y is shifted by -180, so
        // the same y reports the opposite heading, and 0 reads as "N" in that case.
        if(angles.z > 0.001F)
        {
            if(this.angle > 180)
                this.angle -= 360;
        }
        else
            this.angle = -180 + this.angle;

        // A negative signed angle is treated as east, and the magnitude then picks the sector, so
        // 0 to 180 covers each half.
        this.isEast = this.angle < 0;
        this.angle = Math.Abs(this.angle);

        // Worked example: angle 30 on the east side gives "SE", and angle 120 gives "NE" or "NW".
        // The NE/NW band is only 112.5 to 135, and everything from 135 to 180 reads as "N".
        return (this.angle < 22.5F) ? "S" :
                    (this.angle < 67.5F) ? ((this.isEast) ? "SE" : "SW") :
                (this.angle < 112.5F) ? ((this.isEast) ? "E" : "W") :
                    (this.angle < 135) ? ((this.isEast) ? "NE" : "NW") :
                (this.angle <= 180) ? "N" : "?"; 
    }

    /// <summary>
    /// Determines whether this instance is connected to network.
    /// </summary>
    /// <returns><c>true</c> if this instance is connected to network; otherwise, <c>false</c>.</returns>
    public virtual bool IsConnectedToNetwork()
    {
        return this.connectedToNetwork;
    }
    /// <summary>
    /// Determines whether this instance has a geo tag.
    /// </summary>
    /// <returns><c>true</c> if this instance has geo tag; otherwise, <c>false</c>.</returns>
    public virtual bool HasGeoTag()
    {
        return this.hasGeoTagAvailable;
    }

    /// <summary>
    /// Geos the tag available.
    /// </summary>
    public virtual void SetGeoTagAvailable(InteractiveCharacterData icd)
    {
        this.hasGeoTagAvailable = true;

        if(icd.isEncrypted)
            this.geoTagText.text = "<size=100%><sprite=\"Icon_Atlas\" name=\"geotag\"></size>" + InputHandler.GetInputTypeDescription(1) + " <color=red>decrypt</color> Geo Tag";
        else
            this.geoTagText.text = "<size=100%><sprite=\"Icon_Atlas\" name=\"geotag\"></size>" + InputHandler.GetInputTypeDescription(1) + " Geo Tag";

        if(icd.displayed)
            this.geoTagText.text += " <size=80%><color=yellow>(Viewed)</color></size>";

        // Duration -1 marks a geo tag with no timeout, so it stays until ResetGeoTag is called or
        // IsExpired reports otherwise.
        this.geoTagText.duration = -1;
        this.geoTagText.startTime = Time.time;
        this.geoTagText.displaying = false;

        this.geoTagLeftHUDTextContainer = this.GetAvailableLeftHUDTextContainer();
        if(this.geoTagLeftHUDTextContainer != null)
            this.StartCoroutine(this.WaitToShowLeftHUDText(this.geoTagText, this.geoTagLeftHUDTextContainer, !icd.displayed));
        else
            DebugLogging.LogWarning("PlayerHelmet: Unable to find a LeftHUDTextContainer for geo tag " + icd);
    }

    /// <summary>
    /// Flashs the geo tag left HUD text container.
    /// </summary>
    public virtual void FlashGeoTagLeftHUDTextContainer()
    {
        if(this.geoTagLeftHUDTextContainer != null)
        {
            Color toColor = Color.yellow;
            toColor.a = this.geoTagLeftHUDTextContainer.GetVerticalLineDefaultColor().a;
            // flash it starting with default col, to col target, then back to default, speed is 0.6 sec
            this.StartCoroutine(UIUtility.PulsateImageColor(this.geoTagLeftHUDTextContainer.GetVerticalLine(), 
                this.geoTagLeftHUDTextContainer.GetVerticalLineDefaultColor(), toColor, 0.6f));
        }
    }
    /// <summary>
    /// Sets the geo tag message.
    /// </summary>
    /// <returns>The geo tag message.</returns>
    /// <param name="msg">Message.</param>
    public virtual void SetGeoTagMessage(InteractiveCharacterData icd)
    {
        this.hasGeoTagAvailable = true;

        this.geoTagText.text = "<size=100%><sprite=\"Icon_Atlas\" name=\"geotag\"></size> " + icd.text;

        if (icd.displayed)
            this.geoTagText.text += " <size=80%><color=yellow>(Viewed)</color></size>";

        this.geoTagText.duration = -1;
        this.geoTagText.startTime = Time.time;
        this.geoTagText.displaying = false;

        this.geoTagLeftHUDTextContainer = this.GetAvailableLeftHUDTextContainer();
        if(this.geoTagLeftHUDTextContainer != null)
            this.StartCoroutine(this.WaitToShowLeftHUDText(this.geoTagText, this.geoTagLeftHUDTextContainer));
        else
            DebugLogging.LogWarning("PlayerHelmet: Unable to find a LeftHUDTextContainer for geo tag message " + icd);
    }

    /// <summary>
    /// Determines whether this instance is hiding left HUD texts
    /// </summary>
    /// <returns></returns>
    public virtual bool IsHidingLeftHUDTexts()
    {
        return isHidingLeftHUDTexts;
    }

    /// <summary>
    /// Hides the left HUD texts.
    /// </summary>
    public virtual void HideLeftHUDTexts()
    {
        this.isHidingLeftHUDTexts = true;
        foreach (TextMeshProUGUI lt in this.LeftHUDTexts)
            lt.enabled = !this.isHidingLeftHUDTexts;
        foreach(LeftHUDTextContainer lhtc in this.leftHUDTextContainers)
        {
            lhtc.GetVerticalLine().enabled = false;
        }
    }

    /// <summary>
    /// Shows the left HUD texts.
    /// </summary>
    public virtual void ShowLeftHUDTexts()
    {
        this.isHidingLeftHUDTexts = false;
        foreach (TextMeshProUGUI lt in this.LeftHUDTexts)
            lt.enabled = !this.isHidingLeftHUDTexts;
        foreach(LeftHUDTextContainer lhtc in this.leftHUDTextContainers)
        {
            if(lhtc.InUse())
                lhtc.GetVerticalLine().enabled = true;
        }
    }

    /// <summary>
    /// Resets the geo tag.
    /// </summary>
    public virtual void ResetGeoTag()
    {
        if(this.geoTagLeftHUDTextContainer != null)
            StartCoroutine(this.ResetLeftHUDTextContainers(this.geoTagLeftHUDTextContainer));

        this.hasGeoTagAvailable = false;
    }

    /// <summary>
    /// Sets the message text.
    /// </summary>
    /// <param name="t">The string.</param>
    public virtual void SetMessageText(string t)
    {
        SetMessageText(t, 7);
    }


    /// <summary>
    /// Sets the message text.
    /// </summary>
    /// <param name="t"></param>
    /// <param name="duration"></param>
    public virtual void SetMessageText(string t, float duration)
    {
        if (t == null)
            ResetMessage();
        else if (this.messageText.text != null)
            return;
        else
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<size=120%><sprite=\"Icon_Atlas\" name=\"arrow\"></size>  ");
            sb.Append("<indent=8%>");
            if (!string.IsNullOrEmpty(t))
                t = t.Replace("ƒ", "<size=50%>ƒ</size>");
            sb.Append(t);
            this.messageText.text = sb.ToString();

            this.messageText.duration = duration;
            this.messageText.startTime = Time.time;
            this.messageText.displaying = false;
            this.mailMessageLeftHUDTextContainer = this.GetAvailableLeftHUDTextContainer();
            if (this.mailMessageLeftHUDTextContainer != null)
                this.StartCoroutine(this.WaitToShowLeftHUDText(this.messageText, this.mailMessageLeftHUDTextContainer));
        }
    }

    /// <summary>
    /// Resets the mail message.
    /// </summary>
    public virtual void ResetMessage()
    {
        if(this.mailMessageLeftHUDTextContainer != null)
            StartCoroutine(this.ResetLeftHUDTextContainers(this.mailMessageLeftHUDTextContainer));
    }

    /// <summary>
    /// Sets the mail message text.
    /// </summary>
    /// <param name="t">The string.</param>
    public virtual IEnumerator SetMailMessageText(string t)
    {
        this.isHandlingCoroutine = true;
        if (t == null)
            ResetMailMessage();
        else if (this.mailMessageText.text != null)
            yield break;
        else
        {
            if (!string.IsNullOrEmpty(t))
                t = t.Replace("ƒ", "<size=50%>ƒ</size>");

            StringBuilder sb = new StringBuilder();
            sb.Append("<size=120%><sprite=\"Icon_Atlas\" name=\"mail\"></size>  ");
            sb.Append("<indent=8%>");
            sb.Append(t);
            this.mailMessageText.text = sb.ToString();

            this.mailMessageText.duration = -1;
            this.mailMessageText.startTime = Time.time;
            this.mailMessageText.displaying = false;
            this.mailMessageLeftHUDTextContainer = this.GetAvailableLeftHUDTextContainer();
            if(this.mailMessageLeftHUDTextContainer != null)
                yield return this.StartCoroutine(this.WaitToShowLeftHUDText(this.mailMessageText, this.mailMessageLeftHUDTextContainer));
        }
        this.isHandlingCoroutine = false;
    }

    /// <summary>
    /// Determines whether this instance has a mail message left HUD container.
    /// </summary>
    /// <returns><c>true</c> if this instance has mail message left HUD container; otherwise, <c>false</c>.</returns>
    public virtual bool HasMailMessageLeftHUDContainer()
    {
        return this.mailMessageLeftHUDTextContainer != null && this.mailMessageLeftHUDTextContainer.InUse();
    }

    /// <summary>
    /// Flashs the mail message left HUD text container.
    /// </summary>
    public virtual void FlashMailMessageLeftHUDTextContainer()
    {
        if(this.mailMessageLeftHUDTextContainer != null)
        {
            this.PlayGeoTagSoundFX();

            Color toColor = Color.yellow;
            toColor.a = this.mailMessageLeftHUDTextContainer.GetVerticalLineDefaultColor().a;

            // flash it starting with default col, to col target, then back to default, speed is 0.6 sec
            this.StartCoroutine(UIUtility.PulsateImageColor(this.mailMessageLeftHUDTextContainer.GetVerticalLine(), 
                this.mailMessageLeftHUDTextContainer.GetVerticalLineDefaultColor(), toColor, 0.6f));
        }
    }

    /// <summary>
    /// Waits to show left HUD text with a sound fx
    /// </summary>
    /// <returns>The to show left HUD text.</returns>
    /// <param name="lht">Lht.</param>
    /// <param name="hltc">Hltc.</param>
    public virtual IEnumerator WaitToShowLeftHUDText(LeftHUDText lht, LeftHUDTextContainer lhtc)
    {
        yield return this.StartCoroutine(this.WaitToShowLeftHUDText(lht, lhtc, true));
    }

    /// <summary>
    /// Waits to show left HUD text.
    /// </summary>
    /// <returns>The to show left HUD text.</returns>
    /// <param name="lht">Lht.</param>
    /// <param name="hltc">Hltc.</param>
    /// <param name="playSoundFX">if set to <c>true</c> [play sound F.</param>
    public virtual IEnumerator WaitToShowLeftHUDText(LeftHUDText lht, LeftHUDTextContainer lhtc, bool playSoundFX)
    {
        this.isHandlingCoroutine = true;
        this.StartCoroutine(lhtc.Show(lht));
        if (playSoundFX)
        {
            // A geo tag plays the HUD alert at full volume; any other text plays the print sound
            // at 1.25 pitch and 0.2 volume. The coroutine then waits for the clip's length.
            if (lhtc.HasLeftHUDText(this.geoTagText))
            {
                this.helmetAudioFX.clip = this.HUDAlertSound;
                this.helmetAudioFX.pitch = 1.00F;
                this.helmetAudioFX.volume = 1.00F;
                this.helmetAudioFX.loop = false;
                this.helmetAudioFX.Play();
            }
            else
            {
                this.helmetAudioFX.clip = this.PrintTextSound;
                this.helmetAudioFX.pitch = 1.25F;
                this.helmetAudioFX.volume = 0.2F;
                this.helmetAudioFX.loop = false;
                this.helmetAudioFX.Play();
            }
            yield return new WaitForSeconds(this.helmetAudioFX.clip.length);
        }
        yield return new WaitForSeconds(0.01F);
        this.isHandlingCoroutine = false;
    }

    /// <summary>
    /// Resets the mail message.
    /// </summary>
    public virtual void ResetMailMessage()
    {
        if(this.mailMessageLeftHUDTextContainer != null)
            this.StartCoroutine(this.ResetLeftHUDTextContainers(this.mailMessageLeftHUDTextContainer));
    }

    /// <summary>
    /// Finds the left HUD text container.
    /// </summary>
    /// <returns>The left HUD text container.</returns>
    /// <param name="lht">Lht.</param>
    public virtual LeftHUDTextContainer FindLeftHUDTextContainer(LeftHUDText lht)
    {
        foreach(LeftHUDTextContainer lhtc in this.leftHUDTextContainers)
        {
            if(lhtc.HasLeftHUDText(lht))
                return lhtc;
        }

        return null;
    }

    /// <summary>
    /// Gets the available left HUD text container.
    /// </summary>
    /// <returns>The available left HUD text container.</returns>
    public virtual LeftHUDTextContainer GetAvailableLeftHUDTextContainer()
    {
        // sort by time stamp
        this.leftHUDTextContainers.Sort();
        foreach(LeftHUDTextContainer lhtc in this.leftHUDTextContainers)
        {
            // return first one not in use
            if(!lhtc.InUse())
                return lhtc;
        }
        return null;
    }

    /// <summary>
    /// Resets the left HUD text containers.
    /// </summary>
    /// <returns>The left HUD text containers.</returns>
    /// <param name="leftHUDTextContainer">Left HUD text container.</param>
    public virtual IEnumerator ResetLeftHUDTextContainers(LeftHUDTextContainer fadeOutLHTC)
    {
        this.isHandlingCoroutine = true;
        // sort by time stamp
        this.leftHUDTextContainers.Sort();

        // fade it out
        yield return fadeOutLHTC.FadeOut();

        // reset it
        fadeOutLHTC.Reset(); 

        // find fadeOutLHTC position, we need to slide all the others up
        int pos = this.leftHUDTextContainers.IndexOf(fadeOutLHTC);
        // set it to the bottom position
        fadeOutLHTC.GetRectTransform().anchoredPosition = this.leftHUDTextDefaultPositions[
            this.leftHUDTextDefaultPositions.Count - 1];

        // with the others, we move the up one
        for (int i = 0; i < this.leftHUDTextContainers.Count; i++)
            if (i > pos)
                this.StartCoroutine(this.leftHUDTextContainers[i].Slide(this.leftHUDTextDefaultPositions[i - 1]));

        this.isHandlingCoroutine = false;
    }

    /// <summary>
    /// Gets the left HUD text transforms.
    /// </summary>
    /// <returns>The left HUD text transforms.</returns>
    public virtual List<Transform> GetLeftHUDTextTransforms()
    {
        return this.leftHUDTextTransform;
    }

    /// <summary>
    /// Handles the left HUD text tiomeouts for things lik geo tag, messages, and mail messages
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    public virtual void HandleLeftHUDText(float deltaTime)
    {
        if (this.leftHUDTextCounter > 0.5F)
        {
            this.leftHUDTextCounter = 0;

            // check for geo tag expire
            if (this.geoTagText != null && this.geoTagText.IsExpired())
                this.ResetGeoTag();

            // check for message expire
            if (this.messageText != null && this.messageText.IsExpired())
                this.ResetMessage();

            // check for mail message expire
            if (this.mailMessageText != null && this.mailMessageText.IsExpired())
                this.ResetMailMessage();

        }

        this.leftHUDTextCounter += deltaTime;
    }

    /// <summary>
    /// Sets the datagraph text.
    /// </summary>
    /// <param name="dd">Dd.</param>
    /// <param name="doPrint">If set to <c>true</c> do print.</param>
    public virtual void SetDatagraphText(DatagraphData dd, bool doPrint)
    {
        if (dd != null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(dd.titleText);
            sb.Append("\n");
            sb.Append(dd.pageDescriptionText);

            float alpha = this.datagraphTextDefaultAlpha;
            Color dct = this.DatagraphText.color;
            dct.a = alpha;
            this.DatagraphText.color = dct;
            this.datagraphTextTargetAlpha = this.datagraphTextDefaultAlpha;

            string s = sb.ToString();

            // Text longer than 333 characters is cut to its first 330 plus "...", so at most 333
            // characters are shown. Rich-text tags count toward the length and can be split by the
            // cut.
            if(!String.IsNullOrEmpty(s) && s.Length > 333)
                s = s.Substring(0, 330) + "...";
            
            this.DatagraphText.text = s;
            // 1000 lifts any limit left by a partially finished print reveal; the trimmed text is
            // never longer than that.
            this.DatagraphText.maxVisibleCharacters = 1000;
            this.DatagraphText.enabled = true;
            this.DatagraphTextBackground.enabled = true;
            this.DatagraphTextTopLine.enabled = true;
            this.DatagraphTextUISciFiLine.enabled = true;
            this.datagraphGradientTop.enabled = true;
            this.datagraphGradientBottom.enabled = true;
        }
        else
        {
            this.DatagraphText.text = null;
            this.DatagraphText.enabled = false;
            this.DatagraphTextBackground.enabled = false;
            this.DatagraphTextTopLine.enabled = false;
            this.DatagraphTextUISciFiLine.enabled = false;
            this.datagraphGradientTop.enabled = false;
            this.datagraphGradientBottom.enabled = false;
        }
    }

    /// <summary>
    /// Shows the instruction gradient.
    /// </summary>
    public virtual void ShowInstructionGradient()
    {
        this.datagraphGradientBottom.enabled = true;
    }

    /// <summary>
    /// Hides the instruction gradient.
    /// </summary>
    public virtual void HideInstructionGradient()
    {
        this.datagraphGradientBottom.enabled = false;
    }

    /// <summary>
    /// Prints the datagraph text.
    /// </summary>
    /// <returns>The datagraph text.</returns>
    /// <param name="dd">Dd.</param>
    IEnumerator PrintDatagraphText(DatagraphData dd)
    {
        this.isHandlingCoroutine = true;
        this.isPrintingDatagraphText = true;

        float alpha = this.datagraphTextDefaultAlpha;
        Color dct = this.DatagraphText.color;
        dct.a = alpha;
        this.DatagraphText.color = dct;
        this.datagraphTextTargetAlpha = this.datagraphTextDefaultAlpha;

        this.DatagraphText.maxVisibleCharacters = 0;
        this.DatagraphText.enabled = true;
        this.DatagraphTextBackground.enabled = true;
        this.DatagraphTextTopLine.enabled = true;
        this.DatagraphTextUISciFiLine.enabled = true;
        this.datagraphGradientTop.enabled = true;
        this.datagraphGradientBottom.enabled = true;

        this.DatagraphText.text = dd.titleText;
        // The reveal loop runs for |characterCount - 135| steps, not the text length. A
        // 40-character title gives 95 steps, each waiting at least one frame, since 0.001 s is
        // shorter than a frame.
        int charCount = Mathf.Abs(this.DatagraphText.textInfo.characterCount - 
            135);

        for (int i = 0; i < charCount; i++)
        {
            this.DatagraphText.maxVisibleCharacters = i;
            yield return new WaitForSeconds(0.001F);

        }

        // After the reveal, the full title and description replace the text, and a large
        // maxVisibleCharacters shows all of it.
        this.DatagraphText.maxVisibleCharacters = 5000;
        StringBuilder sb = new StringBuilder();
        sb.Append(dd.titleText);
        sb.Append("\n");
        sb.Append(dd.pageDescriptionText);

        this.DatagraphText.SetText(sb.ToString());

        this.isHandlingCoroutine = false;
        this.isPrintingDatagraphText = false;
    }

    /// <summary>
    /// Plaies the helmet closed MQ warning.
    /// </summary>
    public virtual void PlayHelmetClosedMQWarning()
    {
        // Warn Helmet Closed Cant Eat
        AudioClip speech = Resources.Load("Audio/Dialogue/MainQuartersRobot/WarnHelmetClosedCantEat") as AudioClip;
        RobotSpeechData spd = new RobotSpeechData();
        spd.actor = "MQ";
        spd.speech = speech;
        spd.subtitle = "A reminder, since it happens to a lot of engineers, don't forget to open your helmet to eat or drink!";
        spd.key = "warn_helmet_closed_cant_eat";

        if (this.roboticVoice.DoShowSubtitles())
            this.roboticVoice.ShowSubtitle(spd);

        this.helmetAudioRightSpeaker.clip = speech;
        this.helmetAudioRightSpeaker.Play();
    }

    /// <summary>
    /// Compares the names, used context when comparing containers that are on the helmet
    /// </summary>
    /// <returns><c>true</c> if this compare names; otherwise, <c>false</c>.</returns>
    /// <param name="s1">S1.</param>
    /// <param name="s2">S2.</param>
    public virtual bool CompareNames(string s1, string s2)
    {
        // The match is a case-insensitive containment test, so a short base name such as "Helmet"
        // matches many uniform names.
        s1 = TransformUtil.GetBaseName(s1).ToLower();
        s2 = TransformUtil.GetBaseName(s2).ToLower();
        return s2.Contains(s1);
    }

    /// <summary>
    /// Gets the closed local position.
    /// </summary>
    /// <returns>The closed local position.</returns>
    public virtual Vector3 GetClosedLocalPosition()
    {
        if(this.helmetTransform)
        {
            return this.helmetPositions[this.helmetTransform].closedLocalPosition;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Gets the state of the helmet.
    /// </summary>
    /// <returns>The helmet state.</returns>
    public virtual HelmetState GetHelmetState()
    {
        return this.helmetState;
    }

    /// <summary>
    /// Is this a VR helmet.
    /// </summary>
    /// <returns><c>true</c> if this is a VR helmet; otherwise, <c>false</c>.</returns>
    public virtual bool IsVRHelmet()
    {
        return this.isVRHelmet;
    }

    /// <summary>
    /// Determines whether this instance has power.
    /// </summary>
    /// <returns><c>true</c> if this instance has power; otherwise, <c>false</c>.</returns>
    public virtual bool HasPower()
    {
        return this.helmetPowerConsumer.HasPower();
    }

    /// <summary>
    /// Gets the inventory item.
    /// </summary>
    /// <returns>The inventory item.</returns>
    public virtual InventoryItem GetInventoryItem()
    {
        return this.inventoryItem;
    }

    /// <summary>
    /// Determines whether this instance is oxygen mask.
    /// </summary>
    /// <returns><c>true</c> if this instance is oxygen mask; otherwise, <c>false</c>.</returns>
    public virtual bool IsOxygenMask()
    {
        return this.isOxygenMask;
    }

    /// <summary>
    /// Changes the helmet.
    /// </summary>
    /// <param name="ii">Ii.</param>
    public virtual void ChangeHelmet(InventoryItem ii, bool doOpen)
    {
        this.isBusy = true;

        // isPowered chooses between helmet and mask sounds and gates audio filtering.
        if (ii.IsHelmetPowered())
            this.isPowered = true;
        else
            this.isPowered = false;

        // If the glow was not found in Start, the LeftHUDTexts parent stands in for it.
        if (!this.leftHUDGlow)
            this.leftHUDGlow = this.LeftHUDTexts[0].transform.parent.gameObject;

        // display now in close mode
        this.DisableHUD();

        if (this.IsPowered())
            this.helmetAudioFX.clip = this.CloseSound;
        else
            this.helmetAudioFX.clip = this.CloseMaskSound;
        this.helmetAudioFX.pitch = 1.00F;
        this.helmetAudioFX.volume = 1.00F;
        this.helmetAudioFX.loop = false;
        this.helmetAudioFX.Play();

        this.inventoryItem = ii;
        Transform uniformTrans = this.inventoryItem.transform;
        GameObject itemUniform = null;
        string uniformBaseName = uniformTrans.name;
        if (!String.IsNullOrEmpty(this.inventoryItem.MappedPlayerHelmetPrefabName))
            uniformBaseName = inventoryItem.MappedPlayerHelmetPrefabName;

        // The oxygen mask flag depends only on the base name prefix of the mapped prefab, or of
        // the item's own name when nothing is mapped.
        if (uniformBaseName.StartsWith("OldLabSuit3"))
            this.isOxygenMask = true;
        else
            this.isOxygenMask = false;

        // Filter capacity and power used come from the item, so several helmet items each keep
        // their own levels.
        this.filterCapacity = this.inventoryItem.HelmetFilterCapacity;
        this.filterMeter.Value = this.filterCapacity;

        // set info
        if (this.inventoryItem.GetPowerConsumer())
            this.helmetPowerConsumer.SetPowerUsed(this.inventoryItem.GetPowerConsumer().GetPowerUsed());

        // isActive turns on only with power left. Close also sets it unconditionally once sealed,
        // and Open clears it.
        if (this.helmetPowerConsumer.HasPower())
            this.isActive = true;

        for (int i = 0; i < this.Helmets.Length; i++)
        {
            // CompareNames tests whether the uniform name contains the helmet base name. More than
            // one helmet can match, and the last match sets helmetIndex and helmetTransform.
            if (this.CompareNames(this.Helmets[i].name, uniformBaseName))
            {
                this.helmetIndex = i;
                this.helmetTransform = this.Helmets[i].transform;
                // The helmet starts at the open pose, so the Open or Close below animates from a
                // known position.
                this.helmetTransform.localPosition = this.helmetPositions[this.Helmets[i]].openLocalPosition;
                this.helmetTransform.localRotation = this.helmetPositions[this.Helmets[i]].openLocalRotation;
                itemUniform = this.Helmets[i].gameObject;
            }
            else
            {
                this.Helmets[i].gameObject.SetActive(false);
            }
        }

        // Only index 1, the SCUBA helmet whose Close enables the blacklight, keeps the effect; all
        // the others force it off.
        if (helmetIndex != 1)
            StartCoroutine(DisableBlacklight());

        this.StopResetConnectionMsg();
        if (itemUniform)
        {
            itemUniform.SetActive(true);
            if (doOpen)
                this.StartCoroutine(this.Open());
            else
                this.StartCoroutine(this.Close());
        }

        this.helmetAmbientLight.enabled = true;

        // VR 
        if(helmetIndex == 0 || helmetIndex == 1 || helmetIndex == 3)
            isVRHelmet = false;
        else if(helmetIndex == 2)
        {
            isVRHelmet = true;
            VRHelmet vr = (VRHelmet)helmetTransform.GetComponent(typeof(VRHelmet));
            StartCoroutine(vr.Restart());
        }

        this.isBusy = false;
    }

    /// <summary>
    /// Sets the helmet from inventory item.
    /// </summary>
    public virtual void SetHelmetFromInventoryItem(InventoryItem ii, bool doOpen)
    {
        this.ChangeHelmet(ii, doOpen);
    }

    /// <summary>
    /// Gets the helmet transform.
    /// </summary>
    /// <returns>The helmet transform.</returns>
    public virtual Transform GetHelmetTransform()
    {
        return this.helmetTransform;
    }

    /// <summary>
    /// determine if initialized.
    /// </summary>
    /// <returns><c>true</c> if initialized; otherwise, <c>false</c>.</returns>
    public virtual bool IsInitialized()
    {
        return this.initialized;
    }

    /// <summary>
    /// Determines whether this instance is tilting for examine screen.
    /// </summary>
    public virtual bool IsTiltingForExamineScreen()
    {
        return this.isTilting;
    }

    /// <summary>
    /// Tilts for the examine screen.
    /// </summary>
    public virtual IEnumerator TiltForExamineScreen()
    {
        this.isTilting = true;
        float duration = 0.5F;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // suggested transition function
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            // Helmet 0 lifts by the modifier and moves forward by half of it, while the others
            // only move forward. Worked numbers: a modifier of 0.5 gives y+0.5 and z+0.25.
            if (this.helmetIndex == 0)
            {
                // pulled up lift
                float j = Mathf.Lerp(this.helmetPositions[helmetTransform].closedLocalPosition.y,
                 this.helmetPositions[helmetTransform].closedLocalPosition.y + this.HelmetExamineScreenTiltModifier, 
                    Mathf.SmoothStep(0, 1, amount));
                Vector3 jV = this.helmetTransform.localPosition;
                jV.y = j;
                this.helmetTransform.localPosition = jV;

                // forward due to lift
                float z = Mathf.Lerp(this.helmetPositions[helmetTransform].closedLocalPosition.z,
                 this.helmetPositions[helmetTransform].closedLocalPosition.z + this.HelmetExamineScreenTiltModifier * 0.5F, 
                    Mathf.SmoothStep(0, 1, amount));
                Vector3 zV = this.helmetTransform.localPosition;
                zV.z = z;
                this.helmetTransform.localPosition = zV;
            }
            else
            {
                float z = Mathf.Lerp(this.helmetPositions[helmetTransform].closedLocalPosition.z,
                 this.helmetPositions[helmetTransform].closedLocalPosition.z + this.HelmetExamineScreenTiltModifier, 
                    Mathf.SmoothStep(0, 1, amount));
                Vector3 zV = this.helmetTransform.localPosition;
                zV.z = z;
                this.helmetTransform.localPosition = zV;
            }

            yield return null;
        }
        this.isTilting = false;
    }

    /// <summary>
    /// Untilts for the examine screen.
    /// </summary>
    public virtual IEnumerator UntiltForExamineScreen()
    {
        this.isTilting = true;
        float duration = 0.5F;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // suggested transition function
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            if (this.helmetIndex == 0)
            {
                // pulled up lift
                float j = Mathf.Lerp(this.helmetPositions[helmetTransform].closedLocalPosition.y + this.HelmetExamineScreenTiltModifier,
                 this.helmetPositions[helmetTransform].closedLocalPosition.y, Mathf.SmoothStep(0, 1, amount));
                Vector3 jV = this.helmetTransform.localPosition;
                jV.y = j;
                this.helmetTransform.localPosition = jV;

                // forward due to lift
                float z = Mathf.Lerp(this.helmetPositions[helmetTransform].closedLocalPosition.z 
                    + this.HelmetExamineScreenTiltModifier * 0.5F, this.helmetPositions[helmetTransform].closedLocalPosition.z, Mathf.SmoothStep(0, 1, amount));
                Vector3 zV = this.helmetTransform.localPosition;
                zV.z = z;
                this.helmetTransform.localPosition = zV;
            }
            else
            {
                float z = Mathf.Lerp(this.helmetPositions[helmetTransform].closedLocalPosition.z + 
                    this.HelmetExamineScreenTiltModifier,
                 this.helmetPositions[helmetTransform].closedLocalPosition.z, Mathf.SmoothStep(0, 1, amount));
                Vector3 zV = this.helmetTransform.localPosition;
                zV.z = z;
                this.helmetTransform.localPosition = zV;
            }

            yield return null;
        }

        // The counter is set to 6.5 after untilting so the instruction fades soon after, as in
        // Open.
        this.helmetInstructionCounter = 6.5f;
        this.isTilting = false;
    }

    /// <summary>
    /// Open this instance.
    /// </summary>
    public virtual IEnumerator Open()
    {
        this.isHandlingCoroutine = true;
        this.isBusy = true;
        // isActive is cleared before the first yield, so drains stop at once while the helmet
        // opens.
        this.SetHelmetState(HelmetState.Opening);

        this.isActive = false;

        yield return null;

        // disable tint immediately
        this.HideHUD();
        this.helmetDirt.enabled = false;

        if (this.IsPowered())
            this.audioFilterManager.HandleAudioFiltering();

        this.helmetAmbientLight.enabled = false;
        StartCoroutine(DisableBlacklight());
        this.DisableHUD();

        this.StopResetConnectionMsg();

        if (this.IsPowered())
            this.helmetAudioFX.clip = this.OpenSound;
        else
            this.helmetAudioFX.clip = this.OpenMaskSound;
        this.helmetAudioFX.pitch = 1.00F;
        this.helmetAudioFX.volume = 1.00F;
        this.helmetAudioFX.loop = false;
        this.helmetAudioFX.Play();

        // neck rot animation
        float duration = this.helmetAudioFX.clip.length * 0.75F;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // suggested transition function
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            // Both lerps apply SmoothStep on top of the quintic easing already in amount, so the
            // motion is eased twice; amount passes 1 on the last frame, and Lerp clamps it, so the
            // helmet lands exactly on the open pose.
            this.helmetTransform.localRotation = Quaternion.Lerp(this.helmetPositions[helmetTransform].closedLocalRotation,
                this.helmetPositions[helmetTransform].openLocalRotation, Mathf.SmoothStep(0, 1, amount));

            this.helmetTransform.localPosition = Vector3.Lerp(this.helmetPositions[helmetTransform].closedLocalPosition,
                this.helmetPositions[helmetTransform].openLocalPosition, Mathf.SmoothStep(0, 1, amount));

            yield return null;
        }

        this.SetHelmetState(HelmetState.Open);
        // make instructions display longer
        this.helmetInstructionCounter = 6.5f;
        this.isBusy = false;
        this.isHandlingCoroutine = false;
    }

    /// <summary>
    /// Sets the state of the helmet.
    /// </summary>
    /// <param name="h">Halmet state.</param>
    public virtual void SetHelmetState(HelmetState hs)
    {
        this.helmetState = hs;
    }

    /// <summary>
    /// Normalize the specified vector, mainly used to round view to integer values.
    /// </summary>
    /// <param name="v">V.</param>
    public virtual Vector3 Normalize(Vector3 v)
    {
        int x = (int)v.x;
        int y = (int)v.y;
        int z = (int)v.z;
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Plaies the notification sound.
    /// </summary>
    /// <returns>The notification sound.</returns>
    public virtual IEnumerator PlayNotificationSound(AudioClip n)
    {
        this.isHandlingCoroutine = true;
        // A notification is skipped rather than queued while another sound plays.
        if (!helmetAudioFX.isPlaying)
        {
            this.helmetAudioFX.clip = n;
            this.helmetAudioFX.pitch = 1.00F;
            this.helmetAudioFX.volume = 1.00F;
            this.helmetAudioFX.loop = false;
            this.helmetAudioFX.Play();
            // The clip is cleared afterward, and any sound started during the wait is cut from its
            // clip.
            yield return new WaitForSeconds(this.helmetAudioFX.clip.length);
            this.helmetAudioFX.clip = null;
        }

        this.isHandlingCoroutine = false;
    }

    /// <summary>
    /// Stops the reset connection message.
    /// </summary>
    private void StopResetConnectionMsg()
    {
        // StopCoroutine by name only stops coroutines started by the same name string, which is
        // why Close starts ResetConnectionMsg with a string.
        StopCoroutine("ResetConnectionMsg");
        this.showConnectionMsg = false;
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public virtual IEnumerator Close()
    {
        this.isHandlingCoroutine = true;
        this.isBusy = true;
        // Without an inventory item, isPowered keeps its previous value.
        if(this.inventoryItem)
            if (this.inventoryItem.IsHelmetPowered())
                this.isPowered = true;
            else
                this.isPowered = false;

        this.StopResetConnectionMsg();

        this.SetHelmetState(HelmetState.Closing);

        yield return null;

        // Without a helmet transform the rotate step is skipped, but HandleSealAnimation below
        // still indexes helmetPositions with it.
        if (this.helmetTransform)
        {
            this.helmetAmbientLight.enabled = true;

            if (this.IsPowered())
                this.helmetAudioFX.clip = this.CloseSound;
            else
                this.helmetAudioFX.clip = this.CloseMaskSound;
            this.helmetAudioFX.volume = 1.00F;
            this.helmetAudioFX.pitch = 1.00F;
            this.helmetAudioFX.loop = false;
            this.helmetAudioFX.Play();

            // neck rot animation
            float duration = this.helmetAudioFX.clip.length * 0.6F;
            float startTime = Time.time;
            float timeDiff = Time.time - startTime;
            float amount = 0;
            DebugLogging.Log("PlayerHelmet: start close " + startTime, DebugLevel.Verbose);
            while (timeDiff < duration)
            {
                timeDiff = Time.time - startTime;
                amount = timeDiff / duration;
                // suggested transition function
                amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
                // Close animates from the stored open pose, not the current transform, so closing
                // from a partial or tilted position snaps to the open pose on the first frame.
                this.helmetTransform.localRotation = Quaternion.Lerp(this.helmetPositions[helmetTransform].openLocalRotation,
                    this.helmetPositions[helmetTransform].closedLocalRotation, Mathf.SmoothStep(0, 1, amount));
                this.helmetTransform.localPosition = Vector3.Lerp(this.helmetPositions[helmetTransform].openLocalPosition,
                    this.helmetPositions[helmetTransform].closedLocalPosition, Mathf.SmoothStep(0, 1, amount));
                yield return null;
            }
            DebugLogging.Log("PlayerHelmet: end close " + Time.time + " = " + (Time.time - startTime) + " vs " + this.helmetAudioFX.clip.length, DebugLevel.Verbose);
        }

        // enable blacklight for SCUBA helmets
        if (this.helmetIndex == 1)
            StartCoroutine(EnableBlacklight());

        // seal sound 
        if (this.IsPowered())
            this.helmetAudioFX.clip = this.CloseSealSound;
        else
            this.helmetAudioFX.clip = this.CloseSealMaskSound;
        this.helmetAudioFX.pitch = 1.00F;
        this.helmetAudioFX.volume = 1.00F;
        this.helmetAudioFX.loop = false;
        this.helmetAudioFX.Play();

        // play an animation for the helmet double bump
        yield return this.StartCoroutine(this.HandleSealAnimation(this.helmetTransform, this.helmetAudioFX.clip.length,
            this.helmetPositions[helmetTransform].closedLocalPosition));

        this.powerMeter.Show();
        this.filterMeter.Show();
        this.helmetDirt.enabled = true;

        this.isActive = true;

        this.SetHelmetState(HelmetState.Closed);

        // on HUD now
        StartCoroutine("ResetConnectionMsg");

        if (this.IsPowered())
            this.audioFilterManager.HandleAudioFiltering();

        // The flag is cleared before UpdateInstructionTexts, so isBusy stays true until that call
        // returns.
        this.isHandlingCoroutine = false;

        // setup buttons and text, includes left console test
        this.playerUI.UpdateInstructionTexts();

        this.isBusy = false;
    }
    /// <summary>
    /// Handles the culling manager spawn.
    /// </summary>
    /// <param name="cullingArea">Culling area.</param>
    public virtual void HandleCullingManagerSpawn(CullingArea cullingArea)
    {

    }

    /// <summary>
    /// Uses the power per second.
    /// </summary>
    /// <param name="acceleratedDuration">Accelerated duration.</param>
    public virtual void UsePowerPerSecond(float acceleratedDuration)
    {
        // Both this and ConsumePower assume a worn helmet, since inventoryItem is not checked.
        this.helmetPowerConsumer.UsePowerPerSecond(acceleratedDuration);
        // try to drain item power if exists
        if (this.inventoryItem.GetPowerConsumer())
            this.inventoryItem.GetPowerConsumer().UsePowerPerSecond(acceleratedDuration);
    }

    /// <summary>
    /// Hides the HUD.
    /// </summary>
    public virtual void HideHUD()
    {
        this.powerMeter.Hide();
        this.filterMeter.Hide();
    }

    /// <summary>
    /// Handles the seal animation.
    /// </summary>
    /// <param name="helmetTransform">Helmet transform.</param>
    /// <param name="clipLength">Clip length.</param>
    /// <param name="startPos">Start position.</param>
    public virtual IEnumerator HandleSealAnimation(Transform helmetTransform, float clipLength, Vector3 startPos)
    {
        // Worked numbers: a 1.0 s seal clip gives a 0.35 s press down, then a 0.5 s return, 0.85 s
        // in total, so the bump finishes before the clip ends.
        float duration = clipLength * 0.35F;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;

        Vector3 start = helmetTransform.localPosition;
        // The offset uses this component's world up vector but is added to a local position; it
        // lines up only while the helmet's parent axes match this transform's.
        Vector3 end = helmetTransform.localPosition + this._transform.up * -0.01F;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // suggested transition function
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            helmetTransform.localPosition = Vector3.Lerp(start, end, amount);
            yield return null;
        }

        duration = clipLength * 0.5F;
        startTime = Time.time;
        timeDiff = Time.time - startTime;
        amount = 0;

        // The second leg starts another 0.01 below the already lowered position and slerps to
        // startPos, which gives the double bump; startPos is the closed local position, so the
        // helmet always ends seated there.
        start = helmetTransform.localPosition  + this._transform.up * -0.01F;
        end = helmetTransform.localPosition;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;

            helmetTransform.localPosition = Vector3.Slerp(start, startPos, amount);
            yield return null;
        }
    }
}
