/*
 * Sets up an enemy creature that moves on a navigation mesh and tracks the player. Awake caches
 * its own components and child transforms, finds the player and its camera, builds raycast layer
 * masks, randomizes nav agent settings, creates five audio sources, and collects food sources,
 * rigidbodies, patrol positions and high grounds. Start then registers the health listener and nav
 * destination and restores saved killed or killing state; a dead critter gets its death handling
 * and stops there. A living one waits a random delay with its agent off, restores high-ground
 * state and registers with the player manager. GetApproximateAttackDistanceState reports the
 * stored attack state, letting the turret raise it.
 */
#pragma warning disable 109
using System.Collections.Generic;
using System;

[System.Serializable]
public partial class EnemyCritterOnNavMesh : UnityEngine.MonoBehaviour
{
    [UnityEngine.TooltipAttribute("The field of view for this critter as far as detecting the target")]
    public float FieldOfViewAngle = 160f;
    [UnityEngine.TooltipAttribute("If player within this distance, start patroling")]
    public float IdlePatrolDistance = 200f;
    [UnityEngine.TooltipAttribute("How far forward does the target have to be before the critter sees them")]
    public float SightDistance = 80f;
    [UnityEngine.TooltipAttribute("How close does the target have to be before the critter hears them")]
    public float HearingDistance = 80f;
    [UnityEngine.TooltipAttribute("How far forward does the target have to be before the critter sees them")]
    public float BeWaryDistance = 60f;
    [UnityEngine.TooltipAttribute("How far forward does the target have to be before the critter sees them")]
    public float StalkDistance = 40f;
    [UnityEngine.TooltipAttribute("How far forward does the target have to be before the critter sees them")]
    public float MoveToAttackDistance = 30f;
    [UnityEngine.TooltipAttribute("Get aggressive if the player gets this close while undetected")]
    public float GetAggressiveDistance = 6f;
    [UnityEngine.TooltipAttribute("When it dies, add a little force to it")]
    public UnityEngine.Vector3 DeathForce = UnityEngine.Vector3.up;
    [UnityEngine.TooltipAttribute("When it dies, add a little torque to it")]
    public UnityEngine.Vector3 DeathTorque = UnityEngine.Vector3.right;
    public float DeathAngularDrag = 20f;
	public UnityEngine.GameObject DeadGO;
    public bool UpdateToDeadMeshCollider = true;
    [UnityEngine.TooltipAttribute("Replace the original mesh with a death mesh.  If not set, no replacement takes place.")]
    public UnityEngine.Mesh DeadMesh;
    [UnityEngine.TooltipAttribute("Disable original mesh, enabling this mesh to remain. Overrides DeadMesh")]
    public UnityEngine.Transform DeadMeshTransform;
    [UnityEngine.TooltipAttribute("Dead GO, if set, destroyed once player dist is greater than")]
    public float DestroyDeadDist = 30f;
    [UnityEngine.TooltipAttribute("Sound to play on Death, played by Body Audio")]
    public UnityEngine.AudioClip DeathSound;
    [UnityEngine.TooltipAttribute("NavAgent use to control movement")]
	public UnityEngine.AI.NavMeshAgent navAgent;
	public UnityEngine.Transform navAgentTransform;

