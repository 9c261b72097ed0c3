/*
 * Plays speech clips through a positional audio source on this object and turns its volume down
 * while more important audio is heard. Awake finds the player's helmet and talk components,
 * creates the audio source, and fills a static list of interactive robots that every speaker
 * shares. Each scene load refreshes that list. While a clip plays, Update asks the importance
 * check each frame, and that check reuses its last robot scan until the next timed rescan.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;

[System.Serializable]
public class SpeakerUnit : MonoBehaviour
{
    AudioSource speakerAudio;
    Transform _transform;
    Transform player;
    /// <summary>
    /// PlayNext restores this minimum distance after Play has set a distance for a single clip.
    /// </summary>
    float defaultMinDistance = 1.75f;
    PlayerHelmet playerHelmet;

    /// <summary>
    /// Static, so every speaker reads the same array. Each Awake and each qualifying scene load
    /// replaces it for all of them.
    /// </summary>
    [System.NonSerialized]public static InteractiveRobot[] InteractiveRobots;
    PlayerTalk playerTalk;
    /// <summary>
    /// Seconds since the last robot scan. A scan runs once this exceeds interactiveRobotCountMax,
    /// which starts at 0.87 and is drawn again from 0.8 to 0.9 at each scan.
    /// </summary>
    float interactiveRobotCount;
    float interactiveRobotCountMax = 0.87f;
    bool interactiveRobotTalking;

    public virtual void Awake()
    {
        _transform = transform;

        // playerTalk and playerHelmet are set only when an object tagged Player exists at Awake.
        if (GameObject.FindGameObjectWithTag("Player"))
        {
            player = GameObject.FindGameObjectWithTag("Player").transform;
            PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
            playerTalk = playerManager.GetPlayerTalk();
            playerHelmet = playerManager.GetPlayerHelmet();
        }

        AudioManager audioManager = AudioManager.GetInstance();
        speakerAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_speakeraudio");
        speakerAudio.minDistance = defaultMinDistance;
        speakerAudio.priority = 3;
        speakerAudio.spatialBlend = 0.9f;
        InteractiveRobots = FindObjectsOfType(typeof(InteractiveRobot)) as InteractiveRobot[];

        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public virtual void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public virtual void OnSceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // Loading Death or ExitGame unsubscribes this handler, so later loads no longer refresh
        // the robot list. Introduction keeps the subscription but skips the refresh.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;

        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" &&
            loadedScene.name != "Introduction")
        {
            InteractiveRobots = FindObjectsOfType(typeof(InteractiveRobot)) as InteractiveRobot[];
        }
    }
    
    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Color color = Gizmos.color;
        color.a = 0.1f;
        Gizmos.color = color;
        Gizmos.DrawWireSphere(transform.position, 4);
    }

    public virtual bool IsActive()
    {
        bool isActive = false;
        // The assignment inside the condition makes the result true only when the object is active
        // in the hierarchy and the audio source is also enabled.
        if (isActive = _transform.gameObject.activeInHierarchy)
            isActive = speakerAudio.enabled;
        return isActive;
    }

    public virtual Transform GetTransform()
    {
        return _transform;
    }

    public virtual AudioSource GetSpeakerAudio()
    {
        return speakerAudio;
    }

    public virtual void Play(AudioClip audioClip, float minDistance)
    {
        if (speakerAudio.enabled)
        {
            speakerAudio.clip = audioClip;
            speakerAudio.minDistance = minDistance;
            speakerAudio.Play();
        }
    }

    /// <summary>
    /// Waits for the current clip to finish. If the source is still enabled, it then restores the
    /// default minimum distance and broadcasts the speech with this speaker as its only audio
    /// source.
    /// </summary>
    public virtual IEnumerator PlayNext(string roboticSpeech)
    {
        yield return StartCoroutine(AudioManager.WaitUntilPlayed(speakerAudio));

        if (speakerAudio.enabled)
        {
            speakerAudio.minDistance = defaultMinDistance;
            FacilityBroadcastMessage fbm = new FacilityBroadcastMessage(roboticSpeech);
            fbm.audioSources = new AudioSource[] {speakerAudio};
            ResourceManager.BroadcastFacilityMessage(fbm);
        }
    }

    public virtual bool IsImportantAudioSourcePlaying(float deltaTime)
    {
        // Returning early skips the timer increment below, so the scan clock stands still while
        // the helmet speaker plays or the player talk is showing.
        if (playerHelmet.GetInEarLeftAudioSpeaker().isPlaying)
            return true;
        else if (playerTalk.IsShowing())
            return true;
        else if (interactiveRobotCount > interactiveRobotCountMax)
        {
            // After a scan the timer restarts, so a robot that is still talking is found again
            // only at the next scan. Between scans the last scan's result is kept.
            interactiveRobotCount = 0;
            interactiveRobotCountMax = UnityEngine.Random.Range(0.8f, 0.9f);
            interactiveRobotTalking = false;
            if (InteractiveRobots != null)
            {
                foreach (InteractiveRobot ui in InteractiveRobots)
                    if (ui.GetDialogueAudioSource().isPlaying)
                    {
                        interactiveRobotTalking = true;
                        break;
                    }
            }
        }

        interactiveRobotCount += deltaTime;

        return interactiveRobotTalking;
    }

    public virtual void Update()
    {
        if (speakerAudio.isPlaying)
        {
            // MoveTowards at 5 per second fades the volume from 1 down to 0.25 in 0.15 seconds and
            // back up just as fast. The volume changes only while this speaker is playing.
            if (IsImportantAudioSourcePlaying(Time.deltaTime))
                speakerAudio.volume = Mathf.MoveTowards(speakerAudio.volume, 0.25f, 
                    Time.deltaTime * 5f);
            else
                speakerAudio.volume = Mathf.MoveTowards(speakerAudio.volume, 1, 
                    Time.deltaTime * 5f);
        }
    }
}
