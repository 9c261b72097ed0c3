/*
 * Runs a once-per-save scripted event when the player enters a collider volume, and a separate
 * once-per-save sequence when the player leaves it. Entry is detected two ways: by physics trigger
 * events and by a bounds poll in Update that runs about every 1 to 1.5 seconds. Both paths must
 * pass ArePrerequisitePDKsValid, and both start the HandleOnTriggers coroutine. That coroutine
 * launches in parallel the bot statement, the central AI broadcast and the player data key write.
 * Completion is stored as GameDataManager keys derived from the object's GUID, so a finished zone
 * stays finished. Awake must resolve the references and key names before Start validates the
 * configuration against the interactive robot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Every public field is set in the inspector. PlayerDataKey and several statement fields can also
/// be overwritten at runtime by ArePrerequisitePDKsValid, so the inspector values do not always
/// describe what the zone will do.
/// </summary>
public class LocalTriggerZone : MonoBehaviour
{
    [TextArea(3, 7), Tooltip("A generic comment to help figure out or remember what this zone does.")]
    public string Comment;

    /// <summary>
    /// Each listed key must pass HasPlayerDataValue, or both the entry and the exit sequences are
    /// blocked. A null or empty array means there is no requirement.
    /// </summary>
    [Tooltip("All of the PDKs that must be set for this zone to work. If not provided, the triggers will happen for both entry and exit")]
    [Header("Prerequisites")]
    public string[] PrerequisitePDKs;

    /// <summary>
    /// Once any listed key has a value during a prerequisite check, both completion keys are
    /// persisted. The zone then stays disabled even if the key is cleared later.
    /// </summary>
    [Tooltip("Essentially disable this LocalTriggerZone if these PDKs are set to true (through any means)")]
    public string[] DisableOnPDKs;

    /// <summary>
    /// When this is empty, ArePrerequisitePDKsValid copies in the playerDataKey of the first
    /// uncompleted option. After that the field is no longer empty, so this instance never picks a
    /// different option.
    /// </summary>
    [Tooltip("The player data key to set when this trigger is fired. ** Note this is updated in special logic for PlayerTalkCompatible zones.")]
    [Header("Entry Triggers Post Prerequisite Check")]
    [Space(5)]
    public string PlayerDataKey;

    [Tooltip("The amount of time to delay before setting the PlayerDataKey values")]
    public float PlayerDataKeyDelay;

    [Tooltip("Optional player data keys to attempt in sequence")]
    public PlayerDataKeyOption[] PlayerDataKeyOptions;
    /// <summary>
    /// This is assigned only while PlayerDataKey is empty. It is read by the prerequisite check and
    /// by HandlePlayerTalkQuit, which marks the option's completed key.
    /// </summary>
    private PlayerDataKeyOption activePlayerDataKeyOption = null;

    [Tooltip("Set to an InteractiveRobot instance. If not provided, it automatically defaults to MQ.")]
    [Header("Interactive Robot")]
    public InteractiveRobot InteractiveBot;

    [Tooltip("A SebastianDialogue statement Seb can say right before the InteractiveBotStatement")]
    public AudioClip PreInteractiveBotStatementSebDialogue;

    [Tooltip("Play a vocal audio phrase before the statement starts, with an auto delay")]
    public PlayerVocalAudioType PreInteractiveBotStatementPlayerVocalAudioType;

    [Tooltip("The audio to play when this trigger is fired")]
    public string InteractiveBotStatement;

    [Tooltip("If this is set, the above statement will only play in Sebs ear if this pdk is true. If left blank, it will always play.")]
    public string InteractiveBotStatementInEarPDK;

    [Tooltip("The amount of time to delay before playing the InteractiveBotStatement. Note this affects when the PlayerTalkMenu shows up as a response (if enabled).")]
    public float InteractiveBotStatementDelay;

    [Tooltip("The amount of time to wait until flashing the Helmet Take GUI text")]
    public float InteractiveBotHelmetTakeInstructionFlashDelay = -1;

    [Tooltip("Play a vocal audio phrase after the statement finishes")]
    public PlayerVocalAudioType PostInteractiveBotStatementPlayerVocalAudioType;

    [Tooltip("Provide functionality to automatically open a player menu")]
    public MenuAction PostInteractiveBotStatementMenuAction;

    [Tooltip("A SebastianDialogue statement Seb can say right after the InteractiveBotStatement")]
    public AudioClip PostInteractiveBotStatementSebDialogue;

    [Tooltip("A PDK to set after the InteractiveBotStatement fires")]
    public string PostInteractiveBotStatementPDK;

    [Tooltip("A back and forth conversation between Seb and the Bot")]
    public InteractiveRobotConversation[] InteractiveRobotConversations;

    /// <summary>
    /// This is consulted only when InteractiveBot is the robot returned by GetMQInteractiveRobot
    /// and the zone has a statement or is player-talk compatible. In that case the
    /// "inventory_mq_head" value, or this field being false, lets the zone fire.
    /// </summary>
    [Tooltip("If false, an LTZ can be triggered w/o MQ's head in the player's inventory")]
    public bool CheckForMQsHeadInInventory = true;

    [Tooltip("The central ai statement to broadcast when this trigger fires")]
    [Header("Central AI")]
    public string CentralAIStatement;

    [Tooltip("The amount of time to delay before playing the OnTriggerCentralAIStatement")]
    public float CentralAIStatementDelay;

    /// <summary>
    /// This wait is used only when SebDialoguePostCentralAI is set. It counts from the broadcast,
    /// and it is not part of GetMaxOnTriggerDelayDuration.
    /// </summary>
    [Tooltip("How long to wait after the CentralAI statement")]
    public float CentralAIStatementPostDelay = 2.0f;

    [Tooltip("A SebastianDialogue clip to play after central ai")]
    public AudioClip SebDialoguePostCentralAI;

    [Tooltip("The name to show in the parentheses in the Player Talk Menu")]
    [Header("Player Talk Menu")]
    public string PlayerTalkMenuName;

    [Tooltip("A SebastianDialogue statement to get this conversation going")]
    public AudioClip SebDialoguePromptStatement;

    [Tooltip("The transform to focus on in the ExamineCamera. To show multiple transforms, make them a child of the parent.")]
    public Transform ExamineCameraFocus;

    [Tooltip("The amount of time to delay the PlayerTalk menu from showing up")]
    public float PlayerTalkMenuDelay;

    [Tooltip("The player data keys to fire immediately after the conversation has ended. Useful for acuity.")]
    public string[] PlayerTalkExitPDKs;

    [Tooltip("One last statement af the player talk conversation happens")]
    public string PostPlayerTalkStatement;

    [Tooltip("A player vocal audio phrase or otherwise to play at the very end of this trigger zone after conversations, etc")]
    public PlayerVocalAudioType PostPlayerVocalAudioType;

    [Tooltip("A SebastianDialogue statement to conclude this conversation")]
    public AudioClip SebDialogueConclusionStatement;

    [Tooltip("A way to set the volume for just this series of audio for the conversation. Only works if greater than 0.0.")]
    public float OverridePlayerTalkVolume;

    [Header("Exit Triggers Post Prerequisite Check"), Space(5), Tooltip("The pdks to set when the player exits this trigger")]
    public string[] ExitPDKs;

    [Tooltip("The amount of time to delay before setting the OnTriggerExitPDKs values")]
    public float ExitPDKDelay;

    [Tooltip("The pdks to remove when the player exists this trigger")]
    public string[] ExitPrunePDKs;

    [Tooltip("The amount of time to delay before pruning the ExitPrunePDKs")]
    public float ExitPrunePDKDelay;

    [Tooltip("The conversation specific pdks to remove when the player exists this trigger")]
    public string[] ExitPruneConversationPDKs;

    [Tooltip("The amount of time to delay before pruning the ExitPruneConversationPDKs values")]
    public float ExitPruneConversationPDKDelay;

    /// <summary>
    /// A non-null value makes Awake set the zone's scale to 10 by 6 by 10, replacing the inspector
    /// scale. Update then copies this transform's position every frame.
    /// </summary>
    [Tooltip("If provided, this local trigger zone's position will be updated to follow this transform at it's origin. Note: Make sure the LocalTriggerZone is not static.")]
    public Transform FollowTransform;

    /// <summary>
    /// Start overwrites this, and in the editor each location poll refreshes it, so hand edits do
    /// not last.
    /// </summary>
    [Tooltip("Do not set this! It's a quick summary of this local trigger zone at various times"), TextArea(3, 7), Space(5)]
    public string RuntimeTestingDesc;
    #region internal var
    private Transform _transform;
    private Collider _collider;
    private Transform player;
    private PlayerVocalAudio playerVocalAudio;
    private GameDataManager gameDataManager;
    private ResourceManager resourceManager;
    private Conversations conversations;
    private PlayerInteractiveRobot playerInteractiveRobot;
    private PlayerManager playerManager;
    private GameDataSerializable gameDataSerializable;
    private InteractiveRobotPlayerDataKeyHandler keyHandler;
    private MenuUIHandler menuUIHandler;
    private PlayerUI playerUI;
    /// <summary>
    /// This is true while HandleOnTriggers runs, which stops a second concurrent run. Start also
    /// seeds it from the persisted completion key.
    /// </summary>
    private bool triggeringOn;
    /// <summary>
    /// This mirrors triggeringOn for HandleOnExitTriggers.
    /// </summary>
    private bool triggeringOnExit;
    /// <summary>
    /// Awake builds this from the GUID, so a GUID "abc" gives "abc_triggered_on". Duplicated GUIDs
    /// would therefore share completion state.
    /// </summary>
    private string triggerOnCompletePDK;
    private string triggerOnExitCompletePDK;
    private string playerTalkCompletedPDK;
    private bool doFollowTransform;
    private Collider playerCollider;
    private string lastDebugState;
    /// <summary>
    /// Listeners are notified on every physics enter and exit. On poll-detected entry they are
    /// notified only after the prerequisites pass.
    /// </summary>
    private List<LocalTriggerZoneListener> localTriggerZoneListeners = new List<LocalTriggerZoneListener>();
    /// <summary>
    /// Start replaces this with a random value from 1.01 to 1.51 seconds, so many zones do not all
    /// poll on the same frame.
    /// </summary>
    private float checkPlayerLocationDuration = 2.0f;

    [Tooltip("If true, prints output to the console the state of this")]
    public bool PrintStatus = false;
    /// <summary>
    /// This accumulates Time.deltaTime between location polls in Update.
    /// </summary>
    private float counter = 0;
    /// <summary>
    /// This accumulates time between HandlePrintOutput log lines and is reset after each line
    /// logged.
    /// </summary>
    private float gizmosCounter = 0;
    #endregion

    #region core functions
    /// <summary>
    /// There is no duplicate check, so adding one listener twice makes it receive every event
    /// twice.
    /// </summary>
    public virtual void AddLocalTriggerZoneListener(LocalTriggerZoneListener l)
    {
        localTriggerZoneListeners.Add(l);
    }

    /// <summary>
    /// These lookups require an object tagged "Player" with a PlayerManager, and an object tagged
    /// "PlayerDataManager" with a ResourceManager. This object needs a GameDataSerializable. If any
    /// of these is missing, a NullReferenceException is thrown here.
    /// </summary>
    public virtual void Awake()
    {
        this._transform = transform;
        player = GameObject.FindWithTag("Player").GetComponent(typeof(Transform)) as Transform;
        playerManager = player.GetComponent(typeof(PlayerManager)) as PlayerManager;
        playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
        playerCollider = playerManager.GetPlayerCollider();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        menuUIHandler = playerManager.GetMenuUIHandler();
        playerUI = playerManager.GetPlayerUI();

        // Putting the zone on Unity's built-in "Ignore Raycast" layer keeps its volume out of
        // default raycasts, so it does not block line-of-sight or click tests.
        this._transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        this.gameDataSerializable = _transform.GetComponent(typeof(GameDataSerializable)) as GameDataSerializable;
        this.gameDataManager = GameDataManager.GetInstance();
        this.resourceManager = GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager)) as ResourceManager;
        // All three completion keys share the GUID prefix. Only the suffix tells the entry, exit
        // and player-talk state apart.
        this.triggerOnCompletePDK = gameDataSerializable.GUID + "_triggered_on";
        this.triggerOnExitCompletePDK = gameDataSerializable.GUID + "_triggered_on_exit";
        this.playerTalkCompletedPDK = gameDataSerializable.GUID + "_player_talk";

        this._collider = _transform.GetComponent(typeof(Collider)) as Collider;

        // The enlarged fixed scale gives a following zone a volume independent of its scene setup.
        if (this.FollowTransform)
        {
            doFollowTransform = true;
            _transform.localScale = new Vector3(10f, 6f, 10f);
        }
    }

    /// <summary>
    /// Options are tried in array order, and the first one whose playerDataKeyCompleted has no
    /// value is returned. For options [A, B] with A's completed key already set, B is returned.
    /// Null is returned when every option is completed or none are configured.
    /// </summary>
    public virtual PlayerDataKeyOption FindPlayerDataKeyOption()
    {
        if (PlayerDataKeyOptions != null && PlayerDataKeyOptions.Length > 0)
        {
            for (int si = 0; si < PlayerDataKeyOptions.Length; si++)
            {
                string playerDataKey = PlayerDataKeyOptions[si].playerDataKey;
                string playerDataKeyCompleted = PlayerDataKeyOptions[si].playerDataKeyCompleted;
                if (!gameDataManager.HasPlayerDataValue(playerDataKeyCompleted))
                    return PlayerDataKeyOptions[si];
            }
        }

        return null;
    }

    /// <summary>
    /// Start runs after every Awake, so playerInteractiveRobot is already resolved when the default
    /// robot is chosen here.
    /// </summary>
    public virtual void Start()
    {
        if (!InteractiveBot)
            InteractiveBot = playerInteractiveRobot.GetMQInteractiveRobot();

        // keyHandler comes from the chosen robot and is later used to withdraw keys on exit and on
        // talk quit.
        this.keyHandler = InteractiveBot.GetInteractiveRobotKeyHandler();

        LoadConversations();

        checkPlayerLocationDuration = Random.Range(1.01f, 1.51f);

        // Restoring these flags from persisted data blocks both sequences from the first frame for
        // zones finished in an earlier session.
        this.triggeringOn = IsTriggeringOnCompleted();
        this.triggeringOnExit = IsTriggeringOnExitCompleted();

        AdjustGameObjectName();
        // A UnityException from validation aborts the rest of Start, so RuntimeTestingDesc is not
        // refreshed on failure.
        ValidateTrigger();
        RuntimeTestingDesc = GetRuntimeTestingDesc();
    }

    /// <summary>
    /// This throws on configuration errors instead of returning a result. If it throws,
    /// lastDebugState is left at "Started validating trigger", and PrintStatus output shows that.
    /// </summary>
    public virtual void ValidateTrigger()
    {
        lastDebugState = "Started validating trigger";

        // At this point PlayerDataKey holds only its inspector value, because options are resolved
        // later by ArePrerequisitePDKsValid.
        if (this.PlayerTalkExitPDKs != null && this.PlayerTalkExitPDKs.Length > 0)
        {
            if (!IsPlayerTalkCompatible())
                throw new UnityException("Should not have PlayerTalkExitPDKs and not be PlayerTalk compatible");
        }

        if (PostInteractiveBotStatementSebDialogue)
        {
            if (!playerVocalAudio.HasSubtitles(PostInteractiveBotStatementSebDialogue.name))
                throw new UnityException("Missing subtitles for " + PostInteractiveBotStatementSebDialogue.name);
        }

        if (PreInteractiveBotStatementSebDialogue)
        {
            if (!playerVocalAudio.HasSubtitles(PreInteractiveBotStatementSebDialogue.name))
                throw new UnityException("Missing subtitles for " + PreInteractiveBotStatementSebDialogue.name);
        }

        // The statement must exist both as dialogue data and as an audio clip on the chosen robot.
        // The two checks report these cases separately.
        if (!string.IsNullOrEmpty(InteractiveBotStatement))
        {
            bool valid = playerInteractiveRobot.HasDialogueData(InteractiveBotStatement, InteractiveBot);
            if (!valid)
                throw new UnityException("Missing statement data for " + InteractiveBotStatement);
            valid = playerInteractiveRobot.HasAudioClip(InteractiveBotStatement, InteractiveBot);
            if (!valid)
                throw new UnityException("Missing audio clip for " + InteractiveBotStatement);
        }

        lastDebugState = "Finished validating trigger";
    }

    /// <summary>
    /// Persisting this key is what makes Update and OnTriggerEnter skip the zone from then on.
    /// </summary>
    public virtual void SetTriggeringOnComplete()
    {
        gameDataManager.SetPlayerData(this.triggerOnCompletePDK, true);
    }

    public virtual bool IsTriggeringOnCompleted()
    {
        return gameDataManager.GetPlayerData(this.triggerOnCompletePDK, false);
    }

    public virtual void SetTriggeringOnExitComplete()
    {
        gameDataManager.SetPlayerData(this.triggerOnExitCompletePDK, true);
    }

    public virtual bool IsTriggeringOnExitCompleted()
    {
        return gameDataManager.GetPlayerData(this.triggerOnExitCompletePDK, false);
    }

    public virtual void SetPlayerTalkCompleted()
    {
        gameDataManager.SetPlayerData(playerTalkCompletedPDK, true);
    }

    /// <summary>
    /// The talk menu showing may not belong to this zone. Requiring this zone's entry completion as
    /// well narrows the answer to it.
    /// </summary>
    public virtual bool HasPlayerTalkStarted()
    {
        bool showing = playerInteractiveRobot.GetPlayerTalk().IsShowing();
        if (showing)
        {
            showing = IsTriggeringOnCompleted();
        }
        return showing;
    }

    public virtual bool IsPlayerTalkCompleted()
    {
        return gameDataManager.GetPlayerData(playerTalkCompletedPDK, false);
    }

    public virtual Transform GetTransform()
    {
        return this._transform;
    }

    /// <summary>
    /// This builds the three-line summary shown in the RuntimeTestingDesc inspector field.
    /// </summary>
    public virtual string GetRuntimeTestingDesc()
    {
        StringBuilder sb = new StringBuilder();

        sb.Append("Player Talk Compatible = ");
        sb.Append(IsPlayerTalkCompatible().ToString());
        sb.Append("\n");

        sb.Append("Is Rank 1 = ");
        sb.Append(IsRank1Question().ToString());
        sb.Append("\n");

        sb.Append("PlayerDataKey = ");
        sb.Append(this.PlayerDataKey);

        return sb.ToString();
    }
    #endregion

    /// <summary>
    /// Suffixes are appended to the existing name in a fixed order. A zone "LTZ" with statement
    /// "hi", key "q1", player-talk compatible and rank 1 becomes "LTZ_hi_q1_PlayerTalk_Rank1". When
    /// nothing applies, adjustName stays null, and appending null leaves the name unchanged.
    /// </summary>
    private void AdjustGameObjectName()
    {
        string adjustName = null;
        if (!string.IsNullOrEmpty(InteractiveBotStatement))
            adjustName += "_" + InteractiveBotStatement;
        if (!string.IsNullOrEmpty(PlayerDataKey))
            adjustName += "_" + PlayerDataKey;
        if (IsPlayerTalkCompatible())
            adjustName += "_PlayerTalk";
        if (IsRank1Question())
            adjustName += "_Rank1";
        if (doFollowTransform)
            adjustName += "_Following";

        _transform.gameObject.name += adjustName;
    }

    #region local functions
    /// <summary>
    /// The component is looked up only once and cached. OnTriggerEnter calls this again so that a
    /// lookup which failed before gets retried.
    /// </summary>
    private void LoadConversations()
    {
        if (!conversations)
            conversations = player.GetComponent(typeof(Conversations)) as Conversations;
    }
    #endregion

    #region update function
    /// <summary>
    /// The poll catches a player who is already inside the volume, or who gets in without a physics
    /// enter event. It checks only when counter passes the random interval, so at 60 fps with 1.2
    /// seconds it runs roughly every 73 frames.
    /// </summary>
    public virtual void Update()
    {
        if (this.PrintStatus)
            HandlePrintOutput(Time.deltaTime);

        if (counter > checkPlayerLocationDuration)
        {
            counter = 0;
            // The in-memory flag and the persisted key are both checked. The flag covers a run
            // still in progress, and the key covers a finished one.
            if (!this.triggeringOn && !IsTriggeringOnCompleted() && IsPlayerInZone())
                if (ArePrerequisitePDKsValid())
                {
                    foreach(LocalTriggerZoneListener l in localTriggerZoneListeners)
                        l.HandleZoneEnter(this);

                    StartCoroutine(HandleOnTriggers());
                }

            if (Application.isEditor)
                RuntimeTestingDesc = GetRuntimeTestingDesc();
        }

        counter += Time.deltaTime;

        // Moving the zone every frame keeps it centred on the followed transform, even between
        // polls.
        if (doFollowTransform)
            _transform.position = this.FollowTransform.position;
    }

    /// <summary>
    /// Output is limited to one line per half second of accumulated deltaTime. The counter is
    /// checked before it is incremented, so the first call after a reset only adds time.
    /// </summary>
    public virtual void HandlePrintOutput(float deltaTime)
    {
        if (gizmosCounter > .5f)
        {
            gizmosCounter = 0;
            Debug.Log(Time.time + " <color=orange>LocalTriggerZone</color>: on draw gizmos " + _transform.name +
                ", IsRank1Question=" + IsRank1Question() +
                ", OnEnterTriggered=" + OnEnterTriggered() +
                ", IsPlayerInZone=" + IsPlayerInZone() +
                ", IsPlayerTalkCompleted=" + IsPlayerTalkCompleted() +
                ", ArePrerequisitePDKsValid=" + ArePrerequisitePDKsValid() +
                ", OnExitTriggered=" + OnExitTriggered() +
                ", IsPlayerTalkCompatible=" + IsPlayerTalkCompatible() +
                ", IsTriggeringOnCompleted=" + IsTriggeringOnCompleted() +
                ", IsTriggeringOnExitCompleted=" + IsTriggeringOnExitCompleted() +
                ", lastDebugState = " + lastDebugState);
        }
        gizmosCounter += deltaTime;
    }
    #endregion

    #region unity collision functions
    /// <summary>
    /// Comparing against PlayerManager's own collider ignores any other collider that carries the
    /// Player tag.
    /// </summary>
    public virtual void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player") && col == playerCollider)
        {
            // Listeners hear about every entry, even when the zone is completed or its
            // prerequisites fail.
            foreach (LocalTriggerZoneListener l in localTriggerZoneListeners)
                l.HandleZoneEnter(this);

            if (!this.triggeringOn && !IsTriggeringOnCompleted())
            {
                this.LoadConversations();
                if (ArePrerequisitePDKsValid())
                    StartCoroutine(HandleOnTriggers());
            }
        }
    }

    /// <summary>
    /// Exit listeners are always notified. The exit sequence itself still requires the
    /// prerequisites, and it must not be running or already completed.
    /// </summary>
    public virtual void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player") && col == playerCollider)
        {
            foreach (LocalTriggerZoneListener l in localTriggerZoneListeners)
                l.HandleZoneExit(this);

            if (!this.triggeringOnExit && !IsTriggeringOnExitCompleted() && ArePrerequisitePDKsValid())
                StartCoroutine(HandleOnExitTriggers());

            // A non-rank-1 player-talk question that was not completed has its key set to false
            // and removed from the key handler. The question is therefore withdrawn when the
            // player walks away, unless player UI key input is disabled at that moment.
            if (!string.IsNullOrEmpty(this.PlayerDataKey) && IsPlayerTalkCompatible() && !IsRank1Question() && !IsPlayerTalkCompleted() && !playerManager.DisabledPlayerUIKeyInput())
            {
                gameDataManager.SetPlayerData(this.PlayerDataKey, false);
                if (keyHandler != null)
                    keyHandler.RemoveTriggeredKey(PlayerDataKey);
            }
        }
    }
    #endregion

    #region state functions
    /// <summary>
    /// A rank-1 question keeps onEnterTriggered on exit, waits on listening instead of busy, and
    /// skips the conversation-only statement path. It is also exempt from the key clearing in
    /// OnTriggerExit.
    /// </summary>
    public virtual bool IsRank1Question()
    {
        return !string.IsNullOrEmpty(this.PlayerDataKey) && IsPlayerTalkCompatible() && GetPDKQuestionRank() == 1;
    }

    /// <summary>
    /// This flag guards against a second concurrent run of HandleInteractiveBotStatement and is
    /// cleared only at that coroutine's end.
    /// </summary>
    private bool isHandlingInteractiveBotStatement;
    public virtual bool IsHandlingInteractiveBotStatement()
    {
        return this.isHandlingInteractiveBotStatement;
    }

    /// <summary>
    /// The steps run strictly in sequence: delay, wait for the robot, optional pre dialogue, pre
    /// vocal, statement, menu action, post dialogue, post vocal, post key, then the conversation
    /// loop. lastDebugState is updated before the guard, so a rejected second call still shows
    /// "Started handling".
    /// </summary>
    public virtual IEnumerator HandleInteractiveBotStatement()
    {
        lastDebugState = "Started handling interactive bot statement";

        if (isHandlingInteractiveBotStatement)
            yield break;

        lastDebugState = "Waiting for InteractiveBot statement delay";
        isHandlingInteractiveBotStatement = true;

        if (InteractiveBotStatementDelay > 0)
            yield return new WaitForSeconds(InteractiveBotStatementDelay);

        lastDebugState = "Waiting for playerInteractiveRobot to not be busy";

        if (!IsRank1Question())
            yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
        else
            yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotListening());

        lastDebugState = "Continueing InteractiveBot statement...";
        // Questions are disabled before any audio plays, so the talk menu cannot be used during
        // the statement.
        playerInteractiveRobot.GetPlayerTalk().DisableQuestions();

        if (PreInteractiveBotStatementSebDialogue)
        {
            lastDebugState = "Playing sebastian pre statement dialogue...";
            playerVocalAudio.PlaySebastianDialogue(PreInteractiveBotStatementSebDialogue);

            // The wait is the clip length plus 0.5 seconds, so a 2.0 second clip holds the
            // sequence for 2.5 seconds.
            yield return new WaitForSeconds(PreInteractiveBotStatementSebDialogue.length + .5f);
        }

        if (PreInteractiveBotStatementPlayerVocalAudioType != PlayerVocalAudioType.None)
        {
            lastDebugState = "Playing sebastian vocal audio type...";
            playerVocalAudio.PlayVocalAudioType(PreInteractiveBotStatementPlayerVocalAudioType);

            // This is a fixed 3.5 seconds, whatever phrase plays.
            yield return new WaitForSeconds(3.5f);
        }

        if (!string.IsNullOrEmpty(InteractiveBotStatement))
        {
            // Waiting for the player's subtitle and speech to finish keeps the bot statement from
            // overlapping player audio.
            while (playerVocalAudio.IsShowingSubtitle() || playerVocalAudio.IsHandlingSpeech())
                yield return null;

            lastDebugState = "Playing InteractiveBot statement...";
            // When an in-ear key is set, the overload that takes it is used. Otherwise the plain
            // overload plays the statement.
            if (!string.IsNullOrEmpty(this.InteractiveBotStatementInEarPDK))
            {
                yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip(InteractiveBotStatement, InteractiveBot, InteractiveBotStatementInEarPDK));
            }
            else
            {
                yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip(InteractiveBotStatement, InteractiveBot));
            }
        }

        // The menu action runs only after the statement coroutine has been awaited, so the menu
        // opens after the bot finishes.
        if (PostInteractiveBotStatementMenuAction != MenuAction.None)
            menuUIHandler.HandleMenuAction(PostInteractiveBotStatementMenuAction);

        if (PostInteractiveBotStatementSebDialogue)
        {
            lastDebugState = "Playing post InteractiveBot statement seb dialogue...";
            playerVocalAudio.PlaySebastianDialogue(PostInteractiveBotStatementSebDialogue);
            yield return new WaitForSeconds(PostInteractiveBotStatementSebDialogue.length + .5f);
        }

        if (PostInteractiveBotStatementPlayerVocalAudioType != PlayerVocalAudioType.None)
        {
            yield return new WaitForSeconds(0.5f);
            lastDebugState = "Playing post vocal audio type...";
            playerVocalAudio.PlayVocalAudioType(PostInteractiveBotStatementPlayerVocalAudioType);
        }

        // The key is written only when HasPlayerDataValue is false for it, so repeated runs do not
        // write it again.
        if (!string.IsNullOrEmpty(PostInteractiveBotStatementPDK) && !gameDataManager.HasPlayerDataValue(PostInteractiveBotStatementPDK))
            gameDataManager.SetPlayerData(PostInteractiveBotStatementPDK, true);

        // Show as conversation
        if (InteractiveRobotConversations != null && InteractiveRobotConversations.Length > 0)
        {
            lastDebugState = "handling InteractiveRobotConversations...";
            // Player UI is disabled for the whole exchange. Each step waits the clip length plus
            // 0.2 seconds, or the awaited reply plus 0.2 seconds, before UI is enabled again.
            playerManager.DisablePlayerUI();
            for (int ai = 0; ai < InteractiveRobotConversations.Length; ai++)
            {
                if (InteractiveRobotConversations[ai].SebastianDialogue)
                {
                    playerVocalAudio.PlaySebastianDialogue(InteractiveRobotConversations[ai].SebastianDialogue);
                    yield return new WaitForSeconds(InteractiveRobotConversations[ai].SebastianDialogue.length + .2f);
                }

                if (!string.IsNullOrEmpty(InteractiveRobotConversations[ai].Reply))
                {
                    yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip(InteractiveRobotConversations[ai].Reply, InteractiveBot));
                    yield return new WaitForSeconds(.2f);
                }
            }
            playerManager.EnablePlayerUI();
        }
        isHandlingInteractiveBotStatement = false;
    }

    /// <summary>
    /// This waits the optional delay, broadcasts through ResourceManager's static method and, if a
    /// follow-up clip is set, plays it CentralAIStatementPostDelay seconds later.
    /// </summary>
    IEnumerator HandleCentralAIBotStatement()
    {
        if (CentralAIStatementDelay > 0)
            yield return new WaitForSeconds(CentralAIStatementDelay);
        ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(CentralAIStatement));

        if (SebDialoguePostCentralAI)
        {
            yield return new WaitForSeconds(this.CentralAIStatementPostDelay);
            this.playerVocalAudio.PlaySebastianDialogue(this.SebDialoguePostCentralAI);
        }
    }

    /// <summary>
    /// This sets PlayerDataKey to true after its delay. OnTriggerExit may set it back to false for
    /// unfinished non-rank-1 questions.
    /// </summary>
    IEnumerator HandleOnTriggerPDK()
    {
        if (PlayerDataKeyDelay > 0)
            yield return new WaitForSeconds(PlayerDataKeyDelay);
        gameDataManager.SetPlayerData(PlayerDataKey, true);
    }

    /// <summary>
    /// This is in-memory only and appears in the debug output. HandleOnExitTriggers clears it for
    /// non-rank-1 zones, while rank-1 zones keep it true.
    /// </summary>
    private bool onEnterTriggered = false;
    public virtual bool OnEnterTriggered()
    {
        return this.onEnterTriggered;
    }

    /// <summary>
    /// The prompt clip and the sub-coroutines are started but not awaited. Completion is persisted
    /// after the largest of the three configured delays, not after the audio ends. With delays 2, 5
    /// and 0, the key is written at 5 seconds, while a long statement may still be playing.
    /// </summary>
    public virtual IEnumerator HandleOnTriggers()
    {
        triggeringOn = true;
        this.onEnterTriggered = true;
        this.onExitTriggered = false;

        if (this.SebDialoguePromptStatement)
            StartCoroutine(HandlePrePlayerTalkStatement());

        // Waiting here lets another zone's robot handling finish before this zone starts its own
        // statement.
        while (playerInteractiveRobot.IsHandlingLocalTriggerZone())
            yield return null;

        // The bot coroutine runs when there is a statement, or when a non-rank-1 zone has a
        // conversation list.
        if (!string.IsNullOrEmpty(InteractiveBotStatement) ||
            (InteractiveRobotConversations != null && InteractiveRobotConversations.Length > 0 && !IsRank1Question()))
            StartCoroutine(HandleInteractiveBotStatement());

        if (!string.IsNullOrEmpty(CentralAIStatement))
            StartCoroutine(HandleCentralAIBotStatement());

        if (!string.IsNullOrEmpty(PlayerDataKey))
            StartCoroutine(HandleOnTriggerPDK());

        yield return new WaitForSeconds(GetMaxOnTriggerDelayDuration());

        SetTriggeringOnComplete();
        triggeringOn = false;
    }
    #endregion

    #region exit triggers
    /// <summary>
    /// This sets every exit key to true after the delay. It is started only when the array is
    /// non-empty.
    /// </summary>
    IEnumerator HandleOnExitPDKs()
    {
        if (ExitPDKDelay > 0)
            yield return new WaitForSeconds(ExitPDKDelay);
        foreach (string pdk in ExitPDKs)
            gameDataManager.SetPlayerData(pdk, true);
    }

    /// <summary>
    /// Each key is first removed from the robot key handler and then set to false, so the handler
    /// and the stored data agree.
    /// </summary>
    IEnumerator HandleOnExitPrunePDKs()
    {
        if (ExitPrunePDKDelay > 0)
            yield return new WaitForSeconds(ExitPrunePDKDelay);
        foreach (string pdk in ExitPrunePDKs)
        {
            if (keyHandler != null)
                keyHandler.RemoveTriggeredKey(pdk);

            gameDataManager.SetPlayerData(pdk, false);
        }
    }

    /// <summary>
    /// The same as pruning, but it also prunes the key's dynamic response from Conversations, so
    /// conversations must be loaded by then.
    /// </summary>
    IEnumerator HandleOnExitPruneConversationPDKs()
    {
        if (ExitPruneConversationPDKDelay > 0)
            yield return new WaitForSeconds(ExitPruneConversationPDKDelay);
        foreach (string pdk in ExitPruneConversationPDKs)
        {
            conversations.PruneDynamicResponse(pdk);

            if (keyHandler != null)
                keyHandler.RemoveTriggeredKey(pdk);

            gameDataManager.SetPlayerData(pdk, false);
        }
    }

    /// <summary>
    /// This marks talk completion and applies the exit keys. It withdraws PlayerDataKey from the
    /// handler, then records option completion so FindPlayerDataKeyOption skips this option from
    /// then on.
    /// </summary>
    public virtual void HandlePlayerTalkQuit()
    {
        SetPlayerTalkCompleted();

        if (PlayerTalkExitPDKs != null && PlayerTalkExitPDKs.Length > 0)
        {
            foreach (string pdk in PlayerTalkExitPDKs)
            {
                // This test uses HasPlayerDataKey, unlike the HasPlayerDataValue checks elsewhere,
                // so a key that is stored with any value is left untouched.
                if (!gameDataManager.HasPlayerDataKey(pdk))
                    gameDataManager.SetPlayerData(pdk, true);
            }
        }

        if (keyHandler != null)
            keyHandler.RemoveTriggeredKey(PlayerDataKey);

        // set PDK completed flags
        if (!gameDataManager.HasPlayerDataValue(PlayerDataKey))
        {
            gameDataManager.SetPlayerData(PlayerDataKey, true, false);
        }

        if (this.activePlayerDataKeyOption != null &&
            !string.IsNullOrEmpty(this.activePlayerDataKeyOption.playerDataKeyCompleted) &&
            !gameDataManager.HasPlayerDataValue(this.activePlayerDataKeyOption.playerDataKeyCompleted))
        {
            gameDataManager.SetPlayerData(this.activePlayerDataKeyOption.playerDataKeyCompleted, true);
            Debug.Log("LocalTriggerZone: setting activePlayerDataKeyOption completed - " + activePlayerDataKeyOption.playerDataKeyCompleted);
        }
    }

    /// <summary>
    /// This is set only after the prompt clip and its 0.5 second tail finish. After that, calls to
    /// HandlePrePlayerTalkStatement do nothing for this instance.
    /// </summary>
    private bool playedPrePlayerTalkStatement;
    public virtual IEnumerator HandlePrePlayerTalkStatement()
    {
        if (!playedPrePlayerTalkStatement)
        {
            lastDebugState = "Handling pre player talk statement...";
            playerVocalAudio.PlaySebastianDialogue(SebDialoguePromptStatement);
            yield return new WaitForSeconds(SebDialoguePromptStatement.length + .5f);
            playedPrePlayerTalkStatement = true;
        }
    }

    /// <summary>
    /// The optional bot follow-up waits a random 0.85 to 1.25 seconds, then for robot playback and
    /// player speech to end. The conclusion clip comes next, then the vocal phrase.
    /// </summary>
    public virtual IEnumerator HandlePostPlayerTalkStatement()
    {
        if (!string.IsNullOrEmpty(PostPlayerTalkStatement))
        {
            lastDebugState = "Handling post player talk statement...";

            yield return new WaitForSeconds(Random.Range(0.85f, 1.25f));
            Debug.Log("LocalTriggerZone: waiting to play post player talk statement = " + PostPlayerTalkStatement);
            while (playerInteractiveRobot.IsPlaying())
                yield return null;

            while (playerVocalAudio.IsShowingSubtitle() || playerVocalAudio.IsHandlingSpeech())
                yield return null;

            Debug.Log("LocalTriggerZone: playing post player talk statement = " + PostPlayerTalkStatement);
            yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip(PostPlayerTalkStatement, InteractiveBot, false, null));
        }

        if (SebDialogueConclusionStatement)
        {
            this.playerVocalAudio.PlaySebastianDialogue(this.SebDialogueConclusionStatement);

            // The conclusion clip is waited on only when a vocal phrase follows it, so the two
            // never overlap. Otherwise the coroutine ends at once.
            if (this.PostPlayerVocalAudioType != PlayerVocalAudioType.None)
                yield return new WaitForSeconds(SebDialogueConclusionStatement.length + .5f);
        }

        if (this.PostPlayerVocalAudioType != PlayerVocalAudioType.None)
            this.playerVocalAudio.PlayVocalAudioType(this.PostPlayerVocalAudioType);
    }

    private bool onExitTriggered = false;
    public virtual bool OnExitTriggered()
    {
        return this.onExitTriggered;
    }

    /// <summary>
    /// This waits for the robot to stop listening, then launches up to three exit coroutines in
    /// parallel. Exit completion is persisted after the largest exit delay.
    /// </summary>
    public virtual IEnumerator HandleOnExitTriggers()
    {
        triggeringOnExit = true;
        this.onExitTriggered = true;

        yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotListening());

        if (!IsRank1Question())
            onEnterTriggered = false;

        if (ExitPDKs != null && ExitPDKs.Length > 0)
            StartCoroutine(HandleOnExitPDKs());

        if (ExitPrunePDKs != null && ExitPrunePDKs.Length > 0)
            StartCoroutine(HandleOnExitPrunePDKs());

        if (ExitPruneConversationPDKs != null && ExitPruneConversationPDKs.Length > 0)
            StartCoroutine(HandleOnExitPruneConversationPDKs());

        yield return new WaitForSeconds(GetMaxOnTriggerExitDelayDuration());

        SetTriggeringOnExitComplete();
        triggeringOnExit = false;
    }
    #endregion

    #region extra utilities
    /// <summary>
    /// This returns the largest of the three entry delays; for example 1.5, 0 and 3 give 3. With
    /// all three at zero, completion is written after a zero-length wait.
    /// </summary>
    private float GetMaxOnTriggerDelayDuration()
    {
        // check against all of the durations, pick the largest one for node wait time
        float[] durations = new float[3] { InteractiveBotStatementDelay, CentralAIStatementDelay, PlayerDataKeyDelay };
        float maxDuration = durations[0];
        for (int i = 1; i < durations.Length; i++)
        {
            if (durations[i] > maxDuration)
                maxDuration = durations[i];
        }

        return maxDuration;
    }

    /// <summary>
    /// This returns the largest of the three exit delays, measured from the point the exit
    /// coroutines are launched.
    /// </summary>
    private float GetMaxOnTriggerExitDelayDuration()
    {
        float[] durations = new float[3] { ExitPrunePDKDelay, ExitPDKDelay, ExitPruneConversationPDKDelay };

        float maxDuration = durations[0];
        for (int i = 1; i < durations.Length; i++)
        {
            if (durations[i] > maxDuration)
                maxDuration = durations[i];
        }

        return maxDuration;
    }

    /// <summary>
    /// This starts at -1 as a "not set" value and is only stored and returned here.
    /// </summary>
    private float lastInteractiveRobotKey = -1f;
    public virtual void SetLastInteractiveRobotKey(float k)
    {
        lastInteractiveRobotKey = k;
    }

    public virtual float GetLastInteractiveRobotKey()
    {
        return lastInteractiveRobotKey;
    }

    /// <summary>
    /// The first test uses the collider's world axis-aligned bounds, not its exact shape. A
    /// player-talk zone also counts as occupied while UI key input is disabled and the robot is
    /// handling this zone, which keeps a conversation alive even if the player is outside.
    /// </summary>
    public virtual bool IsPlayerInZone()
    {
        bool condition = false;
        if (player && _collider)
            if (_collider.bounds.Contains(player.position))
                condition = true;

        if (!condition && IsPlayerTalkCompatible() && playerManager.DisabledPlayerUIKeyInput())
            if (playerInteractiveRobot.IsHandlingLocalTriggerZone(this))
                condition = true;

        return condition;
    }

    /// <summary>
    /// This has side effects: it may fill PlayerDataKey and statements from an option, and may
    /// persist both completion keys. The checks run in order: option prerequisite,
    /// PrerequisitePDKs, DisableOnPDKs, then the robot inventory check. The first failure returns
    /// false.
    /// </summary>
    public virtual bool ArePrerequisitePDKsValid()
    {
        if (string.IsNullOrEmpty(PlayerDataKey))
        {
            PlayerDataKeyOption toSet = FindPlayerDataKeyOption();

            // set the active one
            activePlayerDataKeyOption = toSet;

            // set the display strings
            if (activePlayerDataKeyOption != null)
            {
                PlayerDataKey = activePlayerDataKeyOption.playerDataKey;

                if (!string.IsNullOrEmpty(activePlayerDataKeyOption.interactiveRobotPostStatement))
                    this.PostPlayerTalkStatement = activePlayerDataKeyOption.interactiveRobotPostStatement;

                // Each option field replaces the zone's own only when it is set, so unset option
                // fields keep the inspector values.
                if (activePlayerDataKeyOption.playerPostStatement)
                    this.SebDialogueConclusionStatement = activePlayerDataKeyOption.playerPostStatement;

                if (activePlayerDataKeyOption.playerPromptStatement)
                    this.SebDialoguePromptStatement = activePlayerDataKeyOption.playerPromptStatement;

                if (!string.IsNullOrEmpty(activePlayerDataKeyOption.interactiveRobotPromptStatement))
                    this.InteractiveBotStatement = activePlayerDataKeyOption.interactiveRobotPromptStatement;
            }
        }

        // handle playerdatakeyoption first
        if (activePlayerDataKeyOption != null)
        {
            if (!string.IsNullOrEmpty(activePlayerDataKeyOption.playerDataKeyPrerequisite) &&
                !gameDataManager.HasPlayerDataValue(activePlayerDataKeyOption.playerDataKeyPrerequisite))
                return false;
        }

        if (PrerequisitePDKs != null && PrerequisitePDKs.Length > 0)
        {
            for (int si = 0; si < PrerequisitePDKs.Length; si++)
                if (!gameDataManager.HasPlayerDataValue(PrerequisitePDKs[si]))
                    return false;
        }

        // if disable on pdks, immediately validate on enter or validate on exit triggers
        if (DisableOnPDKs != null && DisableOnPDKs.Length > 0)
        {
            // Disabling writes the completion keys, which stops both Update polling and future
            // physics triggers from starting the sequences.
            for (int i = 0; i < DisableOnPDKs.Length; i++)
            {
                if (gameDataManager.HasPlayerDataValue(DisableOnPDKs[i]))
                {
                    if (!IsTriggeringOnCompleted())
                        SetTriggeringOnComplete();

                    if (!IsTriggeringOnExitCompleted())
                        SetTriggeringOnExitComplete();

                    return false;
                }
            }
        }

        // The inventory check applies only to the robot returned by GetMQInteractiveRobot. Other
        // robots fall through to true.
        if (InteractiveBot && InteractiveBot == playerInteractiveRobot.GetMQInteractiveRobot())
        {
            // checks to see if a head is in the inventory OR if the inventory check is turned off
            if ((!string.IsNullOrEmpty(InteractiveBotStatement) || IsPlayerTalkCompatible()))
                if (gameDataManager.HasPlayerDataValue("inventory_mq_head"))
                    return true;
                else if (!CheckForMQsHeadInInventory)
                    return true;
                else
                    return false;
        }

        return true;
    }

    /// <summary>
    /// This needs a non-empty PlayerDataKey that the robot's handler has dialogue for. It relies on
    /// InteractiveBot being assigned, which Start ensures by default.
    /// </summary>
    public virtual bool IsPlayerTalkCompatible()
    {
        return !string.IsNullOrEmpty(this.PlayerDataKey) && InteractiveBot.GetInteractiveRobotHandler().HasDialogue(PlayerDataKey);
    }

    /// <summary>
    /// This returns the rank of the question stored under PlayerDataKey, or -1 when the key is
    /// empty.
    /// </summary>
    public virtual int GetPDKQuestionRank()
    {
        if (!string.IsNullOrEmpty(this.PlayerDataKey))
        {
            InteractiveRobotQuestion ir =
            InteractiveBot.GetInteractiveRobotHandler().GetInteractiveRobotQuestion(this.PlayerDataKey);
            return ir.rank;
        }
        else
            return -1;
    }

    private Collider gizmosCollider;
    /// <summary>
    /// The collider is looked up lazily here because in edit mode Awake may not have run. The box
    /// size is the bounds extents times two, which equals the full bounds size.
    /// </summary>
    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        float newAlpha = 0.40f;
        Color newColor = Gizmos.color;

        newColor.a = newAlpha;
        Gizmos.color = newColor;

        if (!gizmosCollider)
            gizmosCollider = transform.GetComponent(typeof(Collider)) as Collider;
        if (gizmosCollider)
            Gizmos.DrawWireCube(transform.position, new Vector3(gizmosCollider.bounds.extents.x * 2, gizmosCollider.bounds.extents.y * 2, gizmosCollider.bounds.extents.z * 2));

        Gizmos.DrawIcon(transform.position, "LocalTriggerZone.png", true);
    }

    /// <summary>
    /// This is an editor helper that forces every prerequisite key to true so the zone can fire
    /// during testing.
    /// </summary>
    public virtual void EditorTriggerPrerequisitePDKs()
    {
        if (PrerequisitePDKs != null && PrerequisitePDKs.Length > 0)
        {
            foreach (string pdk in PrerequisitePDKs)
                gameDataManager.SetPlayerData(pdk, true);
        }
    }

    /// <summary>
    /// This is an editor helper that sets PlayerDataKey to true without running the entry sequence.
    /// </summary>
    public virtual void EditorTriggerPlayerDataKey()
    {
        if (!string.IsNullOrEmpty(PlayerDataKey))
            gameDataManager.SetPlayerData(PlayerDataKey, true);
    }

    /// <summary>
    /// This sets the player-talk exit, exit and exit-prune keys to true. It runs none of the
    /// delays, pruning or key-handler removal of the real exit path.
    /// </summary>
    public virtual void EditorTriggerExitPDKs()
    {
        string pdk = null;
        if (PlayerTalkExitPDKs != null && PlayerTalkExitPDKs.Length > 0)
        {
            foreach (string _pdk in PlayerTalkExitPDKs)
            {
                pdk = _pdk;
                gameDataManager.SetPlayerData(pdk, true);
            }
        }
        if (ExitPDKs != null && ExitPDKs.Length > 0)
        {
            foreach (string _pdk in ExitPDKs)
            {
                pdk = _pdk;
                gameDataManager.SetPlayerData(pdk, true);
            }
        }
        if (ExitPrunePDKs != null && ExitPrunePDKs.Length > 0)
        {
            foreach (string _pdk in ExitPrunePDKs)
            {
                pdk = _pdk;
                gameDataManager.SetPlayerData(pdk, true);
            }
        }
    }

    /// <summary>
    /// Passing 1 second means that after a counter reset the first call only advances the counter,
    /// and the next call logs.
    /// </summary>
    public virtual void EditorPrintStatus()
    {
        HandlePrintOutput(1f);
    }
    #endregion
}
