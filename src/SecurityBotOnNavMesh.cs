/*
 * Runs a hovering security robot on the navigation mesh as a state machine: it patrols,
 * approaches, greets, monitors and returns home, and it zaps nearby critters and, when allowed,
 * the player. Awake caches the bot's components, child parts and player services, and adds four
 * audio sources. Update calls Sense on a half-second timer, which refreshes shared fields (player
 * in view, visible, distance, nearby critters); the state switch then reads those fields. Other
 * timers in Update start the Scan and DoSecurityAttack coroutines, which drive FireAtPlayer and
 * Fire, and the isFiring and isHandlingCritterSecurity flags guard against overlapping attacks. A
 * stun runs HandleConfusion in place of the state machine, and death goes through HandleDeath and
 * SetDead, which stop effects and the nav agent and hand the body to physics.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 219
[System.Serializable]
public class SecurityBotOnNavMesh : MonoBehaviour
{
    public float WheelRotationSpeed = 5f;
    public float MovementSpeed = 2f;
    public float MovementSpeedModifier = 1.5f;
    public float ForceSpeed = 50f;
    public GameObject[] PatrolPoints;
    /// <summary>
    /// Used twice in FixedUpdate: as degrees of predicted tilt per unit of angular speed, and
    /// squared as the torque gain, so the default 4 multiplies the correcting torque by 16.
    /// </summary>
    public float PredictedUpSpeed = 4f;
    /// <summary>
    /// Cone angle passed with the lens to PhysicsUtility.IsPositionInView, both in Sense and in
    /// Update's check before starting DoSecurityAttack.
    /// </summary>
    public float FieldOfViewAngle = 160f;
    /// <summary>
    /// Indexed by greetedPlayerCnt in MovingTowardsPlayer, which only reaches that point while the
    /// count is below 1, so only the first entry is spoken.
    /// </summary>
    public string[] WarningStatements;
    public bool DoSecurity;
    /// <summary>
    /// When set, the first generic greeting also writes RequestedAccessTokenPDK into player data as
    /// true, unless the key already exists.
    /// </summary>
    public bool CheckForAccessToken;
    public string RequestedAccessTokenPDK;
    /// <summary>
    /// Used in GetRandomPosition both to scale the sample point and as the NavMesh.SamplePosition
    /// search radius.
    /// </summary>
    public float RandomIdlingDistanceRadius = 10f;
    /// <summary>
    /// IsPlayerInView accepts the player only within half of this horizontal distance, so the
    /// default 100 means 50 units; Sense also passes it to the obstacle-avoidance update.
    /// </summary>
    public float SightDistance = 100f;
    /// <summary>
    /// Base for several ranges: FireAtPlayer stuns and damages within 3 times this (6 by default),
    /// DoSecurityAttack fires at the player within 10 times it (20), and SetHeardSomething reacts
    /// within 10 times it.
    /// </summary>
    public float AttackDistance = 2f;
    public bool AttackOnSight = true;
    /// <summary>
    /// Besides allowing FireAtPlayer, this raises chase settings: MovingTowardsPlayer uses speed 12
    /// with stopping distance 4 instead of 7 and 7, and MonitoringPlayer uses 9.5 and 3.5 instead
    /// of 6 and 7.
    /// </summary>
    [Tooltip("Set to true to also allow this bot to attack the player")]
    public bool AttackPlayer;
    /// <summary>
    /// Together with activated, makes Update ease navAgent.baseOffset along
    /// FlyingHoverAltitudeCurve, or up 2.5 units when the player is within 2.3.
    /// </summary>
    public bool IsHovering = true;
    public float HoveringAttackSpeed = 7f;
    public AudioClip HoverSound;
    public AudioClip AnalyzeSound;
    public AudioClip ElectricZapSound;
    public AudioClip LaserSound;
    /// <summary>
    /// Shared by Scan, FireAtPlayer and Fire; each turns it on at the start and off at the end.
    /// </summary>
    public Light ScanLight;
    public float ScanDirectionDistance = 15f;
    public bool DoDebug;
    [Tooltip("Sound of the bot when stunned")]
    public AudioClip StunSound;
    /// <summary>
    /// Every speed the states and MoveTowardsPosition assign is multiplied by this; for example 0.5
    /// turns the patrol speed of 4 into 2.
    /// </summary>
    [Tooltip("Set to speed up or slow down all of the nav agent movement speed for this bot")]
    public float NavAgentSpeedModifier = 1f;
    public string PlayerTagIdentity = "Player";
    /// <summary>
    /// Sense gathers live critters within this radius of the bot, and DoSecurityAttack fires at
    /// them only while the player is closer than this distance.
    /// </summary>
    public float CheckForCrittersRadius = 20f;
    /// <summary>
    /// Impulse applied along up plus the bot's left to the loose coupler that HandleDeath spawns.
    /// </summary>
    public float CouplerDeathExplosionForce = 60f;
    /// <summary>
    /// Must hold at least one clip: Random.Range(0, Length) returns 0 for an empty array, and
    /// indexing that array in OnCollisionEnter would throw.
    /// </summary>
    public AudioClip[] CollisionSounds;
    /// <summary>
    /// Bit mask of the Default, Concrete and PlayerLayer layers, built in Awake and used for the
    /// visibility raycast in Sense.
    /// </summary>
    LayerMask playerVisibilityLayer;
    Transform _transform;
    Rigidbody _rigidbody;
    Transform head;
    Transform lens;
    Transform customTarget;
    /// <summary>
    /// Counts greetings that have been started; nothing in this class lowers it, so the greeting
    /// branch in MovingTowardsPlayer runs once, and later branches check for a count above 0.
    /// </summary>
    int greetedPlayerCnt;
    bool greetedPlayer;
    Transform player;
    PlayerManager playerManager;
    Headbob playerHeadbob;
    PlayerAttributes playerAttributes;
    PlayerVocalAudio playerVocalAudio;
    PlayerInventory playerInventory;
    PhysicsFPSWalker physicsFPSWalker;
    PlayerAttributesFeedback playerAttributesFeedback;
    AudioFilterManager audioFilterManager;
    PlayerInteractiveRobot playerInteractiveRobot;
    PlayerTalk playerTalk;
    UnityEngine.AI.NavMeshAgent navAgent;
    Vector3 homePosition;
    string currentTraversableAreaName;
    InteractiveRobot interactiveRobot;
    AudioSource botAudio;
    AudioManager audioManager;
    GameDataManager gameDataManager;
    CullingManager cullingManager;
    /// <summary>
    /// The current state read by Update's switch; methods outside the switch (checkForTablet,
    /// MoveTowardsPosition, SetHeardSomething) also overwrite it.
    /// </summary>
    SecurityRobotState state = SecurityRobotState.AtHome;
    SecurityRobotState nextState = SecurityRobotState.MovingTowardsPlayer;
    TransitionState currentTransitionState = TransitionState.Loop;
    float currentMovementSpeed;
    float currentWheelRotationSpeed;
    Quaternion rotation;
    Vector3 lookPos;
    bool foundNavMesh;
    float rotationCounter;
    Vector3 lastRotation;
    int patrolPointIndex;
    /// <summary>
    /// Set by checkForTablet when DoSecurity is on; after that the bot stops engaging and stays on
    /// patrol.
    /// </summary>
    bool accessTokenShown;
    int accelerationCounter;
    /// <summary>
    /// Refreshed by Sense; playerDistance is measured in the horizontal plane only.
    /// </summary>
    bool playerInView;
    float playerDistance;
    /// <summary>
    /// Holds the player's Transform itself, not a copy of its position, so reading it later gives
    /// where the player is now; it is null whenever the last sense tick found the player out of
    /// view.
    /// </summary>
    Transform lastKnownPlayerLocation;
    Transform heardSomethingTransform;
    /// <summary>
    /// Each counter below builds up Time.deltaTime, some of them scaled, to throttle a periodic
    /// step in Update.
    /// </summary>
    float counter;
    int warningCounter;
    float inViewCounter;
    float checkPlayerInventoryCounter;
    float doCritterSecurityCounter;
    float senseCounter;
    float idlingCounter;
    float atHomeCounter;
    float movingTowardsHomeCounter;
    float searchingForNavMeshCounter;
    float movingTowardsPlayerCounter;
    float monitoringPlayerCounter;
    float keepMonitoringPlayerCounter;
    float attackingPlayerCounter;
    float recoveringFromAttackCounter;
    float disengagingAttackCounter;
    float conversingWithPlayerCounter;
    float confusedCounter;
    float heardSomethingCounter;
    float investigatingCounter;
    float continueInvestigatingCounter;
    bool activated = true;
    Transform torso;
    Transform engine;
    Renderer scanPlaneRenderer;
    Transform electroCoupler;
    Health health;
    PowerConsumer powerConsumer;
    ParticleSystem sparks;
    ParticleSystem thrust;
    ParticleSystem lightningBolt;
    Transform laserHousing;
    ParticleSystem laser;
    Light lightningBoltLight;
    ParticleSystem smokeTrail;
    AudioSource hoverAudio;
    AudioSource analyzeAudio;
    AudioSource lightningAudio;
    bool isMoving;
    bool reactivating;
    bool isPickedUp;
    bool isFiring;
    bool isScanning;
    bool isTargetingPlayer;
    /// <summary>
    /// Agent base offset captured in Awake; the hover offset is always computed relative to it, so
    /// repeated easing does not drift.
    /// </summary>
    float startBaseOffset;
    Vector3 playerTarget;
    Vector3 randomTarget;
    /// <summary>
    /// Vector3.zero means no special target in both SetSpecialTarget and GetRandomTarget.
    /// </summary>
    Vector3 specialTarget = Vector3.zero;
    List<EnemyCritterOnNavMesh> currentCrittersInProximity;
    bool playerVisible;
    int doDebug;
    /// <summary>
    /// Lets GetPatrolPoint produce a random position at most once every 10 seconds.
    /// </summary>
    float lastRandomPositionTime = 0;
    float scanCounter;
    float hoverCounter;
    /// <summary>
    /// The first scan waits 7 seconds; after that each wait is drawn from 7 to 11 seconds.
    /// </summary>
    float scanCounterDuration = 7f;
    /// <summary>
    /// The first security check waits 7 seconds; after that each wait is drawn from 1.5 to 2.75
    /// seconds.
    /// </summary>
    float critterSecurityDuration = 7f;
    [Tooltip("The up and down movement while flying for a flying critter")]
    public AnimationCurve FlyingHoverAltitudeCurve;
    /// <summary>
    /// Flags guard the confusion coroutine, the critter attack and the death handling so that each
    /// runs only once at a time.
    /// </summary>
    bool isHandlingConfusion;
    bool isHandlingCritterSecurity;
    bool deathHandled;
    /// <summary>
    /// Caches everything Update needs and leaves the rigidbody kinematic, so the nav agent drives
    /// movement until SetDead hands the body to physics. It expects the child objects Torso,
    /// Torso/Lens, Torso/Sparks, Engine/Thrust, Engine/SmokeTrail, Torso/scanplane1,
    /// Torso/electrocoupler1, LightningEmitter and Laser Housing/Laser, plus objects named or
    /// tagged CullingManager, Player and GameDataManager; a missing one makes a lookup fail with a
    /// null dereference.
    /// </summary>
    public virtual void Awake()
    {
        _transform = transform;
        _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
        // Caps spin at 0.5 radians per second for whenever the body becomes non-kinematic.
        _rigidbody.maxAngularVelocity = 0.5f;
        _rigidbody.isKinematic = true;
        cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
        head = _transform.Find("Torso").transform;
        lens = head.Find("Lens").transform;
        health = (Health)_transform.GetComponent(typeof(Health));
        // Health is checked explicitly because Update and almost every coroutine call it.
        if (!((bool)health))
        {
            throw new UnityException("Missing Health component!");
        }
        sparks = (ParticleSystem)head.Find("Sparks").GetComponent(typeof(ParticleSystem));
        thrust = (ParticleSystem)_transform.Find("Engine/Thrust").GetComponent(typeof(ParticleSystem));
        smokeTrail = (ParticleSystem)_transform.Find("Engine/SmokeTrail").GetComponent(typeof(ParticleSystem));
        powerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));
        scanPlaneRenderer = ((Renderer)_transform.Find("Torso/scanplane1").GetComponent(typeof(Renderer)));
        scanPlaneRenderer.enabled = false;
        // Masking each index with 31 keeps the shift inside an int's 32 bits.
        playerVisibilityLayer = 1 << (LayerMask.NameToLayer("Default") & 31) | 1 << (LayerMask.NameToLayer("Concrete") & 31) | 1 << (LayerMask.NameToLayer("PlayerLayer") & 31);
        player = (Transform)((GameObject)GameObject.FindWithTag("Player")).GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
        interactiveRobot = (InteractiveRobot)_transform.GetComponent(typeof(InteractiveRobot));
        playerInventory = playerManager.GetPlayerInventory();
        navAgent = (UnityEngine.AI.NavMeshAgent)_transform.GetComponent(typeof(UnityEngine.AI.NavMeshAgent));
        audioFilterManager = (AudioFilterManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(AudioFilterManager));
        playerTalk = playerManager.GetPlayerTalk();
        playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
        // The spawn position becomes the home that MovingTowardsHome returns to and GetPatrolPoint
        // falls back on.
        homePosition = _transform.position;
        audioManager = AudioManager.GetInstance();
        // Four separate sources let voice, hover loop, scan or collision sound, and lightning or
        // laser audio play at the same time.
        botAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_bot_security");
        botAudio.priority = 10;
        hoverAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_hover");
        analyzeAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_analyze");
        lightningAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_lightning_security");
        hoverAudio.loop = true;
        hoverAudio.clip = HoverSound;
        gameDataManager = GameDataManager.GetInstance();
        // Registers the bot with the game data manager, whose IsDead and GUID lookups Start uses
        // to restore a saved death.
        gameDataManager.Monitor(_transform);
        electroCoupler = (Transform)_transform.Find("Torso").Find("electrocoupler1").GetComponent(typeof(Transform));
        lightningBolt = (ParticleSystem)_transform.Find("LightningEmitter").GetComponent(typeof(ParticleSystem));
        lightningBoltLight = (Light)lightningBolt.transform.Find("LightningEmitterLight").GetComponent(typeof(Light));
        laserHousing = _transform.Find("Laser Housing");
        laser = (ParticleSystem)laserHousing.Find("Laser").GetComponent(typeof(ParticleSystem));
        startBaseOffset = navAgent.baseOffset;
    }

    /// <summary>
    /// Horizontal distance that ignores height; for example, (0,10,0) and (3,0,4) give 5.
    /// </summary>
    float Vector2Distance(Vector3 v1, Vector3 v2)
    {
        Vector2 v12 = new Vector2(v1.x, v1.z);
        Vector2 v22 = new Vector2(v2.x, v2.z);
        return Vector2.Distance(v12, v22);
    }

    /// <summary>
    /// The counter grows by ten times deltaTime and refreshes past 0.25, so any delta above 0.025
    /// refreshes at once; Update passes 0.5, which adds 5, so each call from Update refreshes all
    /// the sensed fields.
    /// </summary>
    public virtual void Sense(float deltaTime)
    {
        senseCounter += deltaTime * 10;
        if (senseCounter > 0.25f)
        {
            senseCounter = 0;
            playerInView = PhysicsUtility.IsPositionInView(lens, player.position, FieldOfViewAngle);
            playerVisible = PhysicsUtility.IsPlayerVisible(lens.position, player.position, playerVisibilityLayer);
            playerDistance = Vector2Distance(_transform.position, player.position);
            // Lets the obstacle-avoidance setting depend on how far the player is compared with
            // the sight distance.
            PhysicsUtility.UpdateNavMeshObstacleAvoidanceType(navAgent, playerDistance, SightDistance);
            foundNavMesh = SampleNavMesh();
            // Replaces the list with a new one on each refresh, which Fire relies on while it
            // iterates an older list.
            currentCrittersInProximity = CrittersInProximity(_transform.position, CheckForCrittersRadius);
        }

    }

    /// <summary>
    /// Reports whether a point of the "Walkable" area lies within twice the agent height of the
    /// bot.
    /// </summary>
    public virtual bool SampleNavMesh()
    {
        UnityEngine.AI.NavMeshHit closestHit;
        closestHit = default(UnityEngine.AI.NavMeshHit);
        return (UnityEngine.AI.NavMesh.SamplePosition(_transform.position, out closestHit, navAgent.height * 2f, 1 << UnityEngine.AI.NavMesh.GetAreaFromName("Walkable"))) ? true : false;
    }

    /// <summary>
    /// Needs both the view cone result and a horizontal distance under half of SightDistance; the
    /// raycast result playerVisible is not part of this test.
    /// </summary>
    public virtual bool IsPlayerInView()
    {
        bool result = playerInView;
        if (result)
        {
            result = (playerDistance < SightDistance * 0.5f);
        }
        return result;
    }

    /// <summary>
    /// A strict height comparison of the two positions, so equal heights count as not below.
    /// </summary>
    public virtual bool IsPlayerBelow()
    {
        return (player.position.y < _transform.position.y);
    }

    /// <summary>
    /// Compares the full 3D direction with the bot's forward, so a height difference alone can push
    /// the angle past the 1-degree limit.
    /// </summary>
    public virtual bool IsFacingPlayer(Transform target)
    {
        Vector3 v1 = target.position - _transform.position;
        Vector3 v2 = _transform.forward;
        float angle = Vector3.Angle(v1, v2);
        return angle < 1;
    }

    /// <summary>
    /// A bot saved as dead is put back into the dead state, and its saved pose is restored half a
    /// unit above the stored position; a live bot starts its hover loop.
    /// </summary>
    public virtual void Start()
    {
        if (gameDataManager.IsDead(_transform.gameObject))
        {
            SetDead();
            string GUID = gameDataManager.GetGUID(_transform.gameObject);
            if (gameDataManager.HasPosition(GUID))
            {
                _transform.position = gameDataManager.GetPositionByGUID(GUID) + (Vector3.up * 0.5f);
                _transform.eulerAngles = gameDataManager.GetEulerAnglesByGUID(GUID);
            }
        }
        else
        {
            hoverAudio.Play();
        }
        // The lightning emitter and light start off in both cases and are turned on only while
        // firing.
        lightningBolt.enableEmission = false;
        lightningBoltLight.enabled = false;
    }

    /// <summary>
    /// Stores the new value only when it differs.
    /// </summary>
    void SetTransitionState(TransitionState ts)
    {
        if (currentTransitionState != ts)
        {
            currentTransitionState = ts;
        }
    }

    /// <summary>
    /// Self-righting torque: rotating the up vector about the spin axis by angular speed times
    /// PredictedUpSpeed degrees estimates where up will point, and the cross product with world up
    /// gives the axis that tilts it back. It is skipped while the bot is held or dead.
    /// </summary>
    public virtual void FixedUpdate()
    {
        if (!isPickedUp && !health.IsDead())
        {
            Vector3 predictedUp = Quaternion.AngleAxis(_rigidbody.angularVelocity.magnitude * PredictedUpSpeed, _rigidbody.angularVelocity) * _transform.up;
            Vector3 torqueVector = Vector3.Cross(predictedUp, Vector3.up);
            _rigidbody.AddTorque(torqueVector * PredictedUpSpeed * PredictedUpSpeed);
        }
    }

    /// <summary>
    /// The fallback is a point 1 to 7 units ahead or to the right, chosen with equal odds.
    /// </summary>
    public virtual Vector3 GetRandomPosition()
    {
        Vector3 pos = _transform.position;
        if (UnityEngine.Random.value > 0.5f)
        {
            pos += _transform.forward * UnityEngine.Random.Range(1f, 7f);
        }
        else
        {
            pos += _transform.right * UnityEngine.Random.Range(1f, 7f);
        }
        Vector3 randomDir = _transform.position + UnityEngine.Random.insideUnitSphere;
        Vector3 targetPos = randomDir * RandomIdlingDistanceRadius;
        Debug.DrawLine(_transform.position, targetPos, Color.gray, 5f, false);
        UnityEngine.AI.NavMeshHit hit;
        hit = default(UnityEngine.AI.NavMeshHit);
        // When a point on area mask 1 lies within the radius of targetPos, it replaces the
        // fallback.
        if (UnityEngine.AI.NavMesh.SamplePosition(targetPos, out hit, RandomIdlingDistanceRadius, 1))
        {
            pos = hit.position;
        }
        return pos;
    }

    /// <summary>
    /// With patrol points set, each call returns the next point and advances the index, wrapping
    /// before the read; three points give 0, 1, 2, 0. Without them it returns a random position
    /// once 10 seconds have passed since the last one, and home otherwise. Every patrol entry must
    /// be non-null.
    /// </summary>
    public virtual Vector3 GetPatrolPoint()
    {
        Vector3 result;
        result = default(Vector3);
        if (PatrolPoints != null && PatrolPoints.Length > 0)
        {
            if (patrolPointIndex > PatrolPoints.Length - 1)
            {
                patrolPointIndex = 0;
            }
            result = PatrolPoints[patrolPointIndex].transform.position;
            patrolPointIndex++;
        }
        else if (Time.time - lastRandomPositionTime > 10f)
        {
            result = GetRandomPosition();
            lastRandomPositionTime = Time.time;
        }
        else
        {
            result = homePosition;
        }
        return result;
    }

    /// <summary>
    /// Waits until the player's interactive robot is free, then plays the named statement through
    /// it, so lines never overlap the player's own robot speech.
    /// </summary>
    public virtual IEnumerator HandlePlayAudioClip(string statement, InteractiveRobot interactiveRobot)
    {
        yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
        yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip(statement, interactiveRobot));
    }

    /// <summary>
    /// Same sequence as the string overload, for structured speech data.
    /// </summary>
    public virtual IEnumerator HandlePlayAudioClip(RobotSpeechData statement, InteractiveRobot interactiveRobot)
    {
        yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
        yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip(statement, interactiveRobot));
    }

    /// <summary>
    /// Runs every frame: the stun check, a half-second sense tick, the scan, hover and
    /// critter-security timers, and then one step of the state switch. While dead, it only calls
    /// HandleDeath, which returns at once after the first time.
    /// </summary>
    public virtual void Update()
    {
        if (!health.IsDead())
        {
            // Being stunned skips sensing and the state machine entirely; isHandlingConfusion
            // keeps a second confusion coroutine from starting on later frames.
            if (health.IsStunned())
            {
                if (!isHandlingConfusion)
                {
                    StartCoroutine(HandleConfusion());
                }
                return;
            }
            counter += Time.deltaTime;
            if (counter > 0.5f)
            {
                counter = 0;
                Sense(0.5f);
                // The bot's talk handling gets the fresh distance and the 0.5-second interval.
                interactiveRobot.HandlePlayerTalk(playerDistance, 0.5f);
                if (IsPlayerInView())
                {
                    lastKnownPlayerLocation = player.transform;
                }
                else
                {
                    lastKnownPlayerLocation = null;
                }
            }
            // A new scan starts only when the timer has passed its duration and no scan is
            // running; the next duration is drawn from 7 to 11 seconds.
            if (scanCounter > scanCounterDuration && !isScanning)
            {
                scanCounter = 0;
                scanCounterDuration = UnityEngine.Random.Range(7f, 11f);
                StartCoroutine(Scan());
            }
            scanCounter += Time.deltaTime;
            if (IsHovering && activated)
            {
                // Lerping with Time.deltaTime * 2 closes about 3.3% of the gap per frame at 60
                // fps, so the height changes smoothly instead of jumping.
                if (playerDistance < 2.3f)
                {
                    navAgent.baseOffset = Mathf.Lerp(navAgent.baseOffset, startBaseOffset + 2.5f, Time.deltaTime * 2f);
                }
                else
                {
                    navAgent.baseOffset = Mathf.Lerp(navAgent.baseOffset, startBaseOffset + FlyingHoverAltitudeCurve.Evaluate(hoverCounter), Time.deltaTime * 2f);
                }
                // The curve needs at least one key, because indexing length - 1 on an empty curve
                // would throw.
                if (hoverCounter >= FlyingHoverAltitudeCurve[FlyingHoverAltitudeCurve.length - 1].time)
                {
                    hoverCounter = 0;
                }
                hoverCounter += Time.deltaTime;
            }
            // Every 1.5 to 2.75 seconds a security attack starts, but only if the player's
            // position is inside the lens cone; the attack itself applies the distance limits.
            if (doCritterSecurityCounter > critterSecurityDuration)
            {
                doCritterSecurityCounter = 0;
                critterSecurityDuration = UnityEngine.Random.Range(1.5f, 2.75f);
                if (PhysicsUtility.IsPositionInView(lens, player.position, FieldOfViewAngle))
                {
                    StartCoroutine(DoSecurityAttack());
                }

            }
            doCritterSecurityCounter += Time.deltaTime;
            checkPlayerInventoryCounter += Time.deltaTime;
            switch (state)
            {
            // Waits half a second, then either chases a player in view or sends the agent to the
            // next patrol point; stopping distance 0 makes it drive right up to that point.
            case SecurityRobotState.AtHome:
                if (atHomeCounter > 0.5f)
                {
                    atHomeCounter = 0;
                    if (IsPlayerInView())
                    {
                        state = SecurityRobotState.MovingTowardsPlayer;
                        break;
                    }
                    interactiveRobot.StopFollowingTarget();
                    navAgent.stoppingDistance = 0f;
                    if (navAgent.isOnNavMesh)
                    {
                        navAgent.SetDestination(GetPatrolPoint());
                    }
                    state = SecurityRobotState.MovingTowardsPatrolPoint;
                }
                else
                {
                    atHomeCounter += Time.deltaTime;
                }
                break;
            // shouldEngage is true while patrolling should go on. It becomes false when the player
            // is in view and either DoSecurity is on or no token has been shown; for example, with
            // DoSecurity off and the token shown, a visible player does not interrupt the patrol.
            case SecurityRobotState.MovingTowardsPatrolPoint:
                navAgent.speed = 4 * NavAgentSpeedModifier;
                bool shouldEngage = true;
                if (IsPlayerInView())
                {
                    if (DoSecurity)
                    {
                        shouldEngage = false;
                    }
                    else if (!accessTokenShown)
                    {
                        shouldEngage = false;
                    }
                }
                else
                {
                    interactiveRobot.StopFollowingTarget();
                }
                if (shouldEngage)
                {
                    // Treated as arrival when no path is pending, the remaining distance is within
                    // the stopping distance, and the agent has a path or its speed is about zero;
                    // the next patrol point is then set.
                    if (!navAgent.pathPending && !(navAgent.remainingDistance > navAgent.stoppingDistance) && (navAgent.hasPath || Mathf.Approximately(navAgent.velocity.sqrMagnitude, 0f)))
                    {

                        if (navAgent.isOnNavMesh)
                        {
                            navAgent.SetDestination(GetPatrolPoint());
                        }
                        state = SecurityRobotState.MovingTowardsPatrolPoint;
                    }
                }
                else
                {
                    state = SecurityRobotState.MovingTowardsPlayer;
                    // Stopping and clearing the path prevents the agent from going on to the old
                    // patrol point before the chase state sets a new destination.
                    navAgent.Stop();
                    navAgent.ResetPath();
                }
                break;
            // Sets the chase speed and stopping distance every frame, then steers toward a point
            // one unit in front of the player while the player is in view.
            case SecurityRobotState.MovingTowardsPlayer:
                interactiveRobot.FollowTarget(player);
                if (AttackPlayer)
                {
                    navAgent.speed = 12f * NavAgentSpeedModifier;
                    navAgent.stoppingDistance = 4f;
                }
                else
                {
                    navAgent.speed = 7f * NavAgentSpeedModifier;
                    navAgent.stoppingDistance = 7f;
                }
                if (!IsPlayerInView())
                {
                    // If the player is out of view but a last-known transform is held, the bot
                    // heads home when already there, otherwise it switches to monitoring.
                    if (lastKnownPlayerLocation != null)
                    {
                        if (IsCloseEnough(_transform.position, lastKnownPlayerLocation.position))
                        {
                            navAgent.Stop();
                            navAgent.ResetPath();
                            state = SecurityRobotState.MovingTowardsHome;
                        }
                        else
                        {
                            state = SecurityRobotState.MonitoringPlayer;
                            break;
                        }
                    }
                }
                else if (navAgent.isOnNavMesh)
                {
                    navAgent.SetDestination(player.position + player.forward);
                }
                // Scaling by 5 against 0.25 runs the greeting and equipment logic about every 0.05
                // seconds.
                movingTowardsPlayerCounter += Time.deltaTime * 5;
                if (movingTowardsPlayerCounter > 0.25f)
                {
                    movingTowardsPlayerCounter = 0;
                    // Runs only for a player within 25 horizontal units and not at exactly zero
                    // distance.
                    if (playerDistance < 25 && playerDistance > 0)
                    {
                        if (!accessTokenShown && greetedPlayerCnt > 0)
                        {
                            checkForTablet();
                        }
                        // A null result means some required piece of gear is missing; the warning
                        // repeats at most every 20 seconds, and only while neither this bot nor
                        // the player talk display is busy.
                        if (IsPlayerEquipped() == null)
                        {
                            if (checkPlayerInventoryCounter > 20f)
                            {
                                if (!interactiveRobot.IsPlaying() && !playerTalk.IsShowing())
                                {
                                    checkPlayerInventoryCounter = 0;
                                    StartCoroutine(HandlePlayAudioClip("WarningYouAreNotProperlyEquipped", interactiveRobot));
                                }
                            }
                        }
                        else if (greetedPlayerCnt < 1)
                        {
                            // Given the outer check for a count below 1, this passes for a count
                            // of 0 whether or not DoSecurity is set.
                            if ((!DoSecurity && greetedPlayerCnt == 0) || DoSecurity)
                            {
                                // Holds back the greeting while another talking SentryRobot on the
                                // Clues layer is within 10 units of the player.
                                if (!interactiveRobot.IsPlaying() && !IsBusyBotInProximity(player.position, 10f, "Clues"))
                                {
                                    if (WarningStatements != null && WarningStatements.Length > 0 && !interactiveRobot.IsPlaying() && !playerTalk.IsShowing())
                                    {
                                        StartCoroutine(HandlePlayAudioClip(WarningStatements[greetedPlayerCnt], interactiveRobot));
                                    }
                                    else
                                    {
                                        StartCoroutine(HandlePlayAudioClip(interactiveRobot.GetGreeting(), interactiveRobot));
                                        if (CheckForAccessToken && !gameDataManager.HasPlayerDataKey(RequestedAccessTokenPDK))
                                        {
                                            gameDataManager.SetPlayerData(RequestedAccessTokenPDK, true);
                                        }
                                    }
                                    // The state changes and the count goes up even when only the
                                    // generic greeting plays.
                                    state = SecurityRobotState.ConversingWithPlayer;
                                    greetedPlayerCnt++;
                                }
                            }
                        }
                        else
                        {
                            // With DoSecurity on, no shock and no token, the bot stays in this
                            // state; otherwise it goes back to patrol.
                            if (DoSecurity && !interactiveRobot.IsPlayerShocked() && !accessTokenShown)
                            {
                                if (checkPlayerState())
                                {
                                }
                            }
                            else
                            {
                                state = SecurityRobotState.MovingTowardsPatrolPoint;
                            }
                        }
                    }
                }
                break;
            // Runs once a second. Each in-view tick adds one to keepMonitoringPlayerCounter, so
            // after about 45 seconds in view the bot returns to the chase, and since the counter
            // is reset only when the player leaves view, later in-view ticks send it back to the
            // chase at once.
            case SecurityRobotState.MonitoringPlayer:
                interactiveRobot.FollowTarget(player);
                monitoringPlayerCounter += Time.deltaTime;
                if (monitoringPlayerCounter > 1f)
                {
                    monitoringPlayerCounter = 0;
                    if (AttackPlayer)
                    {
                        navAgent.speed = 9.5f * NavAgentSpeedModifier;
                        navAgent.stoppingDistance = 3.5f;
                    }
                    else
                    {
                        navAgent.speed = 6f * NavAgentSpeedModifier;
                        navAgent.stoppingDistance = 7f;
                    }
                    if (IsPlayerInView())
                    {
                        if (!accessTokenShown && greetedPlayerCnt > 0)
                        {
                            checkForTablet();
                        }
                        if (keepMonitoringPlayerCounter >= 45)
                        {
                            state = SecurityRobotState.MovingTowardsPlayer;
                        }
                        else
                        {
                            if (navAgent.isOnNavMesh)
                            {
                                navAgent.SetDestination(player.position + player.forward);
                            }
                            keepMonitoringPlayerCounter++;
                        }
                    }
                    else
                    {
                        keepMonitoringPlayerCounter = 0;
                        state = SecurityRobotState.MovingTowardsHome;
                    }
                }
                break;
            // Every half second it follows the player with stopping distance 4 and leaves only
            // when no named tablet is held, the bot is silent, and the player's robot is Idle;
            // security bots then monitor and other bots go home.
            case SecurityRobotState.ConversingWithPlayer:
                interactiveRobot.FollowTarget(player);
                if (conversingWithPlayerCounter > 0.5f)
                {
                    conversingWithPlayerCounter = 0;
                    navAgent.stoppingDistance = 4f;
                    if (navAgent.isOnNavMesh)
                    {
                        navAgent.SetDestination(player.position + player.forward);
                    }
                    if (!(checkForTablet()) && !interactiveRobot.IsPlaying() && playerInteractiveRobot.GetInteractiveRobotState() == InteractiveRobotState.Idle)
                    {
                        if (DoSecurity)
                        {
                            state = SecurityRobotState.MonitoringPlayer;
                        }
                        else
                        {
                            state = SecurityRobotState.MovingTowardsHome;
                        }
                        conversingWithPlayerCounter = 0;
                    }
                }
                conversingWithPlayerCounter += Time.deltaTime;
                break;
            // The home destination is set again every frame; IsCloseEnough decides arrival, and a
            // player in view interrupts the trip.
            case SecurityRobotState.MovingTowardsHome:
                navAgent.speed = 4 * NavAgentSpeedModifier;
                if (IsPlayerInView())
                {
                    state = SecurityRobotState.MovingTowardsPlayer;
                    navAgent.Stop();
                    navAgent.ResetPath();
                }
                else
                {
                    interactiveRobot.StopFollowingTarget();
                    navAgent.stoppingDistance = 0f;
                    if (navAgent.isOnNavMesh)
                    {
                        navAgent.SetDestination(homePosition);
                    }
                    if (IsCloseEnough(_transform.position, homePosition))
                    {
                        state = SecurityRobotState.AtHome;
                        navAgent.Stop();
                        navAgent.ResetPath();
                    }
                }
                break;
            // Both states share the give-up timer. HeardSomething first looks at the source, then
            // after about 0.1 seconds (counter scaled by 10) moves to a point 1 to 2 units off on
            // positive x and z at speed 7 with stopping distance 1, which switches to
            // Investigating, or to Confused when the bot is off the mesh.
            case SecurityRobotState.HeardSomething:
            case SecurityRobotState.Investigating:
                if (state == SecurityRobotState.HeardSomething)
                {
                    if (heardSomethingTransform != null)
                    {
                        interactiveRobot.LookAtTarget(heardSomethingTransform.position);
                    }
                    if (heardSomethingCounter > 1)
                    {
                        heardSomethingCounter = 0;
                        MoveTowardsPosition(heardSomethingTransform.position + new Vector3(UnityEngine.Random.Range(1f, 2f), 0, UnityEngine.Random.Range(1f, 2f)), 7, 1);
                    }
                    else
                    {
                        heardSomethingCounter += Time.deltaTime * 10;
                    }
                }
                interactiveRobot.StopFollowingTarget();
                // Checked about once a second: the bot returns to patrol on arrival or after 5
                // seconds of investigating.
                continueInvestigatingCounter += Time.deltaTime;
                if (investigatingCounter > 1)
                {
                    investigatingCounter = 0;
                    if (ReachedDestination() || continueInvestigatingCounter > 5)
                    {
                        continueInvestigatingCounter = 0;
                        state = SecurityRobotState.MovingTowardsPatrolPoint;
                    }
                }
                else
                {
                    investigatingCounter += Time.deltaTime;
                }
                break;
            }
        }
        else if (health.IsDead())
        {
            HandleDeath();
        }
        // A short debug ray along forward shows the current state by color.
        Vector3 fwd = _transform.TransformDirection(Vector3.forward);
        Debug.DrawRay(_transform.position, fwd * 2, GetDebugDrawColorForState(state));
    }

    /// <summary>
    /// Maps each state to a debug color; states not listed give Color.clear.
    /// </summary>
    Color GetDebugDrawColorForState(SecurityRobotState state)
    {
        Color result;
        result = default(Color);
        switch (state)
        {
        case SecurityRobotState.Idling:
            result = Color.white;
            break;
        case SecurityRobotState.AtHome:
            result = Color.green;
            break;
        case SecurityRobotState.MovingTowardsHome:
            result = Color.green;
            break;
        case SecurityRobotState.SearchingForNavMesh:
            result = Color.yellow;
            break;
        case SecurityRobotState.MovingTowardsPlayer:
            result = Color.red;
            break;
        case SecurityRobotState.MonitoringPlayer:
            result = Color.magenta;
            break;
        case SecurityRobotState.ConversingWithPlayer:
            result = Color.magenta;
            break;
        case SecurityRobotState.AttackingPlayer:
            result = Color.red;
            break;
        case SecurityRobotState.RecoveringFromAttack:
            result = Color.gray;
            break;
        case SecurityRobotState.DisengagingAttack:
            result = Color.gray;
            break;
        case SecurityRobotState.Confused:
            result = Color.gray;
            break;
        case SecurityRobotState.HeardSomething:
            result = Color.yellow;
            break;
        case SecurityRobotState.Investigating:
            result = Color.yellow;
            break;
        case SecurityRobotState.MovingTowardsPatrolPoint:
            result = Color.blue;
            break;
        default:
            result = Color.clear;
            break;
        }
        return result;
    }

    /// <summary>
    /// Returns true when the player is examining a tablet whose name contains one of two specific
    /// names. With DoSecurity on it also marks the token as shown, returns to patrol and greets
    /// that name. Returning true without DoSecurity still keeps ConversingWithPlayer from ending.
    /// </summary>
    bool checkForTablet()
    {
        ExamineObject examineObject = playerManager.GetExamineObject();
        if (examineObject != null)
        {
            string name = examineObject.GetTransform().name;
            if (examineObject.IsTablet())
            {
                if (name.Contains("Nataliya"))
                {
                    if (DoSecurity)
                    {
                        accessTokenShown = true;
                        state = SecurityRobotState.MovingTowardsPatrolPoint;
                        StartCoroutine(HandlePlayAudioClip("HelloNataliya", interactiveRobot));
                    }
                    return true;
                }
                else if (name.Contains("Leif"))
                {
                    if (DoSecurity)
                    {
                        accessTokenShown = true;
                        state = SecurityRobotState.MovingTowardsPatrolPoint;
                        StartCoroutine(HandlePlayAudioClip("HelloLeif", interactiveRobot));
                    }
                    return true;
                }
            }
        }
        return false;
    }

    bool checkPlayerState()
    {
        return true;
    }

    float getSpeed(float maxSpeed, float minSpeed, float difference)
    {
        return maxSpeed;
    }

    /// <summary>
    /// Off the mesh the agent cannot take a destination, so the bot is marked Confused instead.
    /// </summary>
    public virtual void MoveTowardsPosition(Vector3 position, int speed, int stoppingDistance)
    {
        if (navAgent.isOnNavMesh)
        {
            // getSpeed returns its first argument, so for example speed 7 with a modifier of 1.5
            // gives 10.5.
            navAgent.speed = getSpeed(speed, 1f, 1f) * NavAgentSpeedModifier;
            navAgent.stoppingDistance = stoppingDistance;
            navAgent.SetDestination(position);
            state = SecurityRobotState.Investigating;
        }
        else
        {
            state = SecurityRobotState.Confused;
        }
    }

    /// <summary>
    /// Remembers the source and switches to HeardSomething only within 10 times AttackDistance,
    /// using full 3D distance (20 units by default); the parameter hides the component's own
    /// transform property inside this method.
    /// </summary>
    public virtual void SetHeardSomething(Transform transform)
    {
        if (!health.IsDead())
        {
            heardSomethingTransform = transform;
            if (Vector3.Distance(_transform.position, heardSomethingTransform.position) < AttackDistance * 10)
            {
                state = SecurityRobotState.HeardSomething;
            }
        }
    }

    /// <summary>
    /// Unity allows a collision callback to run as a coroutine. A live bot stops scanning and waits
    /// a frame; then, because StopScanning has stopped analyzeAudio, a random collision clip can
    /// play on that source in place of the scan sound.
    /// </summary>
    public virtual IEnumerator OnCollisionEnter(Collision col)
    {
        if (!health.IsDead())
        {
            StopScanning();
            yield return null;
        }
        if (!analyzeAudio.isPlaying)
        {
            analyzeAudio.clip = CollisionSounds[UnityEngine.Random.Range(0, CollisionSounds.Length)];
            analyzeAudio.loop = false;
            analyzeAudio.Play();
        }
    }

    /// <summary>
    /// Compares x and z to one decimal, then falls back to whole units for each axis that fails.
    /// For example, 3.04 and 3.46 round to 3.0 and 3.5, which differ, but both round to 3.
    /// Math.Round sends midpoints to the even value, so 2.5 rounds to 2.
    /// </summary>
    public virtual bool IsCloseEnough(Vector3 v1, Vector3 v2)
    {
        bool xCoords = Math.Round(v1.x, 1) == Math.Round(v2.x, 1);
        bool zCoords = Math.Round(v1.z, 1) == Math.Round(v2.z, 1);
        if (!(xCoords))
        {
            xCoords = Math.Round(v1.x) == Math.Round(v2.x);
        }
        if (!(zCoords))
        {
            zCoords = Math.Round(v1.z) == Math.Round(v2.z);
        }
        bool result = xCoords;
        if ((bool)result)
        {
            result = (bool)zCoords;
        }
        return result;
    }

    /// <summary>
    /// The same arrival test as patrol, but it also requires the agent to be on the mesh and checks
    /// for exactly zero speed.
    /// </summary>
    public virtual bool ReachedDestination()
    {
        return (navAgent.isOnNavMesh && !navAgent.pathPending && !(navAgent.remainingDistance > navAgent.stoppingDistance) && (navAgent.hasPath || ((navAgent.velocity.sqrMagnitude == 0) ? true : false))) ? true : false;
    }

    /// <summary>
    /// Returns a new list of colliders on the Clues layer within the radius that are tagged
    /// EnemyCritter and have live health above zero. Each tagged collider must carry
    /// EnemyCritterOnNavMesh on the same object, since the result is used without a null check.
    /// </summary>
    public virtual List<EnemyCritterOnNavMesh> CrittersInProximity(Vector3 center, float radius)
    {
        int layer = LayerMask.NameToLayer("Clues");
        int layerMask = 1 << (layer & 31);
        Collider[] hitColliders = Physics.OverlapSphere(center, radius, layerMask);
        List<EnemyCritterOnNavMesh> list = new List<EnemyCritterOnNavMesh>();
        if (hitColliders != null)
        {
            if (hitColliders.Length > 0)
            {
                EnemyCritterOnNavMesh ecs;
                Health h;
                foreach (Collider bi in hitColliders)
                {
                    if (bi.CompareTag("EnemyCritter"))
                    {
                        ecs = (EnemyCritterOnNavMesh)bi.gameObject.GetComponent(typeof(EnemyCritterOnNavMesh));
                        h = ecs.GetHealth();
                        if ((bool)h && !h.IsDead() && h.Amount > 0)
                        {
                            list.Add(ecs);
                        }
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Returns true at the first SentryRobot-tagged collider on the given layer whose
    /// InteractiveRobot is playing, and false when none is.
    /// </summary>
    public virtual bool IsBusyBotInProximity(Vector3 center, float radius, string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        int layerMask = 1 << (layer & 31);
        Collider[] hitColliders = Physics.OverlapSphere(center, radius, layerMask);
        if (hitColliders != null)
        {
            if (hitColliders.Length > 0)
            {
                InteractiveRobot ir;
                foreach (Collider bi in hitColliders)
                {
                    if (bi.CompareTag("SentryRobot"))
                    {
                        ir = (InteractiveRobot)bi.gameObject.GetComponent("InteractiveRobot");
                        if ((bool)ir)
                        {
                            if (ir.IsPlaying())
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs its body once. The loose coupler copy has to be spawned before SetDead, because SetDead
    /// hides the original and the activeSelf check would then fail. Sparks and smoke are played
    /// again after SetDead stops them, so the wreck keeps smoking, and the death is saved.
    /// </summary>
    public virtual void HandleDeath()
    {
        if (deathHandled)
        {
            return;
        }
        if (electroCoupler.gameObject.activeSelf)
        {
            GameObject go = gameDataManager.CreateObjectFromResources("ElectroCoupler1");
            Transform goTransform = go.transform;
            goTransform.position = electroCoupler.position;
            goTransform.rotation = electroCoupler.rotation;
            electroCoupler.gameObject.SetActive(false);
            audioManager.RegisterTransform(go.transform);
            Cullee c = (Cullee)go.GetComponent(typeof(Cullee));
            cullingManager.RegisterCullee(c);
            audioFilterManager.UpdateAudioFiltering(c);
            Rigidbody r = (Rigidbody)goTransform.GetComponent(typeof(Rigidbody));
            // Adding the up vector and the bot's left vector throws the coupler upward and to the
            // left.
            r.AddForce((Vector3.up + -_transform.right) * CouplerDeathExplosionForce, ForceMode.Impulse);
        }
        SetDead();
        if (!sparks.isPlaying)
        {
            sparks.Play();
        }
        if (!smokeTrail.isPlaying)
        {
            smokeTrail.Play();
        }
        gameDataManager.SetDead(_transform.gameObject);
    }

    /// <summary>
    /// Shared by HandleDeath and by Start's restore path; setting deathHandled first keeps a
    /// restored bot from spawning a second coupler later. It stops every coroutine and effect,
    /// disables the agent and makes the rigidbody non-kinematic so physics takes the body over.
    /// </summary>
    void SetDead()
    {
        deathHandled = true;
        if ((bool)electroCoupler)
        {
            electroCoupler.gameObject.SetActive(false);
        }
        StopAllCoroutines();
        thrust.enableEmission = false;
        hoverAudio.Stop();
        analyzeAudio.Stop();
        botAudio.Stop();
        lightningAudio.Stop();
        sparks.Stop();
        thrust.Stop();
        lightningBolt.Stop();
        laser.Stop();
        smokeTrail.Stop();
        StopScanning();
        InteractiveRobotAperture ira = (InteractiveRobotAperture)_transform.GetComponentInChildren(typeof(InteractiveRobotAperture));
        if ((bool)ira)
        {
            ira.Stop();
        }
        navAgent.enabled = false;
        _rigidbody.isKinematic = false;
    }

    /// <summary>
    /// Turns off the scan audio and the scan plane but leaves isScanning and ScanLight as they are.
    /// </summary>
    public virtual void StopScanning()
    {
        analyzeAudio.Stop();
        scanPlaneRenderer.enabled = false;
    }

    /// <summary>
    /// Marks the bot as reactivating for 5 seconds; if it is not held by then, it clears the
    /// movement and attack flags, restarts thrust and restores drag.
    /// </summary>
    public virtual IEnumerator Reactivate()
    {
        if (!health.IsDead())
        {
            reactivating = true;
            yield return new WaitForSeconds(5f);
            if (!isPickedUp)
            {
                activated = true;
                isTargetingPlayer = false;
                isFiring = false;
                isMoving = false;
                isScanning = false;
                thrust.enableEmission = true;
                _rigidbody.drag = 1f;
                _rigidbody.angularDrag = 0.5f;
                reactivating = false;
            }
        }
    }

    /// <summary>
    /// Stopping all coroutines cuts off scans, attacks and confusion, so the critter-security flag
    /// is cleared here or it would block later attacks.
    /// </summary>
    public virtual void PickedUp()
    {
        activated = false;
        isPickedUp = true;
        StopAllCoroutines();
        isHandlingCritterSecurity = false;
        hoverAudio.Stop();
        thrust.enableEmission = false;
    }

    /// <summary>
    /// Starts one Reactivate at a time and resumes hover audio and thrust at once.
    /// </summary>
    public virtual void Released()
    {
        if (!reactivating)
        {
            StartCoroutine(Reactivate());
        }
        activated = true;
        isPickedUp = false;
        hoverAudio.Play();
        thrust.enableEmission = true;
    }

    /// <summary>
    /// Stops any current speech and waits one frame before looping the stun sound. Every 0.1
    /// seconds while stunned it sets the agent's destination back to where the stun began, so the
    /// bot stays in place, then ends the sound and clears the guard.
    /// </summary>
    public virtual IEnumerator HandleConfusion()
    {
        isHandlingConfusion = true;
        if (botAudio.isPlaying)
        {
            botAudio.Stop();
        }
        yield return null;
        botAudio.clip = StunSound;
        botAudio.loop = true;
        botAudio.Play();
        Vector3 confusedSpot = _transform.position;
        while (health.IsStunned())
        {
            yield return new WaitForSeconds(0.1f);
            if (navAgent.isOnNavMesh)
            {
                navAgent.SetDestination(confusedSpot);
            }
        }
        botAudio.loop = false;
        botAudio.Stop();
        isHandlingConfusion = false;
    }

    /// <summary>
    /// Each step adds 0.05 and waits 0.05 seconds, so a duration of 1.8 gives 36 random flickers
    /// over at least 1.8 seconds. The local counter hides the field of the same name, so Update's
    /// timer is not affected.
    /// </summary>
    public virtual IEnumerator FlickerLight(float duration)
    {
        float counter;
        counter = default(float);
        while (counter < duration)
        {
            lightningBoltLight.range = UnityEngine.Random.Range(10f, 25f);
            lightningBoltLight.intensity = UnityEngine.Random.Range(0.4f, 1f);
            counter += 0.05f;
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Two phases. In the lightning burst, a player within 3 times AttackDistance is stunned and
    /// takes minimal damage on all six body parts. After a 1-second pause, the laser aims and,
    /// after half a second, hits with 85% odds: extreme torso damage, minimal head damage and
    /// maximal damage to the left or right arm and leg at even odds. With a further 40% chance, a
    /// damaged arm drops the examined object. isFiring is cleared only after the laser finishes and
    /// half a second passes.
    /// </summary>
    public virtual IEnumerator FireAtPlayer()
    {
        isFiring = true;
        ScanLight.enabled = true;
        lightningBolt.enableEmission = true;
        lightningBolt.Play();
        lightningBoltLight.enabled = true;
        lightningAudio.clip = ElectricZapSound;
        lightningAudio.minDistance = 10f;
        lightningAudio.loop = true;
        lightningAudio.volume = 1f;
        lightningAudio.Play();
        if (playerDistance < AttackDistance * 3f)
        {
            playerAttributesFeedback.TakeSanityDamageMin();
            playerAttributesFeedback.Stun();
            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, _transform.position);
            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm, _transform.position);
            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftLeg, _transform.position);
            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm, _transform.position);
            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightLeg, _transform.position);
        }
        yield return StartCoroutine(FlickerLight(1.8f));
        lightningBolt.enableEmission = false;
        lightningBoltLight.enabled = false;
        lightningAudio.Stop();
        yield return new WaitForSeconds(1f);
        StartCoroutine(HandleLaserHousing(player));
        lightningAudio.clip = LaserSound;
        lightningAudio.minDistance = 10f;
        lightningAudio.loop = true;
        lightningAudio.volume = 1f;
        lightningAudio.Play();
        laser.Play();
        yield return new WaitForSeconds(0.5f);
        bool didHitPlayer = UnityEngine.Random.value > 0.15f;
        if (didHitPlayer)
        {
            playerAttributesFeedback.TakeDamageExtreme(HealthBodyPart.Torso, _transform.position);
            float randVal = UnityEngine.Random.value;
            if (randVal > 0.5f)
            {
                playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
                playerAttributesFeedback.TakeDamageMax(HealthBodyPart.LeftArm, _transform.position);
                playerAttributesFeedback.TakeDamageMax(HealthBodyPart.LeftLeg, _transform.position);
            }
            else
            {
                playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
                playerAttributesFeedback.TakeDamageMax(HealthBodyPart.RightArm, _transform.position);
                playerAttributesFeedback.TakeDamageMax(HealthBodyPart.RightLeg, _transform.position);
            }
            if (UnityEngine.Random.value > 0.6f)
            {
                if (playerAttributesFeedback.IsArmDamaged() && playerManager.HasExamineObject())
                {
                    playerManager.ReleaseExamineObject(false);
                }
            }
            playerAttributesFeedback.Stun();
        }
        while (laser.isPlaying)
        {
            yield return null;
        }
        lightningAudio.Stop();
        yield return new WaitForSeconds(0.5f);
        ScanLight.enabled = false;
        isFiring = false;
    }

    /// <summary>
    /// The same lightning burst as FireAtPlayer, without harm, then one laser shot per critter:
    /// aim, electrocute damage and a retreat. Each retreat is started through this component, so it
    /// ends if this bot stops its coroutines. isFiring is cleared even when the list is null or
    /// empty.
    /// </summary>
    public virtual IEnumerator Fire(List<EnemyCritterOnNavMesh> targets)
    {
        isFiring = true;
        if (targets != null)
        {
            if (targets.Count > 0)
            {
                ScanLight.enabled = true;
                lightningBolt.enableEmission = true;
                lightningBolt.Play();
                lightningBoltLight.enabled = true;
                lightningAudio.clip = ElectricZapSound;
                lightningAudio.minDistance = 10f;
                lightningAudio.loop = true;
                lightningAudio.volume = 1f;
                lightningAudio.Play();
                yield return StartCoroutine(FlickerLight(1.8f));
                lightningBolt.enableEmission = false;
                lightningBoltLight.enabled = false;
                lightningAudio.Stop();
                yield return new WaitForSeconds(1f);
                foreach (EnemyCritterOnNavMesh critter in targets)
                {
                    laser.Play();
                    StartCoroutine(HandleLaserHousing(critter.GetTransform()));
                    lightningAudio.clip = LaserSound;
                    lightningAudio.minDistance = 10f;
                    lightningAudio.loop = true;
                    lightningAudio.volume = 1f;
                    lightningAudio.Play();
                    Health eh = critter.GetHealth();
                    if ((bool)eh)
                    {
                        eh.Decrease(HealthDamageType.Electrocute);
                        StartCoroutine(critter.Retreat());
                    }
                    yield return new WaitForSeconds(0.5f);
                    while (laser.isPlaying)
                    {
                        yield return null;
                    }
                    lightningAudio.Stop();
                    yield return new WaitForSeconds(0.5f);
                }
                ScanLight.enabled = false;
            }
        }
        isFiring = false;
    }

    /// <summary>
    /// For the player, the aim point is a child named RunFirstPosition 20% of the time (value above
    /// 0.8), RunSecondPosition 20% of the time (0.6 to 0.8), and the player itself otherwise. The
    /// housing then tracks that point every frame for half a second.
    /// </summary>
    public virtual IEnumerator HandleLaserHousing(Transform target)
    {
        if (target.CompareTag("Player"))
        {
            float rand = UnityEngine.Random.value;
            if (rand > 0.8f)
            {
                target = target.Find("RunFirstPosition");
            }
            else if (rand > 0.6f)
            {
                target = target.Find("RunSecondPosition");
            }
        }
        float counter;
        counter = default(float);
        while (counter < 0.5f)
        {
            laserHousing.LookAt(target);
            counter += Time.deltaTime;
            yield return null;
        }
    }

    public virtual bool IsScanning()
    {
        return isScanning;
    }

    /// <summary>
    /// Runs only while the bot is activated, enabled and powered, showing the scan plane, light and
    /// sound for 2 seconds; isScanning keeps Update from starting another scan meanwhile.
    /// </summary>
    public virtual IEnumerator Scan()
    {
        if (activated && ((MonoBehaviour)this).enabled && powerConsumer.HasPower())
        {
            isScanning = true;
            Transform scanPlane = scanPlaneRenderer.transform;
            ScanLight.enabled = true;
            scanPlaneRenderer.enabled = true;
            analyzeAudio.clip = AnalyzeSound;
            analyzeAudio.loop = true;
            analyzeAudio.Play();
            yield return new WaitForSeconds(2f);
            scanPlaneRenderer.enabled = false;
            ScanLight.enabled = false;
            analyzeAudio.Stop();
            isScanning = false;
        }
    }

    /// <summary>
    /// Vector3.zero clears the special target and makes the bot invincible; any other position
    /// makes it vulnerable again.
    /// </summary>
    public virtual void SetSpecialTarget(Vector3 pos)
    {
        specialTarget = pos;
        if (pos == Vector3.zero)
        {
            health.SetInvincible(true);
        }
        else
        {
            health.SetInvincible(false);
        }
    }

    /// <summary>
    /// Squared horizontal distance, cheaper than a square root; (0,0,0) and (3,9,4) give 25, so any
    /// threshold must be squared as well.
    /// </summary>
    float GetTargetDistance(Vector3 v1, Vector3 v2)
    {
        Vector2 v12 = new Vector2(v1.x, v1.z);
        Vector2 v22 = new Vector2(v2.x, v2.z);
        return (v12 - v22).sqrMagnitude;
    }

    /// <summary>
    /// Returns the special target when one is set, otherwise a point within 5 units on x and z at
    /// the bot's current height.
    /// </summary>
    public virtual Vector3 GetRandomTarget()
    {
        return (specialTarget != Vector3.zero) ? specialTarget : _transform.position + new Vector3(UnityEngine.Random.Range(-5f, 5f), 0, UnityEngine.Random.Range(-5f, 5f));
    }

    /// <summary>
    /// Checks suit, helmet, left shoe and right shoe in order, stopping at the first missing one;
    /// the right shoe is returned only when all four are present, and a missing item gives a falsy
    /// result.
    /// </summary>
    public virtual InventoryItem IsPlayerEquipped()
    {
        InventoryItem suit;
        InventoryItem helmet;
        if ((bool)(suit = playerInventory.GetSuit()))
        {
            helmet = playerInventory.GetHelmet();
        }
        else
        {
            helmet = suit;
        }
        InventoryItem inventoryItem = helmet;
        InventoryItem leftShoe = (!(bool)helmet) ? inventoryItem : playerInventory.GetLeftShoe();
        InventoryItem inventoryItem2 = leftShoe;
        InventoryItem rightShoe = (!(bool)leftShoe) ? inventoryItem2 : playerInventory.GetRightShoe();
        return rightShoe;
    }

    /// <summary>
    /// Vector3.zero means the player is not being targeted.
    /// </summary>
    public virtual void UpdatePlayerPosition(Vector3 pos)
    {
        playerTarget = pos;
        if (playerTarget == Vector3.zero)
        {
            isTargetingPlayer = false;
        }
        else
        {
            isTargetingPlayer = true;
        }
    }

    public virtual bool IsTargetingPlayer()
    {
        return isTargetingPlayer;
    }

    /// <summary>
    /// Does nothing while a firing run is active. It first fires at the player when AttackPlayer is
    /// on, the raycast sees the player and the player is within 10 times AttackDistance. Then,
    /// unless a critter attack is already running, it fires at nearby critters while the player is
    /// inside CheckForCrittersRadius and the last sensed list is not empty.
    /// </summary>
    IEnumerator DoSecurityAttack()
    {

        if (!isFiring)
        {
            if (AttackPlayer && playerVisible && playerDistance < (AttackDistance * 10f))
            {
                yield return StartCoroutine(FireAtPlayer());
            }
            if (isHandlingCritterSecurity)
            {
                yield break;
            }

            // The runtime equality helper compares the list with null before its Count is read.
            if (!(playerDistance >= CheckForCrittersRadius) && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(currentCrittersInProximity, null) && currentCrittersInProximity.Count > 0)
            {
                isHandlingCritterSecurity = true;
                yield return StartCoroutine(Fire(currentCrittersInProximity));
                isHandlingCritterSecurity = false;
            }
        }
    }
}
#pragma warning restore 219
