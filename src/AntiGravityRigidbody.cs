/*
 * Makes a rigidbody float upward by pushing it against gravity each physics step, with an initial
 * spin and an optional sound. Start computes the push and, if a key is set, waits until that
 * player data key exists. It then calls EnableAntiGravity unless IgnoreAntiGravityAtStart is set,
 * and DisableAntiGravity restores normal falling. A pick-up plays a one-time voice line with
 * subtitles, and a release sets a one-time player data key.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;

[Serializable]
public class AntiGravityRigidbody : MonoBehaviour
{
    [Tooltip("A one time PDK to set if this object is released")]
    public string OnReleasePDK;
    [Tooltip("The force of anti gravity")]
    private Vector3 AntiGravityForce;
    [Tooltip("Should we add some torque while it rises")]
    public Vector3 AntiGravityTorqueForce;
    [Tooltip("If we need to play some audio when anti gravity kicks in")]
    public AudioClip EnableAntiGravityAudio;
    [Tooltip("The pitch of the audio for the anti gravity sound")]
    public float EnableAntiGravityAudioPitch;
    public float EnableAntiGravityAudioVolume;
    [Tooltip("Used by DreamSequence, the time after this object is under antigravity before the next one kicks in")]
    public float AntiGravityChainWaitTime;
    [Tooltip("Start anti gravity when PDK triggers")]
    public string EnableAntiGravityOnPDK;
    [Tooltip("Meaning just use this for the morrow talk stuff")]
    public bool IgnoreAntiGravityAtStart;
    [Space(10)]
    public AudioSource MorrowSpeaker;
    public AudioClip MorrowSound;
    public string MorrowSubtitles;
    private Rigidbody _rigidbody;
    private Transform _transform;
    private AudioSource antiGravityAudio;
    [Tooltip("If we want anti gravity to take place")]
    private bool enableAntiGravity;
    private CollisionTrigger collisionTrigger;
    private RigidbodyAudio rigidbodyAudio;
    private RoboticVoice roboticVoice;
    private GameDataManager gameDataManager;
    private bool morrowSpoke;
    private float antiGravityModifier;
    private float torqueCounter;
    
    public AntiGravityRigidbody() : base()
    {
        AntiGravityForce = new Vector3(0, 12f, 0);
        AntiGravityTorqueForce = new Vector3(0, 10.5f, 0);
        EnableAntiGravityAudioPitch = 0.8f;
        EnableAntiGravityAudioVolume = 0.8f;
        AntiGravityChainWaitTime = 3.5f;
        antiGravityModifier = 1f;
    }
    
    public virtual void Awake()
    {
        _transform = transform;
        _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
        // Fails at once, because the physics methods below all rely on the rigidbody.
        if (!_rigidbody)
            throw new UnityException("Missing Rigidbody!");
        AudioManager _AudioManager = AudioManager.GetInstance();
        antiGravityAudio = _AudioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_antigravity");
        
        antiGravityAudio.pitch = EnableAntiGravityAudioPitch;
        antiGravityAudio.volume = EnableAntiGravityAudioVolume;
        
        collisionTrigger = (CollisionTrigger)_transform.GetComponent(typeof(CollisionTrigger));
        rigidbodyAudio = (RigidbodyAudio)_transform.GetComponent(typeof(RigidbodyAudio));
        // Looks up the object tagged PlayerDataManager for its RoboticVoice, which PickedUp uses
        // to show subtitles.
        GameObject _gm = GameObject.FindWithTag("PlayerDataManager");
        roboticVoice = (RoboticVoice)_gm.GetComponent(typeof(RoboticVoice));
        gameDataManager = GameDataManager.GetInstance();
    }

    public virtual void SetDrag(float drag)
    {
        _rigidbody.drag = drag;
    }
    
    public virtual void PickedUp()
    {
        // morrowSpoke limits the line to the first qualifying pick-up, which needs both a clip and
        // non-empty subtitles; the subtitle is shown for the clip's length.
        if (!morrowSpoke && MorrowSound && !string.IsNullOrEmpty(MorrowSubtitles))
        {
            morrowSpoke = true;
            MorrowSpeaker.clip = MorrowSound;
            MorrowSpeaker.Play();
            roboticVoice.ShowSubtitle("<color=orange>Nomoni Commander:</color> <color=yellow>" + MorrowSubtitles + "</color>", MorrowSound.length);
        }
    }

    public virtual void Released()
    {
        // HasPlayerDataValue makes this a one-time write: once the key exists it is not set again.
        if (!string.IsNullOrEmpty(OnReleasePDK) && !gameDataManager.HasPlayerDataValue(OnReleasePDK))
            gameDataManager.SetPlayerData(OnReleasePDK, true);
    }

    public virtual IEnumerator Start()
    {
        // Replaces the constructor's default with gravity reversed and scaled by a random 1.05 to
        // 1.08; with gravity (0, -9.81, 0) that is about (0, 10.3, 0) to (0, 10.6, 0).
        AntiGravityForce = Physics.gravity * UnityEngine.Random.Range(1.05f,1.08f) * -1f;
        if (!IgnoreAntiGravityAtStart)
        {
            if (!String.IsNullOrEmpty(EnableAntiGravityOnPDK))
            {
                // Polls at random 0.5 to 1 s intervals until the key appears; if the key is never
                // set, the coroutine never gets past this loop.
                while (!gameDataManager.HasPlayerDataValue(EnableAntiGravityOnPDK))
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f));
            }
            if (!enableAntiGravity)
                EnableAntiGravity();
            // Reached only on the automatic start path, after anti gravity is on.
            if (rigidbodyAudio)
                rigidbodyAudio.Released();
        }
    }

    public virtual void SetAntiGravityModifier(float mod)
    {
        // Scales AntiGravityForce in FixedUpdate; it is 1 by default, and 0 removes the push.
        antiGravityModifier = mod;
    }

    public virtual void DisableAntiGravity()
    {
        enableAntiGravity = false;
        _rigidbody.isKinematic = false;
        _rigidbody.useGravity = true;
        _rigidbody.drag = 0;
    }
    
    public virtual void EnableAntiGravity()
    {
        enableAntiGravity = true;
        // The collision trigger and its audio source are turned off while floating;
        // DisableAntiGravity does not turn them back on.
        if (collisionTrigger)
        {
            collisionTrigger.GetCollisionAudioSource().enabled = false;
            collisionTrigger.enabled = false;
        }   
        // Gravity stays on, so the lift comes only from the AddForce in FixedUpdate.
        _rigidbody.isKinematic = false;
        _rigidbody.useGravity = true;
        if (EnableAntiGravityAudio)
        {
            antiGravityAudio.clip = EnableAntiGravityAudio;
            antiGravityAudio.Play();
        }
    }

    public virtual void FixedUpdate()
    {
        if (enableAntiGravity)
        {
            _rigidbody.AddForce(AntiGravityForce * antiGravityModifier);
            // Torque is applied only during the first 1.5 s of enabled steps in total;
            // torqueCounter is never reset, so enabling again later adds no spin.
            if (!(torqueCounter >= 1.5f))
                _rigidbody.AddTorque(AntiGravityTorqueForce);
            torqueCounter += Time.fixedDeltaTime;    
        } 
    }
    
    public virtual void Main()
    {
        
    }
}
