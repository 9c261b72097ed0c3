/*
 * Routes the AudioSources found in loaded scenes through the groups of one audio mixer, and keeps
 * them in five layer lists: default, player, helmet, narration and ambient. Whole layers can then
 * be filtered, muted, re-pitched and restored together. Awake looks up the mixer groups and
 * silences the game groups; Initialize scans the scene, registers sources and starts a fade-in,
 * and OnSceneLoaded calls it again whenever initialized is still false. AddToLayer records each
 * source's volume and pitch in a defaults table that the restore methods read back. Coroutines
 * fade the mixer's exposed volumes in decibels and share the isDucking and handlingGameVolume
 * flags, so a duck can cut the start-up fade short.
 */
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

/// <summary>
/// Static code reaches this through GetInstance. The layer lists and the defaults table belong to
/// each instance, while the WaitUntilPlayed stop flag and the cached instance are static.
/// </summary>
[System.Serializable]
public class AudioManager : MonoBehaviour {
    private Transform _transform;
    /// <summary>
    /// When false, Initialize does nothing: no scene scan happens, and the game groups stay at the
    /// -80 dB set in Awake unless another fade raises them.
    /// </summary>
    public bool DoLoadAudioClips = true;
    public float HelmetTransitionDuration = 0.25f;
    public float NarrationTransitionDuration = 1.25f;
    /// <summary>
    /// Mixer groups resolved by name in Awake. The routing methods only swap a source's
    /// outputAudioMixerGroup among these, while the fades act on the mixer's exposed volume
    /// parameters.
    /// </summary>
    private AudioMixerGroup masterMixerGroup;
    private AudioMixerGroup gameMasterMixerGroup;
    private AudioMixerGroup unfilteredMixerGroup;
    private AudioMixerGroup filteredMixerGroup;
    private AudioMixerGroup helmetFilteredMixerGroup;
    /// <summary>
    /// Ducked sources play through this group while Duck runs. No fade in this class writes its
    /// level, so the source stays audible as the other groups drop.
    /// </summary>
    private AudioMixerGroup unprocessedMixerGroup;
    /// <summary>
    /// Layer lists. AddToLayer only checks the target list, so MoveToLowPassFilterLayer and
    /// AssignMasterMixerGroup take a source out of all five first to keep it in one.
    /// </summary>
    private List<AudioSource> defaultAudioSources = new List<AudioSource>();
    private List<AudioSource> playerAudioSources = new List<AudioSource>();
    private List<AudioSource> helmetAudioSources = new List<AudioSource>();
    private List<AudioSource> narrationAudioSources = new List<AudioSource>();
    private List<AudioSource> ambientAudioSources = new List<AudioSource>();
    /// <summary>
    /// Volume and pitch captured by UpdateAudioSourceDefaults just before a layer-wide change.
    /// RestoreVolume and RestorePitch read them back, and they need an entry for every listed
    /// source.
    /// </summary>
    private Dictionary<AudioSource, AudioSourceDefault> audioSourceDefaults = new Dictionary<AudioSource, AudioSourceDefault>();
    [System.NonSerialized]
    private static bool stopWaitingUntilPlayed = false;
    private bool initialized = false;
    /// <summary>
    /// True while Duck runs; HandleGameVolume polls it to abandon its fade.
    /// </summary>
    private bool isDucking;
    /// <summary>
    /// Guards HandleGameVolume so that only one ramp runs at a time.
    /// </summary>
    private bool handlingGameVolume;
    /// <summary>
    /// Cleared when a HandleGameVolume call begins and set when it ends; IsVolumeFaded reports it.
    /// </summary>
    private bool volumeFaded;
    /// <summary>
    /// Shared "no exclusions" list passed by Filter, HelmetFilter and Unfilter. It must stay empty,
    /// because every one of those calls would skip any entry added to it.
    /// </summary>
    private List<AudioSource> empty = new List<AudioSource>();
    private AudioMixer cyririxAudioMixer;

    [System.NonSerialized]
    private static AudioManager _instance;
    /// <summary>
    /// Set by SetPitch and cleared by RestorePitch, whatever the layer.
    /// </summary>
    private bool didSetPitch;

    public virtual void Awake() {
        _transform = transform;

        // Resources.Load returns null if the asset is absent or is not an AudioMixer, and the next
        // line would then throw.
        cyririxAudioMixer = Resources.Load("CyririxAudioMixer") as AudioMixer;
        // Indexing [0] throws when a group name is missing from the mixer, so the asset must
        // contain all six groups.
        masterMixerGroup = cyririxAudioMixer.FindMatchingGroups("Master")[0];
        gameMasterMixerGroup = cyririxAudioMixer.FindMatchingGroups("GameMaster")[0];
        unfilteredMixerGroup = cyririxAudioMixer.FindMatchingGroups("Unfiltered")[0];
        filteredMixerGroup = cyririxAudioMixer.FindMatchingGroups("Filtered")[0];
        helmetFilteredMixerGroup = cyririxAudioMixer.FindMatchingGroups("HelmetFiltered")[0];
        unprocessedMixerGroup = cyririxAudioMixer.FindMatchingGroups("Unprocessed")[0];

        // Master is set to 0 dB and the four game groups to -80 dB, the mixer's silent floor.
        // Nothing is heard until HandleGameVolume or FadeInMasterVolume raises them.
        cyririxAudioMixer.SetFloat("MasterVolume", 0f);
        cyririxAudioMixer.SetFloat("GameMasterVolume", -80);
        cyririxAudioMixer.SetFloat("UnfilteredVolume", -80);
        cyririxAudioMixer.SetFloat("FilteredVolume", -80);
        cyririxAudioMixer.SetFloat("HelmetFilteredVolume", -80);

        if( !initialized )
            Initialize();

        // Subscribed after the first Initialize, so later scene loads can run it again.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public virtual void OnDestroy() {
        // Clearing the cache makes the next GetInstance look the manager up again.
        _instance = null;
    }

