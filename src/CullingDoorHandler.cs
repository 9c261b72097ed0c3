/*
 * Runs a powered, access-checked doorway made of the CullingDoor components under this object's
 * parent. Activate is the entry point, reached from a player action or from a watched PDK in
 * Update. It checks lock state, PDK checks and power, then either opens or closes the doors
 * through OpenDoors and CloseDoors, or, on a LoadScene door, waits for a second activation before
 * fading out and loading a scene. Opening and closing also show and hide culling areas, switch
 * lights, slide clamps, toggle the occlusion portal and refresh audio filtering. The shared flags
 * isBusy, isOpen, doorState, stopAutoCloseDoor and triggerCounter coordinate these coroutines, and
 * Initialize must run (Awake does it) before Start reads its references.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
[RequireComponent(typeof(Activatable))]
[RequireComponent(typeof(PowerConsumer))]
public class CullingDoorHandler : MonoBehaviour
{
    /// <summary>
    /// Filled in Initialize from every CullingDoor under the parent, so doors on both sides of the
    /// doorway belong to one handler; the array's order decides which door CloseDoors treats as
    /// last and waits on.
    /// </summary>
    private CullingDoor[] CullingDoors;
    [Tooltip("If true, a Door Dust Particle System will be used at the bottom of the door")]
    public bool UseDoorDustParticleSystem;
    /// <summary>
    /// Copied into the static SceneManagerHelper.CustomSceneSpawnPointName by DoLoadLevel just
    /// before the scene load starts.
    /// </summary>
    [Tooltip("The name of the spawn point when opening the loaded scene specified above")]
    public string CustomSceneSpawnPointName;
    /// <summary>
    /// Written as true on activation only when the key is not yet present, so a later reset of its
    /// value is not overwritten by a second activation.
    /// </summary>
    [Tooltip("Set a PDK if the player activates this door")]
    public string OnActivatePDK;
    /// <summary>
    /// Set true either when OpenDoors finishes or, for a LoadScene door, just before the fade-out;
    /// already-true values are left untouched.
    /// </summary>
    [Tooltip("Set a PDK once this door is opened")]
    public string OnOpenPDK;
    [Tooltip("If provided, a special warning about being fully equipped before leaving is played along with a rotating red light")]
    public RotateObjectTrigger WarningLightObject;
    /// <summary>
    /// Played after the clamps retract in OpenDoors, before any culling area is shown.
    /// </summary>
    public PlayerVocalAudioType OnOpenPlayerVocal;
    [Tooltip("Child Culling Doors that should be opened and closed randomly when the door initially opens. A OnOpenRandomBrokenStopPDK must be set to stop this")]
    public CullingDoor[] OnOpenRandomBrokenDoors;
    [Tooltip("If this door needs to work with an occlusion portal, assign it here")]
    public OcclusionPortal DoorwayOcclusionPortal;
    // used to stop a looping random open/close broke door animation event
    [Tooltip("This must be set to stop the open/close randomness so that the culling manager can do it's thing and close it out")]
    public string OnOpenRandomBrokenStopPDK;
    // Private vars for a door with a warning light
    private Light warningLightObjectLight;
    /// <summary>
    /// Found as the Renderer on the "scanplane1" child of WarningLightObject, so that child must
    /// exist whenever a warning light is assigned.
    /// </summary>
    private Renderer warningLightScanPlane;
    /// <summary>
    /// Set in Initialize when WarningLightObject is assigned; Update only runs its light toggling
    /// while this is true.
    /// </summary>
    private bool hasWarningLight;
    // Private vars for a door with a particle system
    private ParticleSystem doorDustParticleSystem;
    /// <summary>
    /// A non-empty value turns the door into a scene exit: Activate then uses the two-press
    /// confirmation path instead of opening the doors, and Start no longer demands
    /// PowerStartupAudio.
    /// </summary>
    public string LoadScene;
    /// <summary>
    /// Loaded in Start only when LoadScene is set, and spoken by WatchForLoadScene to open the
    /// confirmation window.
    /// </summary>
    private AudioClip loadSceneConfirmationAudio;
    /// <summary>
    /// Created only when the dust particle system is used and a bottom clamp exists; MoveDoorClamp
    /// plays it on every clamp move when present.
    /// </summary>
    private AudioSource doorClampAudioSource;
    // Door cullee script (only needed for audio filtering with a moving door
    private Cullee doorCullee;
    [Tooltip("If provided, the player cannot gain access unless these player data keys are set")]
    public CullingDoorHandlerPDKCheck[] PDKChecks;
    [Tooltip("Trigger an activate when a PDK happens")]
    public string ActivateOnPDK;
    [Tooltip("If provided and the player is within the bounds of this trigger, then this door will always open")]
    public Collider DoorTriggerAutoAccess;
    /// <summary>
    /// Initialize throws on any null entry in this array or the exclusive one, which is why most
    /// later loops over them do not null-check.
    /// </summary>
    public CullingArea[] InclusiveIndoorCullingAreas;
    public CullingArea[] ExclusiveIndoorCullingAreas;
    public EventCallback[] EventCallbacks;
    public AudioClip AlertOpenSound;
    public AudioClip AlertCloseSound;
    public AudioClip AccessDeniedSound;
    /// <summary>
    /// Spoken by OpenDoors when the player is in neither set of culling areas and both sets are
    /// configured.
    /// </summary>
    private AudioClip unableToVerifyIdentification;
    public string[] AccessKey;
    [Tooltip("If provided, then item needs to be in player inventory. Otherwise no key is required")]
    public string RequiredInventoryItemKey;
    public float IndoorPlayerCameraFarClipPlane = 50f;
    public PowerStartup PowerStartupAudio;
    /// <summary>
    /// When true, Activate answers every press with the access-denied speech and never opens or
    /// closes the doors.
    /// </summary>
    public bool LockDoor;
    [Tooltip("If this is true, the door will start open and all culling areas enabled")]
    public bool StartOpen;
    [Tooltip("This is only for testing. When a door opens or closes, this will print to the console whether or not they were culled.")]
    public Cullee[] TestCulleePositions;
    [Tooltip("If > 0.0, the door will hold itself open for the specified duration before automatically closing")]
    public float HoldOpenDuration = 0f;
    // Level Door Side Clamp vars (for some special enviros where
    // the level doors are sealed on the side
    [Header("== Level Door Side Clamp ==")]
    private Transform levelDoorSideClamp;
    /// <summary>
    /// Only assigned when both this and levelDoorSideClamp are found, which is what sets
    /// hasLevelDoorSideClamps.
    /// </summary>
    private Transform levelDoorSideClampLock;
    private AudioSource levelDoorSideClampAudio;
    /// <summary>
    /// Closed positions are the clamps' scene positions captured in Initialize; open positions come
    /// from the "…Open" marker transforms, so Update moves between two fixed world points.
    /// </summary>
    private Vector3 closedLevelDoorSideClampPos;
    private Vector3 closedLevelDoorSideClampLockPos;
    private Vector3 openLevelDoorSideClampPos;
    private Vector3 openLevelDoorSideClampLockPos;
    [Tooltip("When this PDK happens, the clamps will automatically unlock")]
    public string LevelDoorSideClampUnlockPDK;
    /// <summary>
    /// True only when LevelDoorSideClampUnlockPDK is set and both clamp transforms exist; it gates
    /// all side-clamp work in Update.
    /// </summary>
    private bool hasLevelDoorSideClamps;
    /// <summary>
    /// Mirrors whether RequiredInventoryItemKey is non-empty, as computed in Initialize.
    /// </summary>
    private bool requiresInventoryItemKey;
    /// <summary>
    /// Becomes true only at the end of OpenDoors and false only at the end of CloseDoors, so it
    /// stays at its old value while either is still running; Activate uses it to choose between
    /// opening and closing.
    /// </summary>
    private bool isOpen;
    // Object refs
    private Transform _transform;
    private Transform player;
    private PlayerInventory playerInventory;
    private PlayerHelmet playerHelmet;
    private VisualTransition visualTransition;
    private RoboticVoice roboticVoice;
    private PlayerManager playerManager;
    private PlayerUI playerUI;
    private PlayerVocalAudio playerVocalAudio;
    private CullingManager cullingManager;
    private AudioSource alertAudioSource;
    private AudioManager audioManager;
    private PowerConsumer powerConsumer;
    private GameDataManager gameDataManager;
    private PlayerHistory playerHistory;
    private AudioFilterManager audioFilterManager;
    private GameDataSerializable gameDataSerializable;
    /// <summary>
    /// Both clamps must be found for any clamp animation to run; the dust effect needs only the
    /// bottom one.
    /// </summary>
    private Transform clampBottom;
    private Transform clampTop;
    // we maintain a static array of CullingDoorHandlers internally to
    // figure out what CullingDoorHandler is currently active for the player.
    // This is used to broker actions that need to be done when the player is
    // interacting with a culling door handler
    [NonSerialized]
    private static CullingDoorHandler[] handlers;
    /// <summary>
    /// The first DoorStatusLight among the parent's children; every use is null-checked, so doors
    /// without one simply skip status feedback.
    /// </summary>
    private DoorStatusLight doorStatusLight;
    // Knowing the state of the door can be helpful to other scripts
    private DoorState doorState = DoorState.Closed;
    /// <summary>
    /// Each registered event is told when an open or close starts and finishes; adding the same
    /// event twice makes it hear each callback twice.
    /// </summary>
    private List<CullingDoorEvent> cullingDoorEvents = new List<CullingDoorEvent>();
    private bool initialized;
    // adding these vars to address cpu overhead with update method
    private float warningLightCounter;
    private bool doEnableWarningLight;
    private float counter = 0.0f;
    private float maxCounter = 1.005f;
    /// <summary>
    /// Loaded from saved data in Start and set when Update fires the PDK activation, so the
    /// PDK-triggered activation happens once per save.
    /// </summary>
    private bool activatedOnPDK;
    /// <summary>
    /// Once true it is never cleared here, so the side clamps stay open for the rest of the scene.
    /// </summary>
    private bool levelDoorSideClampUnlocked;
    private float sideClampCounter;
    /// <summary>
    /// True while OpenDoors or CloseDoors is running and from the moment AutoCloseDoor commits to
    /// closing; Activate and the PDK poll do nothing while it is set.
    /// </summary>
    private bool isBusy;
    private bool loadNextScene;
    /// <summary>
    /// True for the five seconds after a first activation of a LoadScene door; a second activation
    /// inside that window starts the scene change.
    /// </summary>
    private bool watchingForLoadScene;
    /// <summary>
    /// Guards Activate against overlapping runs: it stays true across all the coroutine's waits and
    /// is cleared only at its end.
    /// </summary>
    private bool isActivating;
    private bool isLoadingLevel;
    /// <summary>
    /// Cleared after the "unable to verify identification" speech plays, so that message is spoken
    /// once until SetPlayDoorErrorMessages(true) re-arms it.
    /// </summary>
    private bool playDoorErrorMessages = true;
    /// <summary>
    /// Set true when OpenDoors starts and false when it finishes; AutoCloseDoor gives up as soon as
    /// it sees true, so a new opening cancels a pending automatic close.
    /// </summary>
    private bool stopAutoCloseDoor;
    /// <summary>
    /// Areas listed here are left visible by the outside-player branch of CloseDoors; that branch
    /// then clears the list, so each entry protects a single close.
    /// </summary>
    private List<CullingArea> ignoreEnableOnSpawnCullingAreas = new List<CullingArea>();
    /// <summary>
    /// Net count of valid colliders inside this object's trigger, raised by OnTriggerEnter and
    /// lowered by OnTriggerExit; CloseDoors and AutoCloseDoor wait while it is above zero.
    /// </summary>
    private int triggerCounter;

    public virtual void AddCullingDoorEvent(CullingDoorEvent cde) => this.cullingDoorEvents.Add(cde);

    public virtual void RemoveCullingDoorEvents() => this.cullingDoorEvents.Clear();

    /// <summary>
    /// Initialize is guarded so that a caller that already initialized this handler before Awake
    /// does not repeat the scene searches and audio-source creation.
    /// </summary>
    public virtual void Awake()
    {
        if (!this.initialized)
            this.Initialize();
    }

    public virtual DoorState GetDoorState() => this.doorState;

    /// <summary>
    /// Returns null when no PowerStartupAudio is assigned, as on LoadScene doors.
    /// </summary>
    public virtual AudioSource GetPowerStartupAudioSource() => (UnityEngine.Object) this.PowerStartupAudio == (UnityEngine.Object) null ? (AudioSource) null : this.PowerStartupAudio.GetPowerStartupAudio();

    public virtual bool IsInitialized() => this.initialized;

    /// <summary>
    /// Needs a parent transform, objects tagged "PlayerDataManager", "Player" and
    /// "GameDataManager", and an object named "CullingManager"; if any is missing the lookups below
    /// fail with an exception and initialized stays false.
    /// </summary>
    public virtual void Initialize()
    {
        this._transform = this.transform;
        this.gameDataSerializable = (GameDataSerializable) this._transform.GetComponent(typeof (GameDataSerializable));
        this.doorCullee = (Cullee) this._transform.GetComponent(typeof (Cullee));
        if (!string.IsNullOrEmpty(this.RequiredInventoryItemKey))
            this.requiresInventoryItemKey = true;
        else
            this.requiresInventoryItemKey = false;
        List<CullingDoor> list = new List<CullingDoor>();
        // Searching from the parent picks up the doors on both sides of the doorway, not just
        // those under this object.
        CullingDoor[] componentsInChildren = this._transform.parent.GetComponentsInChildren<CullingDoor>();
        if (componentsInChildren != null && componentsInChildren.Length > 0)
        {
            foreach (CullingDoor cullingDoor in componentsInChildren)
                list.Add(cullingDoor);
        }
        this.CullingDoors = list.ToArray();
        list.Clear();
        this.roboticVoice = (RoboticVoice) GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof (RoboticVoice));
        // Each handler overwrites the shared static array, so the last handler to initialize
        // decides its contents.
        CullingDoorHandler.handlers = FindObjectsOfType(typeof (CullingDoorHandler)) as CullingDoorHandler[];
        this.doorStatusLight = (DoorStatusLight) this._transform.parent.GetComponentInChildren(typeof (DoorStatusLight));
        this.player = GameObject.FindWithTag("Player").transform;
        this.playerManager = (PlayerManager) this.player.GetComponent(typeof (PlayerManager));
        this.playerInventory = this.playerManager.GetPlayerInventory();
        this.playerHelmet = this.playerManager.GetPlayerHelmet();
        this.powerConsumer = (PowerConsumer) this._transform.GetComponent(typeof (PowerConsumer));
        this.visualTransition = this.playerManager.GetVisualTransition();
        this.playerHistory = this.playerManager.GetPlayerHistory();
        this.playerUI = this.playerManager.GetPlayerUI();
        this.playerVocalAudio = this.playerManager.GetPlayerVocalAudio();
        this.audioManager = AudioManager.GetInstance();
        this.audioFilterManager = (AudioFilterManager) GameObject.FindWithTag("GameDataManager").GetComponent(typeof (AudioFilterManager));
        // The alert source carries all of this door's speech and open/close sounds; priority 5
        // keeps it near the top of Unity's voice-stealing order, where 0 is the highest.
        this.alertAudioSource = this.audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_alert");
        this.alertAudioSource.priority = 5;
        this.cullingManager = (CullingManager) GameObject.Find("CullingManager").GetComponent(typeof (CullingManager));
        this.gameDataManager = GameDataManager.GetInstance();
        this.triggerCounter = 0;
        // Fail-fast validation: a null entry in either culling-area array aborts initialization
        // instead of causing errors later during open or close.
        for (int index = 0; index < this.ExclusiveIndoorCullingAreas.Length; ++index)
        {
            if ((UnityEngine.Object) this.ExclusiveIndoorCullingAreas[index] == (UnityEngine.Object) null)
                throw new UnityException("NULL CullingArea in ExclusiveIndoorCullingAreas");
        }
        foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
        {
            if ((UnityEngine.Object) inclusiveIndoorCullingArea == (UnityEngine.Object) null)
                throw new UnityException("NULL CullingArea in InclusiveIndoorCullingAreas");
        }
        // Clamps are found by child name under the parent; without both, OpenDoors and CloseDoors
        // skip the clamp animation.
        this.clampTop = this._transform.parent.Find("IntDoorClampTop");
        this.clampBottom = this._transform.parent.Find("IntDoorClampBottom");
        if (this.UseDoorDustParticleSystem && (bool) this.clampBottom)
        {
            GameObject original = Resources.Load("Door Dust Particle System", typeof (GameObject)) as GameObject;
            // The dust system is spawned at the bottom clamp's position without a parent and
            // stopped at once, so it emits only while MoveDoorClamp runs an opening move.
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(original, this.clampBottom.position, Quaternion.identity);
            this.doorDustParticleSystem = (ParticleSystem) gameObject.GetComponent(typeof (ParticleSystem));
            this.doorDustParticleSystem.Stop();
            this.doorClampAudioSource = this.audioManager.AddAudioSource(this.clampBottom.gameObject, LowPassFilterLayer.Default, "_doorclamp");
            AudioClip audioClip = Resources.Load("Audio/FX/MACHINE_Air_Compressor_100L_5_5HP_Stop_stereo", typeof (AudioClip)) as AudioClip;
            this.doorClampAudioSource.clip = audioClip;
        }
        if ((bool) (UnityEngine.Object) this.WarningLightObject)
        {
            this.warningLightObjectLight = (Light) this.WarningLightObject.gameObject.GetComponentInChildren(typeof (Light));
            this.warningLightScanPlane = (Renderer) this.WarningLightObject.transform.Find("scanplane1").GetComponent(typeof (Renderer));
            this.hasWarningLight = true;
        }
        // Side clamps are set up only when an unlock PDK is configured and the "DoorSideClamps1"
        // group exists; otherwise Update returns before the clamp code.
        if (!string.IsNullOrEmpty(this.LevelDoorSideClampUnlockPDK) && (bool) (UnityEngine.Object) this._transform.parent.Find("DoorSideClamps1"))
        {
            this.levelDoorSideClamp = this._transform.parent.Find("DoorSideClamps1/DoorSideClamp1");
            this.levelDoorSideClampLock = this._transform.parent.Find("DoorSideClamps1/DoorSideClamp1Locks");
            if ((bool) (UnityEngine.Object) this.levelDoorSideClamp && (bool) (UnityEngine.Object) this.levelDoorSideClampLock)
                this.hasLevelDoorSideClamps = true;
            if (this.hasLevelDoorSideClamps)
            {
                this.levelDoorSideClampAudio = (AudioSource) this.levelDoorSideClamp.GetComponent(typeof (AudioSource));
                this.closedLevelDoorSideClampPos = this.levelDoorSideClamp.position;
                this.closedLevelDoorSideClampLockPos = this.levelDoorSideClampLock.position;
                // The open marker transforms must exist whenever both clamp transforms do, since
                // their positions are read without a null check.
                Transform transform1 = this._transform.parent.Find("DoorSideClamps1/DoorSideClamp1Open");
                Transform transform2 = this._transform.parent.Find("DoorSideClamps1/DoorSideClamp1LocksOpen");
                this.openLevelDoorSideClampPos = transform1.position;
                this.openLevelDoorSideClampLockPos = transform2.position;
            }
        }
        this.initialized = true;
    }

    /// <summary>
    /// Looks the object up by name across the scene on every call and returns null when it or its
    /// SceneChangeAudio component is missing.
    /// </summary>
    public virtual SceneChangeAudio FindDoorSceneChangeAudio()
    {
        GameObject gameObject = GameObject.Find("DoorSceneChangeAudio");
        return !(bool) (UnityEngine.Object) gameObject ? (SceneChangeAudio) null : (SceneChangeAudio) gameObject.GetComponent(typeof (SceneChangeAudio));
    }

    /// <summary>
    /// Start depends on Initialize having run in Awake, because it uses roboticVoice,
    /// gameDataManager and gameDataSerializable.
    /// </summary>
    public virtual void Start()
    {
        if (this.AccessDeniedSound == (AudioClip) null)
            this.AccessDeniedSound = this.roboticVoice.GetAudioClip("AccessDenied");
        this.unableToVerifyIdentification = this.roboticVoice.GetAudioClip("UnableToVerifyIdentification");
        if (!string.IsNullOrEmpty(this.LoadScene))
            this.loadSceneConfirmationAudio = this.roboticVoice.GetAudioClip("PleaseActiveAgainForDoorReleasePressureLock");
        // Non-scene doors must have PowerStartupAudio because OpenDoors calls PlayAudio on it
        // without a check when the player is not inside the inclusive areas.
        if (string.IsNullOrEmpty(this.LoadScene) && (UnityEngine.Object) this.PowerStartupAudio == (UnityEngine.Object) null)
            throw new UnityException("Missing PowerStartupAudio sound!");
        // The broken-door setup must come paired: doors without a stop PDK would flicker forever
        // in CloseDoors, so both mismatches throw. An empty array with a stop PDK passes, and
        // CloseDoors then skips the flicker loop.
        if (string.IsNullOrEmpty(this.OnOpenRandomBrokenStopPDK) && this.OnOpenRandomBrokenDoors != null && this.OnOpenRandomBrokenDoors.Length > 0)
            throw new UnityException("OnOpenRandomBrokenDoors and OnOpenRandomBrokenStopPDK is not configured correctly");
        if (!string.IsNullOrEmpty(this.OnOpenRandomBrokenStopPDK) && this.OnOpenRandomBrokenDoors == null)
            throw new UnityException("OnOpenRandomBrokenDoors and OnOpenRandomBrokenStopPDK is not configured correctly");
        this.PrepForDoorHandles();
        // The saved "_started_open" key makes this a one-time action, so StartOpen never reopens a
        // door the player closed in an earlier session.
        if (this.StartOpen && !this.gameDataManager.HasPlayerDataValue(this.gameDataSerializable.GUID + "_started_open"))
        {
            foreach (CullingDoor cullingDoor in this.CullingDoors)
                cullingDoor.StartOpenDoor();
            this.gameDataManager.SetPlayerData(this.gameDataSerializable.GUID + "_started_open", true);
        }
        this.activatedOnPDK = this.gameDataManager.GetData(this.gameDataManager.GetGUID(this._transform.gameObject) + "_ActivatedOnPDK", false);
        // The portal starts closed, is opened at the start of OpenDoors and closed again at the
        // end of CloseDoors.
        if ((bool) (UnityEngine.Object) this.DoorwayOcclusionPortal)
            this.DoorwayOcclusionPortal.open = false;
    }

    /// <summary>
    /// Each frame this polls the activation PDK on a throttle, refreshes the warning light on a
    /// 0.512-second beat, and, on doors with side clamps, polls the unlock PDK and slides the
    /// clamps.
    /// </summary>
    public virtual void Update()
    {
        // For example, with maxCounter at 1.005 the first poll happens once about a second of
        // frame time has passed; the next threshold is then a random value between 1.01 and 1.15.
        if ((double) this.counter > (double) this.maxCounter)
        {
            this.counter = 0;
            this.maxCounter = UnityEngine.Random.Range(1.01f, 1.15f);
            // The PDK activation is skipped while a door movement is running, so it is retried on
            // a later poll instead of being lost.
            if (!this.activatedOnPDK && !string.IsNullOrEmpty(this.ActivateOnPDK) && this.gameDataManager.HasPlayerDataValue(this.ActivateOnPDK) && !this.IsBusy())
            {
                this.StartCoroutine((IEnumerator) this.Activate());
                this.activatedOnPDK = true;
                this.gameDataManager.SetData(this.gameDataManager.GetGUID(this._transform.gameObject) + "_ActivatedOnPDK", this.activatedOnPDK);
            }
        }
        this.counter += Time.deltaTime;
        if (this.hasWarningLight)
        {
            // The light follows doEnableWarningLight only when this timer passes 0.512 s, so a
            // change can show up to about half a second late.
            if (this.warningLightCounter > 0.512f)
            {
                this.warningLightCounter = 0.0f;
                if (this.doEnableWarningLight)
                {
                    this.warningLightObjectLight.enabled = true;
                    this.WarningLightObject.DoRotate(true);
                    this.warningLightScanPlane.enabled = true;
                }
                else
                {
                    this.warningLightObjectLight.enabled = false;
                    this.WarningLightObject.DoRotate(false);
                    this.warningLightScanPlane.enabled = false;
                }
            }
            this.warningLightCounter += Time.deltaTime;
        }
        if (!this.hasLevelDoorSideClamps)
            return;
        this.HandleLevelDoorSideClamps(Time.deltaTime);
        if (this.levelDoorSideClampUnlocked)
        {
            // MoveTowards never overshoots, so each clamp stops exactly on its target; the clamp
            // travels 0.6 world units per second and the lock 1 unit per second.
            this.levelDoorSideClamp.position = Vector3.MoveTowards(this.levelDoorSideClamp.position, this.openLevelDoorSideClampPos, Time.deltaTime * 0.6f);
            this.levelDoorSideClampLock.position = Vector3.MoveTowards(this.levelDoorSideClampLock.position, this.openLevelDoorSideClampLockPos, Time.deltaTime);
        }
        else
        {
            this.levelDoorSideClamp.position = Vector3.MoveTowards(this.levelDoorSideClamp.position, this.closedLevelDoorSideClampPos, Time.deltaTime * 0.6f);
            this.levelDoorSideClampLock.position = Vector3.MoveTowards(this.levelDoorSideClampLock.position, this.closedLevelDoorSideClampLockPos, Time.deltaTime);
        }
    }

    /// <summary>
    /// Polls the unlock PDK every 1.24 seconds until it is found, then plays the clamp sound once
    /// at that transition; after unlocking it only keeps ticking the counter.
    /// </summary>
    public virtual void HandleLevelDoorSideClamps(float deltaTime)
    {
        if (this.sideClampCounter > 1.24f)
        {
            this.sideClampCounter = 0;
            if (!this.levelDoorSideClampUnlocked)
            {
                this.levelDoorSideClampUnlocked = this.gameDataManager.HasPlayerDataValue(this.LevelDoorSideClampUnlockPDK);
                if (this.levelDoorSideClampUnlocked)
                    this.levelDoorSideClampAudio.Play();
            }
        }
        this.sideClampCounter += deltaTime;
    }

    public virtual CullingDoor[] GetCullingDoors() => this.CullingDoors;

    /// <summary>
    /// Takes the handle sound length of the first door that has a handle, scaled by 1.25, and gives
    /// that duration to every door without a handle; a 2-second clip gives them 2.5 seconds. When
    /// no door has a handle, they get 0.
    /// </summary>
    public virtual void PrepForDoorHandles()
    {
        float num = 0.0f;
        foreach (CullingDoor cullingDoor in this.CullingDoors)
        {
            if ((UnityEngine.Object) cullingDoor.Handle != (UnityEngine.Object) null)
            {
                num = cullingDoor.HandleSound.length * 1.25f;
                break;
            }
        }
        foreach (CullingDoor cullingDoor in this.CullingDoors)
        {
            if ((UnityEngine.Object) cullingDoor.Handle == (UnityEngine.Object) null)
                cullingDoor.SetHandleSoundDuration(num);
        }
    }

    /// <summary>
    /// Refreshes only the player transform, inventory and helmet; the other player-derived
    /// references from Initialize stay pointed at the original player.
    /// </summary>
    public virtual void SetPlayer(Transform pl)
    {
        this.player = pl;
        PlayerManager component = (PlayerManager) this.player.GetComponent(typeof (PlayerManager));
        this.playerInventory = component.GetPlayerInventory();
        this.playerHelmet = component.GetPlayerHelmet();
    }

    /// <summary>
    /// Merges the audio sources of all inclusive areas, keeping one copy of a source that appears
    /// in several areas.
    /// </summary>
    public virtual List<AudioSource> GetInclusiveAudioSources()
    {
        List<AudioSource> audioSourceList = new List<AudioSource>();
        foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
        {
            foreach (AudioSource audioSource in inclusiveIndoorCullingArea.GetAudioSources())
            {
                if (!audioSourceList.Contains(audioSource))
                    audioSourceList.Add(audioSource);
            }
        }
        return audioSourceList;
    }

    public virtual List<AudioSource> GetExclusiveAudioSources()
    {
        List<AudioSource> audioSourceList = new List<AudioSource>();
        foreach (CullingArea indoorCullingArea in this.ExclusiveIndoorCullingAreas)
        {
            foreach (AudioSource audioSource in indoorCullingArea.GetAudioSources())
            {
                if (!audioSourceList.Contains(audioSource))
                    audioSourceList.Add(audioSource);
            }
        }
        return audioSourceList;
    }

    /// <summary>
    /// Unlike the two methods above, this list is not de-duplicated, and it includes every
    /// AudioSource on this object and its children after each door's own source.
    /// </summary>
    public virtual List<AudioSource> GetCullingDoorAudioSources()
    {
        List<AudioSource> audioSourceList = new List<AudioSource>();
        foreach (CullingDoor cullingDoor in this.CullingDoors)
            audioSourceList.Add(cullingDoor.GetAudioSource());
        foreach (AudioSource componentsInChild in this._transform.GetComponentsInChildren<AudioSource>())
            audioSourceList.Add(componentsInChild);
        return audioSourceList;
    }

    // since CullingDoors can be placed on either side of the door, there
    // may be more than one CullingDoorHandler in the world.
    public static CullingDoorHandler GetCurrentCullingDoorHandler()
    {
        if (CullingDoorHandler.handlers != null)
        {
            foreach (CullingDoorHandler handler in CullingDoorHandler.handlers)
            {
                if ((bool) (UnityEngine.Object) handler.GetInclusivePlayerCullingArea())
                    return handler;
            }
        }
        DebugLogging.LogWarning(Time.time + ": Player is indoors but no CullingDoorHandler found!");
        return (CullingDoorHandler) null;
    }

    /// <summary>
    /// Shows links to inclusive areas in cyan and exclusive areas in yellow, then a wire box
    /// matching this object's collider bounds; a Collider on this object is required.
    /// </summary>
    public virtual void OnDrawGizmosSelected()
    {
        if (this.InclusiveIndoorCullingAreas != null && this.InclusiveIndoorCullingAreas.Length > 0)
        {
            Gizmos.color = Color.cyan;
            foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
            {
                if ((bool) (UnityEngine.Object) inclusiveIndoorCullingArea)
                    Gizmos.DrawLine(this.transform.position, inclusiveIndoorCullingArea.EditorPosition());
            }
        }
        if (this.ExclusiveIndoorCullingAreas != null && this.ExclusiveIndoorCullingAreas.Length > 0)
        {
            Gizmos.color = Color.yellow;
            foreach (CullingArea indoorCullingArea in this.ExclusiveIndoorCullingAreas)
            {
                if ((bool) (UnityEngine.Object) indoorCullingArea)
                    Gizmos.DrawLine(this.transform.position, indoorCullingArea.EditorPosition());
            }
        }
        Collider component = (Collider) ((Component) this.transform).GetComponent(typeof (Collider));
        Gizmos.DrawWireCube(component.bounds.center, new Vector3(component.bounds.extents.x * 2f, component.bounds.extents.y * 2f, component.bounds.extents.z * 2f));
    }

    public virtual void OnDrawGizmos() => Gizmos.DrawIcon(this.transform.position, "CullingDoorHandler.png", true);

    /// <summary>
    /// Returns the first live inclusive area whose bounds contain the player. When the player is in
    /// none of them, it falls back to PlayerManager.PreviousCullingArea, but only if that area
    /// belongs to this handler's inclusive set.
    /// </summary>
    public virtual CullingArea GetInclusivePlayerCullingArea()
    {
        foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
        {
            if ((bool) (UnityEngine.Object) inclusiveIndoorCullingArea && inclusiveIndoorCullingArea.IsInBounds(this.player.position))
                return inclusiveIndoorCullingArea;
        }
        return !(bool) (UnityEngine.Object) PlayerManager.PreviousCullingArea || this.InclusiveIndoorCullingAreas == null || this.InclusiveIndoorCullingAreas.Length <= 0 || CollectionUtility.IndexOf(this.InclusiveIndoorCullingAreas, PlayerManager.PreviousCullingArea) <= -1 ? (CullingArea) null : PlayerManager.PreviousCullingArea;
    }

    /// <summary>
    /// Same lookup and fallback as the inclusive version, applied to the exclusive areas.
    /// </summary>
    public virtual CullingArea GetExclusivePlayerCullingArea()
    {
        foreach (CullingArea indoorCullingArea in this.ExclusiveIndoorCullingAreas)
        {
            if ((bool) (UnityEngine.Object) indoorCullingArea && indoorCullingArea.IsInBounds(this.player.position))
                return indoorCullingArea;
        }
        return !(bool) (UnityEngine.Object) PlayerManager.PreviousCullingArea || this.ExclusiveIndoorCullingAreas == null || this.ExclusiveIndoorCullingAreas.Length <= 0 || CollectionUtility.IndexOf(this.ExclusiveIndoorCullingAreas, PlayerManager.PreviousCullingArea) <= -1 ? (CullingArea) null : PlayerManager.PreviousCullingArea;
    }

    /// <summary>
    /// Opens the five-second confirmation window for a LoadScene door: it speaks the confirmation
    /// prompt, waits, resets the status light and closes the window; Activate checks
    /// watchingForLoadScene to tell a first press from a second.
    /// </summary>
    public virtual IEnumerator WatchForLoadScene()
    {
        this.watchingForLoadScene = true;
        this.alertAudioSource.pitch = 1f;
        this.alertAudioSource.volume = 1f;
        this.roboticVoice.PlaySpeech(this.loadSceneConfirmationAudio.name, this.alertAudioSource, true);
        yield return (object) new WaitForSeconds(5f);
        if ((bool) (UnityEngine.Object) this.doorStatusLight)
            this.doorStatusLight.SetInactive();
        this.watchingForLoadScene = false;
    }

    public virtual void HandleInvalidStatusLight()
    {
    }

    public virtual bool IsActivating() => this.isActivating;

    public virtual bool IsBusy() => this.isBusy;

    // Instead of colliding with the door, the player presses the space bar when this a door
    // is within raycast range. If there are AccessKeys set and valid, the door gets activated
    // which effectively simulates a collision with the door without the player really having
    // to touch it
    public virtual IEnumerator Activate()
    {
        // A call that arrives while an earlier run is still waiting, for example during the
        // scene-change sequence, does nothing at all.
        if (!this.isActivating)
        {
            if (!this.gameDataManager.HasPlayerDataKey(this.OnActivatePDK))
                this.gameDataManager.SetPlayerData(this.OnActivatePDK, true);
            if ((bool) (UnityEngine.Object) this.doorCullee)
                this.audioFilterManager.UpdateAudioFiltering(this.doorCullee);
            this.isActivating = true;
            // Speech is played only when the alert source is idle, so repeated presses do not
            // stack messages.
            if (this.LockDoor)
            {
                if (!this.alertAudioSource.isPlaying)
                {
                    if ((bool) (UnityEngine.Object) this.doorStatusLight)
                        this.doorStatusLight.SetInvalid();
                    this.alertAudioSource.pitch = 1f;
                    this.alertAudioSource.volume = 0.8f;
                    this.roboticVoice.PlaySpeech(this.AccessDeniedSound.name, this.alertAudioSource, true);
                }
            }
            else if (!this.isBusy)
            {
                bool valid = true;
                // Feedback for a failed check runs only when the alert source is idle: custom
                // audio if named, otherwise the access-denied speech if the check asks for it,
                // otherwise the close sound with a 2.2-second wait.
                if (this.PDKChecks != (CullingDoorHandlerPDKCheck[]) null && this.PDKChecks.Length > 0)
                {
                    foreach (CullingDoorHandlerPDKCheck pdkCheck in this.PDKChecks)
                    {
                        if (!string.IsNullOrEmpty(pdkCheck.PDKName) && !this.gameDataManager.HasPlayerDataValue(pdkCheck.PDKName))
                        {
                            Debug.Log((object) ("CullingDoorHandler: door failed PDK check for " + pdkCheck.PDKName));
                            if (!this.alertAudioSource.isPlaying)
                            {
                                if (!string.IsNullOrEmpty(pdkCheck.OptionalErrorPDK) && !this.gameDataManager.HasPlayerDataKey(pdkCheck.OptionalErrorPDK))
                                    this.gameDataManager.SetPlayerData(pdkCheck.OptionalErrorPDK, true);
                                if ((bool) (UnityEngine.Object) this.doorStatusLight)
                                    this.doorStatusLight.SetInvalid();
                                if (!string.IsNullOrEmpty(pdkCheck.OptionalAudioFileName))
                                {
                                    AudioClip eventTrackingAudibleMessage = this.roboticVoice.GetAudioClip(pdkCheck.OptionalAudioFileName);
                                    this.roboticVoice.PlaySpeech(eventTrackingAudibleMessage.name, this.alertAudioSource, true);
                                    yield return (object) new WaitForSeconds(eventTrackingAudibleMessage.length);
                                }
                                else if (pdkCheck.UseAccessDeniedMessageOnError && (bool) (UnityEngine.Object) this.AccessDeniedSound)
                                {
                                    this.roboticVoice.PlaySpeech(this.AccessDeniedSound.name, this.alertAudioSource, true);
                                    yield return (object) new WaitForSeconds(this.AccessDeniedSound.length);
                                }
                                else
                                {
                                    this.PlayCloseSound();
                                    yield return (object) new WaitForSeconds(2.2f);
                                }
                                if ((bool) (UnityEngine.Object) this.doorStatusLight)
                                    this.doorStatusLight.SetInactive();
                            }
                            valid = false;
                            break;
                        }
                    }
                }
                if (valid)
                {
                    // HasPower decides between the full powered behaviour and the reduced branch
                    // further down that only opens or closes.
                    if (this.powerConsumer.HasPower())
                    {
                        this.powerConsumer.UsePowerPerSecond();
                        // Scene doors need two activations: the first starts WatchForLoadScene,
                        // and a second within its five seconds runs the exit sequence below.
                        if (!string.IsNullOrEmpty(this.LoadScene))
                        {
                            if (!this.watchingForLoadScene)
                            {
                                if ((bool) (UnityEngine.Object) this.doorStatusLight)
                                    this.doorStatusLight.SetWaiting();
                                this.StartCoroutine((IEnumerator) this.WatchForLoadScene());
                            }
                            else
                            {
                                // Cuts off the still-playing confirmation prompt and pauses
                                // briefly before the exit sequence's sounds start.
                                if (this.alertAudioSource.isPlaying)
                                {
                                    this.alertAudioSource.Stop();
                                    yield return (object) new WaitForSeconds(0.1f);
                                }
                                if ((bool) (UnityEngine.Object) this.doorStatusLight)
                                    this.doorStatusLight.SetOpening();
                                // Both clamps move together, the bottom down and the top up; only
                                // the top is awaited, as both take the same 1.35 seconds.
                                if ((bool) (UnityEngine.Object) this.clampBottom && (bool) (UnityEngine.Object) this.clampTop)
                                {
                                    this.StartCoroutine(this.MoveDoorClamp(this.clampBottom, Vector3.up * -1f, true));
                                    yield return (object) this.StartCoroutine(this.MoveDoorClamp(this.clampTop, Vector3.up, true));
                                }
                                // The warning light stays on for the length of the exit speech
                                // plus 0.25 seconds; Update applies the flag on its own
                                // 0.512-second beat.
                                if ((bool) (UnityEngine.Object) this.WarningLightObject)
                                {
                                    this.doEnableWarningLight = true;
                                    AudioClip warningLightAudio = this.roboticVoice.GetAudioClip("ExitWarningEquipped");
                                    this.roboticVoice.PlaySpeech(warningLightAudio.name, this.alertAudioSource, true);
                                    yield return (object) new WaitForSeconds(warningLightAudio.length + 0.25f);
                                    this.doEnableWarningLight = false;
                                }
                                SceneChangeAudio doorSceneChangeAudio = this.FindDoorSceneChangeAudio();
                                if ((bool) (UnityEngine.Object) doorSceneChangeAudio)
                                    this.StartCoroutine((IEnumerator) doorSceneChangeAudio.PlaySceneChangeAudio());
                                else
                                    this.PlayOpenSound();
                                if (!string.IsNullOrEmpty(this.OnOpenPDK) && !this.gameDataManager.HasPlayerDataValue(this.OnOpenPDK))
                                    this.gameDataManager.SetPlayerData(this.OnOpenPDK, true);
                                yield return (object) new WaitForSeconds(0.5f);
                                // After a 0.1-second fade to black, each door's sound plays 0.1
                                // seconds apart, then a final 0.5 seconds passes before the level
                                // load.
                                yield return (object) this.StartCoroutine(this.visualTransition.FadeOut(0.1f, true, VisualTransitionColor.Black));
                                foreach (CullingDoor cullingDoor in this.CullingDoors)
                                {
                                    cullingDoor.PlayDoorSound();
                                    yield return (object) new WaitForSeconds(0.1f);
                                }
                                yield return (object) new WaitForSeconds(0.5f);
                                // isLoadingLevel keeps a second load from starting while
                                // DoLoadLevel is still running.
                                if (!this.isLoadingLevel)
                                    this.StartCoroutine((IEnumerator) this.DoLoadLevel());
                            }
                        }
                        else if (this.isOpen)
                        {
                            this.StartCoroutine((IEnumerator) this.CloseDoors());
                        }
                        else
                        {
                            // Access is granted by the auto-access trigger, by the player being
                            // inside an inclusive area, or by the inventory key, in that order.
                            if (this.HasAccess())
                            {
                                if (!this.LockDoor)
                                {
                                    this.playerHistory.LogPlayerEvent(PlayerEvent.OpenDoor);
                                    yield return (object) this.StartCoroutine((IEnumerator) this.OpenDoors());
                                }
                                else if (!this.alertAudioSource.isPlaying)
                                {
                                    this.alertAudioSource.pitch = 1f;
                                    this.alertAudioSource.volume = 0.8f;
                                    this.roboticVoice.PlaySpeech(this.AccessDeniedSound.name, this.alertAudioSource, true);
                                }
                            }
                            else
                            {
                                // Denial plays the open sound at pitch 0.3, then the access-denied
                                // speech after 0.5 seconds, when a denied sound exists and the
                                // alert source is idle.
                                if ((bool) (UnityEngine.Object) this.doorStatusLight)
                                    this.doorStatusLight.SetInvalid();
                                if ((bool) (UnityEngine.Object) this.AccessDeniedSound)
                                {
                                    if (!this.alertAudioSource.isPlaying)
                                    {
                                        this.PlayOpenSound(0.3f);
                                        yield return (object) new WaitForSeconds(0.5f);
                                        this.alertAudioSource.pitch = 1f;
                                        this.alertAudioSource.volume = 0.8f;
                                        this.roboticVoice.PlaySpeech(this.AccessDeniedSound.name, this.alertAudioSource, true);
                                    }
                                    yield return (object) new WaitForSeconds(1f);
                                    // Records a scene-specific flag when the active scene is named
                                    // "Hibernation" or "Lab1"; in any other scene nothing is
                                    // written.
                                    if (SceneManager.GetActiveScene().name == "Hibernation")
                                        this.gameDataManager.SetPlayerData("locked_hibernation_door", true);
                                    else if (SceneManager.GetActiveScene().name == "Lab1")
                                        this.gameDataManager.SetPlayerData("locked_laboratory_door", true);
                                }
                                else
                                    this.PlayOpenSound(0.3f);
                                if ((bool) (UnityEngine.Object) this.doorStatusLight)
                                    this.doorStatusLight.SetInactive();
                            }
                        }
                    }
                    else if (this.HasAccess() && !this.LockDoor)
                    {
                        if (this.isOpen)
                            this.StartCoroutine((IEnumerator) this.CloseDoors());
                        else
                            yield return (object) this.StartCoroutine((IEnumerator) this.OpenDoors());
                    }
                }
            }
        }
        this.isActivating = false;
    }

    /// <summary>
    /// The spawn point name goes into a static field before LoadLevel so the next scene can read
    /// it; the loading flag clears one frame later.
    /// </summary>
    public virtual IEnumerator DoLoadLevel()
    {
        this.isLoadingLevel = true;
        SceneManagerHelper.CustomSceneSpawnPointName = this.CustomSceneSpawnPointName;
        SceneManagerHelper sceneManagerHelper = this.playerManager.GetSceneManagerHelper();
        sceneManagerHelper.LoadLevel(this.LoadScene);
        yield return null;
        this.isLoadingLevel = false;
    }

    /// <summary>
    /// The same denial sequence as Activate's denied branch, with the speech name passed in;
    /// inActive chooses between leaving the status light inactive or invalid.
    /// </summary>
    public virtual IEnumerator _showInvalidAccessFeedback(string AccessDeniedSoundName, bool inActive)
    {
        if (!this.alertAudioSource.isPlaying)
        {
            this.PlayOpenSound(0.3f);
            yield return (object) new WaitForSeconds(0.5f);
            this.alertAudioSource.pitch = 1f;
            this.alertAudioSource.volume = 0.8f;
            this.roboticVoice.PlaySpeech(AccessDeniedSoundName, this.alertAudioSource, true);
        }
        if ((bool) (UnityEngine.Object) this.doorStatusLight)
        {
            if (inActive)
                this.doorStatusLight.SetInactive();
            else
                this.doorStatusLight.SetInvalid();
        }
        yield return (object) new WaitForSeconds(1f);
    }

    /// <summary>
    /// Re-enables the alert source if needed, since a disabled AudioSource does not play; a pitch
    /// of 0.3, used for denials, plays the open sound slower and lower.
    /// </summary>
    public virtual void PlayOpenSound(float pitch)
    {
        if (!this.alertAudioSource.enabled)
            this.alertAudioSource.enabled = true;
        this.alertAudioSource.clip = this.AlertOpenSound;
        this.alertAudioSource.pitch = pitch;
        this.alertAudioSource.volume = 1f;
        this.alertAudioSource.Play();
    }

    public virtual void PlayOpenSound() => this.PlayOpenSound(1f);

    /// <summary>
    /// Always uses pitch 1, volume 1 and the close clip, overwriting whatever the previous speech
    /// or sound set on the shared alert source.
    /// </summary>
    public virtual void PlayCloseSound()
    {
        if (!this.alertAudioSource.enabled)
            this.alertAudioSource.enabled = true;
        this.alertAudioSource.clip = this.AlertCloseSound;
        this.alertAudioSource.volume = 1f;
        this.alertAudioSource.pitch = 1f;
        this.alertAudioSource.Play();
    }

    /// <summary>
    /// Returns the inclusive area with the most cullees, with ties keeping the earlier one; an
    /// empty array throws an IndexOutOfRangeException on the first line.
    /// </summary>
    public virtual CullingArea GetFilledInclusiveCullingArea()
    {
        CullingArea cullingArea = this.InclusiveIndoorCullingAreas[0];
        foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
        {
            if (inclusiveIndoorCullingArea.GetCulleeCount() > cullingArea.GetCulleeCount())
                cullingArea = inclusiveIndoorCullingArea;
        }
        return cullingArea;
    }

    /// <summary>
    /// Like the inclusive version, but entries after the first are skipped when destroyed; the
    /// first entry is still used as the starting candidate without a check.
    /// </summary>
    public virtual CullingArea GetFilledExclusiveCullingArea()
    {
        CullingArea cullingArea = this.ExclusiveIndoorCullingAreas[0];
        foreach (CullingArea indoorCullingArea in this.ExclusiveIndoorCullingAreas)
        {
            if ((bool) (UnityEngine.Object) indoorCullingArea && indoorCullingArea.GetCulleeCount() > cullingArea.GetCulleeCount())
                cullingArea = indoorCullingArea;
        }
        return cullingArea;
    }

    /// <summary>
    /// Shows the inclusive areas, hides the exclusive ones, then lights the inclusive areas in a
    /// staggered sequence through TurnLightsOn.
    /// </summary>
    public virtual void EnableInclusiveCullingAreas()
    {
        foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
            inclusiveIndoorCullingArea.SetCullingAreaState(CullingAreaState.Show);
        foreach (CullingArea indoorCullingArea in this.ExclusiveIndoorCullingAreas)
            indoorCullingArea.SetCullingAreaState(CullingAreaState.Hide);
        this.StartCoroutine(this.TurnLightsOn(this.InclusiveIndoorCullingAreas));
    }

    public virtual void EnableExclusiveCullingAreas()
    {
        foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
            inclusiveIndoorCullingArea.SetCullingAreaState(CullingAreaState.Hide);
        foreach (CullingArea indoorCullingArea in this.ExclusiveIndoorCullingAreas)
            indoorCullingArea.SetCullingAreaState(CullingAreaState.Show);
        this.StartCoroutine(this.TurnLightsOn(this.ExclusiveIndoorCullingAreas));
    }

    /// <summary>
    /// Compares by reference through UnityEngine.Object's equality, so only the exact area
    /// instances in the inclusive array match.
    /// </summary>
    public virtual bool IsInclusiveCullingArea(CullingArea ca)
    {
        foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
        {
            if (ca == inclusiveIndoorCullingArea)
                return true;
        }
        return false;
    }

    public virtual AudioSource GetAlertAudioSource() => this.alertAudioSource;

    /// <summary>
    /// The lookup result is not used here; the call exists for the culling manager's own handling
    /// of each test position.
    /// </summary>
    public virtual void HandleTestCullees()
    {
        if (this.TestCulleePositions == null || this.TestCulleePositions.Length <= 0)
            return;
        foreach (Cullee testCulleePosition in this.TestCulleePositions)
            this.cullingManager.FindInCullingArea(testCulleePosition.GetTransform().position);
    }

    /// <summary>
    /// After a 0.01-second delay, in the order the culling manager returns relative to this
    /// transform, all matching shadow-checked lights and seam lights in each area are switched off
    /// within a single frame.
    /// </summary>
    public virtual IEnumerator TurnLightsOff(CullingArea[] cullingAreas)
    {
        yield return (object) new WaitForSeconds(0.01f);
        string[] lightNames = new string[4]
        {
            "OldLabLight1",
            "OldLabLight2",
            "OldLabLight3",
            "Floodlight1"
        };
        int offLightCount = 0;
        foreach (CullingArea sortedCullingAreasByDistance in CullingManager.GetSortedCullingAreasByDistance(cullingAreas, this._transform))
        {
            foreach (string str in lightNames)
            {
                foreach (ShadowRenderCheck shadowRenderCheck in sortedCullingAreasByDistance.GetShadowRenderChecks(str))
                {
                    if ((bool) (UnityEngine.Object) shadowRenderCheck)
                    {
                        shadowRenderCheck.TurnOff();
                        ++offLightCount;
                    }
                }
            }
            foreach (ExtSeamLight extSeamLight in sortedCullingAreasByDistance.GetExtSeamLights())
            {
                extSeamLight.TurnOff();
                ++offLightCount;
            }
        }
    }

    /// <summary>
    /// After 0.7 seconds, each area in the manager's order turns on its seam lights and its named
    /// lights. About 40% of the named lights (Random.value &gt; 0.6) flicker for 0.6–0.9 seconds
    /// instead of switching on directly. Each area waits 0.15–0.25 seconds before the next, so four
    /// areas finish lighting at roughly 0.7 + 3 × 0.2 = 1.3 seconds.
    /// </summary>
    public virtual IEnumerator TurnLightsOn(CullingArea[] cullingAreas)
    {
        CullingArea[] sortedCullingAreasByDistance = CullingManager.GetSortedCullingAreasByDistance(cullingAreas, this._transform);
        string[] lightNames = new string[4]
        {
            "OldLabLight1",
            "OldLabLight2",
            "OldLabLight3",
            "Floodlight1"
        };
        yield return (object) new WaitForSeconds(0.7f);
        foreach (CullingArea cullingArea in sortedCullingAreasByDistance)
        {
            foreach (ExtSeamLight extSeamLight in cullingArea.GetExtSeamLights())
                extSeamLight.TurnOn();
            foreach (string str in lightNames)
            {
                foreach (ShadowRenderCheck shadowRenderCheck in cullingArea.GetShadowRenderChecks(str))
                {
                    if ((bool) (UnityEngine.Object) shadowRenderCheck)
                    {
                        if (UnityEngine.Random.value > 0.6f)
                            this.StartCoroutine(shadowRenderCheck.StartFlicker(UnityEngine.Random.Range(0.6f, 0.9f)));
                        else
                            shadowRenderCheck.TurnOn();
                    }
                }
            }
            yield return (object) new WaitForSeconds(UnityEngine.Random.Range(0.15f, 0.25f));
        }
    }

    /// <summary>
    /// True when both the inclusive and exclusive arrays are non-empty; OpenDoors refuses to open
    /// when this holds and the player is in neither set.
    /// </summary>
    public virtual bool IsSingleCullingAreaSetup()
    {
        return this.InclusiveIndoorCullingAreas != null && this.InclusiveIndoorCullingAreas.Length > 0 && this.ExclusiveIndoorCullingAreas != null && this.ExclusiveIndoorCullingAreas.Length > 0;
    }

    public virtual void SetPlayDoorErrorMessages(bool i) => this.playDoorErrorMessages = i;

    /// <summary>
    /// Lights the side the player is not on, sends the start events, slides the clamps, shows
    /// culling areas, waits for the power-startup clip, opens every door in parallel and polls
    /// until all are idle. It then marks the door open and schedules AutoCloseDoor.
    /// </summary>
    public virtual IEnumerator OpenDoors()
    {
        this.isBusy = true;
        if ((bool) (UnityEngine.Object) this.DoorwayOcclusionPortal)
            this.DoorwayOcclusionPortal.open = true;
        CullingArea ica = this.GetInclusivePlayerCullingArea();
        CullingArea eca = this.GetExclusivePlayerCullingArea();
        // A player inside the inclusive areas looks toward the exclusive side, and the reverse;
        // when the player is in neither set, OpenDoors shows no lights in this step.
        if ((bool) (UnityEngine.Object) ica)
            this.StartCoroutine(this.TurnLightsOn(this.ExclusiveIndoorCullingAreas));
        else if ((bool) (UnityEngine.Object) eca)
            this.StartCoroutine(this.TurnLightsOn(this.InclusiveIndoorCullingAreas));
        else if (this.IsSingleCullingAreaSetup())
        {
            if (this.playDoorErrorMessages)
            {
                this.alertAudioSource.pitch = 1f;
                this.alertAudioSource.volume = 0.8f;
                this.roboticVoice.PlaySpeech(this.unableToVerifyIdentification.name, this.alertAudioSource, true);
                this.playDoorErrorMessages = false;
            }
            // Aborting here clears isBusy so a later activation can try again once the player is
            // inside one of the areas.
            this.isBusy = false;
            yield break;
        }
        foreach (CullingDoorEvent cullingDoorEvent in this.cullingDoorEvents)
            cullingDoorEvent.HandleDoorOpenStart();
        this.HandleTestCullees();
        this.doorState = DoorState.Opening;
        this.playerHelmet.ForceIndoorLevelDetection();
        if ((bool) (UnityEngine.Object) this.doorStatusLight)
            this.doorStatusLight.SetOpening();
        // Raising this flag makes any AutoCloseDoor still waiting from an earlier opening give up
        // instead of closing the doors again.
        this.stopAutoCloseDoor = true;
        this.PlayOpenSound();
        yield return (object) new WaitForSeconds(0.25f);
        if ((bool) (UnityEngine.Object) this.clampBottom && (bool) (UnityEngine.Object) this.clampTop)
        {
            this.StartCoroutine(this.MoveDoorClamp(this.clampBottom, Vector3.up * -1f, true));
            yield return (object) this.StartCoroutine(this.MoveDoorClamp(this.clampTop, Vector3.up, true));
        }
        this.playerVocalAudio.PlayVocalAudioType(this.OnOpenPlayerVocal);
        this.playerHelmet.HandleCurrentCullingDoorHandlerEvent(this);
        // A player inside sees the inclusive areas not marked Indoors revealed; otherwise the
        // power-startup sound plays and the Indoors inclusive areas are revealed.
        if ((bool) (UnityEngine.Object) ica)
        {
            if (this.InclusiveIndoorCullingAreas != null && this.InclusiveIndoorCullingAreas.Length > 0)
            {
                foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
                {
                    if (!inclusiveIndoorCullingArea.Indoors)
                        inclusiveIndoorCullingArea.SetCullingAreaState(CullingAreaState.Show);
                }
            }
        }
        else
        {
            this.PowerStartupAudio.PlayAudio();
            if (this.InclusiveIndoorCullingAreas != null && this.InclusiveIndoorCullingAreas.Length > 0)
            {
                foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
                {
                    if (inclusiveIndoorCullingArea.Indoors)
                        inclusiveIndoorCullingArea.SetCullingAreaState(CullingAreaState.Show);
                }
            }
        }
        // The doors do not move until the power-startup clip has finished; without a
        // PowerStartupAudio this wait is skipped.
        if ((bool) (UnityEngine.Object) this.PowerStartupAudio)
            yield return (object) this.StartCoroutine((IEnumerator) AudioManager.WaitUntilPlayed(this.PowerStartupAudio.GetPowerStartupAudio()));
        // Exclusive areas are shown only for a player coming from the inclusive side, after the
        // power-up wait.
        if ((bool) (UnityEngine.Object) ica && this.ExclusiveIndoorCullingAreas != null && this.ExclusiveIndoorCullingAreas.Length > 0)
        {
            foreach (CullingArea indoorCullingArea in this.ExclusiveIndoorCullingAreas)
                indoorCullingArea.SetCullingAreaState(CullingAreaState.Show);
        }
        foreach (CullingDoor cullingDoor in this.CullingDoors)
        {
            this.StartCoroutine((IEnumerator) cullingDoor.OpenDoor());
        }
        this.audioFilterManager.HandleAudioFiltering(this);
        // Polled every 0.1 seconds, so the finish events can fire up to about 0.1 seconds after
        // the last door stops.
        while (this.AreDoorsBusy())
            yield return (object) new WaitForSeconds(0.1f);
        foreach (CullingDoorEvent cullingDoorEvent in this.cullingDoorEvents)
            cullingDoorEvent.HandleDoorOpenFinish();
        this.isBusy = false;
        this.isOpen = true;
        this.doorState = DoorState.Open;
        this.stopAutoCloseDoor = false;
        if (!string.IsNullOrEmpty(this.OnOpenPDK) && !this.gameDataManager.HasPlayerDataValue(this.OnOpenPDK))
            this.gameDataManager.SetPlayerData(this.OnOpenPDK, true);
        this.playerHelmet.ForceIndoorLevelDetection();
        // Started after stopAutoCloseDoor is cleared, so this new auto-close is not cancelled by
        // the flag this same opening raised.
        this.StartCoroutine((IEnumerator) this.AutoCloseDoor());
    }

    /// <summary>
    /// Moves the clamp by dir from wherever it is now over 1.35 seconds, so opening and closing
    /// must use opposite directions to return it home. Dust starts only for opening moves, but is
    /// stopped after any move that finds it playing.
    /// </summary>
    public virtual IEnumerator MoveDoorClamp(Transform clamp, Vector3 dir, bool onOpen)
    {
        if (onOpen && (bool) (UnityEngine.Object) this.doorDustParticleSystem && !this.doorDustParticleSystem.isPlaying)
        {
            this.doorDustParticleSystem.enableEmission = true;
            this.doorDustParticleSystem.Play();
        }
        if ((bool) (UnityEngine.Object) this.doorClampAudioSource)
            this.doorClampAudioSource.Play();
        float duration = 1.35f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0.0f;
        Vector3 start = clamp.position;
        Vector3 dest = clamp.position + dir;
        while ((double) timeDiff < (double) duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // This is an approximation of the smoothDamp function
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            clamp.position = Vector3.Lerp(start, dest, amount);
            yield return (object) null;
        }
        if ((bool) (UnityEngine.Object) this.doorDustParticleSystem && this.doorDustParticleSystem.isPlaying)
        {
            this.doorDustParticleSystem.enableEmission = false;
            this.doorDustParticleSystem.Stop();
        }
    }

    public virtual bool IsOpen() => this.isOpen;

    public virtual bool AreDoorsBusy()
    {
        foreach (CullingDoor cullingDoor in this.CullingDoors)
        {
            if (cullingDoor.IsBusy())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps the list free of duplicates; the next close from outside the inclusive areas honours
    /// each entry once and then clears the list.
    /// </summary>
    public virtual void AddIgnoreEnableOnSpawnCullingAreas(CullingArea ca)
    {
        if (this.ignoreEnableOnSpawnCullingAreas.Contains(ca))
            return;
        this.ignoreEnableOnSpawnCullingAreas.Add(ca);
    }

    /// <summary>
    /// Convenience overload that closes with door movement enabled.
    /// </summary>
    public virtual IEnumerator CloseDoors()
    {
        yield return (object) this.StartCoroutine((IEnumerator) this.CloseDoors(true));
    }

    /// <summary>
    /// Holds isBusy for the whole run: an optional broken-door loop, the trigger and hold-open
    /// waits, the door close and clamp moves, then hiding culling areas and lights by where the
    /// player stands. It finishes by resetting the state flags and refreshing audio filtering,
    /// helmet and UI.
    /// </summary>
    public virtual IEnumerator CloseDoors(bool moveDoors)
    {
        this.isBusy = true;
        // we simulate the door garbage to go on indefinitely as it's open until the surface is smashed open
        if (!string.IsNullOrEmpty(this.OnOpenRandomBrokenStopPDK) && this.OnOpenRandomBrokenDoors != null && this.OnOpenRandomBrokenDoors.Length > 0)
        {
            // Each pass toggles every broken door with 0.01–0.25 seconds between them, then pauses
            // 1.5–2.6 seconds, repeating until the stop PDK has a value; the whole close waits
            // here until then.
            while (!this.gameDataManager.HasPlayerDataValue(this.OnOpenRandomBrokenStopPDK))
            {
                foreach (CullingDoor brokenDoor in this.OnOpenRandomBrokenDoors)
                {
                    if (brokenDoor.IsOpen())
                        this.StartCoroutine((IEnumerator) brokenDoor.CloseDoor());
                    else
                        this.StartCoroutine((IEnumerator) brokenDoor.OpenDoor());
                    yield return (object) new WaitForSeconds(UnityEngine.Random.Range(0.01f, 0.25f));
                }
                yield return (object) new WaitForSeconds(UnityEngine.Random.Range(1.5f, 2.6f));
            }
            // randomly closed and watching for user cancel to open doors.
            // The randomly open and closed doors are open at this point, so they need
            // to be closed except the last door which acts as the launching door to close the rest of them
            yield return (object) new WaitForSeconds(1.5f);
            // The other open broken doors close in parallel while the last one is awaited, so the
            // close continues once that door is shut.
            CullingDoor lastBrokenDoor = this.OnOpenRandomBrokenDoors[this.OnOpenRandomBrokenDoors.Length - 1];
            foreach (CullingDoor brokenDoor in this.OnOpenRandomBrokenDoors)
            {
                if ((UnityEngine.Object) brokenDoor != (UnityEngine.Object) lastBrokenDoor && brokenDoor.IsOpen())
                    this.StartCoroutine((IEnumerator) brokenDoor.CloseDoor());
            }
            if (lastBrokenDoor.IsOpen())
                yield return (object) this.StartCoroutine((IEnumerator) lastBrokenDoor.CloseDoor());
        }
        foreach (CullingDoorEvent cullingDoorEvent in this.cullingDoorEvents)
            cullingDoorEvent.HandleDoorCloseStart();
        this.doorState = DoorState.Closing;
        if ((bool) (UnityEngine.Object) this.doorStatusLight)
            this.doorStatusLight.SetClosing();
        // A player or object still inside the trigger volume delays the close, checked once per
        // second, before the hold-open time starts.
        while (this.triggerCounter > 0)
            yield return (object) new WaitForSeconds(1f);
        if ((double) this.HoldOpenDuration > 0.0)
            yield return (object) new WaitForSeconds(this.HoldOpenDuration);
        // With moveDoors false the doors are not animated, but the clamp, culling and state steps
        // below still run.
        if (moveDoors)
        {
            // Only the last door is awaited; the others close in parallel. An empty CullingDoors
            // array would throw here.
            CullingDoor lastDoor = this.CullingDoors[this.CullingDoors.Length - 1];
            foreach (CullingDoor cullingDoor in this.CullingDoors)
            {
                if ((UnityEngine.Object) cullingDoor != (UnityEngine.Object) lastDoor)
                    this.StartCoroutine((IEnumerator) cullingDoor.CloseDoor());
            }
            yield return (object) this.StartCoroutine((IEnumerator) lastDoor.CloseDoor());
        }
        // The player's side is sampled after the last door has closed, before the remaining doors
        // and the clamps finish moving.
        CullingArea ica = this.GetInclusivePlayerCullingArea();
        CullingArea exca = this.GetExclusivePlayerCullingArea();
        while (this.AreDoorsBusy())
            yield return (object) new WaitForSeconds(0.1f);
        if ((bool) (UnityEngine.Object) this.clampBottom && (bool) (UnityEngine.Object) this.clampTop)
        {
            this.StartCoroutine(this.MoveDoorClamp(this.clampBottom, Vector3.up, false));
            yield return (object) this.StartCoroutine(this.MoveDoorClamp(this.clampTop, Vector3.up * -1f, false));
        }
        // A player inside hides the inclusive areas not marked Indoors and their lights, and hides
        // the exclusive side unless the player stands within any exclusive area's bounds.
        if ((bool) (UnityEngine.Object) ica)
        {
            if (this.InclusiveIndoorCullingAreas != null && this.InclusiveIndoorCullingAreas.Length > 0)
            {
                List<CullingArea> inclusiveOff = new List<CullingArea>();
                foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
                {
                    if (!inclusiveIndoorCullingArea.Indoors)
                    {
                        inclusiveIndoorCullingArea.SetCullingAreaState(CullingAreaState.Hide);
                        inclusiveOff.Add(inclusiveIndoorCullingArea);
                    }
                }
                if (inclusiveOff.Count > 0)
                    this.StartCoroutine(this.TurnLightsOff(inclusiveOff.ToArray()));
            }
            if (this.ExclusiveIndoorCullingAreas != null && this.ExclusiveIndoorCullingAreas.Length > 0)
            {
                bool inExclusiveArea = false;
                foreach (CullingArea indoorCullingArea in this.ExclusiveIndoorCullingAreas)
                {
                    if (indoorCullingArea.IsInBounds(this.player.position))
                    {
                        inExclusiveArea = true;
                        break;
                    }
                }
                if (!inExclusiveArea)
                {
                    foreach (CullingArea indoorCullingArea in this.ExclusiveIndoorCullingAreas)
                        indoorCullingArea.SetCullingAreaState(CullingAreaState.Hide);
                    this.StartCoroutine(this.TurnLightsOff(this.ExclusiveIndoorCullingAreas));
                }
            }
        }
        else
        {
            // A player outside hides the Indoors inclusive areas, except those placed in the
            // ignore list, and the list is then cleared.
            if (this.InclusiveIndoorCullingAreas != null && this.InclusiveIndoorCullingAreas.Length > 0)
            {
                List<CullingArea> inclusiveOff = new List<CullingArea>();
                foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
                {
                    if (inclusiveIndoorCullingArea.Indoors && !this.ignoreEnableOnSpawnCullingAreas.Contains(inclusiveIndoorCullingArea))
                    {
                        inclusiveIndoorCullingArea.SetCullingAreaState(CullingAreaState.Hide);
                        inclusiveOff.Add(inclusiveIndoorCullingArea);
                    }
                }
                if (inclusiveOff.Count > 0)
                    this.StartCoroutine(this.TurnLightsOff(inclusiveOff.ToArray()));
            }
            this.ignoreEnableOnSpawnCullingAreas.Clear();
        }
        if ((bool) (UnityEngine.Object) this.doorStatusLight)
            this.doorStatusLight.SetInactive();
        this.HandleTestCullees();
        foreach (CullingDoorEvent cullingDoorEvent in this.cullingDoorEvents)
            cullingDoorEvent.HandleDoorCloseFinish();
        this.isBusy = false;
        this.isOpen = false;
        this.doorState = DoorState.Closed;
        this.audioFilterManager.HandleAudioFiltering(this);
        this.playerHelmet.HandleCurrentCullingDoorHandlerEvent(this);
        // Brings the player UI back into view when the current display-key option belongs to this
        // handler and the UI reports hiding, item-slot actions and visibility all at once.
        if (this.playerManager.GetDisplayKeyOption() != null && (UnityEngine.Object) this.playerManager.GetDisplayKeyOption().GetCullingDoorHandler() == (UnityEngine.Object) this && this.playerUI.IsHiding() && this.playerUI.HasItemSlotActions() && this.playerUI.IsVisible())
            this.playerUI.ShowInView();
        this.playerHelmet.ForceIndoorLevelDetection();
        if ((bool) (UnityEngine.Object) this.DoorwayOcclusionPortal)
            this.DoorwayOcclusionPortal.open = false;
    }

    /// <summary>
    /// A pure bounds test with no fallback to the previous culling area, unlike
    /// GetInclusivePlayerCullingArea, so a player between areas counts as outside here.
    /// </summary>
    public virtual bool IsPlayerInInclusiveIndoors()
    {
        foreach (CullingArea inclusiveIndoorCullingArea in this.InclusiveIndoorCullingAreas)
        {
            if (inclusiveIndoorCullingArea.IsInBounds(this.player.position))
                return true;
        }
        return false;
    }

    /// <summary>
    /// The auto-access trigger and being inside the inclusive areas each grant access before any
    /// inventory check. With a required item key, the answer is whether the inventory holds a
    /// similar item; with none, access is granted.
    /// </summary>
    public virtual bool HasAccess()
    {
        if ((bool) (UnityEngine.Object) this.DoorTriggerAutoAccess && this.DoorTriggerAutoAccess.bounds.Contains(this.player.position))
            return true;
        if (this.IsPlayerInInclusiveIndoors())
            return true;
        if (!string.IsNullOrEmpty(this.RequiredInventoryItemKey))
            return this.playerInventory.HasSimilarItem(this.RequiredInventoryItemKey);
        if (!this.requiresInventoryItemKey)
            return true;
        foreach (string checkString in this.AccessKey)
        {
            if (this.playerInventory.HasSimilarItem(checkString))
                return true;
        }
        return false;
    }

    /// <summary>
    /// The player always counts. Colliders belonging to any of this handler's doors are ignored so
    /// moving panels do not hold the door open. Any other collider counts only when it has a
    /// Rigidbody with gravity enabled.
    /// </summary>
    public virtual bool IsValidTrigger(Collider col)
    {
        if (col.CompareTag("Player"))
            return true;
        if (this.CullingDoors != null && this.CullingDoors.Length > 0)
        {
            // ignore culling door collisions
            for (int index = 0; index < this.CullingDoors.Length; ++index)
            {
                CullingDoor cullingDoor = this.CullingDoors[index];
                if (CollectionUtility.IndexOf(cullingDoor.GetColliders(), col) != -1)
                    return false;
            }
        }
        // also this might be a powerup item that is space-bar tossed at the door
        // so it's okay to include it for gravity enabled items
        Rigidbody component = (Rigidbody) col.GetComponent(typeof (Rigidbody));
        return (bool) (UnityEngine.Object) component && component.useGravity;
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (!this.IsValidTrigger(col))
            return;
        // Only colliders that pass IsValidTrigger are counted, so the matching exit decrement
        // applies the same test.
        ++this.triggerCounter;
    }

    public virtual void OnTriggerExit(Collider col)
    {
        if (!this.IsValidTrigger(col))
            return;
        --this.triggerCounter;
    }

    /// <summary>
    /// Closes an open, idle door once the trigger volume is empty, roughly 2–3 seconds later: up to
    /// a second of polling, 1.5 seconds, the close sound, then 0.5 seconds before CloseDoors. A
    /// raised stopAutoCloseDoor at any checkpoint ends it early and resets the flag.
    /// </summary>
    public virtual IEnumerator AutoCloseDoor()
    {
        if (this.isOpen && !this.isBusy)
        {
            while (this.triggerCounter > 0)
            {
                if (this.stopAutoCloseDoor)
                {
                    this.stopAutoCloseDoor = false;
                    yield break;
                }
                yield return (object) new WaitForSeconds(1f);
            }
            if (!this.isBusy)
            {
                // Claiming isBusy here keeps Activate and the PDK poll from starting another
                // movement during the 2-second warning before CloseDoors takes over.
                this.isBusy = true;
                if (this.stopAutoCloseDoor)
                {
                    this.stopAutoCloseDoor = false;
                    yield break;
                }
                yield return (object) new WaitForSeconds(1.5f);
                if (this.stopAutoCloseDoor)
                {
                    this.stopAutoCloseDoor = false;
                    yield break;
                }
                this.PlayCloseSound();
                yield return (object) new WaitForSeconds(0.5f);
                if (this.stopAutoCloseDoor)
                {
                    this.stopAutoCloseDoor = false;
                    yield break;
                }
                this.StartCoroutine((IEnumerator) this.CloseDoors());
            }
        }
    }
}