    public bool UseFourTerrainNormalRaycasts = true;
    public bool IsWinged;
    public float VerticalChangeSpeed = 10f;
    public float VerticalChangeDistance = 5f;
    [UnityEngine.TooltipAttribute("Overrides VerticalChangeSpeed/Distance")]
	public UnityEngine.AnimationCurve VerticalChangeCurve;
	public bool IsDroid;
	public bool IsSkyDroid;
    /// <summary>
    /// ATTACK BEHAVIOURS
    /// </summary>
    public bool DoFlyingAttack;
    [UnityEngine.TooltipAttribute("Duration of the Flight attack.")]
    public float FlyingAttackDuration = 2f;
    [UnityEngine.TooltipAttribute("How far back from the Player to target")]
    public float FlyingAttackTargetVariance = 5f;
    public float CurveAttackVariance = 2f;
    public float FlyingCurveAttackStoppingDistance = 2f;
    public float FlyingAttackNavAgentSpeed = 8f;
    public int MaxConsectutiveFlyingAttacks = 3;
    public float JumpLandingSpeed = 0.75f;
    /// <summary>
    /// Static, so one value is shared by every instance of this class; Unity does not serialize
    /// static fields in any case.
    /// </summary>
    [System.NonSerialized]
    public static float LastTimeAttackChargeCall;
    public int StandingFightCountMax = 10;
	public bool DoJumpingAttack = true;
    [UnityEngine.TooltipAttribute("The distance to the target for triggering a projectile styled jump attack")]
    public float JumpAttackDistance = 5f;
    [UnityEngine.TooltipAttribute("Duration of the Jump attack. Reset is half of value set")]
    public float JumpAttackDuration = 0.5f;
    public int MaxConsectutiveJumpAttacks = 3;
	public bool DoSpinningAttack;
    public float SpinningAttackSpeed = 30f;
    public float SpinningAttackDuration = 2f;
    public int MaxConsectutiveSpinAttacks = 3;
    public float SpinningAttackStoppingDistance = 8f;
    public float SpinningAttackNavAgentSpeed = 8f;
    public float SpinningAttackNavAgentAcceleration = 4f;
    public bool AllowFiringDuringSpinningAttack = true;
    public bool AllowHighGroundAttacks;
    public bool TargetCamera = true;
    [UnityEngine.TooltipAttribute("The azimuth of the attack hop attack curve to the target. Must be greater than 1")]
    public float HopAttackHeight = 5f;
    public bool DoDropAttack = false;
    [UnityEngine.TooltipAttribute("The distance to the target for triggering a drop attack from up above")]
    public float DropAttackDistance = 4f;
    [UnityEngine.TooltipAttribute("The distance to the target when triggering a projectile styled attack")]
    public float ProjectileAttackDistance = 10f;
    [UnityEngine.TooltipAttribute("The rate at which the combat particle system will fire")]
    public int CombatParticleSystemEmitRate = 1;
    public float CombatParticleEmitRate = 5;
    public bool OnlyDoCombatParticlesFromAnimation;
	string currentActionName;
	string currentInterruptName;
    /// <summary>
    /// END ATTACK BEHAVIOURS
    /// </summary>

