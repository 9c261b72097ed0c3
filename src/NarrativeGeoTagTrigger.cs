/*
 * Turns a trigger collider into a narrative geo tag point that plays recorded messages to the
 * player in order. Start builds one GeoTag per audio entry and per text entry, then restores the
 * saved playback index using the GUID of the required GameDataSerializable. When the player's own
 * collider enters and the prerequisite keys and the power check pass, OnTriggerEnter resolves the
 * tag at that index through GetGeoTag and offers it to PlayerManager. Update keeps inZone current
 * with a periodic bounds test. Once View has been held for 1.5 seconds, it starts the PlayGeoTag
 * coroutine, sets the optional keys, and advances and saves the index.
 */
using System.Collections.Generic;
using System.Text;

[System.Serializable]
[UnityEngine.RequireComponent(typeof(GameDataSerializable))]
public class NarrativeGeoTagTrigger : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Every entry in PrerequisitePlayerDataKeys must have a player data value when the player
    /// enters; null or empty skips that check, but power is still required.
    /// </summary>
    [UnityEngine.Header("On Trigger")]

    [UnityEngine.Tooltip("When set, do not trigger until exists")]
    public string[] PrerequisitePlayerDataKeys;

    /// <summary>
    /// Set to true at the first playback, and only if no player data key of that name exists yet.
    /// </summary>
    [UnityEngine.Tooltip("Set this PDK after trigger if set")]
    public string SetPDKOnVisit;

    /// <summary>
    /// Serves both as the clip key passed to WaitPlayMQAudioClipInEar and as the player data key
    /// set to true right after, so the clip only plays while that key is absent.
    /// </summary>
    [UnityEngine.Tooltip("Audio MQ specific PDK to play when triggered")]
    public string TriggerAudioPlayerDataKey;

    /// <summary>
    /// Each assetName is loaded from Resources under Audio/NarrativeGeoTags and also becomes the
    /// tag's PDK.
    /// </summary>
    [UnityEngine.Tooltip("An unencrypted audio message")]
    public GeoTagAudio[] GeoTags;

    /// <summary>
    /// Each string becomes a tag's PDK, with its clip chosen by GetApproximateEncryptedAudioName;
    /// any entry here makes IsEncrypted return true.
    /// </summary>
    [UnityEngine.Tooltip("An encypted text message")]
    public string[] GeoTagTexts;

    // Private
    private UnityEngine.Transform _transform;
    private GameDataManager gameDataManager;
    private UnityEngine.Collider _collider;
    private PlayerManager playerManager;
    private PlayerProfile playerProfile;
    private PlayerInteractiveRobot playerInteractiveRobot;
    private PlayerHelmet playerHelmet;
    private PlayerUI playerUI;
    private LevelResource levelResource;
    private ResourceManager resourceManager;
    private RoboticVoice roboticVoice;
    private Rewired.Player replayer;
    /// <summary>
    /// -1 means no tag has played yet and IsVisited is false. Otherwise it holds the index of the
    /// next tag to offer, which wraps to 0 past the end and is saved under GUID_index.
    /// </summary>
    private int geoTagIndex = -1;
    private GameDataSerializable gameDataSerializable;
    /// <summary>
    /// Built in Start, with every GeoTags entry first and then every GeoTagTexts entry, so index 0
    /// is the first audio entry when any exists.
    /// </summary>
    private List<GeoTag> geoTags = new List<GeoTag>();
    private UnityEngine.Collider playerCollider;
    private UnityEngine.Transform player;
    private NarrativeGeoTagJSON narrativeGeoTagTriggerJSON = new NarrativeGeoTagJSON();
    /// <summary>
    /// Maps an audio name without extension to a speaker name and subtitle; ResetJSON empties it.
    /// </summary>
    private Dictionary<string, PlaybackAudioSubtitle> playbackAudioJSON = new Dictionary<string, PlaybackAudioSubtitle>();
    /// <summary>
    /// Set on entry and cleared as soon as playback starts, so Update cannot start the same tag
    /// again until the player re-enters.
    /// </summary>
    private GeoTag currentGeoTag;
    private bool inZone;
    /// <summary>
    /// Seconds since the last bounds test in Update.
    /// </summary>
    private float positionCounter;
    /// <summary>
    /// Re-rolled between 1.01 and 1.35 after each test, so the test interval varies slightly.
    /// </summary>
    private float positionCounterMax;
    /// <summary>
    /// Time of the last View press. Its start value 0 and the -1 set on release both keep playback
    /// from starting.
    /// </summary>
    private float enterTime;
    private string currentGeoTagKey;
    /// <summary>
    /// True while PlayGeoTag runs; it blocks both a new entry and a second playback.
    /// </summary>
    private bool busy;
    private string lastGeoTagAudioName;

    public virtual bool IsEncrypted() {
        return (GeoTagTexts != null && GeoTagTexts.Length > 0);
    }

    /// <summary>
    /// Awake calls this first because every later lookup goes through _transform.
    /// </summary>
    public virtual void Initialize() {
        _transform = transform;
    }

    /// <summary>
    /// Clips come from Resources.Load with an as cast, so a missing asset leaves geoTagAudio null.
    /// This reads gameDataSerializable, so it has to run after Awake, which is why Start calls it.
    /// </summary>
    public virtual List<GeoTag> GetGeoTags() {
        List<GeoTag> tags = new List<GeoTag>();
        GeoTag tag = null;
        if (GeoTags != null && GeoTags.Length > 0) {
            for (int i = 0, l = GeoTags.Length; i < l; i++) {
                tag = new GeoTag();
                tag.geoTagAudio = UnityEngine.Resources.Load("Audio/NarrativeGeoTags/" + GeoTags[i].assetName, typeof(UnityEngine.AudioClip)) as UnityEngine.AudioClip;
                tag.geoTagPDK = GeoTags[i].assetName;
                // For example, GUID g and asset a give the played flag key g_a_played, which
                // PlayGeoTag sets once the clip ends.
                tag.geoTagAudioGUID = gameDataSerializable.GUID + "_" + GeoTags[i].assetName + "_played";
                tags.Add(tag);
            }
        }
        if (GeoTagTexts != null && GeoTagTexts.Length > 0) {
            for (int i = 0, l = GeoTagTexts.Length; i < l; i++) {
                GeoTag textTag = new GeoTag();
                // A text tag has no clip of its own, so a shared clip is chosen from its text.
                textTag.geoTagAudio = UnityEngine.Resources.Load("Audio/NarrativeGeoTags/" + GetApproximateEncryptedAudioName(GeoTagTexts[i]), typeof(UnityEngine.AudioClip)) as UnityEngine.AudioClip;
                textTag.geoTagPDK = GeoTagTexts[i];
                textTag.geoTagAudioGUID = gameDataSerializable.GUID + "_" + GeoTagTexts[i] + "_played";
                tags.Add(textTag);
            }
        }
        return tags;
    }

    public virtual void Awake() {
        Initialize();

        // Ignore raycast on triggers
        _transform.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Ignore Raycast");

        this._collider = _transform.GetComponent(typeof(UnityEngine.Collider)) as UnityEngine.Collider;
        // Helmet, UI, robot, profile and collider are all reached through the PlayerManager on the
        // object tagged Player.
        player = UnityEngine.GameObject.FindWithTag("Player").GetComponent(typeof(UnityEngine.Transform)) as UnityEngine.Transform;
        playerManager = player.GetComponent(typeof(PlayerManager)) as PlayerManager;
        playerProfile = playerManager.GetPlayerProfile();
        playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
        playerHelmet = playerManager.GetPlayerHelmet();
        playerUI = playerManager.GetPlayerUI();
        playerCollider = playerManager.GetPlayerCollider();
        roboticVoice = UnityEngine.GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice)) as RoboticVoice;
        // The ResourceManager is optional; without it HasPower always reports power.
        UnityEngine.GameObject playerDataManager = UnityEngine.GameObject.FindWithTag("PlayerDataManager");
        if (playerDataManager) resourceManager = playerDataManager.GetComponent(typeof(ResourceManager)) as ResourceManager;
        this.gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = _transform.GetComponent(typeof(GameDataSerializable)) as GameDataSerializable;
        // The JSON listener gets a back reference to this trigger before it is registered with the
        // JSONManager.
        this.narrativeGeoTagTriggerJSON.narrativeGeoTagTrigger = this;
        JSONManager jsonManager = UnityEngine.GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager)) as JSONManager;
        jsonManager.AddJSONListener(this.narrativeGeoTagTriggerJSON);
        // Button input in Update is read from Rewired player 0.
        replayer = Rewired.ReInput.players.GetPlayer(0);
    }

    /// <summary>
    /// Lowercases the PDK and returns the first match in the order shown. For example, "Gemma_01"
    /// becomes "gemma_01", contains "gemma", and yields EN119_Encrypted. Text that matches no name
    /// gets the same result as the last branch.
    /// </summary>
    public virtual string GetApproximateEncryptedAudioName(string pdk) {
        pdk = pdk.ToLower();
        if (pdk.Contains("gemma")) return "EN119_Encrypted";
        else if (pdk.Contains("nasr")) return "EN120_Encrypted";
        else if (pdk.Contains("edna")) return "EN121_Encrypted";
        return "EN121_Encrypted";
    }

    /// <summary>
    /// LoadFromJSONPlaybackAudio inserts the placeholder with Dictionary.Add, which throws on an
    /// existing key, so this clearing must come before each reload.
    /// </summary>
    public virtual void ResetJSON() {
        playbackAudioJSON.Clear();
    }
 
    /// <summary>
    /// Walks character_dialog through three nested object levels to arrays of entries that each
    /// hold audio and dialog. It stores each entry under its audio name and records the top-level
    /// character key as the speaker. A later entry with the same audio name replaces an earlier
    /// one.
    /// </summary>
    public virtual void LoadFromJSONPlaybackAudio(SimpleJSON.JSONNode jsonNode) {
        PlaybackAudioSubtitle placeHolder = new PlaybackAudioSubtitle();
        placeHolder.name = "Error";
        placeHolder.subtitle = "Unable to play recording.";
        playbackAudioJSON.Add("EN_Placeholder", placeHolder);
        SimpleJSON.JSONNode character_dialogs = jsonNode["character_dialog"];
        if (character_dialogs != null) {
            foreach (KeyValuePair<string, SimpleJSON.JSONNode> character_dialog in character_dialogs.AsObject) {
                foreach (KeyValuePair<string, SimpleJSON.JSONNode> c_dialog in character_dialog.Value.AsObject) {
                    foreach (KeyValuePair<string, SimpleJSON.JSONNode> c_dialog2 in c_dialog.Value.AsObject) {
                        foreach (SimpleJSON.JSONNode subtitle in c_dialog2.Value.AsArray) {
                            string audio = subtitle["audio"].Value;
                            string dialog = subtitle["dialog"].Value;
                            // For example, "EN119_x.wav" becomes "EN119_x". A dot at position 0 is
                            // not treated as an extension and is left in place.
                            if (audio.IndexOf(".") > 0) audio = audio.Substring(0, audio.IndexOf(".")); // cleanup left over file extension
                            if (!string.IsNullOrEmpty(audio) && audio != string.Empty) {
                                PlaybackAudioSubtitle pas = new PlaybackAudioSubtitle();
                                pas.name = character_dialog.Key.ToString();
                                pas.subtitle = dialog;
                                if (playbackAudioJSON.ContainsKey(audio)) {
                                    playbackAudioJSON[audio] = pas;
                                }
                                else {
                                    playbackAudioJSON.Add(audio, pas);
                                }
                            }
                            else {
                                DebugLogging.LogWarning("ComputerInterface: missing audio value for dialog subtitle " + dialog);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after every Awake, so gameDataSerializable is already cached when GetGeoTags reads its
    /// GUID.
    /// </summary>
    public virtual void Start() {
        this.geoTags = GetGeoTags();
        // Index is restored before any entry can happen; a trigger never played keeps -1.
        this.geoTagIndex = (int)gameDataManager.GetData(gameDataSerializable.GUID + "_index", -1);
    }

    /// <summary>
    /// Only the collider cached from PlayerManager counts, even if other objects share the Player
    /// tag. Nothing is offered while a playback is busy or a prerequisite fails.
    /// </summary>
    public virtual void OnTriggerEnter(UnityEngine.Collider col) {
        if (col.CompareTag("Player") && col == playerCollider) {
            bool hasPrerequisites = this._hasAllPrerequisites();
            if (!this.busy) {
                if (hasPrerequisites) {
                    this.inZone = true;
                    // Picks the tag at the saved index (the first if never played); with no GeoTags
                    // and no GeoTagTexts the list is empty and this indexing throws.
                    this.currentGeoTag = this.GetGeoTag(UnityEngine.Mathf.Max(this.geoTagIndex, 0));
                    this.currentGeoTagKey = this.currentGeoTag.geoTagPDK;
                    // Hands the resolved character data to PlayerManager so it can show the tag as
                    // available.
                    this.playerManager.SetGeoTagAvailable(this.currentGeoTag.interactiveCharacterData);
                }
            }
        }
    }

    /// <summary>
    /// Builds rich text with sprite tags. For actor "A" and text "t", not encrypted, it gives an
    /// icon named "a", then "A" in orange and a newline, then the geotag icon and "t" in yellow.
    /// With no actor, the first line is left out.
    /// </summary>
    public virtual string GetFormattedGeoTagText(InteractiveCharacterData gt) {
        StringBuilder sb = new StringBuilder();
        if (!string.IsNullOrEmpty(gt.actor)) {
            sb.Append("<size=100%><sprite=\"Icon_Atlas\" name=\"");
            sb.Append(gt.actor.ToLower());
            sb.Append("\"></size> <color=orange>");
            sb.Append(gt.actor);
            sb.Append("</color>\n");
        }
        sb.Append("<size=100%><sprite=\"Icon_Atlas\" name=\"geotag\"></size> ");
        if (gt.isEncrypted) sb.Append("<color=red>[decrypted]</color> ");
        sb.Append("<color=yellow>");
        sb.Append(gt.text);
        sb.Append("</color>");
        return sb.ToString();
    }

    /// <summary>
    /// Changes and returns the shared GeoTag instance in geoTags instead of making a new one, so
    /// later callers see the same interactiveCharacterData and text.
    /// </summary>
    public virtual GeoTag GetGeoTag(int index) {
        GeoTag tag = geoTags[index];
        if (playerProfile.HasGeoTagData(tag.geoTagPDK)) {
            // Player had previously read the GeoTag, so give the full details.
            InteractiveCharacterData icd = playerProfile.GetGeoTagData(tag.geoTagPDK);
            // Any tag the profile already holds is flagged isEncrypted, which adds the red
            // [decrypted] label in GetFormattedGeoTagText.
            icd.isEncrypted = true;
            tag.interactiveCharacterData = icd;
        }
        else {
            // In a unknown GeoTag yet, so populate a new interactive character data with the approximate audio filename
            InteractiveCharacterData icd = new InteractiveCharacterData();
            // The subtitle lookup only hits when a JSON audio name equals the PDK exactly;
            // otherwise generic placeholder text is shown.
            if (this.playbackAudioJSON.ContainsKey(tag.geoTagPDK)) icd.text = this.playbackAudioJSON[tag.geoTagPDK].subtitle;
            else icd.text = "[Audio GeoTag Recording]";
            icd.key = tag.geoTagPDK;
            // The actor is picked from the first code found in the PDK, with a fallback name when
            // none matches.
            if (tag.geoTagPDK.Contains("EN119")) icd.actor = "Gemma";
            else if (tag.geoTagPDK.Contains("EN120")) icd.actor = "Nasr";
            else if (tag.geoTagPDK.Contains("EN121")) icd.actor = "Edna";
            else icd.actor = "Nomoni";
            tag.interactiveCharacterData = icd;
        }
        // The displayed flag is read on every resolve. For example, GUID g and key k read
        // g_k_displayed, and it defaults to false.
        tag.interactiveCharacterData.displayed = (bool)this.gameDataManager.GetData(this.gameDataSerializable.GUID + "_" + tag.interactiveCharacterData.key + "_displayed", false);
        // format the text
        tag.text = this.GetFormattedGeoTagText(tag.interactiveCharacterData);
        return tag;
    }
    /// <summary>
    /// View presses are ignored while the player UI is showing, or while an examined object has an
    /// item equipped.
    /// </summary>
    private bool AllowGeoTagButtonDown() {
        return !(this.playerUI.IsShowing() || (this.playerManager.HasExamineObject() && this.playerManager.GetExamineObject().IsItemEquipped()));
    }
    public virtual void Update() {
        // The trigger events alone can leave inZone stale, so this AABB test resets it every one
        // to 1.35 seconds.
        if (this.positionCounter > this.positionCounterMax) {
            this.positionCounter = 0;
            this.positionCounterMax = UnityEngine.Random.Range(1.01f, 1.35f);
            // perform cheap bounds test
            if (this._collider.bounds.Contains(this.player.position)) this.inZone = true;
            else this.inZone = false;
        }
        this.positionCounter += UnityEngine.Time.deltaTime;
        if (this.inZone) {
            if (!this.busy && !this.playerManager.IsShowingExamineCamera() && !this.playerManager.IsFocussedOnTerminal() && this.currentGeoTag != null) {
                // A press only records the start time; playback waits until the hold check below
                // passes.
                if (this.replayer.GetButtonDown((int)RobotController.Action.View) && this.AllowGeoTagButtonDown()) {
                    this.playerManager.PlayGeoTagSoundFX();
                    this.enterTime = UnityEngine.Time.time;
                }
                // For example, a press at 10.0 s lets playback start on the first frame at or
                // after 11.5 s, provided the button was not released in between.
                if (UnityEngine.Time.time - this.enterTime < 1.5f || this.enterTime <= 0) {
                    // do nothing
                }
                else {
                    // On the very first playback, -1 becomes 0 before the increment below. With
                    // three tags, the first visit plays tag 0 and saves 1.
                    if (this.geoTagIndex < 0) this.geoTagIndex = 0;
                    // StartCoroutine runs PlayGeoTag up to its first yield at once, so busy is
                    // already true on the next frame.
                    this.StartCoroutine(this.PlayGeoTag(this.currentGeoTag));
                    if (!string.IsNullOrEmpty(this.SetPDKOnVisit) && !gameDataManager.HasPlayerDataKey(this.SetPDKOnVisit))
                        this.gameDataManager.SetPlayerData(this.SetPDKOnVisit, true);
                    if (!string.IsNullOrEmpty(this.TriggerAudioPlayerDataKey) && !gameDataManager.HasPlayerDataKey(this.TriggerAudioPlayerDataKey)) {
                        // NOTE this is intentional, the player must listen to the audio clip first, and then within a moment plays another one
                        this.StartCoroutine(this.playerInteractiveRobot.WaitPlayMQAudioClipInEar(this.TriggerAudioPlayerDataKey));
                        this.gameDataManager.SetPlayerData(this.TriggerAudioPlayerDataKey, true);
                    }
                    // Clearing the tag here is what stops repeat playback while the player stays
                    // in the zone.
                    this.currentGeoTag = null;
                    this.geoTagIndex++;
                    if (this.geoTagIndex >= this.geoTags.Count) this.geoTagIndex = 0;
                    this.gameDataManager.SetData(this.gameDataSerializable.GUID + "_index", this.geoTagIndex);
                }
            }
            // Releasing View cancels a hold in progress, so a short tap never plays.
            if (this.replayer.GetButtonUp((int)RobotController.Action.View)) {
                this.enterTime = -1;
            }
        }
    }

    public virtual bool IsVisited() {
        return this.geoTagIndex >= 0;
    }

    /// <summary>
    /// Waits until the left in-ear speaker is free, then hides the HUD message, plays the reward
    /// sound and plays the tag's clip on that speaker, with a subtitle when subtitles are on. After
    /// the clip's length it saves the played and displayed flags. busy covers the whole sequence.
    /// </summary>
    public virtual System.Collections.IEnumerator PlayGeoTag(GeoTag gt) {
        this.busy = true;
        UnityEngine.AudioSource speaker = playerHelmet.GetInEarLeftAudioSpeaker();
        yield return this.StartCoroutine(AudioManager.WaitUntilPlayed(speaker));
        playerManager.HideGeoTagTextMessage();
        playerManager.PlayGeoTagRewardSoundFX();
        this.lastGeoTagAudioName = gt.geoTagAudio.name;
        speaker.clip = gt.geoTagAudio;
        speaker.Play();
        if (roboticVoice.DoShowSubtitles()) {
            roboticVoice.ShowSubtitle(gt.text, gt.geoTagAudio.length);
        }
        yield return new UnityEngine.WaitForSeconds(gt.geoTagAudio.length);
        // Set the engaged once this check is done
        gameDataManager.SetData(gt.geoTagAudioGUID, true);
        gt.interactiveCharacterData.displayed = true;
        // Saved under the same GUID_key_displayed key that GetGeoTag reads back.
        gameDataManager.SetData(this.gameDataSerializable.GUID + "_" + gt.interactiveCharacterData.key + "_displayed", gt.interactiveCharacterData.displayed);
        this.busy = false;
        yield break;
    }

    public virtual UnityEngine.Transform GetTransform() {
        return _transform;
    }

    /// <summary>
    /// The HUD and inZone are only cleared when the message on screen belongs to this trigger.
    /// Otherwise inZone is left for the bounds test in Update to clear.
    /// </summary>
    public virtual void OnTriggerExit(UnityEngine.Collider col) {
        if (col.CompareTag("Player") && col == playerCollider) {
            // hide the geo tag HUD message, but only if it is showing this trigger's geo tag
            if (!string.IsNullOrEmpty(this.currentGeoTagKey)) {
                if (this.playerManager.IsShowingGeoTagByKey(this.currentGeoTagKey)) {
                    this.playerManager.HideGeoTagTextMessage();
                    // do not keep a reference to the key now, the user can return to this trigger before it becomes invalidated
                    this.currentGeoTagKey = null;
                    this.inZone = false;
                }
            }
        }
    }

    /// <summary>
    /// With no ResourceManager this returns true. With one, total level energy below 0.01 means no
    /// power.
    /// </summary>
    public virtual bool HasPower() {
        if (this.resourceManager) {
            this.levelResource = this.resourceManager.GetCurrentLevelResource();
            // if no power, do not play
            if (this.levelResource.GetTotalEnergy() < 0.01f) return false;
        }
        return true;
    }

    /// <summary>
    /// Every prerequisite key has to have a value and power must be present; the loop checks all
    /// keys without stopping early.
    /// </summary>
    public virtual bool _hasAllPrerequisites() {
        bool hasPrerequisites = true;
        if (this.PrerequisitePlayerDataKeys != null && this.PrerequisitePlayerDataKeys.Length > 0) {
            for (int i = 0; i < this.PrerequisitePlayerDataKeys.Length; i++) {
                if (!this.gameDataManager.HasPlayerDataValue(this.PrerequisitePlayerDataKeys[i])) {
                    hasPrerequisites = false;
                }
            }
        }
        if (!this.HasPower()) hasPrerequisites = false;
        return hasPrerequisites;
    }

    private UnityEngine.SphereCollider sphereCollider;
    private UnityEngine.Collider gizmosCollider;
    /// <summary>
    /// Draws at 40% opacity. A SphereCollider gets a wire sphere scaled by the x scale only.
    /// Without one, any other collider gets a wire box of its world bounds.
    /// </summary>
    public virtual void OnDrawGizmos() {
        UnityEngine.Gizmos.color = UnityEngine.Color.blue;
        float transparency = 0.4f;
        UnityEngine.Color color = UnityEngine.Gizmos.color;
        color.a = transparency;
        UnityEngine.Gizmos.color = color;
        if (!this.sphereCollider) this.sphereCollider = transform.GetComponent(typeof(UnityEngine.SphereCollider)) as UnityEngine.SphereCollider;
        if (!this.sphereCollider) this.gizmosCollider = transform.GetComponent(typeof(UnityEngine.Collider)) as UnityEngine.Collider;
        if (this.sphereCollider) UnityEngine.Gizmos.DrawWireSphere(transform.position, sphereCollider.radius * transform.localScale.x);
        if (this.gizmosCollider) UnityEngine.Gizmos.DrawWireCube(transform.position, new UnityEngine.Vector3(this.gizmosCollider.bounds.extents.x * 2, this.gizmosCollider.bounds.extents.y * 2, this.gizmosCollider.bounds.extents.z * 2));
        UnityEngine.Gizmos.DrawIcon(transform.position, "NarrativeGeoTagTrigger.png", true);
    }
}
