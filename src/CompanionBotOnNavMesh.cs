/*
 * Drives a wheeled companion robot that moves on the Unity navigation mesh through a state machine
 * of home, patrol, approach, conversation, return and noise-investigation states. Update runs that
 * machine every frame, but perception, position saving and talk handling run only on a half-second
 * tick that calls Sense, whose results (visibility, view, squared distance) the states then read.
 * Wheels, blinking lights and rolling sound follow the agent's velocity, and FixedUpdate adds
 * torque to keep the body upright. A bot set up to attack the player also fires a laser coroutine
 * with random hit and body-part damage. The follow flag and the bot's pose are saved and restored
 * through the game data manager under the bot's GUID.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.AI;

[Serializable]
public class CompanionBotOnNavMesh : MonoBehaviour
{
  public float WheelRotationSpeed = 5f;

  public AudioClip RollingWheelSound;

  [Tooltip("If provided, this bot will ignore the player until a PDK is set")]
  public string SensePlayerOnPDK = null;

  [Tooltip("Adjust the speed of this nav agent")]
  public float NavAgentSpeedModifier = 1f;

  /// <summary>
  /// Visited in array order and wrapped back to the first entry; a null or empty array keeps the
  /// bot at home.
  /// </summary>
  public GameObject[] PatrolPoints;
  /// <summary>
  /// Used both as the look-ahead factor for the predicted up vector and, squared, as the torque
  /// gain in FixedUpdate.
  /// </summary>
  public float PredictedUpSpeed = 4f;
  public float FieldOfViewAngle = 160;
  /// <summary>
  /// Lines spoken on successive greetings, indexed by greetedPlayerCnt and clamped to the last
  /// entry.
  /// </summary>
  public string[] WarningStatements;
  public bool DoSecurity = false;
  public bool CheckForAccessToken = false;
  public string RequestedAccessTokenPDK = null;
  public string LowPowerPDK = null;

  [Tooltip("If true this bot will attempt to follow the player closely")]
  public bool FollowPlayer = false;

  [Tooltip("The speed at which this bot should turn")]
  public float LookAtSpeed = 1f;
  /// <summary>
  /// Compared against a squared distance, so the default of 100 means a range of 10 units.
  /// </summary>
  public float SightDistance = 100f;
  public float AttackDistance = 2f;
  public bool AttackOnSight = true;

  [Tooltip("If true this bot will attempt to attack the player with frickin' lasers")]
  public bool AttackPlayer = false;

  [Tooltip("If false this bot will ignore RigidbodyAudio type collisions when stuff falls on the floor")]
  public bool DoHandleHeardSomething = true;

  [Tooltip("If true, this bot can handle CullingDoorHandlers and CullingDoors if they are in the path")]
  public bool AllowOpenDoors = false;
  public LayerMask AllowOpenDoorsLayermask;

  /// <summary>
  /// Built in Awake from the Default, Concrete and PlayerLayer layers and used for the
  /// line-of-sight test.
  /// </summary>
  private LayerMask playerVisibilityLayer;
  private bool isMQ;
  private Transform _transform;
  private Rigidbody _rigidbody;
  private Transform customTarget;
  /// <summary>
  /// Counts greetings given; with DoSecurity up to three are spoken, after which the bot fires at
  /// the player.
  /// </summary>
  private int greetedPlayerCnt = 0;
  private bool greetedPlayer = false;
  private float lastGreetedPlayerTime = 0f;
  private Vector3 homePosition;
  private Transform player;
  private PlayerManager playerManager;
  private NavMeshAgent navAgent;
  private String currentTraversableAreaName;
  private AudioSource botAudio;
  private InteractiveRobot interactiveRobot;
  private PlayerInteractiveRobot playerInteractiveRobot;
  private Transform head;
  private Transform lens;
  private Transform leftWheel;
  private Transform rightWheel;
  private GameDataManager gameDataManager;
  /// <summary>
  /// The bot starts at home and leaves that state on a later tick, or at once when
  /// ConfigureAttackPlayer or a restored follow flag sets MovingTowardsPlayer.
  /// </summary>
  private CompanionRobotState state = CompanionRobotState.AtHome;
  private CompanionRobotState nextState = CompanionRobotState.MovingTowardsPlayer;
  private TransitionState currentTransitionState = TransitionState.Loop;
  private float currentWheelRotationSpeed = 2f;
  private Quaternion rotation;
  private Vector3 lookPos;
  private bool foundNavMesh = false;
  private float rotationCounter = 0;
  private Vector3 lastRotation;
  private int patrolPointIndex = 0;
  private bool accessTokenShown = false;
  private int accelerationCounter = 0;
  private BlinkingLightGroup blinkingLightGroup;
  private bool playerVisible = false;
  private bool playerInView = false;
  /// <summary>
  /// Squared distance to the player, refreshed only while sensing is allowed.
  /// </summary>
  private float playerDistance;
  /// <summary>
  /// Set to Vector3.zero when the player is out of range; the security check treats zero as no
  /// known location.
  /// </summary>
  private Vector3 lastKnownPlayerLocation;
  private Transform heardSomethingTransform;
  /// <summary>
  /// Starts at -1 so the first half-second tick in Update runs about 1.5 seconds after start
  /// instead of 0.5.
  /// </summary>
  private float counter = -1;
  private int warningCounter = 0;
  private float inViewCounter = 0;
  private float senseCounter = 0;
  private float idlingCounter = 0;
  private float atHomeCounter = 0;
  private float patrolPointCounter = 0;
  private float movingTowardsHomeCounter = 0;
  private float searchingForNavMeshCounter = 0;
  private float movingTowardsPlayerCounter = 0;
  private float attackingPlayerCounter = 0;
  private float recoveringFromAttackCounter = 0;
  private float disengagingAttackCounter = 0;
  private float conversingWithPlayerCounter = 0;
  private float confusedCounter = 0;
  private float heardSomethingCounter = 0;
  private float investigatingCounter = 0;
  private float continueInvestigatingCounter = 0;
  private GameDataSerializable gameDataSerializable;
  private Transform laserHousing = null;
  private ParticleSystem laser = null;
  private AudioSource laserAudio = null;

  [Tooltip("The sound of lasers")]
  public AudioClip LaserSound;
  private PlayerAttributesFeedback playerAttributesFeedback;
  private Health health;
  private bool hasHealth = false;
  private bool isFiring = false;
  private int doDebug = 1;
  /// <summary>
  /// Selects which offset CheckBlockedByDoor adds to the ray origin on the next call.
  /// </summary>
  private int doorRaycastCount = 0;
  private float openDoorCounter = 0;
  private float movingTowardsPatrolPointCounter = 0;
  /// <summary>
  /// Last target sent to the navigation manager; SetDestination skips identical repeats.
  /// </summary>
  private Vector3 lastDestination;
  private float lastSentAccessTabletInstructions = -1;

  public virtual void Awake()
  {
    _transform = transform;
    isMQ = _transform.name.Contains("MainQuarters");
    gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
    _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
    // A low angular velocity cap keeps the bot from spinning fast when the upright torque in
    // FixedUpdate acts.
    _rigidbody.maxAngularVelocity = 0.5f;
    player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
    playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
    playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
    playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
    interactiveRobot = (InteractiveRobot)_transform.GetComponent(typeof(InteractiveRobot));
    navAgent = (NavMeshAgent)_transform.GetComponent(typeof(NavMeshAgent));
    blinkingLightGroup = (BlinkingLightGroup)_transform.GetComponentInChildren(typeof(BlinkingLightGroup));
    homePosition = _transform.position;
    head = _transform.Find("Head").transform;
    lens = head.Find("Lens").transform;
    leftWheel = _transform.Find("LeftWheel").transform;
    rightWheel = _transform.Find("RightWheel").transform;
    lastRotation = _transform.eulerAngles;
    AudioManager audioManager = AudioManager.GetInstance();
    botAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_companionbot");
    botAudio.priority = 10;
    botAudio.clip = RollingWheelSound;
    playerVisibilityLayer = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Concrete")) | (1 << LayerMask.NameToLayer("PlayerLayer"));
    gameDataManager = GameDataManager.GetInstance();

    // Attack setup runs here so the laser objects exist before the first Sense call can start
    // FireAtPlayer.
    if (AttackPlayer)
      ConfigureAttackPlayer();

    health = (Health)_transform.GetComponent(typeof(Health));
  }

  public virtual void ConfigureAttackPlayer()
  {
    FollowPlayer = true;
    AttackPlayer = true;
    state = CompanionRobotState.MovingTowardsPlayer;

    if (!laserHousing)
    {
      laserHousing = _transform.Find("Head/Laser Housing");
      laser = (ParticleSystem)laserHousing.Find("Laser").GetComponent(typeof(ParticleSystem));
      AudioManager audioManager = AudioManager.GetInstance();
      laserAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_laserbot");
    }
  }

  public virtual void Start()
  {
    if (gameDataManager.HasData(gameDataSerializable.GUID + "_follow_player"))
      FollowPlayer = gameDataManager.GetData(gameDataSerializable.GUID + "_follow_player", false);

    if (gameDataManager.HasPosition(gameDataSerializable.GUID))
    {
      _transform.eulerAngles = gameDataManager.GetEulerAnglesByGUID(gameDataSerializable.GUID);
      _transform.position = gameDataManager.GetPositionByGUID(gameDataSerializable.GUID);

      if (FollowPlayer)
        state = CompanionRobotState.MovingTowardsPlayer;
    }

    // Caching presence of Health lets Update skip death and stun checks for bots without it.
    if (health) hasHealth = true;
  }

  public virtual void SetFollowPlayer(bool follow)
  {
    FollowPlayer = follow;
    gameDataManager.SetData(gameDataSerializable.GUID + "_follow_player", follow);
  }

  public virtual void SetDead()
  {
    StopAllCoroutines();
    botAudio.Stop();
    laserAudio.Stop();
    laser.Stop();
    InteractiveRobotAperture interactiveRobotAperture = (InteractiveRobotAperture)_transform.GetComponentInChildren(typeof(InteractiveRobotAperture));
    if (interactiveRobotAperture) interactiveRobotAperture.Stop();
    navAgent.enabled = false;
    _rigidbody.isKinematic = false;
  }

  public virtual void Sense(float deltaTime)
  {
    if (!(senseCounter <= 0.25f)) {

      senseCounter = 0;
      bool hasSensed = true;

      if (!String.IsNullOrEmpty(SensePlayerOnPDK) && !gameDataManager.HasPlayerDataValue(SensePlayerOnPDK))
        hasSensed = false;

      if (hasSensed)
      {
        playerVisible = PhysicsUtility.IsPlayerVisible(lens.position, player.position, playerVisibilityLayer);
        playerInView = PhysicsUtility.IsPositionInView(lens, player.position, FieldOfViewAngle);
        playerDistance = (_transform.position - player.position).sqrMagnitude;
        PhysicsUtility.UpdateNavMeshObstacleAvoidanceType(navAgent, playerDistance, SightDistance);
        // Stored for other states; nothing in this class reads it besides this assignment.
        foundNavMesh = SampleNavMesh();
        // Only fire weapons if the bot is within visibility range and fov
        if (AttackPlayer && !isFiring && playerVisible && playerInView && playerDistance < SightDistance)
        {
          StartCoroutine(FireAtPlayer());
        }
      }
    }
    senseCounter += deltaTime;
  }

  public virtual IEnumerator FireAtPlayer()
  {
    isFiring = true;
    StartCoroutine(HandleLaserHousing(player));
    laserAudio.clip = LaserSound;
    laserAudio.minDistance = 10f;
    laserAudio.loop = true;
    laserAudio.volume = 1.0f;
    laserAudio.Play();
    laser.Play();

    yield return new WaitForSeconds(0.5f);

    // Determine whether this shot hits the player
    bool didHitPlayer = UnityEngine.Random.value > 0.15f;

    if (didHitPlayer)
    {
      playerAttributesFeedback.TakeDamageExtreme(HealthBodyPart.Torso, _transform.position);

      float randVal = UnityEngine.Random.value;

      if (randVal > 0.5f)
      {
        playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
        playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm, _transform.position);
        playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftLeg, _transform.position);
      }
      else
      {
        playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
        playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm, _transform.position);
        playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightLeg, _transform.position);
      }

      playerAttributesFeedback.Stun();

      // With a 40% chance, a player whose arm is damaged drops the object being examined.
      if (UnityEngine.Random.value > 0.6f && playerAttributesFeedback.IsArmDamaged() && playerManager.HasExamineObject())
        playerManager.ReleaseExamineObject(false);
    }

    while (laser.isPlaying)
      yield return null;

    laserAudio.Stop();

    yield return new WaitForSeconds(0.5f);

    isFiring = false;
  }

  public virtual void HandlePlayerDropExamineObjectFromAttack()
  {
  }

  public virtual IEnumerator HandleLaserHousing(Transform target)
  {
    // Occasionally make the aim look off target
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

    float counter = 0;
    while (counter < 0.5f)
    {
      laserHousing.LookAt(target);
      counter += Time.deltaTime;
      yield return null;
    }
  }

  public virtual bool SampleNavMesh()
  {
    NavMeshHit hit;
    return NavMesh.SamplePosition(_transform.position, out hit, 1f, 1 << NavMesh.GetAreaFromName("Walkable")) ? true : false;
  }

  public virtual bool IsPlayerInView(bool look)
  {
    bool inView = playerVisible;
    if (inView)
      inView = playerDistance < SightDistance;

    return inView;
  }

  public virtual bool IsPlayerBelow()
  {
    return player.position.y < _transform.position.y;
  }

  private IEnumerator SetTransitionState(TransitionState ts)
  {
    if (currentTransitionState != ts)
    {
      currentTransitionState = ts;
      yield return new WaitForSeconds(0.5f);
    }
  }

  public virtual void FixedUpdate()
  {
    Vector3 predictedUp = Quaternion.AngleAxis(_rigidbody.angularVelocity.magnitude * PredictedUpSpeed, _rigidbody.angularVelocity) * _transform.up;
    Vector3 torqueVector = Vector3.Cross(predictedUp, Vector3.up);
    _rigidbody.AddTorque(torqueVector * PredictedUpSpeed * PredictedUpSpeed);
  }

  public virtual void CheckMovingTowardsPlayer()
  {
    bool movingTowardsPlayer = false;

    if (playerInView && playerVisible)
      if (interactiveRobot.HasSpecialQuestion())
        movingTowardsPlayer = true;
      else if (CheckForAccessToken)
        if (!accessTokenShown)
          movingTowardsPlayer = true;

    if (movingTowardsPlayer)
      state = CompanionRobotState.MovingTowardsPlayer;
  }

  public virtual bool _isLowPower()
  {
    bool isLowPower = false;
    if (!String.IsNullOrEmpty(LowPowerPDK))
      isLowPower = !gameDataManager.HasPlayerDataValue(LowPowerPDK);

    return isLowPower;
  }

  public virtual bool CheckBlockedByDoor()
  {
    RaycastHit hit;
    Vector3 position = head.position;

    if (doorRaycastCount == 0)
      position += Vector3.up;
    else if (doorRaycastCount == 1)
      position += _transform.right;
    else if (doorRaycastCount == 2)
      position += _transform.right * -1;
    else
      position += Vector3.up;

    doorRaycastCount++;
    if (doorRaycastCount >= 2)
      doorRaycastCount = 0;

    if (Physics.Raycast(position, _transform.forward, out hit, 5f, (int)AllowOpenDoorsLayermask))
    {
      CullingDoorHandler cullingDoorHandler = (CullingDoorHandler)hit.transform.GetComponentInChildren(typeof(CullingDoorHandler));

      if (!cullingDoorHandler)
      {
        CullingDoor cullingDoor = (CullingDoor)hit.transform.GetComponentInChildren(typeof(CullingDoor));

        if (cullingDoor)
          cullingDoorHandler = cullingDoor.GetCullingDoorHandler();
      }

      // Only handlers with a positive hold-open time are triggered, with their error messages
      // turned off.
      if (cullingDoorHandler && cullingDoorHandler.HoldOpenDuration > 0)
      {
        cullingDoorHandler.SetPlayDoorErrorMessages(false);
        StartCoroutine(cullingDoorHandler.Activate());
      }
    }

    return false;
  }

  private void CheckOpenDoors(float deltaTime)
  {
    if (openDoorCounter > 2f && AllowOpenDoors)
    {
      CheckBlockedByDoor();
      openDoorCounter = 0;
    }

    openDoorCounter += deltaTime;
  }

  public virtual bool IsConversingWithPlayer()
  {
    bool conversing = playerInteractiveRobot.GetInteractiveRobotState() == InteractiveRobotState.ShowingQuestions;

    if (conversing)
      conversing = interactiveRobot.GetInteractiveRobotHandler().GetPlayerTalkParticipant().participantTransform == _transform;

    if (conversing)
      conversing = playerInteractiveRobot.GetPlayerTalk().IsEnabled();

    return conversing;
  }

  public virtual void Update()
  {
    if (hasHealth)
    {
      if (health.IsDead())
      {
        if (navAgent.enabled)
          SetDead();

        return;
      }
      else if (health.IsStunned())
        return;
    }

    HandleWheelRotation(Time.deltaTime);

    // Half-second tick: saves the pose, senses, updates talk with the squared distance, and may
    // switch state before the switch below runs.
    if (!(counter <= 0.5f)) {

      counter = 0;
      gameDataManager.SetPositionAndEulerAngles(_transform, false);
      Sense(0.5f);
      interactiveRobot.HandlePlayerTalk(playerDistance, 0.5f);

      // Being within range here is enough; the player need not be visible for the location to be
      // recorded.
      if (playerDistance < SightDistance)
        lastKnownPlayerLocation = player.position;
      else
        lastKnownPlayerLocation = Vector3.zero;

      CheckMovingTowardsPlayer();

      // An active conversation with this bot overrides whatever state the checks above chose.
      if (IsConversingWithPlayer())
        state = CompanionRobotState.ConversingWithPlayer;
    }

    counter += Time.deltaTime;

    switch (state)
    {
      case CompanionRobotState.AtHome:
        // SetDestination ignores repeats, so calling it every frame sends home only once.
        SetDestination(homePosition);
        // Every three seconds a bot with patrol points clears its stopping distance and, unless
        // following the player, starts patrolling.
        if (!(atHomeCounter <= 3f)) {

          atHomeCounter = 0;
          interactiveRobot.StopFollowingTarget();

          if (PatrolPoints != null && PatrolPoints.Length > 0)
          {
            navAgent.stoppingDistance = 0;

            if (!FollowPlayer)
              state = CompanionRobotState.MovingTowardsPatrolPoint;
          }
        }

        atHomeCounter += Time.deltaTime;
        break;
      case CompanionRobotState.MovingTowardsPatrolPoint:
        // The timer lets the patrol logic run every five seconds.
        if (patrolPointCounter > 5f || patrolPointCounter < 0) {

          patrolPointCounter = 0;
          navAgent.speed = 4 * NavAgentSpeedModifier;
          interactiveRobot.StopFollowingTarget();

          if (PatrolPoints != null && PatrolPoints.Length > 0)
          {
            // Advances to the next patrol point only after the agent has arrived: no pending path,
            // remaining distance within the stopping distance, and either a path or zero velocity.
            // With three points the index goes 0, 1, 2, 0.
            if (!navAgent.pathPending && !(navAgent.remainingDistance > navAgent.stoppingDistance) && (navAgent.hasPath || navAgent.velocity.sqrMagnitude == 0))
            {
              patrolPointIndex++;

              if (patrolPointIndex > PatrolPoints.Length - 1)
                patrolPointIndex = 0;

              SetDestination(PatrolPoints[patrolPointIndex].transform.position);
            }
          }
          else
            SetDestination(homePosition);
        }

        patrolPointCounter += Time.deltaTime;
        CheckOpenDoors(Time.deltaTime);
        break;
      case CompanionRobotState.MovingTowardsPlayer:
        // Used both as the one-second interval for this state and as the amount added to
        // lastGreetedPlayerTime on each tick.
        float deltaTime = 1f;

          if (!(movingTowardsPlayerCounter <= deltaTime)) {

          movingTowardsPlayerCounter = 0;
          interactiveRobot.FollowTarget(player);
          navAgent.speed = 5.5f * NavAgentSpeedModifier;

          // Squared distance: within 3 units the bot backs off 1.7 units behind its head; farther
          // away it heads 80% of the way to the player and stops 7 units short.
          if (playerDistance < 9)
          {
            navAgent.stoppingDistance = 0;
            SetDestination(_transform.position + (head.forward * -1.7f));
          }
          else
          {
            navAgent.stoppingDistance = 7;
            SetDestination(Vector3.Lerp(_transform.position, player.position, 0.8f));
          }

          // Within 5 units (squared 25); a zero distance means no reading yet.
          if (playerDistance < 25 && playerDistance > 0)
          {
            if (CheckForAccessToken && !accessTokenShown && greetedPlayerCnt > 0 && !_isLowPower())
              checkForTablet();

            if (!_isLowPower())
              if (greetedPlayerCnt < 3)
              {
                if ((!DoSecurity && greetedPlayerCnt == 0) || DoSecurity)
                {
                  if (!interactiveRobot.IsPlaying() && !IsBusyBotInProximity(player.position, 10f, "Clues"))
                  {
                    if (WarningStatements != null && WarningStatements.Length > 0)
                    {
                      StartCoroutine(HandlePlayAudioClip(WarningStatements[Math.Min(greetedPlayerCnt, WarningStatements.Length - 1)], interactiveRobot));
                      greetedPlayerCnt++;
                    }
                    else
                    {
                      // Without warning lines, the greeting plays only when the helmet's right
                      // speaker is silent and the last dialogue was over a minute ago.
                      if (!playerManager.GetPlayerHelmet().GetInEarRightAudioSpeaker().isPlaying && interactiveRobot.GetTimeLastDialogue() > 0 && Time.time - interactiveRobot.GetTimeLastDialogue() > 60)
                        StartCoroutine(HandlePlayAudioClip(interactiveRobot.GetGreeting(), interactiveRobot));

                      if (CheckForAccessToken && !gameDataManager.HasPlayerDataKey(RequestedAccessTokenPDK))
                        gameDataManager.SetPlayerData(RequestedAccessTokenPDK, true);

                      greetedPlayerCnt++;
                    }

                    state = CompanionRobotState.ConversingWithPlayer;
                  }
                }
                else if (isMQ && !gameDataManager.HasPlayerDataKey("DoYouHaveAQuestion"))
                {
                  if (lastGreetedPlayerTime > 22 && interactiveRobot.HasSpecialQuestion() && !interactiveRobot.IsPlaying())
                  {
                    StartCoroutine(HandlePlayAudioClip("DoYouHaveAQuestion", interactiveRobot));
                    gameDataManager.SetPlayerData("DoYouHaveAQuestion", true);
                  }

                  lastGreetedPlayerTime += deltaTime;
                }
              }
              else if (DoSecurity)
              {
                if (!interactiveRobot.IsPlayerShocked() && !accessTokenShown)
                  StartCoroutine(interactiveRobot.Fire(player));
              }
              else
                interactiveRobot.ResetPlayerShocked();
          }

          // A non-following bot goes back to patrol when the player leaves its view or isn't
          // facing it.
          if (!playerInView || !interactiveRobot.IsPlayerFacingRobot())
          {
            if (!FollowPlayer)
              state = CompanionRobotState.MovingTowardsPatrolPoint;
          }
        }

        movingTowardsPlayerCounter += Time.deltaTime;

        // A security bot that reaches the player's last known location stops its path and, unless
        // following, heads home.
        if (DoSecurity && lastKnownPlayerLocation != Vector3.zero && IsCloseEnough(_transform.position, lastKnownPlayerLocation))
        {
          navAgent.Stop();
          navAgent.ResetPath();

          if (!FollowPlayer)
            state = CompanionRobotState.MovingTowardsHome;

          break;
        }
        else
        {
          CheckOpenDoors(Time.deltaTime);
          break;
        }
      case CompanionRobotState.ConversingWithPlayer:
        interactiveRobot.FollowTarget(player);

        // Once per second the bot closes 30% of the gap to the player with a 1.5-unit stopping
        // distance.
        if (!(conversingWithPlayerCounter <= 1f)) {

          conversingWithPlayerCounter = 0;
          navAgent.stoppingDistance = 1.5f;
          SetDestination(Vector3.Lerp(_transform.position, player.position, 0.3f));

          // A token-checking bot whose tablet test fails, while both sides are silent and idle,
          // ends the talk: security bots resume approaching and others go home.
          if (!_isLowPower() && CheckForAccessToken && !checkForTablet() && !interactiveRobot.IsPlaying() && playerInteractiveRobot.GetInteractiveRobotState() == InteractiveRobotState.Idle) {
            if (DoSecurity)
              state = CompanionRobotState.MovingTowardsPlayer;
            else if (!FollowPlayer)
              state = CompanionRobotState.MovingTowardsHome;

            conversingWithPlayerCounter = 0;
          }

          // Regardless of the bot's state, if the player manually terminates the bot's dialogue when the bot is following, move back towards the player
          if (!IsConversingWithPlayer())
            if (FollowPlayer)
              state = CompanionRobotState.MovingTowardsPlayer;
            else
              state = CompanionRobotState.MovingTowardsHome;
        }

        conversingWithPlayerCounter += Time.deltaTime;
        break;
      case CompanionRobotState.MovingTowardsHome:
        navAgent.speed = 4 * NavAgentSpeedModifier;
        interactiveRobot.StopFollowingTarget();
        navAgent.stoppingDistance = 0;
        SetDestination(homePosition);

        // IsCloseEnough compares only x and z, so height differences don't stop the bot from
        // counting as home.
        if (IsCloseEnough(_transform.position, homePosition))
          if (!FollowPlayer)
          {
            state = CompanionRobotState.AtHome;
            navAgent.Stop();
            navAgent.ResetPath();
          }

        CheckOpenDoors(Time.deltaTime);
        break;
      case CompanionRobotState.HeardSomething:
        // Looks towards the sound every frame; after one second it switches to Investigating and
        // heads to a point offset 1 to 2 units on x and z from the source.
        if (heardSomethingTransform)
          interactiveRobot.LookAtTarget(heardSomethingTransform.position);

        if (!(heardSomethingCounter <= 1f)) {

          heardSomethingCounter = 0;
          state = CompanionRobotState.Investigating;
          SetDestination(heardSomethingTransform.position + new Vector3(UnityEngine.Random.Range(1f, 2f), 0, UnityEngine.Random.Range(1f, 2f)));
        }

        heardSomethingCounter += Time.deltaTime;
        // Falls through so the investigation timers also advance while the bot is still turning
        // towards the sound.
        goto case CompanionRobotState.Investigating;
      case CompanionRobotState.Investigating:
        interactiveRobot.StopFollowingTarget();

        if (!(investigatingCounter <= 1f)) {

          investigatingCounter = 0;
        
          // Ends the investigation on arrival, or after about six one-second checks, since the
          // counter rises by one per check.
          if (ReachedDestination() || continueInvestigatingCounter > 5f) {
          
            continueInvestigatingCounter = 0;
            
            if (FollowPlayer)
              state = CompanionRobotState.MovingTowardsPlayer;
            else
              state = CompanionRobotState.MovingTowardsPatrolPoint;
          }

          continueInvestigatingCounter++;
        }

        investigatingCounter += Time.deltaTime;
        break;
    }
  }


  private void SetDestination(Vector3 pos)
  {
    if (pos != lastDestination) {
      NavigationMeshManager.SetDestination(navAgent, pos);
      lastDestination = pos;
    }
  }

  public virtual IEnumerator HandlePlayAudioClip(RobotSpeechData statement, InteractiveRobot interactiveRobot)
  {
    // Wait until the player stops playing audio
    yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());

    StartCoroutine(playerInteractiveRobot.PlayAudioClip(statement, interactiveRobot));
  }

  public virtual IEnumerator HandlePlayAudioClip(string statement, InteractiveRobot interactiveRobot)
  {
    // Wait until the player stops playing audio
    yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());

    StartCoroutine(playerInteractiveRobot.PlayAudioClip(statement, interactiveRobot));
  }

  private bool checkForTablet()
  {
    ExamineObject obj = playerManager.GetExamineObject();

    if (obj != null)
    {
      string examineObjectName = obj.GetTransform().gameObject.name;

      if (examineObjectName.StartsWith("EdnaTablet"))
      {
      }
      else if (examineObjectName.StartsWith("NataliyaTablet"))
      {
        if (DoSecurity)
        {
          accessTokenShown = true;

          if (!FollowPlayer)
            state = CompanionRobotState.MovingTowardsPatrolPoint;

          StartCoroutine(HandlePlayAudioClip("HelloNataliya", interactiveRobot));
        }
      }
      else if (examineObjectName.StartsWith("LeifTablet"))
      {
        if (DoSecurity)
        {
          accessTokenShown = true;

          if (!FollowPlayer)
            state = CompanionRobotState.MovingTowardsPatrolPoint;

          StartCoroutine(HandlePlayAudioClip("HelloLeif", interactiveRobot));
        }
      }

      return state == CompanionRobotState.MovingTowardsPatrolPoint;
    }

    return false;
  }

  public virtual void SetHeardSomething(Transform t)
  {
    if (DoHandleHeardSomething && !PhysicsUtility.IsPositionInView(lens, t.position, FieldOfViewAngle))
    {
      heardSomethingTransform = t;

      if (Vector3.Distance(_transform.position, heardSomethingTransform.position) < AttackDistance * 10)
        state = CompanionRobotState.HeardSomething;
    }
  }

  public virtual void HandleWheelRotation(float deltaTime)
  {
    if (navAgent.velocity.magnitude > 0.1f)
    {
      Vector3 toMove = (Vector3.right * deltaTime * WheelRotationSpeed * currentWheelRotationSpeed);
      Vector3 rToMove = (Vector3.right * deltaTime * WheelRotationSpeed * currentWheelRotationSpeed) * -1;

      if (rotationCounter > 0.15f)
      {
        rotationCounter = 0;

        if (blinkingLightGroup)
          blinkingLightGroup.DoBlink();

        if (_transform.eulerAngles.y > lastRotation.y)
        {
          leftWheel.Rotate(toMove);
          rightWheel.Rotate(rToMove);
        }
        else
        {
          leftWheel.Rotate(rToMove);
          rightWheel.Rotate(toMove);
        }

        if (!botAudio.isPlaying)
        {
          botAudio.clip = RollingWheelSound;
          botAudio.Play();
        }

        lastRotation = _transform.eulerAngles;
      }
      else
      {
        leftWheel.Rotate(toMove);
        rightWheel.Rotate(toMove);

        if (!botAudio.isPlaying)
        {
          botAudio.clip = RollingWheelSound;
          botAudio.Play();
        }
      }

      rotationCounter += Time.deltaTime;
    }
    else if (botAudio.isPlaying)
    {
      botAudio.Stop();

      if (blinkingLightGroup)
        blinkingLightGroup.StopBlinking();
    }
  }

  public virtual bool IsCloseEnough(Vector3 v1, Vector3 v2)
  {
    bool isXClose = System.Math.Round(v1.x, 1) == System.Math.Round(v2.x, 1);
    bool isZClose = System.Math.Round(v1.z, 1) == System.Math.Round(v2.z, 1);

    if (!isXClose)
      isXClose = System.Math.Round(v1.x) == System.Math.Round(v2.x);

    if (!isZClose)
      isZClose = System.Math.Round(v1.z) == System.Math.Round(v2.z);

    bool isClose = isXClose;

    if (isXClose)
      isClose = isZClose;

    return isClose;
  }

  public virtual Transform GetTransform()
  {
    return _transform;
  }

  public virtual bool ReachedDestination()
  {
    return navAgent.isOnNavMesh && !navAgent.pathPending && !(navAgent.remainingDistance > navAgent.stoppingDistance) && (navAgent.hasPath || navAgent.velocity.sqrMagnitude == 0) ? true : false;
  }

  public virtual bool IsBusyBotInProximity(Vector3 center, float radius, String layerName)
  {
    int layer = LayerMask.NameToLayer(layerName);
    int layerMask = 1 << layer;
    Collider[] hitColliders = Physics.OverlapSphere(center, radius, layerMask);

    if (hitColliders != null && hitColliders.Length > 0)
    {
      int i = 0;
      InteractiveRobot interactiveRobot;

      Collider[] colliders = hitColliders;
      int count = colliders.Length;

      while (i < count)
      {
        if (colliders[i].gameObject.CompareTag("SentryRobot"))
        {
          interactiveRobot = (InteractiveRobot)colliders[i].gameObject.GetComponent("InteractiveRobot");

          if (interactiveRobot && interactiveRobot.IsPlaying())
            return true;
        }

        i++;
      }
    }

    return false;
  }
}