    [UnityEngine.TooltipAttribute("How far to retreat from or surround the player when hurt")]
    public float RetreatDistance = 50f;
	[UnityEngine.TooltipAttribute("Check for hive critters in this radius")]
	public float CheckForCrittersRadius = 20f;
	public float MaxLastTimeHeardSomething = 2.5f;
	public float MaxLastTimeParticleAttack = 2.2f;
	public float MaxLastTimeHighGroundAttack = 2.2f;
	public float MaxLastTimeAttackChargeCall = 5f;
	public float JumpLandingSpeedMod = 2.22f;
	[UnityEngine.TooltipAttribute("Sounds for walking or flying")]
    public UnityEngine.AudioClip[] MovementSounds;
    public float MovementSoundPitch = 1f;
    public float MovementSoundVolume = 1f;
    public UnityEngine.AudioClip[] MouthSounds;
    public float MouthSoundPitch = 1.0f;
    public float MouthSoundVolume = 1.0f;
    public float MouthSoundSpatialBlend = 1.0f;
    public UnityEngine.AudioClip[] ChargeSounds;
    public float ChargeSoundPitch = 1.0f;
    public float ChargeSoundVolume = 1.0f;
    public float ChargeSoundSpatialBlend = 1.0f;
    public UnityEngine.AudioClip[] AttackMouthSounds;
    public float AttackMouthSoundPitch = 1.0f;
    public float AttackMouthSoundVolume = 1.0f;
    public UnityEngine.AudioClip[] WalkingStepSounds;
    public float WalkingStepSoundPitch = 1.0f;
    public float WalkingStepSoundVolume = 1f;
    public UnityEngine.AudioClip[] StalkingSounds;
    public UnityEngine.AudioClip[] FlappingWingSounds;
    public float FlappingWingSoundPitch = 1f;
    public float FlappingWingSoundVolume = 1f;
    public float FlappingWingSoundsPitch = 1f;
    public float FlappingWingSoundsVolume = 1f;
    public UnityEngine.ParticleSystem[] FootStepsParticleSystems;
    public UnityEngine.ParticleSystem[] BulletImpactParticleSystems;
    public UnityEngine.ParticleSystem ExplosionParticles;
    public float LookRotationSpeedModifier = 10f;
    public float LookRotationUpDotLimit = 5f;
    public float TurnSpeedModifier = 2.5f;
    /// <summary>
    /// A non-null Turret at Awake sets hasTurret, and only then does
    /// GetApproximateAttackDistanceState consult the turret.
    /// </summary>
    public MiningDroidTurret Turret;
    public UnityEngine.ParticleSystem BottomImpactDistortionSystem;
	public UnityEngine.Transform[] PlayerDamagingCollider;
    /// <summary>
    /// Awake applies this only when it is above zero, so the default of -1 leaves the animator's
    /// own speed in place.
    /// </summary>
    [UnityEngine.TooltipAttribute("If > 0 it overrides the default animator speed (ie. sky droid moves slower)")]
    public float OverrideAnimatorSpeed = -1;
    public UnityEngine.Material[] Materials;
    /// <summary>
    /// The cast of 7f to int gives 7.
    /// </summary>
    public int DoInspectTimingCount=(int) 7f;
	public string DoCombatPDK;
    public UnityEngine.Transform[] RepositionTargets;
    public float RepositionVelThresh = 1.2f;
    public float RepositionDistanceMod = 2f;
    public float HealingWhileRetreatAmount = 0.05f;
    public float MaxValidHighGroundDistance = 20f;
    public float HighGroundAttackDistance = 12;
    public float HighGroundAttackWaitCount = 8;
    public float HighGroundParabolicJumpVertexMod = 0.5f;
    public float HighGroundParabolicJumpStepT = 0.6f;
    [UnityEngine.SpaceAttribute(5f)]
    public bool DoTestPositions;
	public UnityEngine.GameObject TestPositionCube,TestPositionCubeRed;

    UnityEngine.Renderer rend;


    UnityEngine.Transform _transform;
    UnityEngine.Rigidbody _rigidbody;
    UnityEngine.Transform _armature;
    UnityEngine.Animator _animator;
    UnityEngine.Collider _collider;
    UnityEngine.Terrain _terrain;

    UnityEngine.Transform player;
    UnityEngine.Transform playerCameraTransform;
    UnityEngine.Rigidbody playerRigidbody;
    PlayerManager playerManager;
    UnityEngine.Collider playerCollider;
    PlayerAttributesFeedback playerAttributesFeedback;
    PhysicsFPSWalker physicsFPSWalker;
    UnityEngine.LayerMask playerVisibilityLayer;
    UnityEngine.LayerMask terrainLayerMask;
    UnityEngine.Transform transformToInspect;
    GameDataManager gameDataManager;
    GameDataSerializable gameDataSerializable;
    UnityEngine.SkinnedMeshRenderer meshedRenderer;
    UnityEngine.MeshFilter meshedFilter;
    Health health;
	/// <summary>
	/// Set once in Awake from Turret being assigned; later changes to Turret do not update it.
	/// </summary>
	bool hasTurret;
    List<UnityEngine.Transform> foodSources = new List<UnityEngine.Transform>();
    List<UnityEngine.Transform> highGrounds = new List<UnityEngine.Transform>();
    CombatParticleSystem combatParticleSystem;
    UnityEngine.ParticleSystem dustFog;
    UnityEngine.Transform terrainRaycasterLF;
    UnityEngine.Transform terrainRaycasterRF;
    UnityEngine.Transform terrainRaycasterRB;
    UnityEngine.Transform terrainRaycasterLB;

