/*
 * Runs one character: a once-a-second mouth loop plays breath or sleep clips, plays a single
 * message once the character has been interacted with, then kills it and turns its limbs into a
 * ragdoll. Awake places an audio source on the mouth, attaches a HumanControllerLimb to each child
 * collider so limbs route Activate back here, and collects the child rigidbodies. Start restores
 * interacted and dead state from GameDataManager player data keyed by the PDK strings. The death
 * path runs HandleMouth, WaitForDeath, HandleDeath, then GoNonKinematic, while Update polls player
 * data about once a second to catch trigger and death keys set elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;


[Serializable]
[RequireComponent(typeof(Activatable))]
public class HumanController : MonoBehaviour
{
    public Transform[] IgnorePhysics;
    [Tooltip("This automatically triggers the start of the conversation")]
    public string OnTriggerPDK;
    public float VocalPitch;
    public float VocalVolume;
    public float VocalMinDistance;
    public AudioClip[] CharacterVoice;
    public AudioClip[] CharacterBreath;
    public AudioClip[] CharacterSleep;
    public AudioClip CharacterMessage;
    public AudioClip DeathBreath;
    [Tooltip("PDK to set after the character dies")]
    public string OnDeathPDK;
    [Tooltip("PDK to set when interacting with character")]
    public string OnInteractPDK;
    public Rigidbody OnRigidbody;
    /// <summary>
    /// Must be assigned; Awake hangs the voice audio source on its GameObject.
    /// </summary>
    public Transform MouthTransform;
    public bool AcceptsMedicine;
    private bool interacted;
    private Transform _transform;
    private Animator _animator;
    private Collider[] childColliders;
    private Rigidbody[] childRigidbodies;
    private bool isDead;
    private bool isSleeping;
    private AudioSource humanAudio;
    private RoboticVoice roboticVoice;
    private Transform interactionHand;
    private GameDataManager gameDataManager;

    public HumanController()
    {
        VocalPitch = 1.0f;
        VocalVolume = 0.85f;
        VocalMinDistance = 0.75f;
        AcceptsMedicine = true;
    }

    public virtual void Awake()
    {
        _transform = transform;
        // The Animator is taken from the grandparent, so this object must sit two levels below it.
        _animator = ((Animator)(((Component)(_transform.parent.parent)).GetComponent(typeof(Animator))));
        AudioManager instance = AudioManager.GetInstance();
        humanAudio = instance.AddAudioSource(MouthTransform.gameObject, LowPassFilterLayer.Default, "_human");
        humanAudio.minDistance = VocalMinDistance;
        humanAudio.playOnAwake = false;
        humanAudio.pitch = VocalPitch;
        humanAudio.volume = VocalVolume;
        // A spatialBlend of 0.6 leans toward 3D positioning but keeps part of the sound 2D.
        humanAudio.spatialBlend = 0.6f;
        // Subtitles for the message go through the RoboticVoice on the object tagged
        // PlayerDataManager.
        roboticVoice = ((RoboticVoice)(GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice))));
        gameDataManager = GameDataManager.GetInstance();
        gameDataManager.Monitor(_transform);
        interactionHand = ((Transform)(((Component)(_transform.Find("spine/chest/clavicle_R/upper_arm_R/forearm_R/hand_R/f_ring_01_R"))).transform));
        List<Collider> colliders = new List<Collider>();
        Collider[] childrenColliders = ((Collider[])(((Component)(_transform)).GetComponentsInChildren<Collider>()));
        // GetComponentsInChildren includes this object's own collider, so it is compared here to
        // keep the root out of the limb list.
        Collider sitingCollider = ((Collider)(((Component)(_transform)).GetComponent(typeof(Collider))));
        Rigidbody rb = ((Rigidbody)(((Component)(_transform)).GetComponent(typeof(Rigidbody))));

        if (childrenColliders != null && childrenColliders.Length > 0)
        {
            int i = 0;

            for (int res = childrenColliders.Length; i < res; i++)
            {
                if (childrenColliders[i] != sitingCollider) {
                    // Each limb gets a back-reference, so activating any limb reaches Activate on
                    // this controller.
                    HumanControllerLimb objHuman_c = ((HumanControllerLimb)(((Component)(((Component)(childrenColliders[i])).transform)).gameObject.AddComponent(typeof(HumanControllerLimb))));
                    objHuman_c.SetHumanController(this);
                    colliders.Add(childrenColliders[i]);
                }
            }
        }

        childColliders = colliders.ToArray();
        List<Rigidbody> rbs = new List<Rigidbody>();
        // As with colliders, the root's own rigidbody is excluded; only the child bodies go
        // ragdoll on death.
        Rigidbody[] childrenRbs = ((Rigidbody[])(((Component)(_transform)).GetComponentsInChildren<Rigidbody>()));

        if (childrenRbs != null && childrenRbs.Length > 0)
        {
            int j = 0;

            for (int res_2 = childrenRbs.Length; j < res_2; j++)
            {
                if (childrenRbs[j] != rb) {
                    rbs.Add(childrenRbs[j]);
                }
            }
        }

        childRigidbodies = rbs.ToArray();
    }

    public virtual void Start()
    {
        // Bodies stay kinematic so the animator drives them until death.
        if (OnRigidbody) {
            OnRigidbody.isKinematic = true;
        }

        int i = 0;

        for (int res = childRigidbodies.Length; i < res; i++)
        {
            if (childRigidbodies[i]) {
                childRigidbodies[i].isKinematic = true;
            }

            ((Component)(childRigidbodies[i].transform)).name = _transform.parent.parent.name;
        }

        // Both flags default to false when the key has never been stored.
        interacted = gameDataManager.GetPlayerData(OnInteractPDK, false);
        isDead = gameDataManager.GetPlayerData(OnDeathPDK, false);

        // A character already dead at load skips the voice loop and goes straight to ragdoll.
        if (isDead)
        {
            StartCoroutine(GoNonKinematic());
        }
        else
        {
            StartCoroutine(HandleMouth());
        }
    }

    /// <summary>
    /// Picks a new clip only when the current one has finished, so clips are never cut off.
    /// Priority is sleep, then the message (once interacted and no death wait running), then a
    /// random breath. CharacterSleep and CharacterBreath must be non-empty when those branches are
    /// reached. The loop ends once isDead is set.
    /// </summary>
    public virtual IEnumerator HandleMouth()
    {
        while (!isDead)
        {
            if (enabled && !humanAudio.isPlaying)
            {
                if (isSleeping)
                {
                    humanAudio.clip = CharacterSleep[UnityEngine.Random.Range(0, CharacterSleep.Length)];
                }
                else if (interacted && !isWaitingForDeath)
                {
                    humanAudio.clip = CharacterMessage;
                    interacted = true;
                    gameDataManager.SetPlayerData(OnInteractPDK, interacted);
                    // The clip is assigned before this starts, and a coroutine runs synchronously
                    // up to its first yield, so WaitForDeath sees CharacterMessage and starts the
                    // subtitles.
                    StartCoroutine(WaitForDeath());
                }
                else
                {
                    humanAudio.clip = CharacterBreath[UnityEngine.Random.Range(0, CharacterBreath.Length)];
                }

                // isDead can be set by Update between checks, so a dead character does not start a
                // new clip.
                if (!isDead) humanAudio.Play();
            }

            yield return new WaitForSeconds(1f);
        }
    }

    private bool isShowingCharacterSubtitles;

    /// <summary>
    /// Shows three subtitle lines, each waiting as long as it is displayed (4.5 + 5 + 9 = 18.5 s);
    /// the flag stops a second run from overlapping.
    /// </summary>
    private IEnumerator ShowCharacterMessageSubtitles()
    {
        isShowingCharacterSubtitles = true;
        roboticVoice.ShowSubtitle("<color=orange>Edna:</color> <color=yellow>Hey Rothskind... is that you?</color>", 4.5f);
        yield return new WaitForSeconds(4.5f);
        roboticVoice.ShowSubtitle("<color=orange>Edna:</color> <color=yellow>I tried [cough]... I couldn't find it...</color>", 5f);
        yield return new WaitForSeconds(5f);
        roboticVoice.ShowSubtitle("<color=orange>Edna:</color> <color=yellow>I can't do this alone. You... you have to find it! Look what's happening!</color>", 9f);
        yield return new WaitForSeconds(9f);
        isShowingCharacterSubtitles = false;
    }

    private bool isWaitingForDeath;

    /// <summary>
    /// Blocks HandleMouth from restarting the message while it runs. The first one-second wait lets
    /// HandleMouth call Play before playback is awaited. The character then dies one second after
    /// the clip is stopped, so a 6 s message ends in death about 8 s after this starts.
    /// </summary>
    public virtual IEnumerator WaitForDeath()
    {
        isWaitingForDeath = true;

        if (humanAudio.clip == CharacterMessage && !isShowingCharacterSubtitles) {
            StartCoroutine(ShowCharacterMessageSubtitles());
        }

        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(AudioManager.WaitUntilPlayed(humanAudio));
        humanAudio.Stop();
        yield return new WaitForSeconds(1f);
        HandleDeath();
        isWaitingForDeath = false;
    }

    /// <summary>
    /// Only raises the flag; HandleMouth acts on it at its next check once the current clip has
    /// ended.
    /// </summary>
    public virtual IEnumerator Activate()
    {
        if (!interacted)
        {
            interacted = true;
        }

        yield return null;
    }

    private float counter;

    public virtual void Update()
    {
        // counter accumulates frame time, so this body runs roughly every 1.031 s rather than
        // every frame.
        if (counter > 1.031f)
        {
            counter = 0;
            if (!interacted && !string.IsNullOrEmpty(OnTriggerPDK) && gameDataManager.HasPlayerDataValue(OnTriggerPDK))
            {
                interacted = true;
            }

            isDead = gameDataManager.HasPlayerDataValue(OnDeathPDK);

            if (isDead)
            {
                // Checking whether the first body is still kinematic makes the ragdoll switch
                // happen once instead of on every poll.
                if (childRigidbodies != null && childRigidbodies.Length > 0 && childRigidbodies[0] && childRigidbodies[0].isKinematic)
                {
                    int i = 0;

                    for (int res = childRigidbodies.Length; i < res; i++)
                    {
                        if (childRigidbodies[i]) {
                            childRigidbodies[i].isKinematic = false;
                        }
                    }
                }

                if (_animator.enabled) _animator.enabled = false;
            }
        }

        counter += Time.deltaTime;
    }

    private bool BreakAnimation(Collision collision)
    {
        Collider col = ((Collider)(collision.gameObject.GetComponent(typeof(Collider))));
        Transform t = ((Transform)(((Component)(col)).transform));
        int i = 0;

        for (int res = IgnorePhysics.Length; i < res; i++)
        {
            if (IgnorePhysics[i] == t)
            {
                return false;
            }
        }

        if (OnRigidbody && (OnRigidbody == t || OnRigidbody == t.parent))
        {
            return false;
        }

        Collider childCol;

        foreach (Collider childCol_loopVar in childColliders)
        {
            childCol = childCol_loopVar;
            if (childCol == col) return false;
        }

        return false;
    }

    /// <summary>
    /// Setting isDead ends the HandleMouth loop at its next check; the death key is written only if
    /// absent.
    /// </summary>
    public virtual void HandleDeath()
    {
        isDead = true;
        if (!gameDataManager.HasPlayerDataValue(OnDeathPDK)) gameDataManager.SetPlayerData(OnDeathPDK, isDead);
        humanAudio.clip = DeathBreath;
        humanAudio.Play();
        StartCoroutine(GoNonKinematic());
    }

    /// <summary>
    /// Bodies go dynamic first and the Animator is disabled only after the next fixed update, so
    /// physics has already taken over when the animation stops.
    /// </summary>
    private IEnumerator GoNonKinematic()
    {
        int i = 0;

        for (int res = childRigidbodies.Length; i < res; i++)
        {
            if (childRigidbodies[i]) {
                childRigidbodies[i].isKinematic = false;
            }
        }

        yield return new WaitForFixedUpdate();
        _animator.enabled = false;
    }
}
