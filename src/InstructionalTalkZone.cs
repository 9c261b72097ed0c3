/*
 * Runs a tutorial zone. While the player stands inside the zone's collider bounds, it plays a
 * spoken statement for each instruction key. It then watches for jumps, crouches, step-box entries
 * or examined objects and answers each finished request with a completion statement. Update polls
 * on a randomized 0.3–0.5 second interval: it starts the Instruct coroutine when the player is in
 * the zone, and starts Reward when an action latch fires or a plain key already has player data.
 * Per-key state lives in parallel arrays and dictionaries that _resetActionStates builds in Start,
 * so Start must run before Update indexes them. Once every key has player data, the zone turns off
 * its floor lights, plays a completion sound and saves itself as done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityScript.Lang;
using Boo.Lang;

[Serializable]
public class InstructionalTalkZone
:
    MonoBehaviour
{
    /// <summary>
    /// Instruction keys, indexed in step with InstructionStmts, ControllerHints and
    /// InstructionCompleteStmts, so those arrays need at least as many entries. Keys ending in
    /// "_action" are rewarded from watched player behaviour; any other key counts once player data
    /// for it exists.
    /// </summary>
    [Header("Set when Instruction is Completed")] public string[] InstructionPDKs;
    [Header("On Enter, Instruction Statement")] public string[] InstructionStmts;
    [Header("Controller hints for Statement")] public ControllerHint[] ControllerHints; 
    [Header("On Trigger")] public string[] InstructionCompleteStmts;

    [Header("Already Completed Stmt")]
    public string AlreadyCompletedStmt;

    /// <summary>
    /// Removed from the interactive robot's triggered keys at the end of every Reward run.
    /// </summary>
    [Header("Prune Narrative PDKs on complete")] public string NarrativePDK;
    /// <summary>
    /// When true, a key that already has player data, or was already requested, is not instructed
    /// again; when false, every entry in the zone replays all statements.
    /// </summary>
    [Header("Allow Redos")] public bool OneTimeEvent = true;
    /// <summary>
    /// When true, statements go out as facility broadcast messages instead of through
    /// InteractiveBot.
    /// </summary>
    [Header("If True the audio will be broadcast")] public bool DoBroadcastMessage = false;
    /// <summary>
    /// Whole seconds Reward waits before speaking any completion statement.
    /// </summary>
    public int NarrativeTriggerDelay;
    public InteractiveRobot InteractiveBot;
    public GameObject[] OrientationFloorLights;
    public BlinkingLightGroup LightStatus;
    /// <summary>
    /// If set, Start registers an event object on this trigger that holds a reference back to this
    /// zone.
    /// </summary>
    [Tooltip("Track whether or not a player enters a trigger collider, for positional tracking")]
    public MonitorPlayerTrigger StepBoxPlayerTrigger;
    [Tooltip("The sound to play upon task completion")]
    public AudioClip CompletionSound;
    [Tooltip("A nearby speaker unit to provide audible feedback")]
    public SpeakerUnit CompletionSpeakerUnit;

    private Transform _transform;
    private Collider _collider;
    private Transform player;
    private PlayerManager playerManager;
    private PlayerInventory playerInventory;
    private PhysicsFPSWalker physicsFPSWalker;
    private Collider playerCollider;
    private PlayerHelmet playerHelmet;
    private GameDataManager gameDataManager;
    private ResourceManager resourceManager;
    private PlayerInteractiveRobot playerInteractiveRobot;
    private InteractiveRobotPlayerDataKeyHandler interactiveBotKeyHandler;
    private bool isColliding;
    private bool inCollider;
    private bool hasExited;
    private bool actionRequested;
    private bool actionRewarded;
    /// <summary>
    /// Per-key requested and rewarded flags. A true entry in aRq enables the matching latch in
    /// _watchPlayer, and a true entry in aRw stops Reward from repeating that key's completion
    /// statement.
    /// </summary>
    private Dictionary<string, bool> aRq = new Dictionary<string, bool>();
    private Dictionary<string, bool> aRw = new Dictionary<string, bool>();
    private bool instructionCycleStarted;
    /// <summary>
    /// Set while the Instruct or Reward coroutine runs, so Update never starts a second copy of
    /// either.
    /// </summary>
    private bool currentlyInstructing;
    private bool currentlyRewarding;
    /// <summary>
    /// Loaded from player data saved under this object's name, which OnTriggerExit writes.
    /// </summary>
    private bool instructionsComplete;
    /// <summary>
    /// Per-index request and reward flags, sized to InstructionPDKs in _resetActionStates.
    /// </summary>
    private bool[] actionsRequested;
    private bool[] actionsRewarded;
    /// <summary>
    /// Seconds since the last poll; Update acts only once this exceeds checkTriggerDelay.
    /// </summary>
    private float counter;
    private float checkTriggerDelay = 1;
    /// <summary>
    /// Saved through GameDataManager; once true, Update and the trigger callbacks do nothing.
    /// </summary>
    private bool taskComplete;
    private InstructionalTalkZonePlayerTriggerEvent stepBoxPlayerTrigger;

    private bool _stepBoxed;

    /// <summary>
    /// Latches that are only ever set to true, never reset, so a behaviour seen once stays counted.
    /// </summary>
    private bool _jumped;
    private bool _crouched;
    private bool _usedTabled;
    private bool _pickedUpImplantGuide;
    /// <summary>
    /// Collider lookups cached for OnDrawGizmos.
    /// </summary>
    private SphereCollider sphereCollider;
    private Collider gizmosCollider;

    public virtual void Awake()
    {
        _transform = transform;
        // Keeps this zone's collider out of raycasts.
        _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        gameDataManager = GameDataManager.GetInstance();

        // Needs an object tagged PlayerDataManager, a Player-tagged object, and the child paths
        // PlayerInventory and Neck/PlayerCamera/PlayerHelmet; if any is missing, the chained
        // GetComponent call throws a NullReferenceException.
        resourceManager = (ResourceManager) GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
        player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerCollider = (Collider) player.GetComponent(typeof(Collider));
        playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
        playerInventory = (PlayerInventory) player.Find("PlayerInventory").GetComponent(typeof(PlayerInventory));
        physicsFPSWalker = (PhysicsFPSWalker) player.GetComponent(typeof(PhysicsFPSWalker));
        playerHelmet = (PlayerHelmet) player.Find("Neck/PlayerCamera/PlayerHelmet").GetComponent(typeof(PlayerHelmet));
        playerInteractiveRobot = (PlayerInteractiveRobot) player.GetComponent(typeof(PlayerInteractiveRobot));
    }

    public virtual void Start()
    {
        // The key handler is only fetched when a robot is assigned; Reward checks both before
        // using it.
        if (InteractiveBot)
            interactiveBotKeyHandler = InteractiveBot.GetInteractiveRobotKeyHandler();

        // Looks the object up by this transform's name, so the collider comes from whichever scene
        // object Find returns for that name.
        _collider = (Collider) GameObject.Find(_transform.name).GetComponent(typeof(Collider));

        // A random poll interval between 0.3 and 0.5 seconds, so several zones do not all poll on
        // the same frame.
        checkTriggerDelay = UnityEngine.Random.Range(0.3f, 0.5f);
        _resetActionStates();
        // Both flags default to false when no saved value exists. A zone already saved as complete
        // turns its lights off here, and Update then skips it entirely.
        instructionsComplete = gameDataManager.GetPlayerData(gameObject.name, false);
        taskComplete = gameDataManager.GetData(gameObject, false);
        if (taskComplete) DisableFloorLights();
        if (StepBoxPlayerTrigger)
        {
            stepBoxPlayerTrigger = new InstructionalTalkZonePlayerTriggerEvent();
            stepBoxPlayerTrigger.instructionalTalkZone = this;
            StepBoxPlayerTrigger.AddPlayerTriggerEvent(stepBoxPlayerTrigger);
        }
    }

    public virtual bool IsTaskComplete()
    {
        return taskComplete;
    }

    public virtual void SetStepBoxed()
    {
        _stepBoxed = true;
    }

    /// <summary>
    /// Sets a behaviour latch only after Instruct has marked that action's key as requested in aRq,
    /// so jumps or crouches before the request do not count.
    /// </summary>
    public virtual void _watchPlayer()
    {
        // Jump
        var EQUALS_TRUE = true;

        // An examined object counts when its GameObject name contains the expected text, e.g. any
        // name containing "SettingsTablet" sets _usedTabled.
        var examineObject = playerManager.GetExamineObject();

        if (!_jumped && aRq.ContainsKey("ITZJump_action") && aRq["ITZJump_action"] == EQUALS_TRUE &&
            physicsFPSWalker.IsJumping())
            _jumped = true;
        if (!_crouched && aRq.ContainsKey("ITZCrouch_action") && aRq["ITZCrouch_action"] == EQUALS_TRUE &&
            physicsFPSWalker.IsCrouching())
            _crouched = true;
        if (!_usedTabled && aRq.ContainsKey("ITZUseTablet_action") && aRq["ITZUseTablet_action"] == EQUALS_TRUE &&
            examineObject != null && examineObject.GetGameObject().name.Contains("SettingsTablet"))
            _usedTabled = true;
        if (!_pickedUpImplantGuide && aRq.ContainsKey("ITZPickupImplantGuide_action") &&
            aRq["ITZPickupImplantGuide_action"] == EQUALS_TRUE && examineObject != null &&
            examineObject.GetGameObject().name.Contains("LivingWithYourImplants"))
            _pickedUpImplantGuide = true;
    }

    public virtual void DisableFloorLights()
    {
        // Lights are only switched off if the first one is still active in the hierarchy, so later
        // calls do nothing once they are off; the blinking status group stops in the same pass.
        if (OrientationFloorLights != null && OrientationFloorLights.Length > 0 &&
            OrientationFloorLights[0].activeInHierarchy)
        {
            int i = 0;
            GameObject[] tempVarArray1 = OrientationFloorLights;
            int tempVar1 = tempVarArray1.Length;
            for (; i < tempVar1; i++)
                tempVarArray1[i].SetActive(false);
            if (LightStatus)
                LightStatus.StopBlinking();
        }
    }

    public virtual void Update()
    {
        if (!taskComplete)
        {
            // Example: with checkTriggerDelay 0.4 at 60 frames per second, this body runs roughly
            // every 25 frames.
            if (counter > checkTriggerDelay)
            {
                counter = 0;

                // With an empty InstructionPDKs this is true on the first poll, and the zone
                // completes at once.
                var checkComplete = HasCompletedAllInstructions();

                if (checkComplete)
                {
                    DisableFloorLights();

                    // Requires CompletionSpeakerUnit to be assigned, since it is called without a
                    // null check.
                    CompletionSpeakerUnit.Play(CompletionSound, .85f);
                    taskComplete = true;
                    gameDataManager.SetData(gameObject, taskComplete);
                }
                else
                {
                    _watchPlayer();

                    if (!currentlyInstructing)
                    {
                        // Instructions start only when the player's position is inside the
                        // collider bounds and no cycle has started yet; instructionCycleStarted is
                        // never cleared once set to true here.
                        if (!instructionsComplete || !OneTimeEvent)
                        {
                            if (IsPlayerInZone() && !instructionCycleStarted)
                            {
                                if (!checkComplete || !OneTimeEvent)
                                {
                                    currentlyInstructing = true;
                                    StartCoroutine(Instruct());
                                    instructionCycleStarted = true;
                                }
                                else
                                {
                                    instructionsComplete = true;
                                    instructionCycleStarted = false;
                                }
                            }
                        }

                        // Rewards are handed out only while no Reward coroutine is running.
                        if (!currentlyRewarding)
                        {
                            var exitLoop = false;

                            // At most one action reward starts per poll.
                            for (int i = 0; i < InstructionPDKs.Length; i++)
                            {
                                if (actionsRequested[i] && !actionsRewarded[i])
                                {
                                    var key = InstructionPDKs[i];

                                    // An action key is rewarded when its latch is set: the slot is
                                    // marked rewarded, the key is saved as player data, and Reward
                                    // speaks the statement.
                                    if (key.EndsWith("_action"))
                                    {
                                        switch (key)
                                        {
                                        case "ITZJump_action":
                                            if (_jumped && !actionsRewarded[i])
                                            {
                                                exitLoop = true;
                                                actionsRewarded[i] = true;
                                                gameDataManager.SetPlayerData(key, true);
                                                StartCoroutine(Reward());
                                                break;
                                            }

                                            break;
                                        case "ITZStepBox_action":
                                            if (_stepBoxed && !actionsRewarded[i])
                                            {
                                                exitLoop = true;
                                                actionsRewarded[i] = true;
                                                gameDataManager.SetPlayerData(key, true);
                                                StartCoroutine(Reward());
                                                break;
                                            }

                                            break;
                                        case "ITZCrouch_action":
                                            if (_crouched && !actionsRewarded[i])
                                            {
                                                exitLoop = true;
                                                actionsRewarded[i] = true;
                                                gameDataManager.SetPlayerData(key, true);
                                                StartCoroutine(Reward());
                                                break;
                                            }

                                            break;
                                        case "ITZUseTablet_action":
                                            if (_usedTabled && !actionsRewarded[i])
                                            {
                                                exitLoop = true;
                                                actionsRewarded[i] = true;
                                                gameDataManager.SetPlayerData(key, true);
                                                StartCoroutine(Reward());
                                                break;
                                            }

                                            break;
                                        case "ITZPickupImplantGuide_action":
                                            if (_pickedUpImplantGuide && !actionsRewarded[i])
                                            {
                                                exitLoop = true;
                                                actionsRewarded[i] = true;
                                                gameDataManager.SetPlayerData(key, true);
                                                StartCoroutine(Reward());
                                            }

                                            break;
                                        }

                                        // The break statements inside the cases only leave the
                                        // switch; this one ends the loop after an action reward
                                        // starts.
                                        if (exitLoop) break;
                                    }
                                    else
                                    {
                                        // Reward sets currentlyRewarding before its first yield,
                                        // so this check stops a second start in the same loop.
                                        if (gameDataManager.HasPlayerDataValue(key) && !currentlyRewarding)
                                            StartCoroutine(Reward());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Runs every frame until the task is complete, including frames where the poll body
            // was skipped.
            counter += Time.deltaTime;
        }
    }

    public virtual Transform GetTransform()
    {
        return _transform;
    }

    /// <summary>
    /// Speaks each pending instruction in order, waiting out each statement's duration, then clears
    /// currentlyInstructing so Update can act again.
    /// </summary>
    public virtual IEnumerator Instruct()
    {
        // The already-completed statement only plays for repeatable zones whose keys all have
        // player data.
        if (HasCompletedAllInstructions() && !OneTimeEvent && !string.IsNullOrEmpty(AlreadyCompletedStmt))
        {
            // play already completed stmt audio clip
            float duration1 = PlayStatement(AlreadyCompletedStmt);
            yield return new WaitForSeconds(duration1);
        }

        for (int i = 0; i < InstructionPDKs.Length; i++)
        {
            // Marking the key in aRq is what lets _watchPlayer start watching for that action.
            if (!gameDataManager.HasPlayerDataValue(InstructionPDKs[i]) || !OneTimeEvent)
            {
                if (!actionsRequested[i] || !OneTimeEvent)
                {
                    actionsRequested[i] = true;
                    if (aRq.ContainsKey(InstructionPDKs[i]))
                        aRq[InstructionPDKs[i]] = true;
                    float duration = PlayStatement(InstructionStmts[i]);
                    // Shows a four-second helmet hint combining the input type description and the
                    // control text for the entry at the same index.
                    if (ControllerHints != null && DoShowControllerHint())
                        playerHelmet.SetHelmetInstructions(
                            InputHandler.GetInputTypeDescription(ControllerHints[i].rewiredAction) + " " +
                            ControllerHints[i].control, 4.0f);
                    // The wait uses the duration PlayStatement returns at call time, even though
                    // playback can start later if the player robot is busy.
                    yield return new WaitForSeconds(duration);
                }
            }
        }

        currentlyInstructing = false;
        instructionsComplete = true;
    }

    /// <summary>
    /// Returns true if any key contains "Jump", "StepBox" or "Crouch" after its first character,
    /// since IndexOf &gt; 0 rejects a match at position 0. Example: "ITZJump_action" matches at
    /// index 3.
    /// </summary>
    private bool DoShowControllerHint()
    {
        int i = 0;
        var instructionPDKs = InstructionPDKs;
        int tempVar1 = instructionPDKs.Length;
        for (; i < tempVar1; i++)
        {
            if (instructionPDKs[i].IndexOf("Jump") > 0) return true;
            if (instructionPDKs[i].IndexOf("StepBox") > 0) return true;
            if (instructionPDKs[i].IndexOf("Crouch") > 0) return true;
        }

        return false;
    }

    /// <summary>
    /// Both checks return true for empty arrays.
    /// </summary>
    public virtual bool HaveAllActionsBeenRequested()
    {
        int i = 0;
        var tempVarArray1 = actionsRequested;
        int tempVar1 = tempVarArray1.Length;
        for (; i < tempVar1; i++)
            if (!tempVarArray1[i]) return false;
        return true;
    }

    public virtual bool HaveAllActionsBeenRewarded()
    {
        int i = 0;
        var tempVarArray1 = actionsRewarded;
        int tempVar1 = tempVarArray1.Length;
        for (; i < tempVar1; i++)
            if (!tempVarArray1[i]) return false;
        return true;
    }

    /// <summary>
    /// Complete means every key has a player data value, whatever that value is.
    /// </summary>
    public virtual bool HasCompletedAllInstructions()
    {
        int i = 0;
        var instructionPDKs = InstructionPDKs;
        int tempVar1 = instructionPDKs.Length;
        for (; i < tempVar1; i++)
            if (!gameDataManager.HasPlayerDataValue(instructionPDKs[i])) return false;
        return true;
    }

    /// <summary>
    /// Speaks the completion statement for every key that has player data and has not yet been
    /// rewarded in aRw. It then removes NarrativePDK from the robot's key handler and clears
    /// currentlyRewarding.
    /// </summary>
    public virtual IEnumerator Reward()
    {
        currentlyRewarding = true;

        yield return new WaitForSeconds(NarrativeTriggerDelay);

        for (int i = 0; i < InstructionPDKs.Length; i++)
        {
            // Indexing aRw depends on _resetActionStates having added every key.
            if (gameDataManager.HasPlayerDataValue(InstructionPDKs[i]) && !aRw[InstructionPDKs[i]])
            {
                string completedStmt = InstructionCompleteStmts[i];
                float duration = PlayStatement(completedStmt);
                yield return new WaitForSeconds(duration);
                aRw[InstructionPDKs[i]] = true;
            }
        }

        if (InteractiveBot && interactiveBotKeyHandler != null)
            interactiveBotKeyHandler.RemoveTriggeredKey(NarrativePDK);

        currentlyRewarding = false;
    }

    /// <summary>
    /// Returns 0.5 seconds when the statement is broadcast, or when no enabled robot is assigned;
    /// in that case nothing is played but the caller still waits.
    /// </summary>
    public virtual float PlayStatement(string stmt)
    {
        float duration = 0.5f;

        if (DoBroadcastMessage)
        {
            ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(stmt));
        }
        else
        {
            if (InteractiveBot && InteractiveBot.enabled)
            {
                StartCoroutine(WaitPlayAudioClip(stmt, InteractiveBot));
                duration = InteractiveBot.GetAudioDuration(stmt);
            }
        }

        return duration;
    }

    /// <summary>
    /// Waits for the player's robot to finish its current clip, then plays the statement through
    /// the InteractiveBot field.
    /// </summary>
    public virtual IEnumerator WaitPlayAudioClip(string stmt, InteractiveRobot bot)
    {
        yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
        StartCoroutine(playerInteractiveRobot.PlayAudioClip(stmt, this.InteractiveBot));
    }

    private void _resetActionStates()
    {
        // New bool arrays already start as false, so the loops below leave the values unchanged.
        // Duplicate keys share a single dictionary entry.
        actionsRequested = new bool[InstructionPDKs.Length];
        actionsRewarded = new bool[InstructionPDKs.Length];

        for (int i = 0; i < actionsRewarded.Length; i++)
            actionsRewarded[i] = false;

        for (int i = 0; i < actionsRequested.Length; i++)
            actionsRequested[i] = false;

        int tempVar1 = 0;
        var tempVar2 = InstructionPDKs.Length;

        for (; tempVar1 < tempVar2; tempVar1++)
        {
            aRq[InstructionPDKs[tempVar1]] = false;
            aRw[InstructionPDKs[tempVar1]] = false;
        }
    }

    /// <summary>
    /// Only the cached player collider counts, and only while the task is incomplete.
    /// </summary>
    public virtual void OnTriggerEnter(Collider col)
    {
        if (!taskComplete)
        {
            if (col.CompareTag("Player"))
            {
                if (col == playerCollider)
                {
                    isColliding = true;
                    inCollider = true;
                    Debug.Log("<color=red>ON TRIGGER ENTER </color> " + instructionCycleStarted + "\tis enabled? " +
                              enabled + " instructionCycleStarted " + instructionCycleStarted +
                              " currentlyInstructing " + currentlyInstructing);
                }
            }
        }
    }

    public virtual void OnTriggerExit(Collider col)
    {
        if (!taskComplete)
        {
            if (col.CompareTag("Player"))
            {
                if (col == playerCollider)
                {
                    inCollider = false;
                    isColliding = false;
                    // Leaving the zone with every key satisfied saves completion under this
                    // object's name, which Start reads back into instructionsComplete.
                    if (HasCompletedAllInstructions())
                    {
                        instructionsComplete = true;
                        gameDataManager.SetPlayerData(_transform.gameObject.name, true);
                    }
                }
            }
        }
    }

    public virtual bool IsPlayerInZone()
    {
        var playerInZone = false;
        if (player && _collider)
        {
            // Tests the player's pivot against the collider's axis-aligned world bounds, so a
            // sphere trigger is treated as its bounding box.
            playerInZone = _collider.bounds.Contains(player.position);
            if (playerInZone)
                isColliding = false;
        }

        return playerInZone;
    }

    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        float alpha = .1f;
        var newColor = Gizmos.color;
        newColor.a = alpha;
        Gizmos.color = newColor;
        // The sphere collider lookup runs first; the general collider is only looked up on a later
        // call, once a sphere collider is cached.
        if (!sphereCollider)
            sphereCollider = (SphereCollider) gameObject.transform.GetComponent(typeof(SphereCollider));
        else
        {
            if (!gizmosCollider)
                gizmosCollider = (Collider) gameObject.transform.GetComponent(typeof(Collider));
        }

        // Draws a translucent blue wire sphere using the sphere's radius, otherwise a box at twice
        // the cached collider's bounds extents, and always the zone icon.
        if (sphereCollider)
            Gizmos.DrawWireSphere(transform.position, sphereCollider.radius);
        else
        {
            if (gizmosCollider)
                Gizmos.DrawWireCube(transform.position,
                    new Vector3(gizmosCollider.bounds.extents.x * 2, gizmosCollider.bounds.extents.y * 2,
                        gizmosCollider.bounds.extents.z * 2));
        }

        Gizmos.DrawIcon(transform.position, "InstructionalTalkZone.png", true);
    }
}