    /// <summary>
    /// Each counter is paired with a Max limit; the limits here are 0.05, 0.5 and 0.05.
    /// </summary>
    float senseCounter= (float) 0;
	float senseMaxCounter= (float) 0.05f;
	float combatConditionCounter= (float) 0;
	float combatConditionMaxCounter= (float) 0.5f;
	float terrainOrientationCounter= (float) 0;
	float terrainOrientationMaxCounter= (float) 0.05f;
    int jumpAttackCount;
	int flyingAttackCount;
	int spinningAttackCount;
	float lastTimeHeardSomething= (float) -1;
	float lastTimeTargetAttackHit;
	float defaultNavAgentSpeed;
	float defaultNavAgentStoppingDist;
	float defaultNavAgentAcceleration;
    float defaultVerticalChangeSpeed;

    float lastTimeWasHit;
    /// <summary>
    /// Home
    /// </summary>
    UnityEngine.Vector3 firstHomePosition;
    /// <summary>
    /// Local-space counterpart of firstHomePosition, also taken in Awake.
    /// </summary>
    UnityEngine.Vector3 startLocalPosition;
    UnityEngine.Vector3 bewaryPostPosition;
    UnityEngine.Transform lowestPoint;
    UnityEngine.Transform highestPoint;
    int waitingToAttackCounter;

	float lastTimeParticleAttack;
	float lastTimeHighGroundAttack;
    float lastCollisionTime = -1;
    /// <summary>
    /// World rotation of the Armature child as it was in Awake.
    /// </summary>
    UnityEngine.Quaternion armatureOriginalRotation;
    int retreatDestAttempts = 1;
	int standingFightCount;
	float lastMouthSound = -1;
	bool playerInProximity;
	bool canSeePlayer;
	float playerDistance;
	bool isStunned;
	bool isOffGround;
	bool onTerrain;
	bool killing;
	bool hasBeenKilled;
	UnityEngine.Vector3 angularVelocityRot;
	float defaultNavAgentOffset;
    EnemyTransitionState currentEnemyTransitionState = EnemyTransitionState.Loop;
    float currentRotVel;
    UnityEngine.Vector3 lastRetreatPos;
    bool isOnNavMesh_;
    UnityEngine.Transform closestHighGround;
    /// <summary>
    /// With no turret this returns the stored state unchanged. With a turret, Inactive leaves it
    /// alone, Targeting raises it to ShouldStalk unless it is already ShouldAttack, and Firing
    /// forces ShouldAttack. The result is written back into attackDistanceState, so the change
    /// persists after the call; for example Idle with a Targeting turret becomes ShouldStalk and
    /// stays so until other code resets it.
    /// </summary>
    public virtual AttackDistanceState GetApproximateAttackDistanceState()
    {
        if (hasTurret)
        {
            // Turret is not null-checked here; hasTurret being true relies on Turret having been
            // assigned when Awake ran.
            TurretDetectionState turretState = Turret.GetTurretDetectionState();
            switch (turretState)
            {
                case TurretDetectionState.Inactive:
                    break;
                case TurretDetectionState.Targeting:
                    // A turret that is only targeting never lowers an existing ShouldAttack back
                    // to ShouldStalk.
                    if (attackDistanceState != AttackDistanceState.ShouldAttack) attackDistanceState = AttackDistanceState.ShouldStalk;
                    break;
                case TurretDetectionState.Firing:
                    attackDistanceState = AttackDistanceState.ShouldAttack;
                    break;
            }
        }
        return attackDistanceState;
    }

    bool traversingLink;

	bool isOnHighGround;
	bool actionBusy;
	bool continueAction;
	bool attackActionBusy;
	bool interruptBusy;
	bool continueInterrupt;
	float defaultBodyPitch;
    UnityEngine.AudioSource mouthAudio;
    UnityEngine.AudioSource bodyAudio;
    UnityEngine.AudioSource attackCollisionAudio;
    UnityEngine.AudioSource walkingStepAudio;
    UnityEngine.AudioSource flappingHoodAudio;
	bool enabledPhysics;
    UnityEngine.Vector3 previousPosition = UnityEngine.Vector3.zero;
    public float curSpeed;
    bool movingOnX;
    UnityEngine.Vector3 currentVelocityDamp;
    List<UnityEngine.Rigidbody> _childenRigidBodies;
    List<UnityEngine.Quaternion> _averagedRotations;
    List<UnityEngine.Vector3> _currentValidNavDests;
    List<UnityEngine.Vector3> _averagedPosition;
    List<UnityEngine.Vector3> _idlePatrolPositions;


