/*
 * Runs a one-shot countdown whose progress is stored in player data under this object's GUID, so
 * it resumes across loads. Awake caches helpers from the Player-tagged object, Start restores the
 * started, counter and ended values, and Update feeds frame time into HandleTimer until the timer
 * ends. HandleTimer polls the start and cancel keys about once a second and advances the counter
 * each frame while started. It also sets interval keys as their durations pass and runs the end
 * events once the counter reaches Duration.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// This Component periodically executes events given input used to measure the passing of time
/// 1) Start this timer when a PDK is set
/// 2) Execute various actions (end the game, trigger command center AI, kill the player, etc.) 
///    at a certain time duration while the timer is running
/// 3) Cancel this timer if a PDK is set
/// 
/// To use this timer, at a minimum use the following together:
/// a) StartTimerOnPDK
/// b) Duration
/// </summary>
[System.Serializable]
public class PlayerTimerEvent : MonoBehaviour
{
    [Tooltip("Start this timer once this pdk is set")]
    public string StartTimerOnPDK;

    [Tooltip("Cancels this timer if this PDK is set")]
    public string CancelTimerOnPDK;

    [Tooltip("Duration in seconds")]
    public float Duration = 30f;

    [Space(5), Header("Events at Timer End")]
    [Tooltip("For the demo, end the game at the end of this timer")]
    public bool DoEndGame;

    [Tooltip("A sound or music to play before the game ends")]
    public AudioSource EndGameSoundFX;
    private float endGameSoundFXDuration = -1;

    [Tooltip("Cause the player to die at the end of this timer")]
    public bool DoTerminatePlayer;

    [Tooltip("Set a PDK at the end of this timer")]
    public string DoSetPDK;

    [Tooltip("Set a PDK at a certain time interval during this timer while it's running, such as to trigger Central AI to say something")]
    public PlayerDataKeyTimerEvent[] PDKTimerEvents; 

    [Tooltip("If true, we'll alert the player via console how much time is remaining")]
    public bool AlertPlayerConsoleText;

    [Tooltip("Append a string to the timer in the console text, such as 59 seconds remaining")]
    public string AlertPlayerConsoleMessage = "seconds remaining";
    
    // references
    private Transform _transform;
    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;
    private VisualTransition visualTransition;
    private PlayerInventory playerInventory;
    private PlayerAttributesFeedback playerAttributesFeedback;
    private SceneManagerHelper sceneManagerHelper;
    private PlayerHelmet playerHelmet;

    // internal
    private float _timerCounter;
    private bool _timerStarted;
    private bool _timerEnded;
    private float timerStart;
    /// <summary>
    /// Accumulates frame time so that HandleTimer's polling block runs only after more than one
    /// second has built up; it is then reset to zero.
    /// </summary>
    private float timerLoopCounter;

    // gizmos
    private Collider gizmosCollider;

    public virtual void Awake()
    {
        _transform = transform;
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        gameDataManager = GameDataManager.GetInstance();
        Transform playerObject = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        PlayerManager playerManager = (PlayerManager)playerObject.GetComponent(typeof(PlayerManager));
        visualTransition = playerManager.GetVisualTransition();
        playerInventory = playerManager.GetPlayerInventory();
        playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
        sceneManagerHelper = playerManager.GetSceneManagerHelper();
        playerHelmet = playerManager.GetPlayerHelmet();
        // A timer without a start key can never begin, so one is required. The lookups above also
        // need a Player-tagged object with a PlayerManager and a GameDataSerializable on this
        // object.
        if (string.IsNullOrEmpty(StartTimerOnPDK)) throw new UnityException("Missing StartTimerOnPDK");
        if (EndGameSoundFX) endGameSoundFXDuration = EndGameSoundFX.clip.length;
    }

    public virtual void Start()
    {
        _timerStarted = gameDataManager.GetPlayerData(gameDataSerializable.GUID+"_timer_started", false);
        // The saved counter resumes at 60% of its stored value, e.g. 20 seconds saved becomes 12.
        _timerCounter = gameDataManager.GetPlayerData(gameDataSerializable.GUID+"_timer_counter", 0f)*0.6f;
        _timerEnded = gameDataManager.GetPlayerData(gameDataSerializable.GUID + "_timer_ended", false);
    }

    public virtual void Update()
    {
        // Once ended, either by reaching Duration or by cancellation, the timer does nothing more,
        // and the persisted ended flag keeps it stopped after a reload.
        if (!_timerEnded) HandleTimer(Time.deltaTime);
    }

    /// <summary>
    /// Plays the end sound looping in three phases: a smootherstep fade from 0 to 1 over 80% of
    /// Duration, a linear ramp from 1 to 4 over 15%, then a wait of 50% before stopping. With
    /// Duration 30 the phases take 24, 4.5 and 15 seconds, so the sound outlasts the timer by about
    /// 13.5 seconds.
    /// </summary>
    public virtual IEnumerator IncreaseEndGameSoundFX()
    {
        EndGameSoundFX.loop = true;
        EndGameSoundFX.Play();
        float duration = Duration*0.8f;
        float startTime = Time.time;

        float timeDiff = Time.time - startTime;
        float amount = 0f;
        float start = 0f;
        float end = 1f;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Smootherstep 6t^5 - 15t^4 + 10t^3 gives 0.5 at t = 0.5 and has zero slope at both
            // ends. Mathf.Lerp clamps t, so an overshoot on the last frame still lands on the end
            // value.
            amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f); // smootherstep
            EndGameSoundFX.volume = Mathf.Lerp(start, end, amount);
            yield return null;
        }

        duration = Duration*0.15f;
        startTime = Time.time;
        timeDiff = Time.time - startTime;
        amount = 0f;
        start = 1f;
        end = 4f;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            EndGameSoundFX.volume = Mathf.Lerp(start, end, amount);
            yield return null;
        }

        yield return new WaitForSeconds(Duration*0.5f);
        EndGameSoundFX.Stop();
    }

    public virtual void HandleTimer(float deltaTime)
    {
        // Starting, counter saves, console messages and cancelling all happen in this block, so
        // each can lag by up to about a second. A reload loses at most about that much progress
        // before the 60% scaling.
        if (timerLoopCounter > 1f)
        {
            timerLoopCounter = 0f;

            // start timer if needed
            if (!_timerStarted && gameDataManager.GetPlayerData(StartTimerOnPDK, false))
            {
                // The started flag is persisted at once, and the end sound begins together with
                // the timer.
                _timerStarted = true;
                gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_timer_started", _timerStarted);
                if (EndGameSoundFX) StartCoroutine(IncreaseEndGameSoundFX());
            }

            // save timer counter every so often
            gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_timer_counter", _timerCounter);

            // inform player of remaining time in console text
            if (_timerStarted && AlertPlayerConsoleText && !playerHelmet.IsLeftConsoleTextBusy())
            {
                // Remaining time is rounded to whole seconds: Duration 30 and counter 12.4 give
                // "18 seconds remaining" with the default message. The message is skipped while
                // the left console is busy.
                ConsoleText consoleText = new ConsoleText((Duration - _timerCounter).ToString("f0")+ " " + AlertPlayerConsoleMessage, "player_timer", ConsoleTextSound.None);
                StartCoroutine(playerHelmet.SetLeftConsoleText(consoleText, 1f));
            }

            // check for canceling the timer (the timer is marked ended without running its end events)
            if (!string.IsNullOrEmpty(CancelTimerOnPDK) && gameDataManager.HasPlayerDataValue(CancelTimerOnPDK))
            {
                // Cancelling stops the timer outright and persists the ended flag, so the end
                // events below never fire.
                _timerEnded = true;
                gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_timer_ended", _timerEnded);
                return;
            }
        }

        // The counter grows only in the else branch, so the end events fire on the frame after it
        // reaches Duration. With Duration 30, a counter of 29.99 plus a 0.02 frame gives 30.01,
        // and the next frame ends the timer.
        if (_timerStarted)
        {
            // check if time reached, handle event
            if (_timerCounter >= Duration)
            {
                // The ended flag is persisted before the events run, so Update stops calling
                // HandleTimer and the end events run only once.
                _timerEnded = true;
                gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_timer_ended", _timerEnded);

                // force set a PDK to trigger a future event
                if (!string.IsNullOrEmpty(DoSetPDK) && !gameDataManager.HasPlayerDataKey(DoSetPDK))
                {
                    // Written only when the key is absent, so an existing value for it is left as
                    // is.
                    gameDataManager.SetPlayerData(DoSetPDK, true);
                }

                // perform timer end events
                if (DoTerminatePlayer) HandleTerminatePlayer();
                if (DoEndGame) StartCoroutine(HandleEndGame());
            } 
            else
            {
                // ticking, or continue ticking
                _timerCounter += deltaTime;
            }

            // set/trigger a PDK at a certain timer duration
            int i = 0;
            PlayerDataKeyTimerEvent[] arr = PDKTimerEvents;
            // Runs every frame while started, including the ending frame. An event whose duration
            // exceeds the counter's final value never fires, because the counter stops growing at
            // Duration.
            for (int n = arr.Length; i < n; i++)
            {
                // An event is skipped until the counter reaches its duration, and the key check
                // keeps each one to a single write.
                if (_timerCounter < arr[i].triggerPDKAtDuration) continue;
                if (gameDataManager.HasPlayerDataKey(arr[i].triggerPDK)) continue;
                gameDataManager.SetPlayerData(arr[i].triggerPDK, true);
            }
        }

        timerLoopCounter += deltaTime;
    }

    /// <summary>
    /// Clears the inventory, waits for a 0.1 second fade to black to finish, then loads the
    /// ExitGame scene.
    /// </summary>
    public virtual IEnumerator HandleEndGame()
    {
        playerInventory.DeleteInventory();
        yield return StartCoroutine(visualTransition.FadeOut(0.1f, true, VisualTransitionColor.Black));
        sceneManagerHelper.LoadLevel("ExitGame");
    }

    public virtual void HandleTerminatePlayer()
    {
        // Eight rounds of maximum damage to all six body parts, 48 calls in total.
        for (int i = 0; i < 8; i++)
        {
            playerAttributesFeedback.TakeDamageMax(HealthBodyPart.LeftLeg, _transform.position);
            playerAttributesFeedback.TakeDamageMax(HealthBodyPart.RightLeg, _transform.position);
            playerAttributesFeedback.TakeDamageMax(HealthBodyPart.Head, _transform.position);
            playerAttributesFeedback.TakeDamageMax(HealthBodyPart.Torso, _transform.position);
            playerAttributesFeedback.TakeDamageMax(HealthBodyPart.LeftArm, _transform.position);
            playerAttributesFeedback.TakeDamageMax(HealthBodyPart.RightArm, _transform.position);
        }

        // The counter is then cut to 60% and saved, e.g. 30.01 becomes about 18.0.
        _timerCounter = _timerCounter * 0.6f;
        gameDataManager.SetPlayerData(gameDataSerializable.GUID+"_timer_counter", _timerCounter);
    }

    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        float alpha = 0.4f;
        Color color = Gizmos.color;
        color.a = alpha;
        Gizmos.color = color;
        // The collider is cached lazily. The red wire box at 40% alpha uses the bounds' full size
        // but is centred on the transform position, and the icon is drawn whether or not a
        // collider exists.
        if (!gizmosCollider) gizmosCollider = (Collider)transform.GetComponent(typeof(Collider));
        if (gizmosCollider) Gizmos.DrawWireCube(transform.position, new Vector3(gizmosCollider.bounds.extents.x * 2f, gizmosCollider.bounds.extents.y * 2f, gizmosCollider.bounds.extents.z * 2f));
        Gizmos.DrawIcon(transform.position, "PlayerTimerEvent.png", true);
    }
}
