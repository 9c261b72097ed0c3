/*
 * Plays a record player that spins a "Vinyl" child and plays random songs, switched by Activate
 * and saved under a per-object key. Awake reads the saved on/off flag and creates the audio
 * source. Start may force the player on and launches two coroutines that loop while doPlay is
 * true. HandleRecordSpinning changes the spin speed every frame, and HandleSongs checks every five
 * seconds, starting a new random clip or, once the StopOnPDK player value exists, fading pitch to
 * zero and ending both loops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class Activate_oldlabrecorddisplay1 : MonoBehaviour
{

    [Tooltip("If provided, this thing stops playing permanently")]
    public string StopOnPDK = null;

    bool activated = false;

    private Transform record = null;
    private Transform _transform = null;
    public AudioClip[] Songs;

    public bool RunOnStart;
    public float SpeakerMinDistance = 1.0f;
    AudioSource playerAudio = null;
    private GameDataManager gameDataManager = null;
    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        // Awake runs before Start, so the saved flag is read here; Start only overrides it when
        // HasData reports false and RunOnStart is set.
        activated = gameDataManager.GetData(GetGUID(), false);
        AudioManager audioManager = AudioManager.GetInstance();
        playerAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_player");
        playerAudio.minDistance = SpeakerMinDistance;
    }

    public virtual string GetGUID()
    {
        // The key is the manager's GUID for this object plus "_activated", so "abc" becomes
        // "abc_activated".
        return gameDataManager.GetGUID(_transform.gameObject) + "_activated";
    }

    public virtual void Start()
    {
        record = _transform.Find("Vinyl");
        if (!gameDataManager.HasData(GetGUID(), activated) && RunOnStart)
            activated = true;

        if (!string.IsNullOrEmpty(StopOnPDK) && gameDataManager.HasPlayerDataValue(StopOnPDK))
            doPlay = false;

        StartCoroutine(HandleRecordSpinning());
        StartCoroutine(HandleSongs());
    }
    float mod = 0;
    public virtual IEnumerator HandleRecordSpinning()
    {

        while (doPlay)


        {
            if (enabled)
            {
                if (activated)
                {
                    // Speed is in degrees per frame and grows by elapsed seconds up to 8. When off
                    // it is clamped into 0..4, so a record spinning at 8 drops to 4 on the first
                    // off frame and then slows to 0.
                    if (mod < 8)
                        mod = Mathf.Clamp(mod + Time.deltaTime, 0, 8);
                }
                else
                {
                    if (mod > 0)
                        mod = Mathf.Clamp(mod - Time.deltaTime, 0, 4);
                }

                if (mod >= 0.0001f)
                    record.Rotate(Vector3.up * mod);
            }

            yield return null;
        }
    }

    public virtual IEnumerator Activate()
    {
        // Only switching off stops the audio; switching on leaves HandleSongs to start a clip on
        // its next five-second check.
        activated = !activated;
        gameDataManager.SetData(GetGUID(), activated);
        if (!activated)
        {
            if (playerAudio.isPlaying)
                playerAudio.Stop();
        }
        yield return null;
    }

    bool doPlay = true;
    public virtual IEnumerator HandleSongs()
    {

        while (doPlay)
        {
            if (enabled && activated)
            {
                if (!playerAudio.isPlaying)
                {
                    // Random.Range with int bounds excludes the upper bound, so any index from 0
                    // to Length-1 can be picked.
                    playerAudio.clip = Songs[Random.Range(0, Songs.Length)];
                    playerAudio.volume = 1;
                    playerAudio.Play();
                }

                if (!string.IsNullOrEmpty(StopOnPDK) && gameDataManager.HasPlayerDataValue(StopOnPDK))
                {
                    StartCoroutine(StopPlaying());
                    doPlay = false;
                }
            }
            yield return new WaitForSeconds(5);
        }
    }

    public virtual IEnumerator StopPlaying()
    {
        float duration = 2.0f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        float start = playerAudio.pitch;
        float end = 0;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            // amount goes from 0 to 1 over two seconds, so a starting pitch of 1 reaches 0.5 after
            // one second.
            amount = timeDiff / duration;
            playerAudio.pitch = Mathf.Lerp(start, end, amount);
            yield return null;
        }
        playerAudio.Stop();
    }
}