    UnityEngine.Vector3 currentTerrainNormal;
    /// <summary>
    /// Both set in Start from the local position; with VerticalChangeDistance 5 and a start of
    /// (0,2,0), maxY is (0,7,0) and minY is (0,1,0), since minY is always one unit below the start.
    /// </summary>
    UnityEngine.Vector3 maxY; 
    UnityEngine.Vector3 minY; 
    bool reachedTop;
    /// <summary>
    /// Starts true, so the critter is treated as beginning at its lower vertical bound.
    /// </summary>
    bool reachedBottom=true; 
    bool doHoveringVertChange = true;
    UnityEngine.GameObject _deadGoInstance;
    bool loadedHomePatrolPoints;
    UnityEngine.Quaternion targetRotation;
    /// <summary>
    /// Created with the object; Start gives it a back reference to this critter before adding it to
    /// the Health component.
    /// </summary>
    ECHealthListener ecHealthListener = new ECHealthListener();
    /// <summary>
    /// Starts at Idle and is only changed by code that writes this field, including
    /// GetApproximateAttackDistanceState.
    /// </summary>
    AttackDistanceState attackDistanceState = AttackDistanceState.Idle;
    InterruptState interruptState = InterruptState.NoInterrupt;
    [UnityEngine.TooltipAttribute("Mostly for testing AI behavior, but could also be a mechanic")]
    public EnemyCritterAttackBehaviour currentAttackBehaviour = EnemyCritterAttackBehaviour.AggressivePlayer;

    bool _flippedAttackBehaviour;
    bool _allowSpin= true;
    bool _flipSpin;
    private bool isPlayingMouthSounds;
    bool isHandlingHealthDamage;
    bool isWaitingToFinishHealthDamage;

    /// <summary>
    /// Children named LowestPoint, HighestPoint and Armature, an object tagged Player with a
    /// Neck/PlayerCamera child, and the Rigidbody, Animator and Health components must exist, or
    /// the chained GetComponent calls throw. Non-winged critters also need their TerrainRaycaster
    /// children.
    /// </summary>
    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager= GameDataManager.GetInstance();
        gameDataSerializable = _transform.GetComponent<GameDataSerializable>();
        _terrain = UnityEngine.Terrain.activeTerrain;
        if (Turret)
            hasTurret = true;
        _rigidbody = _transform.GetComponent<UnityEngine.Rigidbody>();
        // Kinematic with no gravity, so forces and gravity do not move the body; the maximum
        // angular velocity is in radians per second.
        _rigidbody.maxAngularVelocity = 7;
        _rigidbody.isKinematic = true;
        _rigidbody.useGravity = false;

        _collider = _transform.GetComponent<UnityEngine.Collider>();     
        meshedRenderer = _transform.GetComponentInChildren<UnityEngine.SkinnedMeshRenderer>();
        meshedFilter = _transform.GetComponentInChildren<UnityEngine.MeshFilter>();
        health = _transform.GetComponent<Health>();
        // The critter moves itself onto the Clues layer, which terrainLayerMask below leaves out,
        // so raycasts using that mask skip it.
        _transform.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Clues");

        firstHomePosition = _transform.position;
        startLocalPosition = _transform.localPosition;
        lowestPoint = _transform.Find("LowestPoint").GetComponent<UnityEngine.Transform>();
        highestPoint = _transform.Find("HighestPoint").GetComponent<UnityEngine.Transform>();

        _armature = _transform.Find("Armature").GetComponent<UnityEngine.Transform>();
        _animator = _transform.GetComponent<UnityEngine.Animator>();
        armatureOriginalRotation = _armature.rotation;
        if(OverrideAnimatorSpeed > 0)
		{
			_animator.speed = OverrideAnimatorSpeed;
		}