    public static void StopWaitingUntilPlayed() {
        stopWaitingUntilPlayed = true;
    }

    /// <summary>
    /// Waits at most clip.length seconds of scaled frame time, ending early when the source stops
    /// or a stop is requested; a 3 s clip at 60 fps waits about 180 frames. A null source or clip
    /// waits one frame and a source that is not playing waits two.
    /// </summary>
    public static IEnumerator WaitUntilPlayed(AudioSource audioSource) {
        if( audioSource && audioSource.clip ) {
            if( audioSource.isPlaying ) {
                float dur = audioSource.clip.length;
                float counter = 0;
                while( counter < dur && !stopWaitingUntilPlayed ) {
                    if (!audioSource.isPlaying) {
                        break;
                    }

                    counter += Time.deltaTime;
                    yield return null;
                }
            } else {
                yield return null;
            }

        }

        yield return null;

        // Clearing the flag here means one StopWaitingUntilPlayed ends only the waits that see it
        // before the first of them reaches this line; later waits run normally.
        stopWaitingUntilPlayed = false;
    }

    /// <summary>
    /// Fades the source's own volume linearly to zero over duration seconds of Time.time, and
    /// leaves the source playing at zero. Mathf.Lerp clamps amount to 1, so the last frame writes
    /// exactly 0 even when timeDiff overshoots. A duration of zero or less skips the loop and
    /// leaves the volume unchanged.
    /// </summary>
    public static IEnumerator WaitUntilFadedOut(AudioSource audioSource, float duration) {
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        float start = audioSource.volume;
        float end = 0;

        while( timeDiff < duration ) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;

            audioSource.volume = Mathf.Lerp( start, end, amount );
            yield return null;
        }
    }

    public virtual string GetDebugID() {
        // Combines time, active scene name and this object's instance id, to tell managers apart
        // in logs.
        return Time.time + ": " + SceneManager.GetActiveScene().name + "/" + _transform.gameObject.GetInstanceID();
    }

    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
        // These three scene names unsubscribe the handler, so no later load runs Initialize
        // through it. Introduction stays subscribed but is skipped by the next check.
        if( loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame" ) {
            // Scene Loaded too early can overwrite audio script values in Initialize()
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        // don't initialize AudioManager for scenes
        if( loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame" ) {
            // Initialize starts a new fade only while initialized is false. Otherwise volumeFaded
            // stays false until something else runs HandleGameVolume.
            volumeFaded = false;
            if( !IsInitialized() )
                Initialize();
        }
    }

    /// <summary>
    /// Uses the same linear ramp as WaitUntilFadedOut but ends at targetVolume. Example: start 1,
    /// target 0.5, duration 2; after 0.5 s amount is 0.25 and the volume is 0.875. A zero duration
    /// leaves the volume unchanged.
    /// </summary>
    public virtual IEnumerator AdjustVolume(AudioSource audioSource, float targetVolume, float duration) {
        float startVolume = audioSource.volume;

        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        float start = audioSource.volume;
        float end = targetVolume;
        while (timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;

            audioSource.volume = Mathf.Lerp( start, end, amount );
            yield return null;
        }
    }

    public virtual IEnumerator Duck(AudioSource audioSource, float duration) {
        // A -12 dB duck. Yielding on the nested coroutine makes a caller that yields on this one
        // wait for the whole duck.
        yield return StartCoroutine(Duck(audioSource, duration, -12f));
    }

    public virtual IEnumerator SoftDuck(AudioSource audioSource, float duration) {
        // The same duck, but only to -6 dB.
        yield return StartCoroutine(Duck(audioSource, duration, -6f));
    }

    /// <summary>
    /// Dips the Unfiltered, Filtered and HelmetFiltered volumes to targetVolume dB while the given
    /// source plays through Unprocessed, then gives the source back its group. The phases take 20%,
    /// 80% and 20% of duration, so the duck lasts 1.2 × duration: duration 2 gives 0.4 s down, 1.6
    /// s hold and 0.4 s up, 2.4 s in all.
    /// </summary>
    public virtual IEnumerator Duck(AudioSource audioSource, float duration, float targetVolume) {
        isDucking = true;
        // Saved so the source gets its group back at the end. If the coroutine is stopped early,
        // the source stays on Unprocessed and isDucking stays true.
        AudioMixerGroup srcOutputMixerGroup = audioSource.outputAudioMixerGroup;
        audioSource.outputAudioMixerGroup = unprocessedMixerGroup;

        float unfilteredVolume;
        float filteredVolume;
        float helmetFilteredVolume;

        cyririxAudioMixer.GetFloat("UnfilteredVolume", out unfilteredVolume);
        cyririxAudioMixer.GetFloat("FilteredVolume", out filteredVolume);
        cyririxAudioMixer.GetFloat("HelmetFilteredVolume", out helmetFilteredVolume);

        float _duration = duration * .2f;

        // BEGIN QUICK FADE OUT
        // duck audiosource by target volume amount
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        // The ramp starts from 0 dB and comes back to 0 dB, whatever level the groups had before.
        // With targetVolume -12, halfway through the 0.4 s phase each group is at -6 dB.
        float startUnfilterd = 0;
        float startFiltered = 0;
        float startHelmetFiltered = 0;
        float endUnfiltered = targetVolume;
        float endFiltered = targetVolume;
        float endHelmetFiltered = targetVolume;

        while (timeDiff < _duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / _duration;
            cyririxAudioMixer.SetFloat("UnfilteredVolume", Mathf.Lerp(startUnfilterd, endUnfiltered, amount));
            cyririxAudioMixer.SetFloat("FilteredVolume", Mathf.Lerp(startFiltered, endFiltered, amount));
            cyririxAudioMixer.SetFloat("HelmetFilteredVolume", Mathf.Lerp(startHelmetFiltered, endHelmetFiltered, amount));
            // Reassigned every frame so the source stays on Unprocessed even if a routing method
            // such as Filter or Unfilter moves it during the duck.
            audioSource.outputAudioMixerGroup = unprocessedMixerGroup;
            yield return null;
        }

        // END QUICK FADE OUT
        // BEGIN FREEZE
        float total = duration *.8f;
        float counter = 0;
        // The hold counts scaled deltaTime while the fades use Time.time; both stall while
        // Time.timeScale is 0.
        while (counter < total) {
            audioSource.outputAudioMixerGroup = unprocessedMixerGroup;
            counter += Time.deltaTime;
            yield return null;
        }

        _duration = duration * .2f;

        // END FREEZ
        // BEGIN FADE IN
        // duck audiosource by target volume amount
        startTime = Time.time;
        timeDiff = Time.time - startTime;
        amount = 0;

        while (timeDiff < _duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / _duration;
            // Lerping from end back to start reverses the dip, and the clamp leaves each group at
            // exactly 0 dB on the last frame.
            cyririxAudioMixer.SetFloat("UnfilteredVolume", Mathf.Lerp(endUnfiltered, startUnfilterd, amount));
            cyririxAudioMixer.SetFloat("FilteredVolume", Mathf.Lerp(endFiltered, startFiltered, amount));
            cyririxAudioMixer.SetFloat("HelmetFilteredVolume", Mathf.Lerp(endHelmetFiltered, startHelmetFiltered, amount));
            audioSource.outputAudioMixerGroup = unprocessedMixerGroup;
            yield return null;
        }
        // END FADE IN

        audioSource.outputAudioMixerGroup = srcOutputMixerGroup;
        // Clearing this lets a later HandleGameVolume run to the end again.
        isDucking = false;
    }

    /// <summary>
    /// After waitTime seconds, ramps GameMaster and the three filter groups together from -80 dB to
    /// 0 dB over duration seconds. With duration 2.5, at 1 s amount is 0.4 and the groups sit at
    /// -48 dB.
    /// </summary>
    public virtual IEnumerator HandleGameVolume(float targetVolume, float duration, float waitTime) {
        volumeFaded = false;
        yield return new WaitForSeconds(waitTime);
        // A call that arrives while another ramp is running skips its own fade, but still marks
        // volumeFaded once its wait ends.
        if( !handlingGameVolume ) {
            handlingGameVolume = true;

            float startTime = Time.time;
            float timeDiff = Time.time - startTime;
            float amount = 0f;
            float start = -80f;
            float end = 0;
            while (timeDiff < duration) {
                timeDiff = Time.time - startTime;
                amount = timeDiff / duration;
                float v = Mathf.Lerp(start, end, amount);
                cyririxAudioMixer.SetFloat("GameMasterVolume", v);
                cyririxAudioMixer.SetFloat("UnfilteredVolume", v);
                cyririxAudioMixer.SetFloat("FilteredVolume", v);
                cyririxAudioMixer.SetFloat("HelmetFilteredVolume", v);

                // The fade is abandoned when a duck starts. GameMaster is set to its final level
                // here, and the duck's own fade back to 0 dB sets the other groups.
                if (isDucking) {
                    cyririxAudioMixer.SetFloat("GameMasterVolume", end);
                    break;
                }

                yield return null;
            }

            // Not reached if the coroutine is stopped mid-ramp; handlingGameVolume then stays true
            // and every later call skips its fade.
            handlingGameVolume = false;
        }
        // Set after a full fade, a skipped fade and an abandoned fade alike. IsVolumeFaded
        // therefore reports that this coroutine ended, not that the groups reached 0 dB.
        volumeFaded = true;
    }

    /// <summary>
    /// Has no guard and no duck check, and overwrites all four volumes every frame from -80 dB up.
    /// Run beside Duck or HandleGameVolume, the writes of whichever coroutine runs last in a frame
    /// win.
    /// </summary>
    public virtual IEnumerator FadeInMasterVolume(float duration) {
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        float start = -80f;
        float end = 0;
        while (timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            float val = Mathf.Lerp(start, end, amount); 
            cyririxAudioMixer.SetFloat("GameMasterVolume", val);
            cyririxAudioMixer.SetFloat("UnfilteredVolume", val);
            cyririxAudioMixer.SetFloat("FilteredVolume", val);
            cyririxAudioMixer.SetFloat("HelmetFilteredVolume", val);

            yield return null;
        }
    }

    /// <summary>
    /// Starts from the current GameMaster level, or 0 dB if the parameter can't be read, and writes
    /// that value to all four groups, so a group at another level jumps to it on the first frame.
    /// With GameMaster at -20 dB and duration 1, after 0.5 s all four sit at -50 dB.
    /// </summary>
    public virtual IEnumerator FadeOutMasterVolume(float duration) {
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        float outfl;
        float start;
        if (cyririxAudioMixer.GetFloat("GameMasterVolume", out outfl))
            start = outfl;
        else
            start = 0;
        float end = -80f;
        while (timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;

            float val = Mathf.Lerp(start, end, amount);
            cyririxAudioMixer.SetFloat("GameMasterVolume", val);
            cyririxAudioMixer.SetFloat("UnfilteredVolume", val);
            cyririxAudioMixer.SetFloat("FilteredVolume", val);
            cyririxAudioMixer.SetFloat("HelmetFilteredVolume", val);

            yield return null;
        }
    }

    /// <summary>
    /// Lets Initialize run again on the next scene load or AddAudioSource. Player, helmet and
    /// narration lists survive, so the next scan leaves those sources on their layers.
    /// </summary>
    public virtual void Reset() {
        initialized = false;

        // Defaults must be removed before the Clear, since afterwards the list no longer says
        // which entries to drop. Ambient sources are unlisted but keep their entries.
        foreach( AudioSource a in defaultAudioSources ) {
            audioSourceDefaults.Remove( a );
        }

        defaultAudioSources.Clear();
        ambientAudioSources.Clear();
    }

    public virtual bool IsInitialized() {
        return initialized;
    }

    public virtual void Initialize() {
        // Runs once until Reset. In a scene named DemoMovie, or with DoLoadAudioClips off,
        // initialized stays false, so the next scene load tries again.
        if( !initialized && DoLoadAudioClips ) {
            if( SceneManager.GetActiveScene().name != "DemoMovie" ) {
                FindExistingAudioSources();
                // Fades the game groups up from the -80 dB set in Awake over 2.5 s, with no delay.
                StartCoroutine(HandleGameVolume(0, 2.5f, 0));
                initialized = true;
            }
        }
    }

    public virtual bool IsVolumeFaded() {
        return volumeFaded;
    }

    /// <summary>
    /// The getters return the live lists, so a caller that adds or removes entries changes what the
    /// layer methods act on.
    /// </summary>
    public virtual List<AudioSource> GetAmbientAudioSources() {
        return ambientAudioSources;
    }

    public virtual List<AudioSource> GetDefaultAudioSources() {
        return defaultAudioSources;
    }

    public virtual List<AudioSource> GetHelmetAudioSources() {
        return helmetAudioSources;
    }

    public virtual List<AudioSource> GetPlayerAudioSources() {
        return playerAudioSources;
    }

    public virtual List<AudioSource> GetNarrationAudioSources() {
        return narrationAudioSources;
    }

    /// <summary>
    /// Collects the AudioSources beneath every Transform found, inactive children included. Sources
    /// already in the player, helmet or narration lists keep their layer and only get fresh
    /// defaults; every other source goes through RegisterAudioSource.
    /// </summary>
    public virtual void FindExistingAudioSources() {
        // FindObjectsOfType returns only active objects; inactive sources are reached only through
        // an active ancestor.
        Transform[]  allObjects = FindObjectsOfType(typeof(Transform)) as Transform[];

        List<AudioSource> audSourcesFound = new List<AudioSource>();
        foreach(Transform tra in allObjects) {
            // The tag only skips the scan rooted at that transform; an untagged ancestor's scan
            // still reaches the sources beneath it.
            if( !tra.CompareTag("IgnoreAudioManager") ) {
                AudioSource[] sources = tra.GetComponentsInChildren<AudioSource>( true );
                if( sources != null && sources.Length > 0 ) {
                    // Exclude duplicates with different scales
                    for( int i = 0; i < sources.Length; i++ ) {
                        AudioSource aud = sources[i];
                        // A source is reached once from its own transform and again from each
                        // ancestor, so this check visits it only once.
                        if( !audSourcesFound.Contains(aud) ) {
                            audSourcesFound.Add( aud );

                            UpdateAudioSourceDefaults( aud );

                            if( !playerAudioSources.Contains( aud ) &&
                                    !helmetAudioSources.Contains( aud ) &&
                                    !narrationAudioSources.Contains( aud ) )
                                RegisterAudioSource( aud );
                        }
                    }
                }
            }
        }

        audSourcesFound.Clear();
    }

    // Needed for StaticLoop
    public static AudioManager GetInstance() {
        // Unity's bool test treats a destroyed instance as missing, so the cache is fetched again
        // after its object is destroyed. If no object carries the GameDataManager tag, FindWithTag
        // returns null and GetComponent throws.
        if( !_instance )
            _instance = (AudioManager) GameObject.FindWithTag("GameDataManager").GetComponent(typeof(AudioManager));

        return _instance;
    }

    public virtual void UnfilterAudioSource(AudioSource audioSource) {
        // Routes one source to Unfiltered; sources created through AddAudioSource start on
        // Filtered.
        audioSource.outputAudioMixerGroup = unfilteredMixerGroup;
    }

    public virtual void FilterAudioSource(AudioSource audioSource) {
        audioSource.outputAudioMixerGroup = filteredMixerGroup;
    }

    /// <summary>
    /// Call this regularly if you will be adjusting the cutoff of any sounds
    /// being passed through the helmet filter
    /// </summary>
    public virtual AudioMixerGroup SetHelmetFilteredMixerGroupCutoff(float cutoff) {
        // Writes the exposed HelmetFilteredCutoff parameter, which acts on every source routed to
        // HelmetFiltered at once.
        cyririxAudioMixer.SetFloat("HelmetFilteredCutoff", cutoff);
        return null;
    }

    public virtual void HelmetFilterAudioSource(AudioSource audioSource) {
        audioSource.outputAudioMixerGroup = helmetFilteredMixerGroup;
    }

    /// <summary>
    /// Master-routed sources leave the layers. They are taken out of every list, and
    /// RegisterAudioSource returns early for them, so a later scan won't pull them back. Their
    /// defaults entry stays.
    /// </summary>
    public virtual void AssignMasterMixerGroup(AudioSource audioSource) {
        audioSource.outputAudioMixerGroup = masterMixerGroup;
        if (defaultAudioSources.Contains(audioSource))
            defaultAudioSources.Remove(audioSource);
        if (playerAudioSources.Contains(audioSource))
            playerAudioSources.Remove(audioSource);
        if (helmetAudioSources.Contains(audioSource))
            helmetAudioSources.Remove(audioSource);
        if (narrationAudioSources.Contains(audioSource))
            narrationAudioSources.Remove(audioSource);
        if (ambientAudioSources.Contains(audioSource))
            ambientAudioSources.Remove(audioSource);
    }

    /// <summary>
    /// Overwrites any earlier snapshot. A second change before a restore therefore loses the first
    /// value: at volume 0.8, SetVolume(0.3) stores 0.8, a second SetVolume(0) stores 0.3, and
    /// RestoreVolume then gives 0.3.
    /// </summary>
    public virtual void UpdateAudioSourceDefaults(AudioSource aud) {
        if( !audioSourceDefaults.ContainsKey( aud ) ) {
            AudioSourceDefault audSrcDef = new AudioSourceDefault();

            audSrcDef.volume = aud.volume;
            audSrcDef.pitch = aud.pitch;

            audioSourceDefaults.Add( aud, audSrcDef );
        } else {
            AudioSourceDefault audSrcDef = audioSourceDefaults[aud];

            audSrcDef.volume = aud.volume;
            audSrcDef.pitch = aud.pitch;

            // Writing the entry back keeps the update whether AudioSourceDefault is a struct or a
            // class.
            audioSourceDefaults[aud] = audSrcDef;
        }
    }

    /// <summary>
    /// Transform.Find with this name looks for a direct child named AudioManager_, then the layer
    /// name, then desc. Appending a null desc adds nothing, so null and empty give the same name.
    /// </summary>
    bool HasAudioSource(GameObject gameObject, LowPassFilterLayer layer, string desc) {
        StringBuilder sb = new StringBuilder();
        sb.Append( "AudioManager_" );
        sb.Append( layer.ToString() );
        sb.Append( desc );

        return gameObject.transform.Find( sb.ToString() ) != null;
    }

    /// <summary>
    /// Works like the three-argument overload, then hands the source to the cullee. Without a
    /// cullee the source is still made and returned; only a log line notes it.
    /// </summary>
    public virtual AudioSource AddAudioSource(GameObject gameObject, LowPassFilterLayer layer, String desc, Cullee cullee) {
        AudioSource aud = AddAudioSource( gameObject, layer, desc );

        if( cullee )
            cullee.AddAudioSource( aud );
        else
            Debug.Log("AudioManager: <color=red>No Cullee found for " + gameObject.name + " to add AudioSource</color>");
        
        return aud;
    }
    /// <summary>
    /// Reuses the child that HasAudioSource finds, or creates one under gameObject. In both cases
    /// it resets routing to Filtered, full 3D blend, low doppler and playOnAwake off, then adds the
    /// source to layer. Repeating a call with the same layer and desc returns the same AudioSource.
    /// </summary>
    public virtual AudioSource AddAudioSource(GameObject gameObject, LowPassFilterLayer layer, String desc) {
        // Initializing first runs the scene scan before the new child exists.
        if( !initialized )
            Initialize();

        if( !gameObject )
            throw new UnityException("Unable to attach AudioSource to empty gameObject");

        AudioSource aud = null;

        if( HasAudioSource( gameObject, layer, desc ) ) {
            StringBuilder sb = new StringBuilder();
            sb.Append( "AudioManager_" );
            sb.Append( layer.ToString() );
            sb.Append( desc );
            aud = (AudioSource) gameObject.transform.Find( sb.ToString() ).GetComponent( typeof(AudioSource) );
        } else {
            StringBuilder sb = StringUtility.GetStringBuilder("AudioManager_", layer.ToString() );
            if (!String.IsNullOrEmpty(desc))
                sb.Append(desc);

            string audioSourceName = sb.ToString();
            GameObject go = new GameObject( audioSourceName );

            Transform goTransform = gameObject.transform;
            Transform t = go.transform;
            // Set before parenting, so the child sits at the parent's origin with zero local
            // offset and then follows the parent.
            t.position = goTransform.position; // THIS WILL ONLY BE USED FOR ONESHOT, moved with parent for streaming
            t.parent = goTransform;

            aud = (AudioSource) go.AddComponent( typeof(AudioSource));
        }
        
        aud.outputAudioMixerGroup = filteredMixerGroup;
        aud.spatialBlend = 1f;              // enable 3D audio
        aud.dopplerLevel = 0.1f;
        aud.playOnAwake = false;

        AddToLayer( aud, layer );

        return aud;
    }

    /// <summary>
    /// Snapshots defaults, sets priority and adds the source to one list without removing it from
    /// the others; adding it twice still leaves one entry. Unity favours lower priority numbers
    /// when voices run out: helmet 0, narration 1, player 2, ambient 4, everything else 200.
    /// </summary>
    public virtual void AddToLayer(AudioSource aud, LowPassFilterLayer layer) {
        UpdateAudioSourceDefaults( aud );

        switch( layer ) {
            case LowPassFilterLayer.Player:
                aud.priority = 2;
                if( !playerAudioSources.Contains( aud ) )
                    playerAudioSources.Add( aud );
                break;
            case LowPassFilterLayer.Helmet:
                aud.priority = 0;
                if( !helmetAudioSources.Contains( aud ) )
                    helmetAudioSources.Add( aud );
                break;
            case LowPassFilterLayer.Narration:
                aud.priority = 1;
                if( !narrationAudioSources.Contains( aud ) )
                    narrationAudioSources.Add( aud );
                break;
            case LowPassFilterLayer.Ambient:
                aud.priority = 4;
                if( !ambientAudioSources.Contains( aud ) )
                    ambientAudioSources.Add( aud );
                break;
            default:
                aud.priority = 200;
                if( !defaultAudioSources.Contains( aud ) )
                    defaultAudioSources.Add( aud );
                break;
        }
    }

    /// <summary>
    /// Unlike the scene scan, this GetComponentsInChildren call skips inactive children, and no
    /// layer lists are checked before registering.
    /// </summary>
    public virtual void RegisterTransform(Transform t) {
        AudioSource[] sources = t.GetComponentsInChildren<AudioSource>();
        if( sources != null && sources.Length > 0 ) {
            foreach( AudioSource aud in sources ) {
                RegisterAudioSource( aud );
            }
        }
    }

    /// <summary>
    /// Sources on the master group are left alone. A source already in the default list keeps its
    /// current group; any other source moves to Unfiltered and joins the default layer, even if
    /// another list holds it.
    /// </summary>
    public virtual void RegisterAudioSource(AudioSource audioSource) {
        if( audioSource && audioSource.outputAudioMixerGroup ) {
            if( audioSource.outputAudioMixerGroup == masterMixerGroup ) {
                return;
            }
        }

        // Only logs; the source is still registered.
        if (audioSource.playOnAwake) {
            DebugLogging.LogError("AudioSource is set to playOnAwake: " + audioSource.transform.name, audioSource.gameObject);
        }

        if (!defaultAudioSources.Contains(audioSource)) {
            audioSource.outputAudioMixerGroup = unfilteredMixerGroup;

            AddToLayer(audioSource, LowPassFilterLayer.Default );
        }
    }

    /// <summary>
    /// Returns the snapshotted volume, or 1 for a source never snapshotted.
    /// </summary>
    public virtual float GetSourceVolume(AudioSource audioSource) {
        if (audioSourceDefaults.ContainsKey(audioSource))
            return audioSourceDefaults[audioSource].volume;

        return 1;
    }

    /// <summary>
    /// Null or destroyed entries are skipped silently here. The array and list forms of
    /// FilterAudioSources and UnfilterAudioSources log a warning for them instead.
    /// </summary>
    public virtual void HelmetFilterAudioSources(AudioSource[] sources) {
        for(int i = 0; i < sources.Length; i++) {
            AudioSource aud = sources[i];
            if (aud)
                aud.outputAudioMixerGroup = helmetFilteredMixerGroup;
        }
    }

    public virtual void HelmetFilterAudioSources(List<AudioSource> sources) {
        for(int i = 0; i < sources.Count; i++ ) {
            AudioSource aud = sources[i];
            if( aud )
                aud.outputAudioMixerGroup = helmetFilteredMixerGroup;
        }
    }

    /// <summary>
    /// Excluded sources keep whatever group they have now.
    /// </summary>
    public virtual void HelmetFilterAudioSources(List<AudioSource> sources, List<AudioSource> exclusions) {
        for (int i = 0; i < sources.Count; i++) {
            AudioSource aud = sources[i];
            if (aud && !exclusions.Contains(aud))
                aud.outputAudioMixerGroup = helmetFilteredMixerGroup;
        }
    }

    /// <summary>
    /// Routes each live source to Filtered; the exclusions overload skips nulls without logging.
    /// </summary>
    public virtual void FilterAudioSources(AudioSource[] sources) {
        for( int i = 0; i < sources.Length; i++ ) {
            AudioSource aud = sources[i];
            if( aud )
                aud.outputAudioMixerGroup = filteredMixerGroup;
            else
                DebugLogging.LogWarning("AudioManager: unable to filter null AudioSource");
        }
    }

    public virtual void FilterAudioSources(List<AudioSource> sources) {
        for( int i = 0; i < sources.Count; i++ ) {
            AudioSource aud = sources[i];
            if( aud )
                aud.outputAudioMixerGroup = filteredMixerGroup;
            else
                DebugLogging.LogWarning("AudioManager: unable to filter null AudioSource");
        }
    }

    public virtual void FilterAudioSources(List<AudioSource> sources, List<AudioSource> exclusions) {        
        for (int i = 0; i < sources.Count; i++) {
            AudioSource aud = sources[i];
            if (aud && !exclusions.Contains(aud))
                aud.outputAudioMixerGroup = filteredMixerGroup;
        }
    }
    
    public virtual void UnfilterAudioSources(AudioSource[] sources) {
        for( int i = 0; i < sources.Length; i++ ) {
            AudioSource aud = sources[i];
            if( aud )
                aud.outputAudioMixerGroup = unfilteredMixerGroup;
            else
                DebugLogging.LogWarning("AudioManager: unable to unfilter null AudioSource");
        }
    }

    public virtual void UnfilterAudioSources(List<AudioSource> sources) {
        for( int i = 0; i < sources.Count; i++ ) {
            AudioSource aud = sources[i];
            if( aud )
                aud.outputAudioMixerGroup = unfilteredMixerGroup;
            else
                DebugLogging.LogWarning("AudioManager: unable to unfilter null AudioSource");
        }
    }

    public virtual void UnfilterAudioSources(List<AudioSource> sources, List<AudioSource> exclusions) {
        for (int i = 0; i < sources.Count; i++) {
            AudioSource aud = sources[i];
            if (aud && !exclusions.Contains(aud))
                aud.outputAudioMixerGroup = unfilteredMixerGroup;
        }
    }

    /// <summary>
    /// Layer values other than these five do nothing.
    /// </summary>
    public virtual void Filter(LowPassFilterLayer layer, List<AudioSource> exclusions) {
        if (layer == LowPassFilterLayer.Default)
            FilterAudioSources(defaultAudioSources, exclusions);
        else if (layer == LowPassFilterLayer.Player)
            FilterAudioSources(playerAudioSources, exclusions);
        else if (layer == LowPassFilterLayer.Helmet)
            FilterAudioSources(helmetAudioSources, exclusions);
        else if (layer == LowPassFilterLayer.Narration)
            FilterAudioSources(narrationAudioSources, exclusions);
        else if (layer == LowPassFilterLayer.Ambient)
            FilterAudioSources(ambientAudioSources, exclusions);
    }

    public virtual void HelmetFilter(LowPassFilterLayer layer, List<AudioSource> exclusions) {
        if (layer == LowPassFilterLayer.Default)
            HelmetFilterAudioSources(defaultAudioSources, exclusions);
        else if (layer == LowPassFilterLayer.Player)
            HelmetFilterAudioSources(playerAudioSources, exclusions);
        else if (layer == LowPassFilterLayer.Helmet)
            HelmetFilterAudioSources(helmetAudioSources, exclusions);
        else if (layer == LowPassFilterLayer.Narration)
            HelmetFilterAudioSources(narrationAudioSources, exclusions);
        else if (layer == LowPassFilterLayer.Ambient)
            HelmetFilterAudioSources(ambientAudioSources, exclusions);
    }

    public virtual void DebugLayer(LowPassFilterLayer layer) {
        List<AudioSource> temp = null;
        switch(layer) {
            case LowPassFilterLayer.Player:
                temp = playerAudioSources;
                break;
            case LowPassFilterLayer.Helmet:
                temp = helmetAudioSources;
                break;
            case LowPassFilterLayer.Narration:
                temp = narrationAudioSources;
                break;
            case LowPassFilterLayer.Ambient:
                temp = ambientAudioSources;
                break;
            default:
                temp = defaultAudioSources;
                break;
        }

        for( int i = 0; i < temp.Count; i++ ) {
            AudioSource aud = temp[i];
            if( aud ) {
                // do nothing
            }
        }
    }

    /// <summary>
    /// Passes the shared empty list, so every source of the layer is routed.
    /// </summary>
    public virtual void Filter(LowPassFilterLayer layer) {
        Filter( layer, empty );
    }

    public virtual void HelmetFilter(LowPassFilterLayer layer) {
        HelmetFilter( layer, empty );
    }

    /// <summary>
    /// Separate ifs act like else-if here, since a layer matches only one branch.
    /// </summary>
    public virtual void Unfilter(LowPassFilterLayer layer, List<AudioSource> exclusions) {
        if (layer == LowPassFilterLayer.Default)
            UnfilterAudioSources(defaultAudioSources, exclusions);
        if (layer == LowPassFilterLayer.Player)
            UnfilterAudioSources(playerAudioSources, exclusions);
        if (layer == LowPassFilterLayer.Helmet)
            UnfilterAudioSources(helmetAudioSources, exclusions);
        if (layer == LowPassFilterLayer.Narration)
            UnfilterAudioSources(narrationAudioSources, exclusions);
        if (layer == LowPassFilterLayer.Ambient)
            UnfilterAudioSources(ambientAudioSources, exclusions);
    }

    public virtual void Unfilter(LowPassFilterLayer layer) {
        Unfilter( layer, empty );
    }

    /// <summary>
    /// Snapshots each live source, then gives all of them the same raw volume. A vol close to 0
    /// also mutes them; a later nonzero vol does not unmute, and only RestoreVolume does. Sources
    /// at 1 and 0.6 become 0.5 with SetVolume(Ambient, 0.5), and 1 and 0.6 are stored.
    /// </summary>
    public virtual void SetVolume(LowPassFilterLayer layer, float vol) {
        List<AudioSource> temp = null;
        if( layer == LowPassFilterLayer.Default )
            temp = defaultAudioSources;
        if( layer == LowPassFilterLayer.Player )
            temp = playerAudioSources;
        if( layer == LowPassFilterLayer.Helmet )
            temp = helmetAudioSources;
        if( layer == LowPassFilterLayer.Narration )
            temp = narrationAudioSources;
        if( layer == LowPassFilterLayer.Ambient )
            temp = ambientAudioSources;

        for( int i = 0; i < temp.Count; i++ ) {
            AudioSource aud = temp[i];
            if( aud ) {
                UpdateAudioSourceDefaults( aud );
                aud.volume = vol;
                if( Mathf.Approximately( vol, 0f ) ) {
                    aud.mute = true;
                }
            }
        }
    }

    /// <summary>
    /// Checks the lists in default, player, helmet, narration, ambient order and returns the first
    /// match. A source in no list gets default(LowPassFilterLayer), the enum's zero value, which
    /// looks the same as a real match on that value.
    /// </summary>
    public virtual LowPassFilterLayer FindLowPassFilterLayer(AudioSource audioSource) {
        LowPassFilterLayer layer = default(LowPassFilterLayer);
        if (defaultAudioSources.Contains(audioSource))
            layer = LowPassFilterLayer.Default;
        else if (playerAudioSources.Contains(audioSource))
            layer = LowPassFilterLayer.Player;
        else if (helmetAudioSources.Contains(audioSource))
            layer = LowPassFilterLayer.Helmet;
        else if (narrationAudioSources.Contains(audioSource))
            layer = LowPassFilterLayer.Narration;
        else if (ambientAudioSources.Contains(audioSource))
            layer = LowPassFilterLayer.Ambient;
        return layer;
    }

    /// <summary>
    /// Takes every source the cullee reports out of all five lists before adding any to destLayer,
    /// so each ends up in exactly one list. AddToLayer snapshots again but leaves each source's
    /// mixer group as it is.
    /// </summary>
    public virtual void MoveToLowPassFilterLayer(Cullee c, LowPassFilterLayer destLayer) {
        if( c.HasAudioSources() ) {
            List<AudioSource> audSources = new List<AudioSource>();
            foreach( AudioSource aud in c.GetAudioSources() ) {
                if( defaultAudioSources.Contains( aud ) ) {
                    defaultAudioSources.Remove( aud );
                }

                if( playerAudioSources.Contains( aud ) ) {
                    playerAudioSources.Remove( aud );
                }
    
                if( helmetAudioSources.Contains( aud ) ) {
                    helmetAudioSources.Remove( aud );
                }
    
                if( narrationAudioSources.Contains( aud ) ) {
                    narrationAudioSources.Remove( aud );
                }
    
                if( ambientAudioSources.Contains( aud ) ) {
                    ambientAudioSources.Remove( aud );
                }

                audSources.Add( aud );
            }

            foreach( AudioSource aud in audSources ) {
                AddToLayer( aud, destLayer );
            }

            Debug.Log("AudioManager: <color=yellow>moved " + audSources.Count + " audio sources</color> to layer " + destLayer +
                    " for " + c.GetTransform().name );
        } else
            Debug.Log("AudioManager: <color=red>no audio sources were found</color> to move to layer " + destLayer + " for " + c.GetTransform().name );
    }

    /// <summary>
    /// Unmutes each live source and puts back its snapshotted volume. The dictionary indexer throws
    /// for a listed source with no entry; AddToLayer takes one for every source it lists.
    /// </summary>
    public virtual void RestoreVolume(LowPassFilterLayer layer) {
        List<AudioSource> temp = null;
        if (layer == LowPassFilterLayer.Default)
            temp = defaultAudioSources;
        if (layer == LowPassFilterLayer.Player)
            temp = playerAudioSources;
        if (layer == LowPassFilterLayer.Helmet)
            temp = helmetAudioSources;
        if (layer == LowPassFilterLayer.Narration)
            temp = narrationAudioSources;
        if (layer == LowPassFilterLayer.Ambient)
            temp = ambientAudioSources;

        for (int i = 0; i < temp.Count; i++) {
            AudioSource aud = temp[i];
            if (aud) {
                aud.mute = false;
                aud.volume = audioSourceDefaults[aud].volume;
            } else
                Debug.LogWarning("AudioManager: audio source was destroyed");
        }
    }

    /// <summary>
    /// True from any SetPitch until any RestorePitch; it does not record which layer changed.
    /// </summary>
    public virtual bool DidSetPitch() {
        return didSetPitch;
    }

    /// <summary>
    /// Snapshots then overwrites, as SetVolume does. The snapshot also overwrites the stored
    /// volume, so a volume lowered from 0.8 to 0.3 and then re-pitched comes back as 0.3 from
    /// RestoreVolume.
    /// </summary>
    public virtual void SetPitch(LowPassFilterLayer layer, float pitch) {
        List<AudioSource> temp = null;
        if( layer == LowPassFilterLayer.Default )
            temp = defaultAudioSources;
        if( layer == LowPassFilterLayer.Player )
            temp = playerAudioSources;
        if( layer == LowPassFilterLayer.Helmet )
            temp = helmetAudioSources;
        if( layer == LowPassFilterLayer.Narration )
            temp = narrationAudioSources;
        if( layer == LowPassFilterLayer.Ambient )
            temp = ambientAudioSources;

        for (int i = 0; i < temp.Count; i++) {
            AudioSource aud = temp[i];
            if (aud) {
                UpdateAudioSourceDefaults( aud );
                aud.pitch = pitch;
            }
        }

        didSetPitch = true;
    }

    /// <summary>
    /// Puts back the stored pitch of each live source; destroyed entries are skipped without the
    /// warning RestoreVolume logs.
    /// </summary>
    public virtual void RestorePitch(LowPassFilterLayer layer) {
        List<AudioSource> temp = null;
        if (layer == LowPassFilterLayer.Default)
            temp = defaultAudioSources;
        if (layer == LowPassFilterLayer.Player)
            temp = playerAudioSources;
        if (layer == LowPassFilterLayer.Helmet)
            temp = helmetAudioSources;
        if (layer == LowPassFilterLayer.Narration)
            temp = narrationAudioSources;
        if( layer == LowPassFilterLayer.Ambient )
            temp = ambientAudioSources;

        for (int i = 0; i < temp.Count; i++) {
            AudioSource aud = temp[i];
            if (aud)
                aud.pitch = audioSourceDefaults[aud].pitch;
        }

        didSetPitch = false;
    }
}
