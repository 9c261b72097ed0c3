/*
 * Drives an interactive robot in Unity. Awake caches its own parts, the scene managers and,
 * outside the "Introduction" scene, the player's components. It also creates three audio sources
 * and wires a key handler and an InteractiveRobotHandler to the JSON manager under JSONKeyName.
 * Each frame, HandleTargeting turns the head: a pending targetPosition, played by the
 * LookAtPosition coroutine and guarded by isLooking, wins over a followed targetTransform, and
 * with neither the head eases back to its start rotation. Speech goes through
 * PlayerInteractiveRobot after WaitUntilNotBusy, and HandlePlayingAudioClip plays statements one
 * at a time. Fire zaps a nearby target and, for the player, builds up hits toward damage and a
 * shock state.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

[System.Serializable]
public class InteractiveRobot : MonoBehaviour {
    public AudioClip RotateSound;

    public bool DoMonitorPlayer = true;

    public String HeadTransformName = "Head";

    [Tooltip("Specify the name to use from the JSON file. If not specified, uses the Transform name.")]
    public String JSONKeyName;

    public AudioClip ElectricZapSound;

    /// <summary>
    /// Compared directly with the playerDistance argument of HandlePlayerTalk; nothing here squares
    /// or takes the root of either value.
    /// </summary>
    [Tooltip("The maximum distance (in sqrMagnitude) that the player can stay in conversation with this bot")]
    public float TalkMaxDistance = 38f;


    /// <summary>
    /// Used as the Slerp fraction together with deltaTime, so each frame closes part of the
    /// remaining angle: at 60 fps, 0.0167 × 3.5 ≈ 0.058, or about 6% per frame.
    /// </summary>
    [Tooltip("The speed at which this robot should turn to face the player")]
    public float RotationSpeedModifier = 3.5f;

    [Tooltip("This is useful for stationary bots or any bot that should always speak out loud")]
    public bool AlwaysNearby = false;

    /// <summary>
    /// Read only in Awake, where it is copied to the dialogue source's spatialBlend; changing it
    /// later does not reach the source.
    /// </summary>
    public float DialogueSpatialAudio = 0.3f;


    private Transform _transform;

    private float playerNearbyDistance = 30f;
    private Transform player;
    private PlayerManager playerManager;
    private Headbob playerHeadbob;
    private Transform playerCamera;
    private PlayerUI playerUI;
    private Collider playerCollider;
    private PlayerAttributesFeedback playerAttributesFeedback;
    private GameDataManager gameDataManager;
    private JSONManager jsonManager;
    private RoboticVoice roboticVoice;
    private PlayerHelmet playerHelmet;

    private RobotSpeechLight robotSpeechLight;
    private ResourceManager resourceManager;

    private PlayerInteractiveRobot playerInteractiveRobot;
    private Quaternion headStartRotation;
    private Transform head;
    private AudioSource botAudio;
    private AudioSource dialogueAudio;
    private Vector3 headStartPosition;
    private Vector3 startPosition;

    private InteractiveRobotAperture lens;

    private AudioSource lightningAudio;
    private LightningBolt lightningBolt;

    /// <summary>
    /// Counts in-range firings; Fire turns every few of them into one hit on the player, as traced
    /// in Fire.
    /// </summary>
    private float counter;

    private bool isFiring = false;
    private int hitCount = 0;

    private bool isPlayerShocked = false;

    private Rewired.Player replayer;

    private Health health;

    /// <summary>
    /// Replaceable through SetSelectionQuestionHandler.
    /// </summary>
    private SelectQuestionHandler selectionQuestionHandler = new DefaultSelectQuestionHandler();

    /// <summary>
    /// -1 means this robot has not spoken yet; HandlePlayingAudioClip stamps Time.time here when a
    /// statement starts.
    /// </summary>
    private float timeLastDialogue = -1;

    private InteractiveRobotPlayerDataKeyHandler keyHandler = new InteractiveRobotPlayerDataKeyHandler();

    private InteractiveRobotHandler robotHandler;

    private bool isMQ;
    private bool isRemote;

    private InteractiveRobotJSON interactiveRobotJSON = new InteractiveRobotJSON();

    private float playerVisibilityCounter = 0;

    private float playerCounter = 0;

    private float triggeredPDKCounter = 0;

    //The following fields correspond to different behaviors and/or states of bots.
    //	When TRUE, the bot will turn to look and follow a specified Transform.
    private bool hasSpecialQuestion = false;

    //	Used to set a target position that the bot should rotate to look at
    private Vector3 targetPosition;

    //	Transform that the bot should turn to follow
    private Transform targetTransform;

    //	How long to stay focused on the target position after rotating to it
    private float targetPositionDuration = 2f;

    private bool isLooking = false;

    private float lastCollisionTime;

    private InteractiveRobotQuestion[] activeQuestions = new InteractiveRobotQuestion[6];

    private float lastTimeShowingQuestions;

    private InteractiveRobotQuestion currentInteractiveRobotQuestion;

    private bool answeringQuestion = false;

    private bool isPlayingAudioClip = false;

    public virtual void SetSelectionQuestionHandler(SelectQuestionHandler handler) {
        selectionQuestionHandler = handler;
    }

    public virtual SelectQuestionHandler GetSelectionQuestionHandler() {
        return selectionQuestionHandler;
    }

    public virtual void SetTimeLastDialogue(float t) {
        timeLastDialogue = t;
    }

    public virtual float GetTimeLastDialogue() {
        return timeLastDialogue;
    }

    public virtual InteractiveRobotHandler GetInteractiveRobotHandler() {
        return robotHandler;
    }

    public virtual InteractiveRobotPlayerDataKeyHandler GetInteractiveRobotKeyHandler() {
        return keyHandler;
    }

    public virtual bool IsLooking() {
        return isLooking;
    }

    public virtual Transform GetTransform() {
        return _transform;
    }

    public virtual bool IsMQ() { 
        return isMQ;
    }

    public virtual bool IsRemote() {
        return isRemote;
    }

    public virtual PlayerInteractiveRobot GetInteractiveRobotQuestion(int questionIndex) {
        return playerInteractiveRobot;
    }

    /// <summary>
    /// Exact, case-sensitive matches map JSON keys to display names, and the Q8 variants share
    /// their base bot's name. Any other key, including null, gives "[Voice]".
    /// </summary>
    public static string GetActorName(string jsonKeyName) {
        return jsonKeyName == "MainQuartersRobot" ? "MQ" :
            jsonKeyName == "HibernationRobot" ? "Med Bot" :
            jsonKeyName == "MillingSafetyBot" ? "E2M Safety Bot" :
            jsonKeyName == "Q8MillingSafetyBot" ? "E2M Safety Bot" :
            jsonKeyName == "ProcessingSafetyBot" ? "E2P Safety Bot" :
            jsonKeyName == "Q8ProcessingSafetyBot" ? "E2P Safety Bot" :
            jsonKeyName == "DrillingSafetyBot" ? "E2D Safety Bot" :
            jsonKeyName == "Q8DrillingSafetyBot" ? "E2D Safety Bot" :
            jsonKeyName == "LabCompanionBot" ? "L" :
            jsonKeyName == "LabSecurityBot" ? "E3L Security Bot" :
            jsonKeyName == "GameHostBot" ? "Game Host" :
            jsonKeyName == "CentralAI" ? "Central AI" :
            jsonKeyName == "RequisitionRobot" ? "Requisition Bot" :
            jsonKeyName == "Rothskind" ? "Rothskind" :
            jsonKeyName == "EdnaJannicke" ? "Edna" :
            jsonKeyName == "NomoniCommander" ? "Commander Morrow" :
            "[Voice]";
    }

    // Use this for initialization
    public virtual void Awake() {
        _transform = transform;
        startPosition = _transform.position;

        // The resolved name is used for the saved trigger key, the handler, the actor name and the
        // isMQ test, so they all agree.
        if (String.IsNullOrEmpty(JSONKeyName)) {
            JSONKeyName = _transform.name;
            DebugLogging.LogWarning("Missing JSONKeyName");
        }

        replayer = Rewired.ReInput.players.GetPlayer(0);

        robotSpeechLight = (RobotSpeechLight)_transform.GetComponentInChildren(typeof(RobotSpeechLight));
        resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
        gameDataManager = GameDataManager.GetInstance();
        jsonManager = (JSONManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager));
        roboticVoice = (RoboticVoice)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice));

        health = (Health)_transform.GetComponent(typeof(Health));

        // Transform.Find returns null when no child has that name; reading .transform then throws.
        // The catch leaves head null and the start rotation and position at their defaults.
        try {
            head = _transform.Find(HeadTransformName).transform;
            headStartRotation = head.localRotation;
            headStartPosition = head.localPosition;
        } catch (System.Exception e) {
            DebugLogging.LogWarning("Missing Head Transform! " + e);
        }

        lens = (InteractiveRobotAperture)_transform.GetComponentInChildren(typeof(InteractiveRobotAperture));
        lightningBolt = (LightningBolt)_transform.GetComponentInChildren(typeof(LightningBolt));

        // In the Introduction scene every player field stays null. Methods that use the player,
        // such as Activate, HandlePlayerTalk, Fire and the facing tests, depend on a scene where
        // this block ran.
        if (SceneManager.GetActiveScene().name != "Introduction") {
            player = GameObject.FindWithTag("Player").transform;
            playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
            playerHeadbob = playerManager.GetHeadbob();
            // The path is relative to the player transform.
            playerCamera = player.Find("Neck/PlayerCamera").transform;
            playerUI = playerManager.GetPlayerUI();
            playerHelmet = playerManager.GetPlayerHelmet();
            playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
            playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
            playerCollider = playerManager.GetPlayerCollider();
        }

        AudioManager audioManager = AudioManager.GetInstance();
        botAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_bot");
        // In Unity a lower priority number is more important, so dialogue (5) is kept over the
        // rotate sound (8) when voices run short.
        botAudio.priority = 8;
        botAudio.clip = RotateSound;

        dialogueAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_dialogue");
        dialogueAudio.priority = 5;
        dialogueAudio.spatialBlend = DialogueSpatialAudio;

        lightningAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_lightning");


        List<String> playerDataTriggers = new List<String>();

        // Stored under a key built from JSONKeyName, so each robot keeps its own list of triggered
        // player-data keys.
        playerDataTriggers = gameDataManager.GetPlayerData("triggered_player_data_keys_" + JSONKeyName, playerDataTriggers);

        // The key handler is fully set up before it is registered as a listener and passed to the
        // robot handler.
        keyHandler.SetGameDataManager(gameDataManager);
        keyHandler.SetTriggeredPlayerDataKeys(playerDataTriggers);
        keyHandler.SetJSONKeyName(JSONKeyName);
        gameDataManager.AddPlayerDataKeyListener(keyHandler);
        // The handler is built with the first supported language.
        robotHandler = new InteractiveRobotHandler(JSONKeyName, JSONManager.SupportedLanguages[0], jsonManager, keyHandler, gameDataManager);
        interactiveRobotJSON.interactiveRobotHandler = robotHandler;
        robotHandler.GetPlayerTalkParticipant().participantTransform = _transform;
        // This display name is what the talk participant shows, e.g. "LabCompanionBot" becomes
        // "L".
        robotHandler.GetPlayerTalkParticipant().participantName = GetActorName(JSONKeyName);

        if (!jsonManager) throw new UnityException("Missing JSONManager");
        if (interactiveRobotJSON == null) throw new UnityException("Missing InteractiveRobotJSON");
        // Paired with RemoveJSONListener in OnDestroy.
        jsonManager.AddJSONListener(interactiveRobotJSON);

        isMQ = JSONKeyName.Equals("MainQuartersRobot");
        // A substring test on the GameObject name, so "BotRemote2" counts as remote;
        // OnCollisionEnter uses it to stay silent.
        isRemote = _transform.name.Contains("Remote");
    }

    public virtual void Start() {
        // Runs in Start, after the Awake of the objects loaded with the scene, so the separate MQ
        // head object can be found.
        if (isMQ) AttemptInitializeMQHead();
    }

    /// <summary>
    /// Takes the first active SentryRobot-tagged object whose name starts with the MQ head prefix.
    /// It points the speech light and lens at that head's children; with no match, the robot keeps
    /// its own.
    /// </summary>
    public virtual void AttemptInitializeMQHead() {
        GameObject mqRobotHead = null;

        GameObject[] sentryRobots = GameObject.FindGameObjectsWithTag("SentryRobot");
        for (int i = 0; i < sentryRobots.Length; i++) {
            if (sentryRobots[i].name.StartsWith("InteractiveRobotMainQuartersHead") && sentryRobots[i].activeInHierarchy) {
                mqRobotHead = sentryRobots[i];
                break;
            }
        }

        if (mqRobotHead) {
            robotSpeechLight = (RobotSpeechLight)mqRobotHead.GetComponentInChildren(typeof(RobotSpeechLight));
            lens = (InteractiveRobotAperture)mqRobotHead.GetComponentInChildren(typeof(InteractiveRobotAperture));

            StartCoroutine(KeepRealMQAtSpawn());
        }
    }

    /// <summary>
    /// Each yield null waits one frame, so the position is pinned to its Awake spawn point for 30
    /// frames.
    /// </summary>
    public virtual IEnumerator KeepRealMQAtSpawn() {
        //the mp has trouble keep the bot at the spawn. This will fix that 
        for (int i = 0; i < 30; i++) {
            _transform.position = startPosition;
            yield return null;
        }
    }

    /// <summary>
    /// Only robots whose name contains "Requisition" keep the talk menu open.
    /// </summary>
    public virtual bool DoKeepPlayerTalkMenuOpen() {
        return _transform.name.Contains("Requisition");
    }

    public virtual void OnDestroy() {
        jsonManager.RemoveJSONListener(interactiveRobotJSON);
    }

    public virtual AudioSource GetDialogueAudioSource() {
        return dialogueAudio;
    }

    /// <summary>
    /// Ends the conversation only when the player is past TalkMaxDistance, this robot is the
    /// current talk participant, no clip is playing, and the current question's rank is above 1.0.
    /// </summary>
    public virtual void HandlePlayerTalk(float playerDistance, float deltaTime) {
        if (robotHandler.GetPlayerTalkParticipant() != null) {
            //Player is out of range
            if (playerDistance > TalkMaxDistance) {
                if (playerInteractiveRobot.GetCurrentPlayerTalkParticipant() == robotHandler.GetPlayerTalkParticipant()) {
                    if (!playerInteractiveRobot.IsPlayingAudioClip()) {
                        if (currentInteractiveRobotQuestion != null && currentInteractiveRobotQuestion.rank > 1.0f)
                            Quit();
                    }
                }
            }
        }
    }

    private bool IsEnabled() {
        // Without a Health component, only the component's enabled flag counts.
        return health ? this.enabled && !health.IsDead() : this.enabled;
    }

    // Update is called once per frame
    public virtual void Update() {
        if (IsEnabled()) {

            //Turn to face the player if asked to.. i.e. a targetTransform
            HandleTargeting(Time.deltaTime);

            // Lerp by deltaTime eases any head offset back toward its start position, about 1.7%
            // of the gap per frame at 60 fps.
            if(head) head.localPosition = Vector3.Lerp(head.localPosition, headStartPosition, Time.deltaTime);

            // Runs after HandleTargeting, so while the flag is set the player replaces any
            // transform given to FollowTarget on every frame.
            if (hasSpecialQuestion) {
                targetTransform = player;
            }
        }
    }

    public virtual PlayerInteractiveRobot GetPlayerInteractiveRobot() {
        return playerInteractiveRobot;
    }

    /// <summary>
    /// Vector3.zero is the "no target" marker in HandleTargeting, so the world origin itself cannot
    /// be looked at.
    /// </summary>
    public virtual void LookAtTarget(Vector3 pos, float durationFocusAfterRotation) {
        targetPosition = pos;
        targetPositionDuration = durationFocusAfterRotation;
    }

    public virtual void LookAtTarget(Vector3 pos) {
        targetPosition = pos;
        targetPositionDuration = 2f;
    }

    public virtual void FollowTarget(Transform t) {
        targetTransform = t;
    }

    public virtual void StopFollowingTarget() {
        targetTransform = null;
    }

    /// <summary>
    /// Checks isLooking before starting LookAtPosition, so a running turn is never restarted; the
    /// same flag stops the follow and return slerps from fighting it.
    /// </summary>
    public virtual void HandleTargeting(float deltaTime) {
        //if targetPosition has not been set and no targetTransform has been set, then,
        // return head to original position
        if (targetPosition != Vector3.zero) {
            //Pauses rotating to targetTransform and rotates to targetPosition....
            if (!isLooking)
                StartCoroutine(LookAtPosition(targetPosition, targetPositionDuration));
        } else {
            //bots look at targets
            if (targetTransform) {
                //No position to target, let's look at a transform
                if (!isLooking) {
                    var lookPos = targetTransform.position - head.position;
                    // Dropping y makes the head turn only around the vertical axis.
                    lookPos.y = 0;
                    var rotation = Quaternion.LookRotation(lookPos);
                    head.rotation = Quaternion.Slerp(head.rotation, rotation, deltaTime * RotationSpeedModifier);
                }
            } else if (!isLooking)
                head.localRotation = Quaternion.Slerp(head.localRotation, headStartRotation, deltaTime * RotationSpeedModifier);
        }
    }

    /// <summary>
    /// Turns the head over one second, then holds for durationAfterRotation, and only then clears
    /// targetPosition. Until then the head stays still, because isLooking blocks the other slerps.
    /// </summary>
    private IEnumerator LookAtPosition(Vector3 lookPos, float durationAfterRotation) {
        isLooking = true;
        float duration = 1f;
        float startTime = Time.time;
        float timeDiff = (Time.time - startTime);
        float amount = 0;
        var startRot = head.rotation;
        var headLookPos = lookPos - head.position;
        headLookPos.y = 0;
        var destRotation = Quaternion.LookRotation(headLookPos);

        while (timeDiff < duration) {
            timeDiff = (Time.time - startTime);
            amount = timeDiff / duration;
            // Quintic smootherstep (6t⁵−15t⁴+10t³), then SmoothStep again: at t = 0.25 the first
            // gives ≈ 0.104 and the second ≈ 0.030, so the head has covered about 3% of the turn.
            // Mathf.SmoothStep clamps its input, so a final t slightly above 1 still ends exactly
            // at destRotation.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            head.rotation = Quaternion.Lerp(startRot, destRotation, Mathf.SmoothStep(0, 1, amount));

            yield return null;
        }
        yield return new WaitForSeconds(durationAfterRotation);
        //done waiting, let other events happen
        targetPosition = Vector3.zero;
        // Back to the default hold used by the one-argument LookAtTarget.
        targetPositionDuration = 2f;
        isLooking = false;
    }

    /// <summary>
    /// Returns a statement expressing a hello, from this bot
    /// </summary>
    /// <returns>The greeting.</returns>
    public virtual RobotSpeechData GetGreeting() {
        return robotHandler.GetRandomHello();
    }

    public virtual bool HasSpecialQuestion() {
        return hasSpecialQuestion;
    }

    public virtual IEnumerator Activate() {
        DebugLogging.Log("InteractiveRobot: <color=green>attempting activate</color> state = " + playerInteractiveRobot.GetInteractiveRobotState(), DebugLevel.ON);
        // Opens the talk menu only when the player's robot state is Idle, no clip is playing and
        // the player's UI key input is enabled; otherwise it does nothing.
        if(playerInteractiveRobot.GetInteractiveRobotState() == InteractiveRobotState.Idle && !playerInteractiveRobot.IsPlayingAudioClip() && !playerManager.DisabledPlayerUIKeyInput()) {
            if (lens) lens.DoZoom();

            playerInteractiveRobot.SetInteractiveRobot(this, Time.time);
            playerInteractiveRobot.ShowPlayerTalkMenu(this);
            playerInteractiveRobot.GetPlayerTalk().EnableQuestions();
        }
        yield return null;
    }

    public virtual Transform GetRootTransform(Transform t) {
        // Walks up through the parents and stops at the scene root or just below a parent tagged
        // PropsCuller. For Bot under Group under a PropsCuller object, this returns Group.
        return t.parent && !t.parent.CompareTag("PropsCuller") ? GetRootTransform(t.parent) : t;
    }

    public virtual void OnCollisionEnter(Collision col) {
        if(!dialogueAudio.isPlaying && IsEnabled() && !IsRemote() && col != null) {
            RobotSpeechData statement;
            // A relative speed above 25, at least 4 seconds since the last reaction and a roll
            // above 0.3 (about 70% of the time) trigger a remark.
            if (col.relativeVelocity.magnitude > 25 && Time.time - lastCollisionTime > 4.0f && UnityEngine.Random.value > 0.3f) {
                if(!playerInteractiveRobot.IsPlayingAudioClip()) {
                    statement = robotHandler.GetRandomCollisionStatement();
                    StartCoroutine(HandlePlayAudioClip(statement, this));
                }
                // Stamped even when the player's clip blocked the remark, so the 4-second cooldown
                // still applies.
                lastCollisionTime = Time.time;
            }
        }
    }

    public virtual IEnumerator HandlePlayAudioClip(RobotSpeechData statement, InteractiveRobot interactiveRobot) {
        yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
        // Unity's bool check on the robot is false once it has been destroyed during the wait, so
        // nothing plays for a removed robot.
        if (interactiveRobot) yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip(statement, interactiveRobot, null));
    }

    public virtual IEnumerator HandlePlayAudioClip(string statement, InteractiveRobot interactiveRobot) {
        yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
        // When the robot is gone, the string version still plays the statement without a robot.
        yield return interactiveRobot ? StartCoroutine(playerInteractiveRobot.PlayAudioClip(statement, interactiveRobot)) : StartCoroutine(playerInteractiveRobot.PlayAudioClip(statement));
    }

    public virtual bool IsPlaying() {
        return dialogueAudio.isPlaying;
    }

    public virtual float GetAudioDuration(string audioFilename) {
        var statement = robotHandler.GetDialogue()[audioFilename];
        // Adds 1.1 s of padding, so a 3.0 s clip reports 4.1 s.
        return statement.speech.length + 1.1f;
    }

    public virtual void StartPlayingAudioClip(string audioFilename) {
        StartCoroutine(HandlePlayAudioClip(audioFilename, this));
    }

    public virtual void StartSpeechLight() {
        if (robotSpeechLight) robotSpeechLight.StartPulsating();
    }

    public virtual void StopSpeechLight() {
        if (robotSpeechLight) robotSpeechLight.StopPulsating();
    }

    public virtual bool IsPlayingAudioClip() {
        return isPlayingAudioClip;
    }

    public virtual IEnumerator HandlePlayingAudioClip(RobotSpeechData rsd, bool isAnswering) {
        while (isPlayingAudioClip) yield return new WaitForSeconds(0.5f);
        isPlayingAudioClip = true;

        rsd.showSkipInstruction = true;
        roboticVoice.ShowStatement(rsd);

        // LookAtPlayer sets targetTransform to the player every frame for the clip's length and
        // does not clear it, so the head keeps following until StopFollowingTarget or another
        // FollowTarget call.
        StartCoroutine(LookAtPlayer(rsd.speech.length));
        resourceManager.UnduckSpeakerUnits();
        SetTimeLastDialogue(Time.time);

        // The flag is released after the clip's length, not when dialogueAudio stops, so Quit does
        // not free it early.
        yield return new WaitForSeconds(rsd.speech.length);
        isPlayingAudioClip = false;
    }

    private IEnumerator LookAtPlayer(float duration) {
        var count = 0f;
        while (count < duration) {
            count += Time.deltaTime;
            targetTransform = player;
            yield return null;
        }
    }

    public virtual void Quit() {
        dialogueAudio.Stop();
        roboticVoice.HideAnswer();
    }

    public virtual bool IsPlayerFacingRobot() {
        // A dot product above 0.85 means the camera points within about 32° of the head, vertical
        // angle included.
        Vector3 lhs = (head.position - playerCamera.position).normalized;
        float num = Vector3.Dot(lhs, playerCamera.forward);
        return num > 0.85f;
    }

    public virtual bool IsRobotFacingPlayer() {
        Vector3 lhs = (playerCamera.position - head.position).normalized;
        // Above 0.87 means the head faces within about 29.5° of the camera, vertical angle
        // included.
        float num = Vector3.Dot(lhs, head.forward);
        return num > 0.87f;

    }

    public virtual bool IsPlayerShocked() {
        return isPlayerShocked;
    }

    public virtual void ResetPlayerShocked() {
        isPlayerShocked = false;
        // Drops hitCount by one, e.g. from 4 to 3, so the player takes no damage until the next
        // counted hit.
        hitCount--;
    }

    public virtual IEnumerator Fire(Transform target) {
        isFiring = true;

        // A squared distance under 300 means within about 17.3 units; beyond that, nothing fires.
        if ((_transform.position - target.position).sqrMagnitude < 300) {
            lightningBolt.target = target;

            lightningAudio.clip = ElectricZapSound;
            lightningAudio.minDistance = 3;
            lightningAudio.loop = true;
            lightningAudio.volume = 1f;
            lightningAudio.spatialBlend = 0.75f;
            lightningAudio.Play();

            lightningBolt.Enable();

            if (target.CompareTag("Player")) {
                // counter starts at 0 and rises by one after each in-range firing. Hits are
                // counted on the 5th firing and then on every 4th (9th, 13th, 17th), so by this
                // count damage starts at the 17th.
                if (counter > 3) {
                    hitCount++;
                    counter = 0;
                }

                StartCoroutine(playerHeadbob.Shake(0.75f, 0.4f));

                // Once hitCount reaches 4, every player hit damages head, torso and one arm chosen
                // 50/50, waits 0.5 s more and starts the sleep shock.
                if (hitCount > 3) {
                    playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
                    playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, _transform.position);

                    if (UnityEngine.Random.value > 0.5f)
                        playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm, _transform.position);
                    else
                        playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm, _transform.position);

                    yield return new WaitForSeconds(0.5f);

                    StartCoroutine(playerAttributesFeedback.DoSleepShock());
                    isPlayerShocked = true;
                }
            }

            // The bolt and looping zap stay on for 0.5 s, or about 1 s when the extra shock wait
            // ran.
            yield return new WaitForSeconds(0.5f);

            lightningBolt.Disable();
            lightningAudio.Stop();
            counter += 1;
        }

        isFiring = false;
    }

    public virtual void Main() {}
}
