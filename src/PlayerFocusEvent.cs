/*
 * Plays a one-time focused narration when the player comes within range, examines this object, or
 * is nearby at start, or when a named player-data key is set. Awake caches player and manager
 * references and builds a 2D audio source. Start restores the saved triggered flag, and Update
 * polls the trigger conditions about once a second until HandleTrigger runs. HandleTrigger chains
 * audio, subtitles, image effects, terminal focus, an optional light fade and follow-up voice
 * lines. It releases the focus once the clip has finished.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class PlayerFocusEvent : MonoBehaviour
{
    [Tooltip("If provided, this won't fire until this PDK is set")]
    public string PrerequisitePDK;

    [Tooltip("Set a PDK when this event is triggered")]
    public string OnTriggerPDK;
    public float OnTriggerDelay;

    [Tooltip("If provided, this will trigger if a PDK is set. This trumps if this an Examine type")]
    public string TriggerOnPDK;
    public AudioClip Dialogue;
    public float DialogueDelay;
    public PlayerFocusEventTriggerType TriggerType;
    public float TriggerDistance = 4f;
    [Tooltip("A SebastianDialogue phrase to say after the note audio is completed")]
    public AudioClip PostSebDialogue;

    [Tooltip("Optional subtitle text if a note doesn't provide the text already")]
    public string SubtitleText;

    [Space(20)]
    [Tooltip("A phrase Seb says when encountering this event")]
    public PlayerVocalAudioType SebastianPhrase;


    private Transform _transform;
    private Transform player;
    private PlayerManager playerManager;
    private PlayerImageEffects playerImageEffects;
    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;
    private AudioManager audioManager;
    private PlayerVocalAudio playerVocalAudio;
    private PlayerUI playerUI;
    private PlayerDatagraph playerDatagraph;
    private RoboticVoice roboticVoice;
    private Light focusLight;
    private AudioSource focusAudio;

    /// <summary>
    /// Set in Awake when TriggerOnPDK is non-empty.
    /// </summary>
    private bool isTriggerOnPDK = false;
    /// <summary>
    /// Once true, Update stops polling. It is saved under the object's GUID plus _pfe_triggered, so
    /// the event stays spent across loads.
    /// </summary>
    private bool triggered = false;
    /// <summary>
    /// Accumulates frame time. Checks run only once it passes counterMax: the first after about
    /// 1.014 seconds, later ones after a random 0.751 to 1.099 seconds.
    /// </summary>
    private float counter = 0;
    private float counterMax = 1.014f;

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        // The GUID of this component is the key for the saved triggered flag.
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        // Requires objects tagged Player and PlayerDataManager, the latter carrying a
        // RoboticVoice.
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerImageEffects = playerManager.GetPlayerImageEffects();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        playerUI = playerManager.GetPlayerUI();
        playerDatagraph = playerManager.GetPlayerDatagraph();
        GameObject playerData = GameObject.FindWithTag("PlayerDataManager");
        roboticVoice = (RoboticVoice)playerData.GetComponent(typeof(RoboticVoice));
        audioManager = AudioManager.GetInstance();
        focusAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Narration, "_player_focus");
        // A spatial blend of 0 makes the narration fully 2D, and skipping reverb zones keeps it
        // dry wherever the object sits.
        focusAudio.spatialBlend = 0;
        focusAudio.bypassReverbZones = true;
        focusAudio.reverbZoneMix = 0;

        if (!string.IsNullOrEmpty(TriggerOnPDK)) isTriggerOnPDK = true;
        if (TriggerType == PlayerFocusEventTriggerType.OnDistance)
        {
            // A separate light object parented here, offset half a unit along local z. It starts
            // disabled until EnableLight fades it in.
            GameObject fl = new GameObject("PlayerFocusEventLight");
            focusLight = (Light)fl.AddComponent(typeof(Light));
            focusLight.color = Color.white;
            focusLight.range = 2f;
            focusLight.intensity = 0.75f;
            focusLight.enabled = false;
            focusLight.transform.parent = _transform;
            focusLight.transform.localPosition = new Vector3(0f, 0f, 0.5f);
        }
    }
    public virtual IEnumerator Start()
    {
        // Defaults to false when nothing was saved.
        triggered = gameDataManager.GetData(gameDataSerializable.GUID + "_pfe_triggered", false);
        // Waits one frame before the OnStart check.
        yield return null;

        if (!triggered && TriggerType == PlayerFocusEventTriggerType.OnStart && enabled)
            if ((player.position - _transform.position).sqrMagnitude < 200f)
                StartCoroutine(HandleTrigger());
    }

    public virtual bool HasPrerequisites()
    {
        return string.IsNullOrEmpty(PrerequisitePDK) || gameDataManager.HasPlayerDataValue(PrerequisitePDK);
    }

    public virtual void Update()
    {
        if (!triggered)
        {
            if (counter > counterMax)
            {
                counterMax = UnityEngine.Random.Range(0.751f, 1.099f);
                counter = 0;

                if (HasPrerequisites())
                {
                    // TriggerOnPDK is tested before TriggerType, so it takes precedence over any
                    // trigger type.
                    if (isTriggerOnPDK)
                    {
                        if (gameDataManager.HasPlayerDataValue(TriggerOnPDK))
                            StartCoroutine(HandleTrigger());
                    }
                    else if (TriggerType == PlayerFocusEventTriggerType.OnExamine)
                    {
                        // Fires only when the examined object's transform is this one.
                        if (playerManager.HasExamineObject())
                            if (playerManager.GetExamineObject().GetTransform() == _transform)
                                StartCoroutine(HandleTrigger());
                    }
                    else if (TriggerType == PlayerFocusEventTriggerType.OnDistance)
                    {
                        if (Vector3.Distance(_transform.position, player.position) <= TriggerDistance)
                        {
                            playerDatagraph.HideDatagraph();
                            StartCoroutine(HandleTrigger());
                        }
                    }
                }
            }
            counter += Time.deltaTime;
        }
    }

    public virtual IEnumerator HandleTrigger()
    {
        // Set before the first yield so the next Update cannot start a second run.
        triggered = true;
        gameDataManager.SetData(gameDataSerializable.GUID + "_pfe_triggered", triggered);
        yield return new WaitForSeconds(DialogueDelay);

        // Ducks other audio for the clip's length; Dialogue must be assigned.
        StartCoroutine(audioManager.Duck(focusAudio, Dialogue.length));
        focusAudio.clip = Dialogue;
        focusAudio.Play();

        if (!string.IsNullOrEmpty(SubtitleText))
            roboticVoice.ShowSubtitle(SubtitleText, Dialogue.length);

        float duration = Dialogue.length;

        StartCoroutine(playerImageEffects.HandlePlayerFocusEvent(Dialogue.length));
        // Waits for the terminal focus to finish before hiding the UI.
        yield return StartCoroutine(playerManager.FocusOnTerminal(_transform, (InventoryItem)null));

        playerUI.Hide();
        if (focusLight) StartCoroutine(EnableLight());
        yield return new WaitForSeconds(OnTriggerDelay);
        // Sets the key only if it is not already present.
        if (!string.IsNullOrEmpty(OnTriggerPDK) && !gameDataManager.HasPlayerDataValue(OnTriggerPDK)) gameDataManager.SetPlayerData(OnTriggerPDK, true);

        if (PostSebDialogue)
        {
            playerVocalAudio.PlaySebastianDialogue(PostSebDialogue);
            // Waits the clip length plus half a second before continuing.
            yield return new WaitForSeconds(PostSebDialogue.length + 0.5f);
        }

        if (SebastianPhrase != PlayerVocalAudioType.None)
        {
            // This wait starts after all earlier waits. For example, with a 6 second clip and a 2
            // second delay, the phrase comes 4 seconds after the post dialogue, or after
            // OnTriggerDelay when there is none.
            yield return new WaitForSeconds(duration - OnTriggerDelay);
            playerVocalAudio.PlayVocalAudioType(SebastianPhrase);
        }

        // Holds until the narration clip has played out before releasing focus.
        yield return StartCoroutine(AudioManager.WaitUntilPlayed(focusAudio));
        // Unfocuses only if the player is still focused.
        if (playerManager.IsFocussedOnTerminal()) StartCoroutine(playerManager.UnfocusOnTerminal());
        if (focusLight) StartCoroutine(DisableLight());
    }

    public virtual IEnumerator EnableLight()
    {
        // Fades from 0 to 0.8 over 0.3 seconds with the same smootherstep curve; Mathf.Lerp clamps
        // any overshoot.
        focusLight.intensity = 0f;
        focusLight.enabled = true;
        float duration = 0.3f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            focusLight.intensity = Mathf.Lerp(0f, 0.8f, amount);
            yield return null;
        }
    }

    public virtual IEnumerator DisableLight()
    {
        float duration = 0.3f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            focusLight.intensity = Mathf.Lerp(0.8f, 0f, amount);
            yield return null;
        }

        focusLight.enabled = false;
        // Destroys the light object, so later if (focusLight) checks read false.
        GameObject.Destroy(focusLight.transform.gameObject);
    }

    public virtual void OnDrawGizmos()
    {
        // Unity loads the icon by file name from the Gizmos folder; true lets it scale with
        // distance.
        Gizmos.DrawIcon(transform.position, "PlayerFocusEvent.png", true);
    }
}