		combatParticleSystem = _transform.GetComponentInChildren<CombatParticleSystem>();
        // Bit mask of the Default, Concrete and PlayerLayer layers, built by shifting 1 by each
        // layer index.
        playerVisibilityLayer = (1 << UnityEngine.LayerMask.NameToLayer("Default")) | 
                                (1 << UnityEngine.LayerMask.NameToLayer("Concrete")) |
                                (1 << UnityEngine.LayerMask.NameToLayer("PlayerLayer"));
        // Covers every layer except Clues, which after the layer change above includes this
        // critter's own layer.
        terrainLayerMask = ~(1 << UnityEngine.LayerMask.NameToLayer("Clues")) | (1 << UnityEngine.LayerMask.NameToLayer("PlayerLayer"));

        player = UnityEngine.GameObject.FindWithTag("Player").GetComponent<UnityEngine.Transform>();
		playerCameraTransform = player.Find("Neck/PlayerCamera").GetComponent<UnityEngine.Transform>();
		playerManager = player.GetComponent<PlayerManager>();
		playerCollider = playerManager.GetPlayerCollider();
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		playerAttributesFeedback= playerManager.GetPlayerAttributesFeedback();
        // A missing DustFog child throws inside the try and is swallowed, leaving dustFog null, so
        // later users of it must allow for that.
        try
        {
            dustFog = _transform.Find("DustFog").GetComponent<UnityEngine.ParticleSystem>();
        }
        catch (Exception)
        {

        }
        

        //attack behaviour    
        currentAttackBehaviour = EnemyCritterAttackBehaviour.Passive;
        // The int overload of Random.Range excludes the upper bound, so the priority is 20 to 79.
        navAgent.avoidancePriority = UnityEngine.Random.Range(20, 80);
        navAgent.updateRotation = false;

        // Jitters the inspector stopping distance by up to 0.05 either way; the float overload
        // includes both ends.
        navAgent.stoppingDistance = UnityEngine.Random.Range(navAgent.stoppingDistance-0.05f, navAgent.stoppingDistance+0.05f);
        // The division is between ints, so (100 - priority) / 100 is 0 for every priority 20–79
        // picked above; with priority 35 it is 65 / 100 = 0, and defaultNavAgentSpeed equals
        // navAgent.speed.
        defaultNavAgentSpeed = navAgent.speed + ((100 - navAgent.avoidancePriority) / 100) * 3f;
        defaultNavAgentOffset = navAgent.baseOffset;
        // Captured after the jitter, so restoring this value keeps each critter's own randomized
        // stopping distance.
        defaultNavAgentStoppingDist = navAgent.stoppingDistance;
        defaultNavAgentAcceleration = navAgent.acceleration;
        defaultVerticalChangeSpeed = VerticalChangeSpeed;

        AudioManager audioManager = AudioManager.GetInstance();
        // In Unity a lower priority number means the source is less likely to be culled, so attack
        // collisions at 25 outrank mouth and body at 50 and walking steps at 70.
        mouthAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_mouth");
        mouthAudio.priority = 50;
        mouthAudio.minDistance = 1f;
        mouthAudio.maxDistance = 100;
        mouthAudio.spatialBlend = MouthSoundSpatialBlend;
        bodyAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_body");
        bodyAudio.priority = 50;
        bodyAudio.pitch = MovementSoundPitch;
        bodyAudio.spatialBlend = 1.0f;
        bodyAudio.volume = MovementSoundVolume;
        bodyAudio.minDistance = 1.5f;
        // The body source loops, so a clip set on it keeps playing until stopped.
        bodyAudio.loop = true;

        // Read after the pitch is set from MovementSoundPitch, so the default is that setting
        // rather than 1.
        defaultBodyPitch = bodyAudio.pitch;
        attackCollisionAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_attackcollision");
        attackCollisionAudio.priority = 25;
        attackCollisionAudio.spatialBlend = 1f;
        attackCollisionAudio.minDistance = 1.5f;
        attackCollisionAudio.volume = 1f;

        walkingStepAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_walkingaudio");
        walkingStepAudio.priority = 70;
        walkingStepAudio.pitch = WalkingStepSoundPitch;
        walkingStepAudio.volume = WalkingStepSoundVolume;
        walkingStepAudio.spatialBlend = 1f;

