/*
 * Speaks a list of phrases once, through the assigned InteractiveBot or as facility broadcast
 * messages, when the player's own collider enters or automatically when PlayOnEnable is set. Every
 * entry point leads into the _doIt coroutine, which checks the prerequisite keys, plays the
 * phrases in order, may start HandleSetPDK and saves a played flag in GameDataManager. The busy
 * flag stops a second run from starting while one is in progress, and handlingPDK stops the
 * delayed key step from being started twice.
 */
using System;
using System.Collections;

using UnityEngine;

[Serializable]
public class AIVoiceTrigger: MonoBehaviour {
    public String[] PhraseNames;

    public InteractiveRobot InteractiveBot;

    [Tooltip("Set a PDK once when triggered")]
    public String OnTriggerAddPlayerDataKey;
    [Tooltip("Delay before setting the above OnTriggerAddPlayerDataKey")]
    public float OnTriggerAddPlayerDataKeyDelay;
    [Tooltip("A player vocal audio snippet to play when the PDK is set")]
    public PlayerVocalAudioType OnTriggerPlayerVocalAudio;

    public bool PlayOnEnable;

    [Header("On Trigger")]
    [Tooltip("When set, do not trigger until exists")]
    public String[] PrerequisitePlayerDataKeys;

    private Transform _transform;
    private ResourceManager resourceManager;
    private GameDataManager gameDataManager;
    /// <summary>
    /// Loaded from saved data in Start and set once the phrases finish; while it is true, no entry
    /// point starts _doIt.
    /// </summary>
    private bool played;
    private Transform player;
    private PlayerInteractiveRobot playerInteractiveRobot;
    private PlayerVocalAudio playerVocalAudio;
    private Collider playerCollider;
    private bool busy;
    private bool handlingPDK;
    private Collider gizmosCollider;

    public virtual void Awake() {
        this._transform = transform;
        this._transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast"); // Avoid collisions with Player's MQ collider

        this.gameDataManager = GameDataManager.GetInstance();
    }

    public virtual void Start() {
        this.player = GameObject.FindWithTag("Player").transform;
        this.resourceManager = (ResourceManager) GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));

        // Check if Transform has played (if data exists)
        this.played = this.gameDataManager.GetData(gameObject, false);

        PlayerManager playerManager = (PlayerManager) this.player.GetComponent(typeof(PlayerManager));
        this.playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
        this.playerCollider = playerManager.GetPlayerCollider();
        this.playerVocalAudio = playerManager.GetPlayerVocalAudio();

        // The first OnEnable runs before Start, so play here once references and played state are loaded
        if (this.PlayOnEnable && !this.played && !this.busy) {
            StartCoroutine(this._doIt());
        }
    }

    public virtual void OnEnable() {
        // Play automatically when enabled, if not played yet
        if (this.PlayOnEnable && !this.played && !this.busy && this.player != null) {
            // Like OnTriggerEnter, this honours the busy check; before Start has run, Start plays
            // it instead.
            StartCoroutine(this._doIt());
        }
    }

    public virtual Transform GetTransform() {
        return this._transform;
    }

    public virtual void OnTriggerEnter(Collider col) {
        // Entries while a run is in progress, or after the phrases have played, are ignored.
        if (!this.played && !this.busy && col.CompareTag("Player")) {
            // Only make TTS audio from player's MQ collider
            if (col == this.playerCollider) {
                StartCoroutine(_doIt());
            }
        }
    }

    public virtual bool _hasAllPrerequisites() {
        bool hasPre = true;
        // A null or empty list means there are no prerequisites. Each key must both have a value
        // and read true; a single failure makes the result false, though the loop still checks the
        // rest.
        if (this.PrerequisitePlayerDataKeys != null && this.PrerequisitePlayerDataKeys.Length > 0) {
            for (int j = 0; j < this.PrerequisitePlayerDataKeys.Length; j++) {
                if (!this.gameDataManager.HasPlayerDataValue(this.PrerequisitePlayerDataKeys[j]) ||
                        !this.gameDataManager.GetPlayerData(this.PrerequisitePlayerDataKeys[j], false)) {
                    hasPre = false;
                }
            }
        }
        return hasPre;
    }

    public virtual IEnumerator _doIt() {
        this.busy = true;

        if (this._hasAllPrerequisites()) {
            string[] phrases = this.PhraseNames;
            for (int i = 0; i < phrases.Length; i++) {
                // With a bot, each phrase waits for the player to stop listening and for its clip
                // to finish before the next one starts; without a bot, every phrase is broadcast
                // in the same frame.
                if (this.InteractiveBot) {
                    // Wait if player is currently listening
                    yield return StartCoroutine(this.playerInteractiveRobot.WaitUntilNotListening());

                    yield return StartCoroutine(this.playerInteractiveRobot.PlayAudioClip(phrases[i], this.InteractiveBot));
                } else {
                    ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(phrases[i]));
                }
            }
            
            // Started as its own coroutine, so _doIt does not wait out the delay; it is skipped
            // when the key already exists, whatever its value.
            if (!this.handlingPDK && !string.IsNullOrEmpty(this.OnTriggerAddPlayerDataKey) &&
                    !this.gameDataManager.HasPlayerDataKey(this.OnTriggerAddPlayerDataKey)) {
                StartCoroutine(this.HandleSetPDK());
            }

            if (!this.gameDataManager.HasData(this._transform.gameObject, false)) {
                this.gameDataManager.SetData(gameObject, true);
            }

            this.played = true;
        }

        // Cleared whether or not the prerequisites were met; when they were not, played stays
        // false, so a later entry or enable retries.
        this.busy = false;
        
        yield break;
    }

    public virtual IEnumerator HandleSetPDK() {
        this.handlingPDK = true;
        // With a delay of 2, the key is set at 2 s and the vocal clip plays at 2.75 s.
        yield return new WaitForSeconds(this.OnTriggerAddPlayerDataKeyDelay);

        this.gameDataManager.SetPlayerData(this.OnTriggerAddPlayerDataKey, true);

        yield return new WaitForSeconds(0.75f); // Yield a bit because of player audio from scriptableObject

        this.playerVocalAudio.PlayVocalAudioType(this.OnTriggerPlayerVocalAudio); // Extra player vocal audio clip
        this.handlingPDK = false;
    }
    
    public virtual void OnDrawGizmos() {
        Gizmos.color = Color.yellow;
        Color color = Gizmos.color;
        color.a = 0.25f;
        Gizmos.color = color;

        // Looked up on the first draw and cached for later draws.
        if (!this.gizmosCollider) {
            this.gizmosCollider = (Collider) transform.GetComponent(typeof(Collider));
        }
        // Doubling the extents gives the full bounds size, so extents of (1, 2, 1) draw a 2 x 4 x
        // 2 box.
        Gizmos.DrawWireCube(transform.position, new Vector3(this.gizmosCollider.bounds.extents.x * 2, this.gizmosCollider.bounds.extents.y * 2, this.gizmosCollider.bounds.extents.z * 2));

        Gizmos.DrawIcon(transform.position, "AIVoiceTrigger.png", true);
    }

    public virtual void Main() {}
}
