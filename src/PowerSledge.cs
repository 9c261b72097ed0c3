/*
 * Drives a hammer-style item tool held by the player: a fire press starts a charged swing, the
 * swing is checked each frame for contact, and a hit or a finished animation ends it. Update reads
 * input, picks a Heavy or Normal swing from the modifier button and player stamina, and sets the
 * animator's TransitionState. AttemptToCompleteSwing then sphere-casts from the face transform,
 * sorts each hit for sound and damage, and hands off to _doCollisionAction for stamina cost, head
 * shake, explosion force, power ring and audio. The swing flags and currentSwingPowerState are
 * shared by these methods and cleared by _resetSwing, which also runs on every scene load.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

using Rewired;
using FORGE3D;

[Serializable]
public class PowerSledgeItemToolListener : ItemToolListener {
    /// <summary>
    /// Set to the owning sledge in PowerSledge.Start before the listener is registered.
    /// </summary>
    public PowerSledge powerSledge;

    public virtual void StartUsing() { }
    public virtual void StopUsing() { }
}

/// <summary>
/// Besides the required Activatable, Awake expects an Animator, ItemTool, PowerConsumer, Cullee and
/// child TrailRenderer on this object, plus an object tagged "Player" that has a Neck child.
/// </summary>
[Serializable]
[RequireComponent(typeof(Activatable))]
public class PowerSledge : MonoBehaviour {
    private Transform _transform;

    public AudioClip ChargeUpSound;
    public AudioClip PowerChargeUpSound;
    public float ChargupSoundPitchRate = 50f;
    public AudioClip[] SwingSounds;
    public AudioClip CrackSound;
    public AudioClip DefaultCollisionSound;
    public AudioClip[] PokeCollisionSounds;
    public AudioClip NormalCollisionSound;
    public AudioClip[] PowerfulCollisionSounds;
    public AudioClip[] SquishCollisionSounds;
    public AudioClip[] DroidCollisionSounds;
    public AudioClip[] PlayerVocalizationSounds;

    [Tooltip("Prefab to instantiate the power right for heavy collision")]
    public GameObject ImpactPowerRing;
    [Tooltip("The objects that take physics explosions")]
    public LayerMask ExplosiveForceLayerMask;

    public bool StartOn;
    public ParticleSystem part;
    public Light particleLights;
    public ParticleSystem CollisionSparks;
    public LayerMask CollisionLayerMask;
    public ParticleSystem ImpactDistortion;

    private Transform impactPowerRing;
    private F3DPulsewave impactPowerRingPulsewave;

    public float BaseExplosiveForcePower = 100f;
    public float BaseExplosiveForceRadius = 25f;
    public float PokeTriggerTimeLimit = 0.5f;
    public float LeftSwingTriggerTimeLimit = 0.75f;
    public float NormalSwingTriggerTimeLimit = 1.5f;
    public float JumpingPowerSwingModifier = 1.5f;
    /// <summary>
    /// Seconds a swing must run before AttemptToCompleteSwing is first called; 0.15 by default.
    /// </summary>
    public float CompleteSwingCheckCounterMax = 0.15f;
    public bool DoPrepareSwing = true;

    private PlayerAttributes playerAttributes;
    private PhysicsFPSWalker physicsFPSWalker;
    private Headbob headbob;
    private AudioSource powerSledgeAudio;
    private AudioSource powerSledgeAudioSwing;
    private AudioSource powerSledgeCollisionAudio;
    private AudioSource powerSledgePlayerVocalAudio;
    private PowerConsumer powerConsumer;
    private GameDataManager gameDataManager;
    private ItemTool itemTool;
    private Player replayer;
    private PlayerManager playerManager;
    private PlayerVocalAudio playerVocalAudio;

    private float counter;
    private TrailRenderer trailRenderer;

    public Animator _animator;
    private Transform faceRaycaster;
    private Transform topRaycaster;

    private float completeSwingCheckCounter;
    private float mouseFireCounter;
    /// <summary>
    /// Seconds since the current swing began. It is zeroed only when a swing completes, so it
    /// delays the first hit check of each swing.
    /// </summary>
    private float startedSwingCounter = 0f;
    private float chargeUpSoundCounter = 0f;
    private PowerSledgeTransitionState currentTransitionState;
    /// <summary>
    /// Chosen in Update when a swing starts. It decides damage, impact volume, explosion scale and
    /// stamina cost, and _resetSwing sets it back to NoSwing.
    /// </summary>
    private PowerSledgeSwingPowerState currentSwingPowerState;
    private bool preparingSwing = false;
    private bool readyToSwing = false;
    private bool startedSwing = false;
    private bool isSwinging = false;
    /// <summary>
    /// Set false when a swing starts and true on fire-button release; a new swing needs this flag
    /// and no swing in progress.
    /// </summary>
    private bool okToSwing = true;
    private bool isPoking = false;
    private bool hitSquishyObject = false;
    private PowerSledgeItemToolListener powerSledgeToolListener = new PowerSledgeItemToolListener();
    /// <summary>
    /// Shared sphere-cast buffer of 12. A cast that hits more colliders keeps only 12, and entries
    /// past the returned count still hold results from earlier casts.
    /// </summary>
    private RaycastHit[] hits = new RaycastHit[12];
    /// <summary>
    /// Guards PlayPowerRing so a second heavy hit during the ring's fade does not restart it.
    /// </summary>
    private bool isPlayingPowerRing = false;
    private bool isPlayingCrackSound = false;

    /// <summary>
    /// Keyboard players use the RunForward binding as the heavy-swing modifier; every other
    /// controller type uses the dedicated PowerSwingModifier action.
    /// </summary>
    public bool IsPowerSwingModifier() {
        if (InputHandler.GetControllerType() != ControllerType.Keyboard) {
            return replayer.GetButton(PlayerActions.PowerSwingModifier);
        } else {
            return replayer.GetButton(PlayerActions.RunForward);
        }
    }

    /// <summary>
    /// Caches player and tool components by tag, child path and type. A missing "Player" tag, Neck
    /// child or raycaster path leads to a NullReferenceException here. Three audio sources share
    /// one local offset: one for charge-up and crack, one for swings, one for impacts.
    /// </summary>
    public void Awake() {
        _transform = this.transform;

        _animator = _transform.GetComponent(typeof(Animator)) as Animator;
        Transform playerTransform = GameObject.FindWithTag("Player").GetComponent(typeof(Transform)) as Transform;
        playerAttributes = playerTransform.GetComponent(typeof(PlayerAttributes)) as PlayerAttributes;
        playerManager = playerTransform.GetComponent(typeof(PlayerManager)) as PlayerManager;
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        headbob = playerTransform.Find("Neck").GetComponent(typeof(Headbob)) as Headbob;
        physicsFPSWalker = playerTransform.GetComponent(typeof(PhysicsFPSWalker)) as PhysicsFPSWalker;
        replayer = ReInput.players.GetPlayer(0);
        gameDataManager = GameDataManager.GetInstance();
        itemTool = _transform.GetComponent(typeof(ItemTool)) as ItemTool;
        powerConsumer = _transform.GetComponent(typeof(PowerConsumer)) as PowerConsumer;
        trailRenderer = _transform.GetComponentInChildren(typeof(TrailRenderer)) as TrailRenderer;
        // The trail stays hidden until Update sees a swing in progress.
        trailRenderer.enabled = false;

        Cullee cullee = _transform.GetComponent(typeof(Cullee)) as Cullee;
        AudioManager audioManager = AudioManager.GetInstance();
        powerSledgeAudio = audioManager.AddAudioSource(this.gameObject, LowPassFilterLayer.Default, "_powersledge", cullee);
        powerSledgeAudio.transform.localPosition = new Vector3(-0.77f, 1.7f, -0.53f);
        // Unity priorities run from 0 (highest) to 256, so charge-up sounds outrank swing (70) and
        // collision (80) sounds when voices run short.
        powerSledgeAudio.priority = 60;
        powerSledgeAudio.spatialBlend = 1.0f;
        powerSledgeAudio.clip = ChargeUpSound;
        powerSledgeAudio.minDistance = 0.5f;

        powerSledgeAudioSwing = audioManager.AddAudioSource(this.gameObject, LowPassFilterLayer.Default, "_powersledge_swing", cullee);
        powerSledgeAudioSwing.transform.localPosition = new Vector3(-0.77f, 1.7f, -0.53f);
        powerSledgeAudioSwing.priority = 70;
        powerSledgeAudioSwing.spatialBlend = 1.0f;
        powerSledgeAudioSwing.volume  = 0.5f;
        powerSledgeAudioSwing.minDistance = 0.5f;
        powerSledgeAudioSwing.clip = SwingSounds[0];

        powerSledgeCollisionAudio = audioManager.AddAudioSource(this.gameObject, LowPassFilterLayer.Default, "_powersledge_collision", cullee);
        powerSledgeCollisionAudio.transform.localPosition = new Vector3(-0.77f, 1.7f, -0.53f);
        powerSledgeCollisionAudio.priority = 80;
        powerSledgeCollisionAudio.spatialBlend = 1.0f;
        powerSledgeCollisionAudio.clip = DefaultCollisionSound;

        part.enableEmission = false;
        particleLights.enabled = false;

        faceRaycaster = _transform.Find("Armature/Bone/AnvilCollider/FaceRaycaster").GetComponent(typeof(Transform)) as Transform;
        topRaycaster = _transform.Find("Armature/Bone/AnvilCollider/TopRaycaster").GetComponent(typeof(Transform)) as Transform;

        // Every scene load resets the swing and rebuilds the power ring through OnSceneLoaded.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
        _resetSwing();

        // References are dropped first, so CheckCreatePowerRing always instantiates a fresh ring
        // for the new scene.
        this.impactPowerRing = null;
        this.impactPowerRingPulsewave = null;
        CheckCreatePowerRing();
    }

    public void CheckCreatePowerRing() {
        // Find power ring in scene, may have been destroyed by game manager clearing all entities
        if (! impactPowerRing) {
            // Unity's overloaded null check also treats a destroyed ring as missing. The ring
            // spawns at the origin and stays inactive until PlayPowerRing positions and shows it.
            impactPowerRing = Instantiate(ImpactPowerRing, Vector3.zero, Quaternion.identity).GetComponent(typeof(Transform)) as Transform;
            impactPowerRingPulsewave = impactPowerRing.GetComponent(typeof(F3DPulsewave)) as F3DPulsewave;
            impactPowerRing.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Registers the listener and sets the ItemTool so that neither swinging nor toggling activates
    /// it. The ring is also created here for the first scene.
    /// </summary>
    public IEnumerator Start() {
        powerSledgeToolListener.powerSledge = this;
        itemTool.SetItemToolListener(powerSledgeToolListener);
        itemTool.SetActivateWithSwing(false);
        itemTool.SetActivateToggleable(false);
        CheckCreatePowerRing();
        yield return new WaitForEndOfFrame();
    }

    public void Update() {
        bool monitoringCollision = itemTool.IsMonitoringCollision();
        // The animator runs only while the item tool monitors collision. Otherwise swing
        // animations freeze and all the swing logic below is skipped.
        _animator.enabled = monitoringCollision;
        if (monitoringCollision) {
            if (replayer.GetButtonDown(PlayerActions.FireItemTool)) {
                if (!IsSwinging() && okToSwing) {
                    // Starts from cleared flags. Charge particles, light and the charge-up sound
                    // begin before the stamina check, so a tired player still gets them but no
                    // swing.
                    _resetSwing();
                    readyToSwing = true;
                    okToSwing = false;

                    powerSledgeCollisionAudio.volume = 0.5f;
                    powerSledgeAudio.Stop();
                    powerSledgeAudio.clip = ChargeUpSound;
                    powerSledgeAudio.volume = 1.0f;
                    part.enableEmission = true;
                    part.Play();
                    particleLights.enabled = true;
                    if (! powerSledgeAudio.isPlaying)
                        powerSledgeAudio.PlayOneShot(ChargeUpSound, 1.0f);

                    // A heavy swing needs stamina of at least 79 and a normal one at least 19.
                    // Below that only a tired vocalization plays and isSwinging stays false. For
                    // example, at stamina 50 holding the modifier gives no swing, while not
                    // holding it gives a Normal swing (TransitionState 6).
                    if (IsPowerSwingModifier()) {
                        if (playerAttributes.GetStamina() < 79) {
                            playerVocalAudio.SetTired();
                        } else {
                            _animator.SetInteger("TransitionState", 5);
                            // The collision clip is preset by swing type; AttemptToCompleteSwing
                            // may replace it depending on what is hit.
                            powerSledgeCollisionAudio.clip = PowerfulCollisionSounds[UnityEngine.Random.Range(0, PowerfulCollisionSounds.Length)];
                            currentSwingPowerState = PowerSledgeSwingPowerState.Heavy;
                            isPoking = false;
                            isSwinging = true;
                            powerSledgeAudio.PlayOneShot(PowerChargeUpSound, 1.0f);
                        }
                        
                    } else {
                        if (playerAttributes.GetStamina() < 19) {
                            playerVocalAudio.SetTired();
                        } else {
                            _animator.SetInteger("TransitionState", 6);
                            powerSledgeCollisionAudio.clip = PokeCollisionSounds[UnityEngine.Random.Range(0, PokeCollisionSounds.Length)];
                            currentSwingPowerState = PowerSledgeSwingPowerState.Normal;
                            isPoking = false;
                            isSwinging = true;
                        }
                    }
                }
            } else if (replayer.GetButtonUp(PlayerActions.FireItemTool)) {
                okToSwing = true;
            }

            if (isSwinging) {
                // Hit checks begin only after CompleteSwingCheckCounterMax seconds. A true result
                // ends the swing, clears the flags and zeroes the timer.
                if (startedSwingCounter > CompleteSwingCheckCounterMax) {
                    if (AttemptToCompleteSwing()) {
                        isSwinging = false;
                        Stop();
                        startedSwingCounter = 0;
                    }
                }

                startedSwingCounter += Time.deltaTime;
                trailRenderer.enabled = true;
            } else {
                trailRenderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Searches the hit rigidbody's object, then its children, then the collider's own object. It
    /// returns null when none of them has a Health, and the hit then deals no damage.
    /// </summary>
    public Health FindHealth(Collider child, Rigidbody root) {
        Health health = null;
        if (root && root.transform) {
            health = root.transform.GetComponent(typeof(Health)) as Health;
            if (! health) {
                health = root.transform.GetComponentInChildren(typeof(Health)) as Health;
            }
        }
        if (! health && child && child.transform) {
            health = child.transform.GetComponent(typeof(Health)) as Health;
        }
        return health;
    }

    /// <summary>
    /// Returns true when the swing is over, either by contact or by the animation reaching 75% of a
    /// swing state. A false result makes Update call it again next frame.
    /// </summary>
    public bool AttemptToCompleteSwing() {
        int hitsCounter = 0;
        bool result = false;
        // A sphere of radius 0.25 is swept 0.25 units along the face's forward axis, limited to
        // CollisionLayerMask.
        hitsCounter = Physics.SphereCastNonAlloc(faceRaycaster.position, 0.25f, faceRaycaster.forward, hits, 0.25f, CollisionLayerMask);
        if (hitsCounter > 0) {
            bool foundNonGround = false;
            // Each hit overwrites the collision clip and volume. The loop stops at the first hit
            // that has a Health, so that hit's sound wins; otherwise the last hit's sound does.
            for (int i = 0; i < hitsCounter; i++) {
                if (hits[i].collider != null) {
                    Health health = FindHealth(hits[i].collider, hits[i].collider.attachedRigidbody);
                    // The name and material tests run in this order, so terrain or a Metal or
                    // Ground material picks the sound even when a Health was found, and that
                    // Health still takes the power-state damage below.
                    if (hits[i].collider.gameObject.name.StartsWith("Terrain")) {
                        hitSquishyObject = false;
                        powerSledgeCollisionAudio.clip = DefaultCollisionSound;
                    } else if (hits[i].collider.material.name.Contains("Metal")) {
                        hitSquishyObject = false;
                        powerSledgeCollisionAudio.clip = PokeCollisionSounds[UnityEngine.Random.Range(0, PokeCollisionSounds.Length)];
                    } else if (hits[i].collider.material.name.Contains("Ground")) {
                        hitSquishyObject = false;
                        powerSledgeCollisionAudio.clip = DefaultCollisionSound;
                    } else if (hits[i].collider.gameObject.name.StartsWith("AlienSlug")) {
                        hitSquishyObject = true;
                        powerSledgeCollisionAudio.clip = SquishCollisionSounds[UnityEngine.Random.Range(0, SquishCollisionSounds.Length)];
                    } else if (health) {
                        // Only NavMesh critters get creature sounds; other Health owners use the
                        // default clip.
                        EnemyCritterOnNavMesh enemyCritterOnNavMesh = health.GetTransform().GetComponent(typeof(EnemyCritterOnNavMesh)) as EnemyCritterOnNavMesh;
                        if (enemyCritterOnNavMesh) {
                            if (enemyCritterOnNavMesh.IsDroid) {
                                hitSquishyObject = false;
                                powerSledgeCollisionAudio.clip = DroidCollisionSounds[UnityEngine.Random.Range(0, DroidCollisionSounds.Length)];
                            } else {
                                hitSquishyObject = true;
                                powerSledgeCollisionAudio.clip = SquishCollisionSounds[UnityEngine.Random.Range(0, SquishCollisionSounds.Length)];
                            }

                            // Critters under 5 health take an extra Collision hit and are switched
                            // to physics; others only register the impact. In both cases the
                            // switch below also applies the swing's own damage.
                            if (health && health.Amount < 5) {
                                health.Decrease(HealthDamageType.Collision);
                                enemyCritterOnNavMesh.ForceEnablePhysics();
                            } else {
                                enemyCritterOnNavMesh.RegisterExternalImpact();
                            }
                        } else {
                            hitSquishyObject = false;
                            powerSledgeCollisionAudio.clip = DefaultCollisionSound;
                        }
                    }

                    // Light, Normal and Heavy map to min, medium and max sledge damage and to
                    // impact volumes of 0.2, 0.6 and 0.9.
                    switch (currentSwingPowerState) {
                        case PowerSledgeSwingPowerState.Light: {
                            if (health) {
                                health.Decrease(HealthDamageType.MinPowersledge);
                                foundNonGround = true;
                            }
                            powerSledgeCollisionAudio.volume = 0.2f;
                        }
                        break;
                        case PowerSledgeSwingPowerState.Normal:{
                            if (health) {
                                health.Decrease(HealthDamageType.MedPowersledge);
                                foundNonGround = true;
                            }
                            powerSledgeCollisionAudio.volume = 0.6f;
                        }
                        break;
                        case PowerSledgeSwingPowerState.Heavy: {
                            if (health) {
                                health.Decrease(HealthDamageType.MaxPowersledge);
                                foundNonGround = true;
                            }
                            powerSledgeCollisionAudio.volume = 0.9f;
                        }
                        break;
                    }

                    if (foundNonGround) {
                        break;
                    }
                }
            }
            // Any cast hit, even one with no Health, ends the swing through the collision action.
            _doCollisionAction();
            result = true;
        } else {
            AnimatorStateInfo animationState = _animator.GetCurrentAnimatorStateInfo(0);
            // With no contact, the swing ends once layer 0 is at least 75% through one of the four
            // swing states. This costs 50 stamina for Heavy and 10 otherwise.
            if (animationState.normalizedTime >= 0.75f) {
                if (animationState.IsName("Poke") || animationState.IsName("Downward Swing") || animationState.IsName("Backhand Swing") || animationState.IsName("Forward Swing")) {
                    _animator.SetInteger("TransitionState", 0);
                    _stopChargingParticles();
                    isPoking = false;

                    if (currentSwingPowerState == PowerSledgeSwingPowerState.Heavy) {
                        // heavy swing
                        UpdatePlayerStamina(-50);
                    } else {
                        // not heavy swing
                        UpdatePlayerStamina(-10);
                    }
                    result = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Applies a stamina-only HealthModification; negative amounts drain stamina.
    /// </summary>
    public void UpdatePlayerStamina(float amount) {
        var healthMod = new HealthModification();
        healthMod.stamina = amount;
        playerAttributes.ApplyHealthModification(healthMod, true);
    }

    public void Stop() {
        _resetSwing();
    }

    public IEnumerator Activate() {
        yield return null;
    }

    public void HoldForRun() {
        _animator.SetInteger("TransitionState", 1);
	}

    /// <summary>
    /// Clears all swing flags and the power state, but not startedSwingCounter or okToSwing.
    /// </summary>
    public void _resetSwing() {
        preparingSwing = false;
        readyToSwing = false;
        startedSwing = false;
        isSwinging = false;
        hitSquishyObject = false;
        currentSwingPowerState = PowerSledgeSwingPowerState.NoSwing;
    }

    public void _stopChargingParticles() {
        part.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        particleLights.enabled = false;
        part.enableEmission = false;
    }

    /// <summary>
    /// Shared by every contact. It stops the charge effects and plays sparks unless the target was
    /// squishy, then scales stamina cost, head shake and explosion by power state. With the
    /// defaults of 100 and 25, Normal gives force 200, radius 37.5, lift 12 and costs 20 stamina;
    /// Heavy gives 400, 50 and 40 and costs 100 stamina.
    /// </summary>
    public void _doCollisionAction() {
        _stopChargingParticles();

        if ((CollisionSparks) && (!hitSquishyObject)) {
            CollisionSparks.enableEmission = true;
            CollisionSparks.Play();
        }

        ImpactDistortion.Play();

        float explosiveForce = BaseExplosiveForcePower;
        float explosiveRadius = BaseExplosiveForceRadius;
        float explosiveUp = 8.0f;
        float shakeLength = 0.3f;
        var healthMod = new HealthModification();

        // Light zeroes the force, so the explosion is skipped. NoSwing keeps the base values (100,
        // 25, 8) and still costs 20 stamina.
        switch (currentSwingPowerState) {
            case PowerSledgeSwingPowerState.Light: {
                explosiveForce = 0;
                explosiveRadius = 0;
                explosiveUp = 0;
                shakeLength = 0.25f;
                break;
            }
            case PowerSledgeSwingPowerState.Normal: {
                explosiveForce = BaseExplosiveForcePower * 2.0f;
                explosiveRadius = BaseExplosiveForceRadius * 1.5f;
                explosiveUp = 12.0f;
                UpdatePlayerStamina(-20);
                shakeLength = 0.5f;
                break;
            }
            case PowerSledgeSwingPowerState.Heavy: {
                explosiveForce = BaseExplosiveForcePower * 4.0f;
                explosiveRadius = BaseExplosiveForceRadius * 2.0f;
                explosiveUp = 40.0f;
                UpdatePlayerStamina(-100);
                shakeLength = 0.85f;
                break;
            }
            default: {
                healthMod.stamina = -20;
                playerAttributes.ApplyHealthModification(healthMod, true);
                break;
            }
        }

        // A hit while falling multiplies force, radius and lift by JumpingPowerSwingModifier; at
        // 1.5, Heavy becomes 600, 75 and 60.
        if (physicsFPSWalker.GetPlayerDirection().IsFalling()) {
            explosiveForce = explosiveForce * JumpingPowerSwingModifier;
            explosiveRadius = explosiveRadius * JumpingPowerSwingModifier;
            explosiveUp = explosiveUp * JumpingPowerSwingModifier;
        }

        // The shake lasts 1.5 times the state value, so Heavy's 0.85 becomes about 1.28 s. A shake
        // already running is not restarted.
        if (! headbob.IsShaking()) {
            StartCoroutine(headbob.Shake(UnityEngine.Random.Range(0.2f, 0.3f), shakeLength * 1.5f));
        }

        if (explosiveForce > 0) {
            _doExplosiveForce(explosiveForce, faceRaycaster.position, explosiveRadius, explosiveUp);
        }

        Debug.Log("PowerSledge: collision info = impactPowerRing=" + impactPowerRing + ", isPlayingPowerRing=" + isPlayingPowerRing + ", currentSwingPowerState=" + currentSwingPowerState);
        // Only Heavy hits show the ring, and only when the ring exists and is not already playing.
        if ((impactPowerRing) && (! isPlayingPowerRing) && (currentSwingPowerState == PowerSledgeSwingPowerState.Heavy))
            StartCoroutine(PlayPowerRing());

        // Falls back to the default clip when the chosen array slot held no clip.
        if (! powerSledgeCollisionAudio.clip) {
            powerSledgeCollisionAudio.clip = DefaultCollisionSound;
        }
        powerSledgeCollisionAudio.Play();

        PlayCrackSound();

        // Clears swinging and sends the animator to TransitionState 0 right after contact.
        isSwinging = false;
        isPoking = false;
        _animator.SetInteger("TransitionState", 0);
    }

    public bool IsSwinging() {
        return isSwinging;
    }

    public void OnCollisionEnter(Collision col) {
    }

    /// <summary>
    /// Moves the pooled ring to the face, shows it and restarts its pulse, then hides it after the
    /// pulse's FadeOutDelay. The flag blocks overlapping plays.
    /// </summary>
    public IEnumerator PlayPowerRing() {
        isPlayingPowerRing = true;

        Debug.Log("PowerSledge: playing power ring");
        // Reset particle position
        impactPowerRing.position = faceRaycaster.position;

        // Idk, something about the power ring wasn't rotating properly, so do this instead.
        impactPowerRing.rotation = Quaternion.identity;

        // Start particle
        impactPowerRing.gameObject.SetActive(true);
        impactPowerRingPulsewave.OnSpawned();

        // Wait for particle to fade out
        yield return new WaitForSeconds(impactPowerRingPulsewave.FadeOutDelay);

        // Hide power ring
        impactPowerRing.gameObject.SetActive(false);

        isPlayingPowerRing = false;
    }

    /// <summary>
    /// Pushes each rigidbody found within radius of center on ExplosiveForceLayerMask, but only
    /// when the collider's own object holds the Rigidbody. On Heavy swings each living NavMesh
    /// critter among them also takes one Collision damage.
    /// </summary>
    public void _doExplosiveForce(float explosiveForce, Vector3 center, float radius, float upMod) {
        Collider[] colliders = Physics.OverlapSphere(center, radius, ExplosiveForceLayerMask);
        for (int i = 0; i < colliders.Length; i++) {
            Transform transform = colliders[i].transform;
            Rigidbody cRigidbody = transform.GetComponent(typeof(Rigidbody)) as Rigidbody;
            if (cRigidbody != null) {
                if (currentSwingPowerState == PowerSledgeSwingPowerState.Heavy) {
                    EnemyCritterOnNavMesh enemyCritterOnNavMesh = cRigidbody.transform.GetComponent(typeof(EnemyCritterOnNavMesh)) as EnemyCritterOnNavMesh;
                    if (enemyCritterOnNavMesh != null) {
                        Health health = enemyCritterOnNavMesh.GetHealth();
                        if (health != null && (! health.IsDead()))
                            health.Decrease(HealthDamageType.Collision);
                    }
                }

                // Unity's explosion force falls off with distance from center, and upMod adds
                // lift.
                cRigidbody.AddExplosionForce(explosiveForce, center, radius, upMod);
            }
        }
    }

    public void PlayExertionSounds() {
        playerVocalAudio.SetExertion();
    }

    /// <summary>
    /// Normal swings play quieter (0.35 to 0.65) than others (0.7 to 0.9).
    /// </summary>
    public void PlaySwingSounds() {
        powerSledgeAudioSwing.pitch = 1.0f;
        if (currentSwingPowerState == PowerSledgeSwingPowerState.Normal)
            powerSledgeAudioSwing.volume = UnityEngine.Random.Range(0.35f, 0.65f);
        else
            powerSledgeAudioSwing.volume = UnityEngine.Random.Range(0.7f, 0.9f);
        powerSledgeAudioSwing.clip = SwingSounds[UnityEngine.Random.Range(0, SwingSounds.Length)];
        powerSledgeAudioSwing.Play();
        // Pitch is reset to 1 before Play and randomized after it, so each swing lands between 0.9
        // and 1.1 instead of drifting from the last value. The change applies to the sound already
        // playing.
        powerSledgeAudioSwing.pitch = UnityEngine.Random.Range(powerSledgeAudioSwing.pitch - 0.1f, powerSledgeAudioSwing.pitch + 0.1f);
    }

    public void PlayCrackSound() {
        // PlayOneShot on the charge-up source lets the crack layer over any charge-up sound still
        // playing.
        powerSledgeAudio.PlayOneShot(CrackSound, 1.0f);
    }
}
