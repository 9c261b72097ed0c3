/*
 * Turns the player's health attributes into feedback the player can see and hear. Each frame,
 * Update re-reads a coarse feedback state from PlayerAttributes every two seconds while the level
 * is playable, blends a looping heartbeat toward that state's volume and pitch, applies periodic
 * drains from running, choking, exhaustion, radiation and falling off the map, and picks the next
 * vocal or queued clip for a non-spatial feedback source. Initialize gathers sibling components
 * through the parent PlayerManager and must run before Awake builds the two audio sources; Start
 * then registers a health listener. Coroutines run environment radiation and oxygen cycles, the
 * Soviten episode, passing out, collapse and respawn, and death, and coordinate through shared
 * flags such as isPassingOut, passedOut, collapsing, dying and isPlayerNotActive. A persisted
 * one-second countdown also kills the player once it is triggered and reaches zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
public class PlayerAttributesFeedback : MonoBehaviour
{
    public Color DamageHealthMin;
    /// <summary>
    /// Tint that HandleDecreaseHealthMax hands to the tonemapping effect on heavier hits.
    /// </summary>
    public Color DamageHealthMax;
    public Color DamageHealthRadiation;
    public Color DamageGasExposure = Color.green;
    public AudioClip DeathSoundFX;
    /// <summary>
    /// Pools drawn at random by GetNextFeedbackAudioClip: PanicVocals below 8 stamina,
    /// AnxietyVocals below 15. Each pool needs at least one entry once its branch is reached,
    /// because Random.Range(0, 0) yields index 0.
    /// </summary>
    public AudioClip[] AnxietyVocals;
    public AudioClip[] PanicVocals;
    /// <summary>
    /// Set in Start as the looping clip of heartbeatAudio; after that, only its volume and pitch
    /// change.
    /// </summary>
    public AudioClip HeartbeatSound;
    /// <summary>
    /// Queued by PlayRadiationSound through the custom-clip slot rather than played directly.
    /// </summary>
    public AudioClip GeigerCounterSound;

    private PlayerImageEffects playerImageEffects;
    /// <summary>
    /// Set only when PlayerManager supplies an image-effects component; most per-frame effect calls
    /// in Update are gated on it.
    /// </summary>
    private bool showImageEffects = false;

    private Transform _transform;
    private AudioSource feedbackAudio;
    private AudioSource heartbeatAudio;
    private AudioManager audioManager;
    private PlayerAttributes playerAttributes;
    private PlayerHelmet playerHelmet;
    private PhysicsFPSWalker physicsFPSWalker;
    private Headbob playerHeadbob;
    private PlayerManager playerManager;
    private SceneManagerHelper sceneManagerHelper;
    private PlayerVocalAudio playerVocalAudio;
    private Transform playerCamera;
    private PlayerAudio playerAudio;
    private PlayerInventory playerInventory;
    private Rigidbody playerRigidbody;
    private PlayerHistory playerHistory;
    private AudioFilterManager audioFilterManager;
    private VisualTransition visualTransition;
    private NarrativePlayerDataKeyManager narrativePlayerDataKeyManager;
    private RoboticVoice roboticVoice;
    private MenuUIHandler menuUIHandler;
    private CullingManager cullingManager;
    private GameTime gameTime;
    /// <summary>
    /// Guards Initialize, which both Awake and InitializeFromBlack call, so the component lookups
    /// run once whichever comes first.
    /// </summary>
    private bool initialized = false;
    private GameDataManager gameDataManager;
    /// <summary>
    /// Seconds since the feedback state was last re-read; Update re-reads it once this passes
    /// feedbackStateCounterMax (2 s), so state changes lag by up to about two seconds.
    /// </summary>
    private float feedbackStateCounter = 0.0f;
    private float feedbackStateCounterMax = 2.0f;
    /// <summary>
    /// Seconds accumulated toward the next one-second bomb tick; the countdown holds whole ticks,
    /// is loaded in Awake with a default of 120 and is saved after every decrement.
    /// </summary>
    private float nxt3BombCounter = 0.0f;
    private int nxt3BombCountdown = 0;

    /// <summary>
    /// Created with the component; Start gives it a back reference to this instance before
    /// registering it with PlayerAttributes.
    /// </summary>
    private PlayerAttributesHealthListener playerAttributesHealthListener = new PlayerAttributesHealthListener();
    private bool isHandlingHealthHUDDamageEvent=false;
    /// <summary>
    /// A one-shot override for the feedback source. Update plays it ahead of any vocal and clears
    /// it once playback starts. Its volume is used for whatever clip plays next.
    /// </summary>
    private AudioClip customAudioClip;
    private float customAudioVolume = 1.0f;
    /// <summary>
    /// The cached state that Update's switch acts on; it starts as Normal and is replaced only
    /// every two seconds.
    /// </summary>
    private PlayerAttributesFeedbackState playerAttributesFeedbackState = PlayerAttributesFeedbackState.Normal;

    // ***** Soviten
    [System.NonSerialized]
    public static float MaxSovitenEffectDuration = 60.0f;
    private bool isExperiencingSoviten = false;

    public virtual void Awake()
    {
        // Initialize must come first, because _transform and playerAttributes are used immediately
        // below.
        if (!initialized)
        {
            Initialize();
        }

        gameDataManager = GameDataManager.GetInstance();
        audioManager = AudioManager.GetInstance();
        gameTime = (GameTime)gameDataManager.transform.GetComponent(typeof(GameTime));

        gameDataManager.SetPlayerAttributes(playerAttributes);

        // Both sources sit on the player object but on different filter layers.
        // PassOutLowPassFilter filters the Player layer (heartbeat) but not Narration (feedback),
        // so death sounds and vocals stay unfiltered after passing out.
        feedbackAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Narration, "_feedback");
        heartbeatAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Player, "_heartbeat");       
        // A spatialBlend of 0 makes both sources fully 2D, so their loudness does not depend on
        // where the listener stands; bypassing reverb zones keeps them dry.
        feedbackAudio.spatialBlend = 0.0f;
        heartbeatAudio.spatialBlend = 0.0f;
        feedbackAudio.bypassReverbZones = true;
        heartbeatAudio.bypassReverbZones = true;
        // The heartbeat starts silent; Update only starts the source while its volume is above
        // zero.
        heartbeatAudio.volume = 0.0f;

        // Unsubscribed again in OnSceneLoaded when one of the terminal scenes loads.
        SceneManager.sceneLoaded += OnSceneLoaded;

        // ***** NXT3 Bomb
        nxt3BombCountdown = gameDataManager.GetPlayerData(_transform.name + "_bombcounter", 120);
    }

    public virtual void OnDestroy()
    {
        // do nothing
    }

    public virtual void WaitHandleHealthHUDDamageEvent()
    {
        // Fire-and-forget; callers can poll IsHandlingHealthHUDDamageEvent to avoid starting
        // overlapping flashes.
        StartCoroutine(HandleHealthHUDDamageEvent());
    }

    public virtual bool IsHandlingHealthHUDDamageEvent()
    {
        return isHandlingHealthHUDDamageEvent;
    }

    public virtual IEnumerator HandleHealthHUDDamageEvent()
    {
        // Raised for the 0.5-second window in which the player-damage image effect is enabled.
        isHandlingHealthHUDDamageEvent = true;

        playerImageEffects.EnableForPlayerDamage();
        yield return new WaitForSeconds(0.5f);
        playerImageEffects.DisableForPlayerDamage();
        isHandlingHealthHUDDamageEvent = false;
    }
    
    public virtual void Initialize()
    {
        if(!initialized)
        {
            _transform = transform;

            // Requires a parent carrying a PlayerManager; nearly every other reference below comes
            // from it.
            playerManager = (PlayerManager)_transform.parent.GetComponent(typeof(PlayerManager));

            playerAttributes = playerManager.GetPlayerAttributes();
            playerHelmet = playerManager.GetPlayerHelmet();
            physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
            sceneManagerHelper = playerManager.GetSceneManagerHelper();
            playerAudio = playerManager.GetPlayerAudio();
            playerInventory = playerManager.GetPlayerInventory();
            playerVocalAudio = playerManager.GetPlayerVocalAudio();
            playerRigidbody = playerManager.GetPlayerRigidbody();
            playerHistory = playerManager.GetPlayerHistory();
            // Found by tag and by object name; if either object is missing from the scene, the
            // GetComponent call fails here during initialization.
            audioFilterManager = (AudioFilterManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(AudioFilterManager));
            playerHeadbob = playerManager.GetHeadbob();
            visualTransition = playerManager.GetVisualTransition();
            menuUIHandler = playerManager.GetMenuUIHandler();
            cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));

            // The camera path is resolved relative to the parent; RotatePlayerCamera later
            // animates this transform's local Euler angles.
            playerCamera = (Transform)_transform.parent.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));

            // A single PlayerDataManager-tagged object supplies both the narrative key manager and
            // the robotic voice used for the death message.
            Transform pdm = (Transform)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(Transform));
            narrativePlayerDataKeyManager = (NarrativePlayerDataKeyManager)pdm.GetComponent(typeof(NarrativePlayerDataKeyManager));
            
            roboticVoice = (RoboticVoice)pdm.GetComponent(typeof(RoboticVoice));

            playerImageEffects = playerManager.GetPlayerImageEffects();
            // Unity's object-to-bool test is false for a missing or destroyed component, so image
            // effects simply stay off in that case.
            if (playerImageEffects)
            {
                playerImageEffects.Initialize();
                showImageEffects = true;
            }
     
            initialized = true;
        }
    }

    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // After any of these three scenes loads, the handler removes itself and fires no more for
        // this component.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame")
        {
            // do nothing
        }
    }

    public virtual void Start()
    {        
        // Relies on Awake having run Initialize, so playerAttributes and heartbeatAudio already
        // exist.
        playerAttributesHealthListener.playerAttributesFeedback = this;
        playerAttributes.RegisterPlayerAttributeListener(playerAttributesHealthListener);

        heartbeatAudio.loop = true;
        heartbeatAudio.clip = HeartbeatSound;
    }

    public virtual void PlayRadiationSound()
    {
        float rl = playerAttributes.GetRadiation();
        // Radiation is scaled to a volume between 0.7 and 1.0. For example, 50 gives 0.5, clamped
        // up to 0.7; 85 gives 0.85; 150 gives 1.5, clamped down to 1.0.
        float v = Mathf.Clamp(rl * 0.01f, 0.7f, 1.0f);
        // Queued rather than played: it replaces any pending custom clip and starts when the
        // feedback source is next idle.
        SetFeedbackAudioSound(GeigerCounterSound, v);
    }

    public virtual void HandleGasExposure()
    {
        playerVocalAudio.SetCough();
    }

    public virtual void HandleDecreaseHealth()
    {
    }

    public virtual void HandleDecreaseHealthMax()
    {
        // The second argument, 0.25f, is passed through unchanged to the image-effects component.
        playerImageEffects.SetTonemappingColor(DamageHealthMax, 0.25f);
    }

    public virtual void SetFeedbackAudioSound(AudioClip clip, float vol)
    {
        // Only the latest queued clip survives until Update next finds the feedback source idle.
        customAudioClip = clip;
        customAudioVolume = vol;
    }

    public virtual AudioClip GetNextFeedbackAudioClip()
    {
        // Priority order: a queued custom clip, then panic vocals, then anxiety vocals. At 10
        // stamina an anxiety clip is chosen; at 5 a panic clip; at 20 or more the result is null
        // and nothing plays.
        AudioClip clip = null;

        if (customAudioClip)
        {
            clip = customAudioClip;
        }
        else if (playerAttributes.GetStamina() < 8.0f)
        {
            // Vocals reset the volume to 1, so a custom clip's volume never carries over to them.
            customAudioVolume = 1.0f;
            clip = PanicVocals[Random.Range(0, PanicVocals.Length)];
        }
        else if (playerAttributes.GetStamina() < 15.0f)
        {
            customAudioVolume = 1.0f;
            clip = AnxietyVocals[Random.Range(0, AnxietyVocals.Length)];
        }

        return clip;
    }

    public virtual bool IsCollapsing()
    {
        // Set by StartCollapsing and cleared at the end of StopCollapsing.
        return collapsing;
    }

    public virtual bool IsDying()
    {
        // Set by HandleDeath and cleared only by RecoverFromDeath.
        return dying;
    }
    
    public virtual PlayerAttributesFeedbackState GetPlayerAttributesFeedbackState()
    {
        // Dying outranks low stamina. The Anxious threshold of 5 is lower than the vocal
        // thresholds of 8 and 15, so anxiety vocals can play while the heartbeat still follows the
        // Normal state.
        PlayerAttributesFeedbackState state = PlayerAttributesFeedbackState.Normal;

        if (playerAttributes.IsDying())
        {
            // Marks the player-data key the first time the player is found dying, and leaves it
            // alone afterwards.
            if(!gameDataManager.HasPlayerDataKey("health_instructions"))
            {
                gameDataManager.SetPlayerData("health_instructions", true);
            }

            state = PlayerAttributesFeedbackState.Dead;

        }
        else if (playerAttributes.GetStamina() < 5.0f)
        {
            state = PlayerAttributesFeedbackState.Anxious;
        }

        return state;
    }

    public virtual bool IsExperiencingSoviten()
    {
        return isExperiencingSoviten;
    }

    public virtual void StartSovitenState()
    {
        // A second call during an active episode is ignored; the flag clears when
        // WaitToEndSovitenState finishes or StopSovitenState is called.
        if (!isExperiencingSoviten)
        {
            isExperiencingSoviten = true;

            // The white HUD flash and the panic effect are each started only if those systems are
            // not already busy, so existing effects are not stacked.
            if (!playerAttributes.IsHandlingHUDColor())
            {
                StartCoroutine(playerAttributes.HandleHUDDamageHealth(Color.white, 2.5f, _transform.position));
            }

            StartCoroutine(playerAudio.StartRingingEars());
            
            if (!playerImageEffects.IsShowingPanic() && !playerImageEffects.IsBusyHandlingPanic())
            {
                StartCoroutine(playerImageEffects.ShowPanic(PlayerAttributesFeedback.MaxSovitenEffectDuration));
            }

            // Runs independently of the episode: it still waits the full duration and shows its
            // text even if the episode is stopped early.
            StartCoroutine(WaitToShowZenilexMessage());

            // These three apparition modes are switched off together at the end of
            // WaitToEndSovitenState.
            playerAttributes.EnableApparitionHUD();
            playerVocalAudio.EnableForApparition();
            playerImageEffects.EnableForApparition();

            // A one-time 30-point stamina cost on entering the episode.
            HealthModification ihm = new HealthModification();
            ihm.stamina = -30f;
            playerAttributes.ApplyHealthModification(ihm);

            StartCoroutine(WaitToEndSovitenState(PlayerAttributesFeedback.MaxSovitenEffectDuration));
        }
    }
    
    public virtual IEnumerator WaitToShowZenilexMessage()
    {
        // Waits out the full episode length, then waits for the helmet's console coroutine to
        // finish showing the text for 3.75 s.
        yield return new WaitForSeconds(PlayerAttributesFeedback.MaxSovitenEffectDuration);
        
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(PlayerHelmet.RadiationExplainConsoleText, 3.75f));
    }

    public virtual void StopSovitenState()
    {
        // Clearing the flag makes the WaitToEndSovitenState loop exit on its next frame, which
        // still runs the normal cleanup.
        isExperiencingSoviten = false;
    }

    public virtual IEnumerator WaitToEndSovitenState(float duration)
    {
        // Measured with Time.time, so the fade follows scaled game time.
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;        
        float amount = 0.0f;
        float counter = 0.0f;

        while (timeDiff < duration && isExperiencingSoviten)
        {           
            timeDiff = Time.time - startTime;            
            // The heartbeat fades from volume 0.8 to 0 and pitch 1.2 to 0.7. Fifteen seconds into
            // a 60-second episode, amount is 0.25, giving volume 0.6 and pitch 1.075. Mathf.Lerp
            // clamps amount, so overshooting on the last frame is harmless.
            amount = timeDiff / duration;

            heartbeatAudio.volume = Mathf.Lerp(0.8f, 0.0f, amount);
            heartbeatAudio.pitch = Mathf.Lerp(1.2f, 0.7f, amount);

            playerImageEffects.HandleForApparition(Time.deltaTime);

            counter += Time.deltaTime;

            yield return null;
        }

        // Applied however the loop ended, whether by time running out or by StopSovitenState.
        heartbeatAudio.volume = 0.0f;
        heartbeatAudio.pitch = 0.7f;
        isExperiencingSoviten = false;

        // With the default counter maximum this waits 2.5 s before the apparition HUD, image
        // effect and vocal modes are turned off.
        yield return new WaitForSeconds(feedbackStateCounterMax + 0.5f);

        playerAttributes.DisableApparitionHUD();
        playerImageEffects.DisableForApparition();
        playerVocalAudio.DisableForApparition();
    }

    // ***** Heartbeat
    public virtual void PlayHeartbeat(float volume)
    {
        // Sets the heartbeat directly. When the state switch runs in Update, the current state
        // handler blends away from these values again over the following frames.
        heartbeatAudio.volume = volume;
        heartbeatAudio.pitch = 0.55f;        
    }

    public virtual void PlayHeartbeat()
    {
        PlayHeartbeat(0.8f);
    }

    public virtual AudioSource GetHeartbeatAudio()
    {
        return heartbeatAudio;
    }

    public virtual void HandleDeathState(float deltaTime)
    {
        // Each call closes the gap to the target by a deltaTime fraction, which makes an
        // exponential approach. At 60 fps a silent heartbeat reaches about 0.013 after one frame
        // and roughly 63% of 0.8 after one second. The Dead state targets a loud, slow beat.
        heartbeatAudio.volume = Mathf.Lerp(heartbeatAudio.volume, 0.8f, deltaTime);
        heartbeatAudio.pitch = Mathf.Lerp(heartbeatAudio.pitch, 0.4f, deltaTime);
    }

    public virtual void HandleAnxiousState(float deltaTime)
    {        
        // The Anxious state targets a quieter beat (0.3) at normal pitch.
        heartbeatAudio.volume = Mathf.Lerp(heartbeatAudio.volume, 0.3f, deltaTime);
        heartbeatAudio.pitch = Mathf.Lerp(heartbeatAudio.pitch, 1.0f, deltaTime);
    }

    public virtual void HandleNormalState(float deltaTime)
    {
        // The Normal state fades the heartbeat toward silence and restores normal pitch.
        heartbeatAudio.volume = Mathf.Lerp(heartbeatAudio.volume, 0.0f, deltaTime);
        heartbeatAudio.pitch = Mathf.Lerp(heartbeatAudio.pitch, 1.0f, deltaTime);

        // Leaving the Anxious state for Normal undoes the audio filter that 90 seconds of anxiety
        // applied.
        if (anxietyFiltered)
        {
            HandleAnxietyUnfilter();
        }
    }

    private float healthConsoleCounter = 0.0f;
    /// <summary>
    /// Reused on every call: entry 0 is the prefix and each active condition adds one word.
    /// </summary>
    private List<string> healthConsoleText = new List<string>();
    private bool isShowingHealthConsoleText = false;

    private IEnumerator ShowPlayerHealthStateInConsole()
    {
        // The flag stays up for the whole call, including while waiting on the helmet console.
        isShowingHealthConsoleText = true;

        // Nothing is built or shown while the left console is already busy.
        if (!playerHelmet.IsLeftConsoleTextBusy())
        {
            healthConsoleText.Clear();
            bool doShow = false;

            healthConsoleText.Add("Hmm I'm");

            // Injured takes precedence over hurt, so at most one of those two words is added.
            if (playerAttributes.IsInjured())
            {
                healthConsoleText.Add("injured");
            }
            else if (playerAttributes.IsHurt())
            {
                healthConsoleText.Add("hurt");
            }

            if (playerAttributes.IsChoking())
            {
                healthConsoleText.Add("choking");
            }

            if (playerAttributes.IsRadiated())
            {
                healthConsoleText.Add("irradiated");
            }

            if (healthConsoleText.Count > 1)
            {
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < healthConsoleText.Count; i++)
                {
                    if (i == 0)
                    {
                        sb.Append(healthConsoleText[i]);
                        sb.Append(" ");
                    }
                    else if (i == healthConsoleText.Count - 1)
                    {
                        sb.Append(healthConsoleText[i]);
                        sb.Append(".");
                    }
                    else if (i == healthConsoleText.Count - 2)
                    {
                        sb.Append(healthConsoleText[i]);

                        if (healthConsoleText.Count > 2)
                        {
                            sb.Append(", and ");
                        }
                        else if (healthConsoleText.Count == 2)
                        {
                            sb.Append(".");
                        }
                        else
                        {
                            sb.Append(", ");
                        }
                    }
                    else
                    {
                        sb.Append(healthConsoleText[i]);
                        sb.Append(", ");
                    }
                }

                // Shown on the left console for 5 s; the coroutine waits for it to finish before
                // clearing its flag.
                ConsoleText ct = new ConsoleText(sb.ToString(), "player_attributes_feedback", ConsoleTextSound.None);
                yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 5.0f));
            }
        }

        isShowingHealthConsoleText = false;
    }

    //used by the NXT3 bomb countdown
    public virtual int GetNXT3BombCountdown()
    {
        return nxt3BombCountdown;
    }

    public virtual void Update()
    {        
        if (isStunned)
        {
            // A stun lasts 1.86 s after the latest Stun call; calling Stun again refreshes
            // lastStunTime and so extends it.
            if (Time.time - lastStunTime > 1.86f)
            {
                physicsFPSWalker.ResetEventSpeedModifier();
                isStunned = false;
            }
        }

        //glitch effect while investigating
        if(playerManager.IsInvestigating())
        {
            // Glitches are toggled only when their visibility changes, so they are not restarted
            // every frame.
            if(showImageEffects && !playerImageEffects.IsShowingGlitches())
            {
                playerImageEffects.ShowGlitches();
            }
        }
        else
        {
            if (showImageEffects && playerImageEffects.IsShowingGlitches())
            {
                playerImageEffects.HideGlitches();
            }
        }

        //do not show image effects for player during ending or level changes
        if (GameDataManager.IsLevelPlayable() && !DisablePlayerAttributesFeedbackState && !sceneManagerHelper.IsLoadingLevel())
        {            
            // The bomb ticks about once per second while the countdown is positive. It decrements
            // only when the trigger key exists and the defuse key does not. Each decrement is
            // persisted, so a reload resumes from the saved count. Once the count reaches zero
            // this block stops running, so the explosion is started once from here.
            if(nxt3BombCountdown > 0)
            {
                // The check runs before deltaTime is added, so consecutive ticks are slightly more
                // than one second apart.
                if(nxt3BombCounter > 1.0f)
                {
                    nxt3BombCounter = 0.0f;

                    if(!gameDataManager.HasPlayerDataKey("nataliya_bomb_disfused") && gameDataManager.HasPlayerDataKey("triggered_bomb_countdown"))
                    {
                        //decrement the bomb countdown
                        nxt3BombCountdown--;                        
                        gameDataManager.SetPlayerData(_transform.name + "_bombcounter", nxt3BombCountdown);                        

                        if (nxt3BombCountdown <= 0)
                        {
                            //and blow up the player, HARD!
                            StartCoroutine(playerManager.KillThePlayerInBombExplosion());
                        }                        
                    }
                }

                nxt3BombCounter += Time.deltaTime;
            }

            // The state is re-read only after more than two seconds; between reads the switch acts
            // on the cached value.
            if(feedbackStateCounter > feedbackStateCounterMax)
            {
                playerAttributesFeedbackState = GetPlayerAttributesFeedbackState();
                feedbackStateCounter = 0.0f;
            }

            feedbackStateCounter += Time.deltaTime;

            switch (playerAttributesFeedbackState)
            {
                case PlayerAttributesFeedbackState.Anxious:
                    HandleAnxiousState(Time.deltaTime);

                    // The anxiety timer only advances in the Anxious state and keeps its value
                    // across other states. After 90 accumulated seconds it applies the audio
                    // filter once, and the Normal state later removes it. The Dead state leaves
                    // the filter in place.
                    if (anxietyCounter >= 90.0f)
                    {
                        anxietyCounter = 0.0f;

                        if (!anxietyFiltered)
                        {
                            HandleAnxietyFilter();
                        }
                    }

                    anxietyCounter += Time.deltaTime;

                    break;

                case PlayerAttributesFeedbackState.Dead:
                    HandleDeathState(Time.deltaTime);

                    // handlingDeath stays true until HandleDeath's reset finishes, so the Dead
                    // state does not launch the death sequence again on later frames.
                    if (!handlingDeath)
                    {                        
                        StartCoroutine(HandleDeath());
                    }

                    break;

                default:
                    HandleNormalState(Time.deltaTime);
                    break;
            }
        }

        //handle player image and health effects
        if (!DisablePlayerImageEffects && !isPlayerNotActive)
        {
            // Below 25 health the modified effects take over. Both kinds of effect are paused
            // while isPlayerNotActive is set during fades and recovery.
            if (playerAttributes.GetHealth() < 25.0f)
            {
                if (showImageEffects)
                {
                    playerImageEffects.HandleModifiedEffects(Time.deltaTime, playerAttributes.GetHealth());
                }
            }
            else
            {
                if (showImageEffects)
                {
                    playerImageEffects.HandleDefaultEffects(Time.deltaTime, playerAttributes.GetHealth());
                }
            }
        }

        //show feedback if they are playable
        if (GameDataManager.IsLevelPlayable())
        {
            // Depends only on the level being playable, so drains continue even when the
            // feedback-state switch above is disabled or a level is loading.
            HandlePlayerAttributeModifications(Time.deltaTime);
        }

        //show audio if not playing and not disabled
        if (!DisableFeedbackAudio && !feedbackAudio.isPlaying)
        { 
            AudioClip clip = GetNextFeedbackAudioClip();

            if (clip)
            {
                feedbackAudio.clip = clip;
                feedbackAudio.volume = customAudioVolume;
                feedbackAudio.pitch = Random.Range(0.75f, 0.95f);
                feedbackAudio.Play();

                //clean up special audio clip
                if (customAudioClip && feedbackAudio.clip == customAudioClip)
                {
                    customAudioClip = null;
                }
            }
        }

        if (!DisableHeartbeat)
        {
            // The heartbeat runs whenever its volume is above zero and stops at exactly zero.
            // DisableHeartbeat forces it off, but the state handlers still keep changing its
            // volume.
            if (heartbeatAudio.volume > 0.0f)
            {
                if (!heartbeatAudio.isPlaying)
                {
                    heartbeatAudio.Play();
                }
            }
            else
            {
                if (heartbeatAudio.isPlaying)
                {
                    heartbeatAudio.Stop();
                }
            }
        }
        else
        {
            if (heartbeatAudio.isPlaying)
            {
                heartbeatAudio.Stop();
            }
        }
    }

    /// <summary>
    /// Inspector switches read by Update to turn off individual parts of the feedback.
    /// </summary>
    public bool DisablePlayerAttributesFeedbackState = false;
    public bool DisablePlayerImageEffects = false;
    public bool DisableFeedbackAudio = false;
    public bool DisableHeartbeat = false;

    private float anxietyCounter = 0.0f;
    
    private float standStillCounter = 0.0f;

    /// <summary>
    /// Per-condition timers in seconds. Each one resets when its condition ends, except the
    /// radiation timer, which is instead zeroed whenever an immediate radiation health hit is
    /// applied.
    /// </summary>
    private float _runningCounter = 0.0f;
    private int _runningBreathCount = 0;
    private float _notRunningCounter = 0.0f;
    private float _chokingCounter = 0.0f;
    private float _exhaustedCounter = 0.0f;
    private float _panickedCounter = 0.0f;
    private float _starvingCounter = 0.0f;
    private float _notNutritiousCounter = 0.0f;
    private float _radiationCounter = 0.0f;
    private float _fallingCounter = 0.0f;

    public virtual void HandlePlayerAttributeModifications(float deltaTime)
    {
        // Falling below y = -10000 applies -100 health and -100 stamina about once a second until
        // the player is back above that height.
        if (_transform.position.y < -10000f)
        {
            if (_fallingCounter > 1.0f)
            {
                _fallingCounter = 0.0f;
                HealthModification ihm = new HealthModification();

                ihm.health = -100f;
                ihm.stamina = -100f;

                playerAttributes.ApplyHealthModification(ihm, true);
            }

            _fallingCounter += deltaTime;
        }
        else
        {
            _fallingCounter = 0.0f;
        }

        if(physicsFPSWalker.IsRunning())
        {
            _notRunningCounter = 0.0f;

            // While running, each tick of more than 0.25 s costs 2.5 stamina, which is roughly 10
            // stamina per second.
            if (_runningCounter > 0.25f)
            {
                _runningCounter = 0.0f;
                HealthModification ihm = new HealthModification();
                ihm.stamina = -2.5f;
                playerAttributes.ApplyHealthModification(ihm, true);
                
                // The breath count is checked before it is incremented. The first exercising vocal
                // therefore comes on the sixth running tick, and later ones every fifth tick.
                if(_runningBreathCount > 4)
                {
                    playerVocalAudio.SetExercising();
                    _runningBreathCount = 0;
                }

                _runningBreathCount++;
            }

            _runningCounter += deltaTime;
        }
        else
        {
            // Stopping resets both running counters, so the next run starts a fresh breath cycle.
            _runningCounter = 0.0f;
            _runningBreathCount = 0;

            // Every 3.5 s without running, the player regains 50 stamina if below 100; no stamina
            // is regained while investigating.
            if(_notRunningCounter > 3.5f)
            {
                _notRunningCounter = 0.0f;

                if(playerAttributes.GetStamina() < 100.0f)
                {
                    if(!playerManager.IsInvestigating())
                    {
                        HealthModification ihm = new HealthModification();
                        ihm.stamina = 50f;
                        playerAttributes.ApplyHealthModification(ihm, true);
                    }
                }
            }

            _notRunningCounter += deltaTime;
        }

        
        if(playerAttributes.IsChoking())
        {
            // Every 7.5 s of choking plays a choking vocal and takes 5 from the head and 5 from
            // the torso.
            if(_chokingCounter > 7.5f)
            {
                _chokingCounter = 0.0f;
                playerVocalAudio.SetChoking();
                HealthModification ihm = new HealthModification();
                ihm.headHealth = -5f;
                ihm.torsoHealth = -5f;
                playerAttributes.ApplyHealthModification(ihm, true);
            }
            
            _chokingCounter += deltaTime;
        }
        else
        {
            _chokingCounter = 0.0f;
        }

        if(playerAttributes.IsExhausted())
        {
            // Every 6 s of exhaustion takes 2.5 from each limb and the torso; the head is not
            // touched.
            if(_exhaustedCounter > 6.0f)
            {
                _exhaustedCounter = 0.0f;
                HealthModification ihm = new HealthModification();
                ihm.leftArmHealth = -2.5f;
                ihm.rightArmHealth = -2.5f;
                ihm.leftLegHealth = -2.5f;
                ihm.rightLegHealth = -2.5f;
                ihm.torsoHealth = -2.5f;
                playerAttributes.ApplyHealthModification(ihm, true);
            }

            _exhaustedCounter += deltaTime;
        }
        else
        {
            _exhaustedCounter = 0.0f;
        }

        if(playerAttributes.IsRadiated())
        {
            // Every 10 s while radiated, the player loses 5 health.
            if(_radiationCounter > 10.0f)
            {
                _radiationCounter = 0.0f;
                HealthModification ihm = new HealthModification();
                ihm.health = -5f;
                playerAttributes.ApplyHealthModification(ihm, true);
            }

            _radiationCounter += Time.deltaTime;
        }
    }

    public virtual string GetHealthEffectsDescription()
    {
        StringBuilder sb = new StringBuilder();

        // Returns rich text: an underlined heading, then one entry per active effect, or "None"
        // when no check matched.
        sb.Append("<u>Current Effects:</u>\n\n");

        bool isEffect = false;

        if(isExperiencingSoviten)
        {
            sb.Append("Soviten Overexposure\n");
            isEffect = true;
        }

        // Radiation must exceed 99 and oxygen must be at most 0.1 before these effects are listed.
        if (playerAttributes.GetRadiation() > 99.0f)
        {
            sb.Append("Radiation Poisoning\n");
            isEffect = true;
        }

        if (playerAttributes.GetOxygen() <= 0.1f)
        {
            sb.Append("Hypoxia");
            isEffect = true;
        }

        if(playerInventory.HasSimilarItem("ElectroCoupler"))
        {
            sb.Append("Electro Coupler Power Reduction");
            isEffect = true;
        }

        if (!isEffect)
        {
            sb.Append("None");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Remembered from the most recent HandleEnvironmentRadiation and HandleEnvironmentOxygen
    /// calls, for display only.
    /// </summary>
    private EnvironmentRadiationLevel lastRadiationLevel = EnvironmentRadiationLevel.None;
    private EnvironmentOxygenLevel lastOxygenLevel = EnvironmentOxygenLevel.None;

    public virtual string GetEnvironmentalConditionDescription()
    {
        StringBuilder sb = new StringBuilder();

        // Being indoors resets both remembered levels, so oxygen then reads "OK" and radiation
        // reads its None value.
        if (IsReallyIndoors())
        {
            lastRadiationLevel = EnvironmentRadiationLevel.None;
            lastOxygenLevel = EnvironmentOxygenLevel.None;
        }

        sb.Append("<u>Current Environmental Conditions:</u>\n\n");        
        sb.Append("Oxygen - ");

        if (lastOxygenLevel != EnvironmentOxygenLevel.None)
        {
            sb.Append(lastOxygenLevel.ToString());
        }
        else
        {
            sb.Append("OK");
        }

        sb.Append("\n");        
        sb.Append("Radiation - ");
        
        // Radiation prints the enum name even when it is None; oxygen prints "OK" in that case.
        sb.Append(lastRadiationLevel.ToString());

        return sb.ToString();
    }
    
    private bool isHandlingEnvRadiation = false;

    public virtual bool IsHandlingEnvironmentRadiation()
    {
        return isHandlingEnvRadiation;
    }

    public virtual IEnumerator HandleEnvironmentRadiation(EnvironmentRadiationLevel level)
    {
        // The flag spans one whole damage cycle, so a caller can check
        // IsHandlingEnvironmentRadiation before starting another.
        isHandlingEnvRadiation = true;
        lastRadiationLevel = level;

        // Radiation per 5-second cycle is 100 / damageDeathDuration * 5, so exposure reaches 100
        // after damageDeathDuration seconds. High gives about 11.1 per cycle, Medium about 4.17,
        // Low about 1.04, and None skips damage.
        float durationPerDamage = 5f;
        float damageDeathDuration = 45f; //in real-time seconeds

        switch(level)
        {
            case EnvironmentRadiationLevel.None:
                damageDeathDuration = 0f;
                break;

            case EnvironmentRadiationLevel.Low:
                damageDeathDuration = 480f;
                break;

            case EnvironmentRadiationLevel.Medium:
                damageDeathDuration = 120f;
                break;

            case EnvironmentRadiationLevel.High:
                damageDeathDuration = 45f;
                break;
        }

        bool startedWithGear = false;

        if(IsReallyIndoors())
        {
            //do nothing
        }
        else
        {
            if (damageDeathDuration > 0)
            {
                float amount = 100f / damageDeathDuration * durationPerDamage;
                
                // With helmet, suit and shoes in the inventory and a closed helmet that is not an
                // oxygen mask, the amount drops to 20% and the cycle lengthens to 20 s. At High
                // that is about 2.2 radiation per 20 s.
                if (playerInventory.HasHelmet() && playerInventory.HasSuit() && playerInventory.HasShoes())
                {
                    if (playerHelmet.HasHelmet() && playerHelmet.IsClosed())
                    {
                        if (playerHelmet.IsOxygenMask())
                        {
                            //do nothing, free immunity!
                        }
                        else
                        {
                            amount *= 0.2f;
                            startedWithGear = true;
                            durationPerDamage *= 4f;
                        }
                    }
                }
                
                HealthModification ihm = new HealthModification();
                ihm.radiation = amount;
                playerAttributes.ApplyHealthModification(ihm, true);
                PlayRadiationSound();

                // Once the player is radiated, each cycle also shows the tip (if it is not already
                // showing) and takes an immediate 5 health. Zeroing the periodic timer keeps the
                // 10-second hit from landing right after this one.
                if (playerAttributes.IsRadiated())
                {
                    if (!isShowingRadiationMessage)
                    {
                        StartCoroutine(ShowRadiationTip());
                    }

                    HealthModification rahm = new HealthModification();
                    rahm.health = -5f;
                    playerAttributes.ApplyHealthModification(rahm, true);                    
                    _radiationCounter = 0.0f;
                }
            }
        }

        float counter = 0.0f;

        // Waits out the cycle, which is 5 s, or 20 s with gear. With gear, the wait ends as soon
        // as the helmet is removed, opened or its filter runs out. That clears the flag early, so
        // the next cycle can start and be computed without the reduction.
        while (counter < durationPerDamage)
        {
            //do not reset handling of radiation if player
            //removes helmet before cycle is finished
            if (startedWithGear)
            {
                if (playerHelmet.HasHelmet() && playerHelmet.IsClosed() && playerHelmet.GetFilterCapacity() > 0)
                {
                    //do nothing
                }
                else
                {
                    break;
                }
            }

            counter += Time.deltaTime;
            yield return null;
        }
        
        isHandlingEnvRadiation = false;
    }

    public virtual bool IsReallyIndoors()
    {
        // Classifies by active scene name. The first group of scenes always counts as outdoors,
        // the second depends on the player's culling area, and any other scene counts as indoors.
        string sceneName = SceneManager.GetActiveScene().name;

        if (sceneName == "Bioreserve1" || sceneName == "Storage1" || sceneName == "Storage2" || sceneName == "Cyririx Facility" || sceneName == "Lab1" || sceneName == "EmptyTest")
        {
            return false;
        }
        else if (sceneName == "CaveSmall" || sceneName == "CaveMain" || sceneName == "Canyon" || sceneName == "LandingSite")
        {
            CullingArea currentCullingArea = cullingManager.GetPlayerCullingArea();

            // An indoor culling area counts as indoors unless its door is open or moving. An
            // indoor area with no door handler is always indoors, and a missing or outdoor area
            // counts as outdoors.
            if (currentCullingArea && currentCullingArea.Indoors)
            {
                CullingDoorHandler currentDoor = currentCullingArea.GetCullingDoorHandler();

                if (!currentDoor)
                {
                    return true;
                }
                else
                {
                    if (currentDoor.IsOpen() || currentDoor.IsBusy())
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else
            {
                return false;
            }            
        }

        return true;
    }

    private bool isHandlingEnvOxygen = false;

    public virtual bool IsHandlingEnvironmentOxygen()
    {
        return isHandlingEnvOxygen;
    }

    public virtual IEnumerator HandleEnvironmentOxygen(EnvironmentOxygenLevel level)
    {
        isHandlingEnvOxygen = true;
        lastOxygenLevel = level;

        float durationPerDamage = 5f;
        // The starting value is overwritten by every case listed in the switch.
        float damageDeathDuration = 480f; //in real-time seconeds

        switch(level)
        {
            case EnvironmentOxygenLevel.None:
                damageDeathDuration = 0f;
                break;

            case EnvironmentOxygenLevel.Low:
                damageDeathDuration = 1440f;
                break;

            case EnvironmentOxygenLevel.Medium:
                damageDeathDuration = 960f;
                break;

            case EnvironmentOxygenLevel.High:
                damageDeathDuration = 480f;
                break;
        }

        if (IsReallyIndoors())
        {
            // Indoors, each cycle restores 15 oxygen while the player is below 100.
            if (playerAttributes.GetOxygen() < 100f)
            {
                HealthModification iihm = new HealthModification();
                iihm.oxygen = 15f;
                playerAttributes.ApplyHealthModification(iihm, true);
            }
        }
        else
        {
            if (damageDeathDuration > 0)
            {
                // Outdoors, the oxygen loss per 5-second cycle is about 1.04 at High, 0.52 at
                // Medium and 0.35 at Low. A closed helmet with filter capacity cuts it to 20%.
                float amount = 100f / damageDeathDuration * durationPerDamage;
                
                if (playerHelmet.HasHelmet() && playerHelmet.IsClosed() && playerHelmet.GetFilterCapacity() > 0)
                {
                    amount *= 0.2f;
                }
                
                HealthModification ihm = new HealthModification();
                ihm.oxygen = amount * -1f;
                playerAttributes.ApplyHealthModification(ihm, true);
            }
        }

        // Every call holds the flag for one full 5-second cycle, whether indoors or out.
        yield return new WaitForSeconds(durationPerDamage);
        isHandlingEnvOxygen = false;
    }

    /// <summary>
    /// Records whether the anxiety audio filter is currently applied; Update and the recovery
    /// coroutines consult and reset it.
    /// </summary>
    private bool anxietyFiltered = false;

    /// <summary>
    /// Applies a caller-chosen radiation amount with the same follow-up as an environment cycle:
    /// the Geiger sound, the tip, the immediate 5 health hit and a timer reset. Returns the
    /// radiation-only modification it applied.
    /// </summary>
    public virtual HealthModification ApplyRadiationDamage(float amount)
    {
        HealthModification ihm = new HealthModification();
        ihm.radiation = amount;
        playerAttributes.ApplyHealthModification(ihm, true);
        PlayRadiationSound();
       
        if (playerAttributes.IsRadiated())
        {
            if (!isShowingRadiationMessage)
            {
                StartCoroutine(ShowRadiationTip());
            }

            HealthModification rahm = new HealthModification();
            rahm.health = -5f;
            playerAttributes.ApplyHealthModification(rahm, true);
            _radiationCounter = 0.0f;
        }

        return ihm;
    }

    private bool isShowingRadiationMessage = false;

    public virtual IEnumerator ShowRadiationTip()
    {
        isShowingRadiationMessage = true;
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(PlayerHelmet.RadiationExplainConsoleText, 5.0f));
        // The tip is shown for 5 s, and the flag then stays up for another 60 s, so it cannot
        // repeat within about 65 s.
        yield return new WaitForSeconds(60.0f);
        isShowingRadiationMessage = false;
    }

    /// <summary>
    /// Builds the radiation modification without applying it.
    /// </summary>
    public virtual HealthModification GetRadiationHealthModification(float amount)
    {
        HealthModification ihm = new HealthModification();
        ihm.radiation = amount;

        return ihm;
    }

    public virtual void HandleAnxietyFilter()
    {
        audioFilterManager.HandleAudioFiltering();
        anxietyFiltered = true;
    }

    public virtual void HandleAnxietyUnfilter()
    {
        audioFilterManager.HandleAudioFiltering();
        anxietyFiltered = false;
    }

    public virtual IEnumerator DoSleepShock()
    {
        // Costs 20 stamina, then runs the full red, black-fade collapse and respawn unless a
        // collapse is already under way.
        HealthModification ihm = new HealthModification();
        ihm.stamina = -20;
        playerAttributes.ApplyHealthModification(ihm, true);

        if (!IsCollapsing())
        {
            yield return StartCoroutine(HandleCollapsing());
        }
    }

    public virtual IEnumerator DoConcussiveDamage(float fadeDuration)
    {
        // Costs 30 stamina, then runs only the collapse start with a white tint and a white fade
        // of the given length.
        HealthModification ihm = new HealthModification();
        ihm.stamina = -30;
        playerAttributes.ApplyHealthModification(ihm, true);

        if (!IsCollapsing())
        {
            yield return StartCoroutine(StartCollapsing(Color.white, VisualTransitionColor.White, fadeDuration));
        }
    }

    private bool takingInfection = false;

    public virtual bool IsTakingInfection()
    {
        return takingInfection;
    }

    public virtual IEnumerator SetInfection(Vector3 src)
    {
        // The flag is held for one second so callers can space out infection hits. Each hit costs
        // 10 stamina and 3 health, with a poison HUD flash when none is already showing.
        takingInfection = true;

        if (!playerAttributes.IsHandlingHUDPoison())
        {
            StartCoroutine(playerAttributes.HandleHUDDamagePoison(playerAttributes.PoisonColor, 2.0f, src));
        }

        HealthModification ihm = new HealthModification();
        ihm.stamina = -10;
        ihm.health = -3;
        playerAttributes.ApplyHealthModification(ihm, true);
        yield return new WaitForSeconds(1f);

        takingInfection = false;
    }

    private bool isStunned = false;
    private float lastStunTime = 0.0f;

    public virtual void Stun()
    {
        isStunned = true;
        lastStunTime = Time.time;
        // Slows movement to 45% until Update sees 1.86 s have passed and resets the modifier.
        physicsFPSWalker.SetEventSpeedModifier(0.45f);
    }

    public virtual bool IsArmDamaged()
    {
        // Looks only at the right arm, with a threshold of 10.
        return playerAttributes.GetRightArmHealth() < 10.0f;
    }

    public virtual void TakeSanityDamageMin()
    {
        HealthModification ihm = new HealthModification();
        ihm.stamina = -5;
        playerAttributes.ApplyHealthModification(ihm, true);
    }

    public virtual void TakeDamageMin(HealthBodyPart hbp, Vector3 sourcePosition)
    {
        // Damage tiers differ in amount, shake strength and tint: Min deals -5 with shake 1.0 and
        // no tint, Max deals -15 with shake 1.8, and Extreme deals -40 with shake 3.0. Max and
        // Extreme also apply the heavy tint.
        StartCoroutine(playerHeadbob.Shake(0.2f, 1.0f));
        HealthModification hm = playerAttributes.GetHealthModification(hbp, -5f);
        hm.sourceDamagePosition = sourcePosition;
        playerAttributes.ApplyHealthModification(hm, true);
        HandleDecreaseHealth();
    }

    public virtual void TakeDamageExtreme(HealthBodyPart hbp, Vector3 sourcePosition)
    {
        StartCoroutine(playerHeadbob.Shake(0.2f, 3.0f));
        HealthModification hm = playerAttributes.GetHealthModification(hbp, -40f);
        hm.sourceDamagePosition = sourcePosition;
        playerAttributes.ApplyHealthModification(hm, true);
        HandleDecreaseHealthMax();
    }

    public virtual void TakeDamageMax(HealthBodyPart hbp, Vector3 sourcePosition)
    {
        StartCoroutine(playerHeadbob.Shake(0.2f, 1.8f));
        HealthModification hm = playerAttributes.GetHealthModification(hbp, -15f);
        hm.sourceDamagePosition = sourcePosition;
        playerAttributes.ApplyHealthModification(hm, true);
        HandleDecreaseHealthMax();
    }

    public virtual void TakeLegDamage(float range, Vector3 sourcePosition)
    {
        StartCoroutine(playerHeadbob.Shake(0.2f, 0.5f));
        // The left leg comes from GetHealthModification and the right leg is set to the same
        // value, so both legs take the hit.
        HealthModification hm = playerAttributes.GetHealthModification(HealthBodyPart.LeftLeg, -10f);
        hm.sourceDamagePosition = sourcePosition;
        hm.rightLegHealth = -10f;
        playerAttributes.ApplyHealthModification(hm, true);
        HandleDecreaseHealth();
    }

    public virtual void TakeLegDamageMin(Vector3 sourcePosition)
    {
        StartCoroutine(playerHeadbob.Shake(0.2f, 0.5f));
        HealthModification hm = playerAttributes.GetHealthModification(HealthBodyPart.LeftLeg, -5f);
        hm.sourceDamagePosition = sourcePosition;
        hm.rightLegHealth = -5f;
        playerAttributes.ApplyHealthModification(hm, true);
        HandleDecreaseHealth();
    }

    public virtual void TakeLegDamageMax(Vector3 sourcePosition)
    {
        StartCoroutine(playerHeadbob.Shake(0.22f, 0.9f));
        HealthModification hm = playerAttributes.GetHealthModification(HealthBodyPart.LeftLeg, -15f);
        hm.sourceDamagePosition = sourcePosition;
        hm.rightLegHealth = -15f;
        playerAttributes.ApplyHealthModification(hm, true);
        HandleDecreaseHealthMax();
    }

    public virtual void TakeFullDamage(float negativeVal, Vector3 sourcePosition)
    {
        // Either sign is accepted and the value is made negative, so 12 and -12 both become -12.
        // It then overwrites all six body parts, including the left leg value built just above.
        if (negativeVal > 0)
        {
            negativeVal *= -1f;
        }

        HealthModification hm = playerAttributes.GetHealthModification(HealthBodyPart.LeftLeg, -15f);
        hm.sourceDamagePosition = sourcePosition;
        hm.rightLegHealth = negativeVal;
        hm.leftLegHealth = negativeVal;
        hm.torsoHealth = negativeVal;
        hm.rightArmHealth = negativeVal;
        hm.leftArmHealth = negativeVal;
        hm.headHealth = negativeVal;
        playerAttributes.ApplyHealthModification(hm, true);

        // The heavy tint and stronger shake apply only below -10, so an input of 12 counts as
        // heavy and an input of 10 as light.
        if (negativeVal < -10f)
        {
            HandleDecreaseHealthMax();
            StartCoroutine(playerHeadbob.Shake(0.45f, 3.45f));
        }
        else
        {
            HandleDecreaseHealth();
            StartCoroutine(playerHeadbob.Shake(0.45f, 1.45f));
        }
    }

    public virtual void TakeLegDamageSevere(Vector3 sourcePosition)
    {
        StartCoroutine(playerHeadbob.Shake(0.5f, 1.6f));
        HealthModification hm = playerAttributes.GetHealthModification(HealthBodyPart.LeftLeg, -25f);
        hm.sourceDamagePosition = sourcePosition;
        hm.rightLegHealth = -25f;
        playerAttributes.ApplyHealthModification(hm, true);
        HandleDecreaseHealthMax();
    }

    private bool passedOut = false;
    private bool isPassingOut = false;
    /// <summary>
    /// While set, Update skips the health image effects; fades, sleep and recovery raise it.
    /// </summary>
    private bool isPlayerNotActive = false;

    public virtual bool IsPassedOut()
    {
        return passedOut;
    }

    public virtual bool IsPassingOut()
    {
        return isPassingOut;
    }

    public virtual IEnumerator PassOut()
    {
        // isPassingOut covers the whole fall; HandleDeath and StartCollapsing wait on it.
        // passedOut becomes true only after input is frozen at the end.
        isPassingOut = true;

        if (playerManager.HasExamineObject())
        {
            playerManager.ReleaseExamineObject(false);
        }

        // Each pass-out increments a persisted counter.
        int count = gameDataManager.GetPlayerData("passed_out_count", 0);
        count++;
        gameDataManager.SetPlayerData("passed_out_count", count);
        
        //play falling sequence
        physicsFPSWalker.SetAllowRecovery(false);
        playerVocalAudio.SetPassingOut();
        yield return new WaitForSeconds(0.3f);
        // Started without waiting, so the low-pass filter lands about two seconds into the
        // stumble.
        StartCoroutine(PassOutLowPassFilter());
        yield return StartCoroutine(physicsFPSWalker.Stumble());        
        yield return new WaitForSeconds(0.25f);        
        playerManager.FreezeMouse();
        playerManager.FreezeKeyboard();
        isPassingOut = false;
        passedOut = true;
    }

    public virtual IEnumerator PassOutLowPassFilter()
    {
        yield return new WaitForSeconds(2.0f);
        // Four layers are filtered; Narration is not among them, so feedback and death audio stay
        // clear.
        audioManager.Filter(LowPassFilterLayer.Default);
        audioManager.Filter(LowPassFilterLayer.Player);
        audioManager.Filter(LowPassFilterLayer.Helmet);
        audioManager.Filter(LowPassFilterLayer.Ambient);
    }

    public virtual IEnumerator RecoverFromDeath()
    {
        isPlayerNotActive = true;
        // The fade-in runs alongside the rest; standing waits until the walker is no longer busy.
        StartCoroutine(visualTransition.FadeIn(4.0f, true));

        while (physicsFPSWalker.IsBusy())
        {
            yield return null;
        }

        physicsFPSWalker.Stand();

        gameTime.PassTime();
        yield return new WaitForSeconds(1f);
        isPlayerNotActive = false;
        playerVocalAudio.SetDeepBreaths();        
        audioManager.Unfilter(LowPassFilterLayer.Helmet);
        yield return new WaitForSeconds(1f);
        // After death recovery the player gets +20 health, +50 oxygen, +50 stamina and -50
        // radiation.
        HealthModification hm = new HealthModification();
        hm.health = 20f;
        hm.oxygen = 50f;
        hm.stamina = 50f;
        hm.radiation = -50f;
        playerAttributes.ApplyHealthModification(hm, true);
        playerManager.UnfreezeKeyboard();
        playerManager.UnfreezeMouse();        
        StartCoroutine(WakeUp(3.5f));
        HandleAnxietyUnfilter();
        playerVocalAudio.SetBreath();
        physicsFPSWalker.RecoverFromStumble();
        physicsFPSWalker.SetAllowRecovery(true);
        
        if(!gameDataManager.HasPlayerDataKey("recovered_from_passing_out"))
        {
            gameDataManager.SetPlayerData("recovered_from_passing_out", 1);
        }

        // Clearing dying here is the only place in this class where it is reset.
        passedOut = false;
        dying = false;
    }

    public virtual IEnumerator RotatePlayerCamera(Vector3 v)
    {
        Vector3 startRot = playerCamera.localEulerAngles;
        Vector3 destRot = startRot + v;

        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0.0f;
        float duration = 3.2f;

        Vector3 workingAngles = Vector3.zero;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;

            //SLerp function = ((6x - 15)x + 10)x^3.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            workingAngles = Vector3.Lerp(startRot, destRot, amount);
            playerCamera.localEulerAngles = workingAngles;

            // Advances once per physics step over 3.2 s of game time.
            yield return new WaitForFixedUpdate();
        }
    }
    
    public virtual void InitializeFromBlack()
    {
        isPlayerNotActive = true;
        // Goes to black before initializing, so the first visible frame is the fade-in from
        // WakeUp.
        visualTransition.SetBlack();

        if (!initialized)
        {
            Initialize();
        }

        StartCoroutine(WakeUp(1.5f));
    }

    public virtual IEnumerator Sleep()
    {
        isPlayerNotActive = true;
        // Leaves isPlayerNotActive set; a later WakeUp clears it.
        yield return StartCoroutine(visualTransition.FadeOut(2.0f, true, VisualTransitionColor.Black));
        playerAttributes.Rest();
    }

    public virtual IEnumerator WakeUp(float duration)
    {
        isPlayerNotActive = true;

        // The fade-in runs for 4 s and the flag is cleared once it completes.
        yield return StartCoroutine(visualTransition.FadeIn(4.0f, true));

        isPlayerNotActive = false;
    }

    public virtual IEnumerator RecoverFromCollapse(Transform respawnPoint)
    {
        StartCoroutine(visualTransition.FadeIn(4.0f, true));

        // Looks the culling manager up again if the cached reference is missing or destroyed.
        if (!cullingManager)
        {
            cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
        }

        CullingArea spawn = cullingManager.FindInCullingArea(respawnPoint.position);

        // For an indoor respawn, the first door handler whose inclusive indoor list contains that
        // area has every area in its list shown before the teleport, so the spawn room is visible.
        // Duplicates are skipped.
        if (spawn && spawn.Indoors)
        {
            List<CullingArea> showCullingAreas = new List<CullingArea>();

            foreach (CullingDoorHandler cdh in (CullingDoorHandler[])FindObjectsOfType(typeof(CullingDoorHandler)))
            {
                if (CollectionUtility.IndexOf(cdh.InclusiveIndoorCullingAreas, spawn) != -1)
                {
                    foreach (CullingArea ca in cdh.InclusiveIndoorCullingAreas)
                    {
                        if (!showCullingAreas.Contains(ca))
                        {
                            showCullingAreas.Add(ca);
                        }
                    }

                    break;
                }
            }

            foreach (CullingArea ca in showCullingAreas)
            {
                ca.SetCullingAreaState(CullingAreaState.Show);
            }
        }

        // The teleport happens while the fade-in is running. The 5-second wait follows it, and
        // then time passes and the vocals resume.
        playerManager.ToSpawnPoint(respawnPoint);
        yield return new WaitForSeconds(5.0f);

        gameTime.PassTime();
        playerVocalAudio.SetDeepBreaths();
        playerVocalAudio.Unmute();

        StartCoroutine(WakeUp(2.5f));

        playerImageEffects.UnlockTonemapping();        
        audioManager.Unfilter(LowPassFilterLayer.Helmet);
        playerManager.UnfreezeKeyboard();
        playerManager.UnfreezeMouse();

        // Standing and recovery wait until the walker is no longer busy.
        while (physicsFPSWalker.IsBusy())
        {
            yield return null;
        }

        physicsFPSWalker.Stand();
        HandleAnxietyUnfilter();
        playerVocalAudio.SetBreath();
        physicsFPSWalker.RecoverFromStumble();
        physicsFPSWalker.SetAllowRecovery(true);

        passedOut = false;
        isPlayerNotActive = false;
    }

    public virtual void PositionRespawnSecurityBot(Transform respawn)
    {
        GameObject[] sbs = GameObject.FindGameObjectsWithTag("SecurityBot");

        if (sbs != null && sbs.Length > 0)
        {
            // Picks the security bot nearest to the respawn point. Squared distance gives the same
            // ordering as true distance without a square root.
            float smallestDistance = (respawn.position - sbs[0].transform.position).sqrMagnitude;
            Transform closestSecurityBotTransform = sbs[0].transform;

            for (int i = 0; i < sbs.Length; i++)
            {
                float distanceSq = (respawn.position - sbs[i].transform.position).sqrMagnitude;

                if (distanceSq < smallestDistance)
                {
                    smallestDistance = distanceSq;
                    closestSecurityBotTransform = sbs[i].transform;
                }
            }

            closestSecurityBotTransform.gameObject.SetActive(true);
            SecurityBot sb = (SecurityBot)closestSecurityBotTransform.GetComponent(typeof(SecurityBot));
            // The target is 2.5 units in front of the respawn point. The bot is then moved there
            // and raised one unit.
            sb.SetSpecialTarget(respawn.position + (respawn.forward * 2.5f));
            sb.UpdatePlayerPosition(respawn.position);
            StartCoroutine(ResetSecurityBotSpecialTarget(sb));

            Cullee cullee = (Cullee)closestSecurityBotTransform.GetComponent(typeof(Cullee));
            cullee.Enable();

            closestSecurityBotTransform.position = respawn.position + (respawn.forward * 2.5f) + Vector3.up;
        }
    }

    public virtual IEnumerator ResetSecurityBotSpecialTarget(SecurityBot sb)
    {
        // One second later the bot starts a scan if it is not already scanning. Five seconds after
        // that, its special target and player position are set back to Vector3.zero.
        yield return new WaitForSeconds(1f);

        if (!sb.IsScanning())
        {
            StartCoroutine(sb.Scan());
        }

        yield return new WaitForSeconds(5.0f);
        sb.SetSpecialTarget(Vector3.zero);
        sb.UpdatePlayerPosition(Vector3.zero);
    }

    private bool dying = false;
    private bool handlingDeath = false;

    public virtual IEnumerator HandleDeath()
    {
        Debug.Log("PlayerAttributesFeedback: handling death...");
        // dying stays true after the coroutine ends until RecoverFromDeath clears it;
        // handlingDeath is cleared at the end of this sequence.
        dying = true;
        handlingDeath = true;

        playerVocalAudio.SetDying();
        playerAudio.PlayDeathSoundFX();
        StartCoroutine(playerInventory.EmptyInventory());

        if (showImageEffects)
        {
            playerImageEffects.SetTonemappingColor(Color.red, -1f);
            playerImageEffects.LockTonemapping();        
        }

        // If a pass-out is already running, this waits for it to finish; otherwise it starts one
        // after the crouch begins.
        while (isPassingOut)
        {
            yield return null;
        }

        StartCoroutine(physicsFPSWalker.Crouch(physicsFPSWalker.CrouchSpeed * 0.5f, physicsFPSWalker.CrouchHeightModifier));

        if (!passedOut)
        {
            yield return StartCoroutine(PassOut());
        }

        // The left console is stopped and locked so that nothing replaces it during the death
        // message.
        playerHelmet.ForceStopLeftConsoleText();
        playerHelmet.LockLeftConsoleText();
        // The death sound goes through the custom-clip slot, so Update plays it once the feedback
        // source is free.
        SetFeedbackAudioSound(DeathSoundFX, 1.0f);
        StartCoroutine(roboticVoice.ShowFullScreenText("<b><color=red>You're Dead</color></b>\n<color=orange><size=35%>All progress since your last save is gone</size></color>", 5.0f));
        // The full-screen text lasts 5 s; after 4.5 s the vocals are muted and the player reset
        // begins, and the coroutine waits for that reset.
        yield return new WaitForSeconds(4.5f);
        playerVocalAudio.Mute();
        yield return StartCoroutine(sceneManagerHelper.ResetPlayer());
        handlingDeath = false;
    }

    private bool collapsing = false;

    public virtual IEnumerator HandleCollapsing()
    {
        // The default collapse: a red tint and a 3.5-second black fade, then respawn through
        // StopCollapsing.
        yield return StartCoroutine(StartCollapsing(Color.red, VisualTransitionColor.Black));
        yield return StartCoroutine(StopCollapsing());
    }

    public virtual IEnumerator StartCollapsing(Color collapseColor, VisualTransitionColor transitionColor)
    {
        yield return StartCoroutine(StartCollapsing(collapseColor, transitionColor, 3.5f));
    }

    public virtual IEnumerator StartCollapsing(Color collapseColor, VisualTransitionColor transitionColor, float fadeOutDuration)
    {
        collapsing = true;
        Debug.Log("PlayerAttributesFeedback: start collapsing...");

        if (showImageEffects)
        {
            // Color times float scales every channel, alpha included, so red becomes (0.5, 0, 0,
            // 0.5).
            playerImageEffects.SetTonemappingColor(collapseColor * 0.5f, 5f);
        }

        // During a pass-out already in progress, this waits a fixed 3 s rather than polling the
        // flag.
        if (isPassingOut)
        {
            yield return new WaitForSeconds(3.0f);
        }

        StartCoroutine(physicsFPSWalker.Crouch(physicsFPSWalker.CrouchSpeed * 0.5f, physicsFPSWalker.CrouchHeightModifier));

        if (!passedOut)
        {            
            yield return StartCoroutine(PassOut());
        }
        
        if(transitionColor == VisualTransitionColor.White)
        {
            yield return StartCoroutine(visualTransition.FadeOut(fadeOutDuration, true, VisualTransitionColor.White));
        }
        else
        {
            yield return StartCoroutine(visualTransition.FadeOut(fadeOutDuration, true, VisualTransitionColor.Black));
        }
    }

    public virtual IEnumerator StopCollapsing()
    {
        Transform closestRespawn = _transform.parent;

        // Respawns at the player's parent position unless it is below the too-low limit. In that
        // case it picks a random SpawnPoint-tagged object, and at least one must exist.
        if (closestRespawn.position.y < GameDataManager.Player_Too_Low_Off_Map)
        {
            GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
            closestRespawn = spawnPoints[Random.Range(0, spawnPoints.Length)].transform;
        }

        // After 2 s the attributes recover, then RecoverFromCollapse runs with its own 5-second
        // wait; collapsing clears only after both finish.
        yield return new WaitForSeconds(2f);
        playerAttributes.RecoverFromCollapse();        
        yield return StartCoroutine(RecoverFromCollapse(closestRespawn));        
        playerImageEffects.UnlockTonemapping();
        collapsing = false;
    }
}