        // This source takes the walking-step pitch and volume settings.
        flappingHoodAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_hoodflappingaudio");
        flappingHoodAudio.priority = 50;
        flappingHoodAudio.pitch = WalkingStepSoundPitch;
        flappingHoodAudio.volume = WalkingStepSoundVolume;
        flappingHoodAudio.spatialBlend = 1f;


        // Winged critters skip the terrain raycasters, so all four stay null for them.
        if (!IsWinged)
        {
            terrainRaycasterLF = _transform.Find("TerrainRaycasterLF").GetComponent<UnityEngine.Transform>();
            terrainRaycasterRF = _transform.Find("TerrainRaycasterRF").GetComponent<UnityEngine.Transform>();
            // With this off only the two front raycasters are found and the back pair stays null.
            if (UseFourTerrainNormalRaycasts)
            {
                terrainRaycasterRB = _transform.Find("TerrainRaycasterRB").GetComponent<UnityEngine.Transform>();
                terrainRaycasterLB = _transform.Find("TerrainRaycasterLB").GetComponent<UnityEngine.Transform>();
            }
        }


        // Tagged food sources are gathered once here; objects tagged later are not added.
        foreach (UnityEngine.GameObject foodSource in UnityEngine.GameObject.FindGameObjectsWithTag("FoodSource")) {
            foodSources.Add(foodSource.transform);
        }
        _childenRigidBodies = new List<UnityEngine.Rigidbody>();
        _averagedRotations = new List<UnityEngine.Quaternion>();
        // GetComponentsInChildren also returns a component on this object itself, so the critter's
        // own Rigidbody is in this list too.
        UnityEngine.Rigidbody[] childenRigidBodies = _transform.GetComponentsInChildren<UnityEngine.Rigidbody>();
        if (childenRigidBodies != null && childenRigidBodies.Length > 0)
        {
            foreach (UnityEngine.Rigidbody rigidBody in childenRigidBodies)
            {
                _childenRigidBodies.Add(rigidBody);
            }
        }

        _currentValidNavDests = new List<UnityEngine.Vector3>();
        _averagedPosition = new List<UnityEngine.Vector3>();
        _idlePatrolPositions = new List<UnityEngine.Vector3>();
        StartCoroutine(_loadIdlePatrolPositions());

        _loadHighGrounds();

        rend = _transform.GetComponent<UnityEngine.Renderer>();
    }
    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the wait below pauses only this critter's
    /// startup.
    /// </summary>
    public virtual System.Collections.IEnumerator Start()
    {
        ecHealthListener.enemyCritterOnNavMesh = this;
        health.AddHealthListener(ecHealthListener);
        NavigationMeshManager.RegisterNavMeshDestination(navAgent);
        // Monitor for state updates
        gameDataManager.Monitor(_transform);

        maxY=  _transform.localPosition + (UnityEngine.Vector3.up * VerticalChangeDistance);
        minY =  _transform.localPosition - UnityEngine.Vector3.up;

        // Saved flag keyed by this object's GUID; it defaults to false when nothing has been
        // stored.
        killing = gameDataManager.GetData(gameDataSerializable.GUID + "_killing", false);
        hasBeenKilled = health.IsDead();
        // Either a dead Health or a saved killing flag sends the critter straight to its death
        // state and mesh.
        if (hasBeenKilled || killing)
        {
            HandleDeath();
            UpdateDeadMesh();
            // Ending here means a dead critter never re-enables its agent nor registers with the
            // player manager.
            yield break;
        }

        // The agent is off for a random 1.1 to 1.9 seconds, so critters loaded together resume at
        // different moments.
        navAgent.enabled = false;
        yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(1.1f, 1.9f));
        navAgent.enabled = true;

        // Read after the delay; a saved true value queues a move back to high ground through
        // interruptState.
        isOnHighGround = gameDataManager.GetData(gameDataSerializable.GUID + "_onhighground", false);

        if (isOnHighGround)
            interruptState = InterruptState.ShouldMoveToHighGround;

        // Only living critters that passed the delay are registered.
        playerManager.RegisterEnemyCritterOnNavMesh(this);
    }

    public virtual void FixedUpdate() {

    }
}
