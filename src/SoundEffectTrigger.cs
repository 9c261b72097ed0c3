/*
 * Plays a child AudioSource's clip once when the player's own collider enters this trigger. It can
 * first wait until a named PDK exists in player data, and then for a fixed delay. After the clip
 * it stores this object's GUID in player data, so Start later restores triggered, and it can also
 * set another PDK. The waiting flag stops a second coroutine from starting. OnTriggerExit ends a
 * pending PDK wait, OnDisable stops the coroutine, and OnEnable starts it again if it was cut off
 * before triggering.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class SoundEffectTrigger : MonoBehaviour
{
    /// <summary>
    /// Seconds to wait after any PDK wait and before playing. Zero or less skips the delay.
    /// </summary>
    public float WaitToTrigger;
    [Tooltip("If provided, this will wait for the PDK in the trigger before firing")]
    public string WaitForPDK;
    /// <summary>
    /// Set to true after playback, but only if the key is not already present.
    /// </summary>
    public string SetPDKAfterSoundFX;
    private Transform _transform;
    private AudioSource audioSource;
    private Collider playerCollider;
    private bool triggered;
    private GameDataSerializable gameDataSerializable;
    private GameDataManager gameDataManager;
    /// <summary>
    /// Cached in Start. Without a clip, enter and exit events are ignored.
    /// </summary>
    private bool hasAudioClip;
    private bool playerExited;
    /// <summary>
    /// Stays true after playback, where triggered then blocks re-entry.
    /// </summary>
    private bool waiting;

    public virtual void Awake()
    {
        _transform = transform;
        var playerObject = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerCollider = (Collider)playerObject.GetComponent(typeof(Collider));
        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        audioSource = (AudioSource)_transform.GetComponentInChildren(typeof(AudioSource));
    }

    public virtual void Start()
    {
        // The built-in "Ignore Raycast" layer lets raycasts pass through this trigger volume.
        _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        if (audioSource.clip)
        {
            hasAudioClip = true;
        }
        // Only the presence of the GUID key is checked, not its stored value.
        triggered = gameDataManager.HasPlayerDataValue(gameDataSerializable.GUID);
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        // Only the collider taken from the Player-tagged object in Awake counts. Other colliders,
        // even children of the player, do not.
        if (hasAudioClip && !triggered && !waiting && !audioSource.isPlaying && col == playerCollider)
        {
            waiting = true;
            StartCoroutine(PlaySoundEffect());
        }
    }

    public virtual void OnTriggerExit(Collider col)
    {
        // Counts as an exit only before the sound has played and while it is not playing; this flag
        // is what lets a pending PDK wait stop.
        if (hasAudioClip && !triggered && !audioSource.isPlaying && col == playerCollider)
        {
            playerExited = true;
        }
    }

    public virtual IEnumerator PlaySoundEffect()
    {
        if (!string.IsNullOrEmpty(WaitForPDK))
        {
            // Polls every 0.5 s. If the PDK appears after the player has left, the sound still
            // plays.
            while (!gameDataManager.HasPlayerDataValue(WaitForPDK) && !playerExited)
            {
                yield return new WaitForSeconds(0.5f);
            }
            // Abandons playback when the player left before the PDK existed; entering again
            // starts a new wait.
            if (playerExited && !gameDataManager.HasPlayerDataValue(WaitForPDK))
            {
                playerExited = false;
                waiting = false;
                yield break;
            }
        }
        if (WaitToTrigger > 0)
        {
            yield return new WaitForSeconds(WaitToTrigger);
        }
        audioSource.Play();
        // Example: a 3 s clip waits 3.1 s. If the object is disabled during this wait, the GUID is
        // not saved, and OnEnable plays the clip from the start again.
        yield return new WaitForSeconds(audioSource.clip.length + 0.1f);
        triggered = true;
        gameDataManager.SetPlayerData(gameDataSerializable.GUID, triggered);
        if (!string.IsNullOrEmpty(SetPDKAfterSoundFX) && !gameDataManager.HasPlayerDataValue(SetPDKAfterSoundFX))
        {
            gameDataManager.SetPlayerData(SetPDKAfterSoundFX, true);
        }
        yield break;
    }

    public virtual void OnEnable()
    {
        // A wait cut off by OnDisable starts again.
        if (waiting && !triggered)
            StartCoroutine(PlaySoundEffect());
    }

    public virtual void OnDisable()
    {
        StopAllCoroutines();
    }

    public virtual void OnDrawGizmos()
    {
        UnityEngine.Gizmos.DrawIcon(transform.position, "SoundEffectTrigger.png", true);
    }

    public virtual void Main()
    {
        
    }
}
