/*
 * Runs a held tool that either launches pooled projectiles from a turret point or drives a
 * continuous particle beam with looping sound, light flicker and an optional line renderer, while
 * a child PowerConsumer is drained. Awake caches components and player references and creates the
 * audio sources. Start registers a listener on ItemTool, reconciles the activation flag with saved
 * game data, and at the end of the first frame stops all emission and builds the projectile pool.
 * Update runs only while the tool is held: it turns button presses into changes of isActivated,
 * repeats firing every FullyAutomaticSpeed seconds while the button stays down, and stops firing
 * on release or when power runs out. Once a second it charges power and scales particles and
 * volume by the charge left; scene loads re-check the pool and look up the CullingManager again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

using Rewired;

[Serializable]
[RequireComponent (typeof (Activatable))]
public class IonEmulsifier : MonoBehaviour
{
    /// <summary>
    /// Rewired action id that Update passes to GetButtonDown, GetButtonUp and GetButton to read the
    /// main fire input.
    /// </summary>
    private const int MainFireAction = 9;

    private Transform _transform;

    public AudioClip ClickSound;
    public AudioClip BeamSound;
    public AudioClip BeamDisengageSound;
    public AudioClip ShotFiredSound;

    /// <summary>
    /// Read only in Start, and only when game data holds no record for this object; it then decides
    /// the initial activation and saves it.
    /// </summary>
    public bool StartOn = false;

    [Tooltip ("Rings to spin when firing")]
    public Transform[] Rings;

    [Tooltip ("Speed of rings when firing")]
    public float RingSpeed = 10;

    [Tooltip ("A barrel part to animate when firing")]
    public Transform BarrelPart;

    [Tooltip ("The direction and distance to move the barrel when firing")]
    public Vector3 BarrelPartDirection;

    public LayerMask ForceLayerMask;
    public float ForcePushDistance = 10;

    /// <summary>
    /// StopFiring plays the disengage clip only when the firing stretch lasted longer than this
    /// many seconds: 3 s of beam plays it, a 1 s tap does not.
    /// </summary>
    public float BeamDisengageSoundTime = 2.5f;

    public bool IsFireWeapon = false;

    public float FireShakeIntensity = 0.05f;

    [Tooltip ("Adjusts the particle settings when power runs out")]
    public float LowPowerParticleModifier = 0.5f;

    [Tooltip ("If there is a LineRenderer child object, this determines the distance of it")]
    public float LineRendererDistance = 100.0f;

    public LayerMask TargetLayerMask;
    public float TargetingMaxDistance = 500;

    public EffectSettings effectSettings;

    public GameObject firebolt;
    public GameObject missedFirebolt;

    public float ProjectileSpeed = 40.0f;

    /// <summary>
    /// Seconds between the repeat HandleFiring calls made while the button is held; any positive
    /// value also makes both particle systems loop in Awake.
    /// </summary>
    public float FullyAutomaticSpeed = 1.0f;

    private GameDataManager gameDataManager;

    private bool isActivated = false;

    private AudioSource ionEmulsifierAudio;
    private AudioSource ionEmulsifierDisengageAudio;
    private AudioSource ionShotFiredAudio;
    private PowerConsumer powerConsumer;
    private ParticleSystem part;
    private ParticleSystem partAdjusted;
    private PlayerManager playerManager;
    private PhysicsFPSWalker physicsFPSWalker;

    private float sputteringCounter = 0;
    /// <summary>
    /// Update adds deltaTime here; once it passes 1 s, the power charge and low-power adjustment
    /// run and it resets to 0.
    /// </summary>
    private float counter = 0;

    private Light particleLights;

    private Headbob playerHeadbob;
    private PlayerHelmet playerHelmet;

    private Headbob headbob;

    private LineRenderer line;

    private Rewired.Player replayer;

    private float defaultVolume;

    private float defaultStartLifetime;
    private float defaultStartSpeed;
    private float defaultStartSize;

    private float adjustedStartLifetime;
    private float adjustedStartSpeed;
    private float adjustedStartSize;

    private CullingManager cullingManager;

    private ItemTool itemTool;

    private GameObject currentGo;

    /// <summary>
    /// Set while a ShakeWithFireProjectile coroutine is running, so _fire does not stack
    /// overlapping shakes.
    /// </summary>
    private bool isShakingWithFireProjectile = false;

    /// <summary>
    /// When a child named "TurretPoint" exists, HandleFiring uses projectile mode instead of beam
    /// mode; it is also the spawn pose for pooled projectiles.
    /// </summary>
    private Transform turrentPoint;
    private Transform defaultTarget;

    /// <summary>
    /// Pool of inactive projectiles; stays null until CheckLoadProjectiles builds it, which happens
    /// only for objects whose name contains "Drill".
    /// </summary>
    private Queue<GameObject> projectileQueue;

    /// <summary>
    /// Seconds spent firing since the last StopFiring, which resets it.
    /// </summary>
    private float firingTimeCount;

    public void Awake()
    {
        _transform = transform;

        replayer = ReInput.players.GetPlayer (0);

        gameDataManager = GameDataManager.GetInstance ();

        itemTool = (ItemTool)_transform.GetComponent (typeof(ItemTool));

        // Awake expects a GameObject named "CullingManager" to exist in the scene at this point.
        cullingManager = (CullingManager)GameObject.Find ("CullingManager").GetComponent (typeof(CullingManager));

        // DidAwake returns this flag.
        didAwake = true;

        Transform transformLineRenderer = _transform.Find ("LineRenderer");
        if (transformLineRenderer)
        {
            line = (LineRenderer)transformLineRenderer.GetComponent (typeof(LineRenderer));
        }

        powerConsumer = (PowerConsumer)_transform.GetComponentInChildren (typeof(PowerConsumer));

        Cullee cullee = (Cullee)_transform.GetComponent (typeof(Cullee));

        AudioManager audioManager = AudioManager.GetInstance ();

        // The looping beam source is always created; the disengage and shot-fired sources are
        // created only when their clips are assigned, and later code checks them for null.
        ionEmulsifierAudio = audioManager.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_ionemulsifier", cullee);
        ionEmulsifierAudio.clip = BeamSound;
        ionEmulsifierAudio.priority = 50;
        ionEmulsifierAudio.panStereo = 0.7f;

        if (BeamDisengageSound != null)
        {
            ionEmulsifierDisengageAudio = audioManager.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_ionemulsifierdisenaged", cullee);
            ionEmulsifierDisengageAudio.clip = BeamDisengageSound;
            ionEmulsifierDisengageAudio.priority = 75;
            ionEmulsifierDisengageAudio.loop = false;
            ionEmulsifierDisengageAudio.panStereo = 0.7f;
        }

        if (ShotFiredSound != null)
        {
            ionShotFiredAudio = audioManager.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_iondrillshotfired", cullee);
            ionShotFiredAudio.clip = ShotFiredSound;
            ionShotFiredAudio.priority = 50;
            ionShotFiredAudio.panStereo = 0.7f;
        }

        // Captured once; Update derives targetVolume from it and eases the beam volume toward that
        // target.
        defaultVolume = ionEmulsifierAudio.volume;

        Transform playerTransform = (Transform)GameObject.FindWithTag ("Player").GetComponent (typeof(Transform));
        playerManager = (PlayerManager)playerTransform.GetComponent (typeof(PlayerManager));

        playerHeadbob = playerManager.GetHeadbob ();
        playerHelmet = playerManager.GetPlayerHelmet ();

        physicsFPSWalker = playerManager.GetPhysicsFPSWalker ();

        headbob = playerManager.GetHeadbob ();

        part = (ParticleSystem)_transform.Find ("IonEmulsifierParticleEmitter").GetComponent (typeof(ParticleSystem));

        // Get the lights under the particles gameObject.

        particleLights = (Light)_transform.Find ("ParticleLights").GetComponent (typeof(Light));
        // Detaches the particle light from the Cullee; from here on this class switches it on when
        // firing and off in StopFiring.
        cullee.RemoveLightFromCullee (particleLights);

        // IsFiring reads enableEmission, so clearing it here marks the tool as not firing.
        part.enableEmission = false;
        isActivated = false;

        // Defaults are stored so the low-power branch in Update can scale from them and later
        // restore them.
        defaultStartSpeed = part.startSpeed;
        defaultStartLifetime = part.startLifetime;
        defaultStartSize = part.startSize;
        // The adjusted emitter is looked up as a child of the main emitter, not of this object.
        partAdjusted = (ParticleSystem)part.transform.Find ("IonEmulsifierParticleEmitterAdjusted").GetComponent (typeof(ParticleSystem));

        if (partAdjusted)
        {
            adjustedStartSize = partAdjusted.startSize;
            adjustedStartSpeed = partAdjusted.startSpeed;
            adjustedStartLifetime = partAdjusted.startLifetime;
        }

        Transform turretPointTransform = _transform.Find ("TurretPoint");

        if (turretPointTransform)
        {
            turrentPoint = (Transform)turretPointTransform.GetComponent (typeof(Transform));
        }

        Transform defaultTargetTransform = _transform.Find ("DefaultTarget");

        if (defaultTargetTransform)
        {
            defaultTarget = (Transform)defaultTargetTransform.GetComponent (typeof(Transform));
        }

        // Looping keeps both systems emitting for as long as enableEmission stays on between
        // automatic shots, instead of ending after one duration.
        if (FullyAutomaticSpeed > 0)
        {
            part.loop = true;
            partAdjusted.loop = true;
        }

        // This subscription is removed in OnDestroy, and also when the Death or ExitGame scene
        // loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private bool didAwake;

    public bool DidAwake ()
    {
        return didAwake;
    }

    /// <summary>
    /// Created with the component and handed to ItemTool in Start, with a back-reference to this
    /// instance.
    /// </summary>
    private IonItemToolListener ionItemToolListener = new IonItemToolListener ();

    public IEnumerator Start ()
    {
        if (line)
        {
            line.enabled = false;
        }

        ionItemToolListener.ionEmulsifier = this;
        // The ItemTool is set to toggle activation and not to activate on swing.
        itemTool.SetItemToolListener (ionItemToolListener);

        itemTool.SetActivateWithSwing (false);
        itemTool.SetActivateToggleable (true);

        // Falls back to false when no value is saved under this object's GUID.
        isActivated = gameDataManager.GetData (gameDataManager.GetGUID (_transform.gameObject), false);

        // If no data has been recorded or the enabled settings of the gameobject don't match our game data, we need to update.

        if (!gameDataManager.HasData (_transform.gameObject, isActivated))
        {
            if (StartOn)
            {
                isActivated = true;
                gameDataManager.SetData (gameDataManager.GetGUID (_transform.gameObject), isActivated);
            } else
            {
                isActivated = false;
                gameDataManager.SetData (gameDataManager.GetGUID (_transform.gameObject), isActivated);
            }
        } else
        {
            // When data exists, the saved flag is kept only while power remains; without power it
            // is forced to false and saved that way.
            if (powerConsumer.HasPower ())
            {
                if (isActivated)
                {
                } else
                {
                    isActivated = false;
                    gameDataManager.SetData (gameDataManager.GetGUID (_transform.gameObject), isActivated);
                }
            } else
            {
                isActivated = false;
                gameDataManager.SetData (gameDataManager.GetGUID (_transform.gameObject), isActivated);
            }
        }

        // Make sure we set our game data appropriately in case it isn't recorded yet.

        gameDataManager.SetData (gameDataManager.GetGUID (_transform.gameObject), isActivated);

        // Everything after this runs at the end of the first frame, after the frame's Update calls
        // have run.
        yield return new WaitForEndOfFrame ();

        particleLights.enabled = false;

        // firingTimeCount is still 0 here, so the disengage clip stays silent unless
        // BeamDisengageSoundTime is negative.
        Stop ();

        CheckLoadProjectiles ();
    }

    private bool isMovingBarrel;

    private float lastFireTime = -1;

    /// <summary>
    /// Shakes only when ItemTool is not already shaking. The shake lasts 0.25 s, and joystick
    /// vibration then starts with random arguments unless it is already vibrating.
    /// </summary>
    public IEnumerator ShakeWithFireProjectile ()
    {
        if (!itemTool.IsShaking ())
        {
            isShakingWithFireProjectile = true;
            itemTool.StartShaking ();
            yield return new WaitForSeconds (0.25f);
            itemTool.StopShaking ();
            isShakingWithFireProjectile = false;

            if (!playerManager.IsJoystickVibrating ())
            {
                StartCoroutine (playerManager.StartJoystickVibration (UnityEngine.Random.Range (0.2f, 0.3f), UnityEngine.Random.Range (0.15f, 0.2f)));
            }
        }
    }

    /// <summary>
    /// Firing state is the main emitter's enableEmission flag: HandleFiring and _fire set it, and
    /// StopFiring clears it.
    /// </summary>
    public bool IsFiring ()
    {
        return part.enableEmission;
    }

    /// <summary>
    /// Takes the next pooled projectile; an empty queue does nothing. A destroyed entry (Unity
    /// null) fires nothing and starts a rebuild of the pool spread over 15 frames. Dequeued
    /// projectiles are not put back here; each Projectile holds the queue through
    /// SetProjectileQueue.
    /// </summary>
    public void _fire ()
    {
        if (projectileQueue.Count > 0)
        {
            GameObject projectile = projectileQueue.Dequeue ();

            if (projectile != null)
            {
                projectile.SetActive (true);
                PlayOneShotFire ();
                Projectile p = (Projectile)projectile.GetComponent (typeof(Projectile));
                p.GetTransform ().position = turrentPoint.position;
                p.GetTransform ().rotation = turrentPoint.rotation;
                // Keeps the turret's pitch and yaw and gives a random roll between 0 and 33
                // degrees.
                p.GetTransform ().localEulerAngles = Quaternion.Euler (p.GetTransform ().localEulerAngles.x, p.GetTransform ().localEulerAngles.y, UnityEngine.Random.Range (0f, 33f)).eulerAngles;
                // Pooled instances are reused, so both velocities are cleared before AddForce
                // applies a fresh push along the new forward.
                p.GetRigidbody ().angularVelocity = Vector3.zero;
                p.GetRigidbody ().velocity = Vector3.zero;

                if (p != null)
                {
                    p.Fire ();
                }

                if (!isShakingWithFireProjectile)
                {
                    StartCoroutine (ShakeWithFireProjectile ());
                }

                if (BarrelPart && !isMovingBarrel)
                {
                    StartCoroutine (MoveBarrel ());
                }
                // Uses the default ForceMode.Force, so ProjectileSpeed acts as a force applied
                // over one physics step.
                p.GetRigidbody ().AddForce (projectile.transform.forward * ProjectileSpeed);
                // Turning emission on makes IsFiring true, so Update's release handling and
                // per-second power charge also apply in projectile mode.
                part.enableEmission = true;
                part.Play ();
                particleLights.enabled = true;
                // Each shot charges one per-second unit of power, on top of the charge Update
                // applies once a second while firing.
                powerConsumer.UsePowerPerSecond ();

                lastFireTime = Time.time;
            } else
            {
                StartCoroutine (InstantiateProjectiles ());
            }
        }

    }

    /// <summary>
    /// Pushes BarrelPart out by BarrelPartDirection in 0.075 s and back in 0.1 s; isMovingBarrel
    /// blocks overlapping runs, which would otherwise capture a start position in mid-motion.
    /// </summary>
    public IEnumerator MoveBarrel ()
    {
        isMovingBarrel = true;

        Vector3 startLocalPos = BarrelPart.localPosition;
        Vector3 endLocalPos = startLocalPos + BarrelPartDirection;

        float duration = 0.075f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;

        float amount = 0;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = (timeDiff / duration);

            // Smootherstep 6t^5 - 15t^4 + 10t^3: t = 0.25 gives about 0.104 and t = 0.5 gives 0.5.
            // On the last frame t can pass 1 (t = 1.2 gives about 1.106), but Vector3.Lerp clamps
            // to the end point.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            BarrelPart.localPosition = Vector3.Lerp (startLocalPos, endLocalPos, amount);
            yield return null;
        }

        duration = 0.1f;
        startTime = Time.time;
        timeDiff = Time.time - startTime;

        amount = 0;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = (timeDiff / duration);

            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            BarrelPart.localPosition = Vector3.Lerp (endLocalPos, startLocalPos, amount);
            yield return null;
        }


        isMovingBarrel = false;
    }

    /// <summary>
    /// Plays the shot clip with a random pitch between 0.75 and 1.0, and only while power remains.
    /// </summary>
    public void PlayOneShotFire ()
    {
        if (ionShotFiredAudio != null && ShotFiredSound != null && powerConsumer.HasPower ())
        {
            ionShotFiredAudio.pitch = UnityEngine.Random.Range (0.75f, 1.0f);
            ionShotFiredAudio.Play ();
        }
    }

    /// <summary>
    /// Projectile mode fires only when there is power. Beam mode turns on emission, light, looping
    /// audio, the line renderer and continuous shaking, all of which last until StopFiring.
    /// </summary>
    public void HandleFiring ()
    {
        if (turrentPoint)
        {
            if (powerConsumer.HasPower ())
            {
                _fire ();
            }
        } else
        {
            // Beam mode does not check power here; Update's once-a-second check calls Stop when
            // the power is gone.
            part.enableEmission = true;
            part.Play ();
            particleLights.enabled = true;
            ionEmulsifierAudio.loop = true;
            ionEmulsifierAudio.Play ();

            if (line && !isHandlingLineRenderer)
            {
                StartCoroutine (HandleLineRenderer ());
            }

            itemTool.StartShaking ();
        }
    }

    private bool isHandlingLineRenderer;

    /// <summary>
    /// Each frame it casts a ray from one unit ahead of the tool along forward against the walker's
    /// GroundedLayerMask, up to LineRendererDistance. The line runs from the tool to the hit point
    /// or to full length, and the loop ends once emission stops or power runs out.
    /// </summary>
    public IEnumerator HandleLineRenderer ()
    {
        isHandlingLineRenderer = true;
        line.enabled = true;
        RaycastHit hit = new RaycastHit ();

        while (part.enableEmission && powerConsumer.HasPower ())
        {
            if (Physics.Raycast (_transform.position + _transform.forward, _transform.forward, out hit, LineRendererDistance, physicsFPSWalker.GroundedLayerMask))
            {
                line.SetPosition (0, _transform.position);
                line.SetPosition (1, hit.point);
            } else
            {
                line.SetPosition (0, _transform.position);
                line.SetPosition (1, _transform.position + (_transform.forward * LineRendererDistance));
            }

            yield return null;
        }

        line.enabled = false;
        isHandlingLineRenderer = false;
    }

    /// <summary>
    /// Resetting firingTimeCount at the end means each firing stretch is measured on its own for
    /// the disengage check.
    /// </summary>
    public void StopFiring ()
    {
        part.enableEmission = false;
        part.Stop ();
        particleLights.enabled = false;
        if (line)
        {
            line.enabled = false;
        }

        if (ionEmulsifierDisengageAudio != null && firingTimeCount > BeamDisengageSoundTime)
        {
            ionEmulsifierDisengageAudio.Play ();
        }

        itemTool.StopShaking ();
        ionEmulsifierAudio.Stop ();
        firingTimeCount = 0;       
    }

    private float targetVolume;
    private float automaticFireCounter = 0;
    private float lastStopTime = -1;

    public void Update ()
    {
        if (itemTool.IsHeld ())
        {
            // A press sets and saves activation only when the examined object is equipped and is
            // this tool; otherwise isActivated keeps its value. The shot sound and the first shot
            // follow immediately.
            if (replayer.GetButtonDown (MainFireAction))
            {
                // Projectile will be thrown in a time range, so reset any automatic fire counting

                automaticFireCounter = 0;

                if (playerManager.HasExamineObject () && playerManager.GetExamineObject ().IsItemEquipped () && playerManager.GetExamineObject ().GetTransform () == _transform)
                {
                    isActivated = true;
                    gameDataManager.SetData (gameDataManager.GetGUID (_transform.gameObject), isActivated);
                }

                PlayOneShotFire ();
                HandleFiring ();

            } else if (replayer.GetButtonUp (MainFireAction))
            {
                // Projectile will be thrown in a time range, so reset any automatic fire counting

                automaticFireCounter = 0;

                if (playerManager.HasExamineObject () && playerManager.GetExamineObject ().IsItemEquipped () && playerManager.GetExamineObject ().GetTransform () == _transform)
                {
                    isActivated = false;
                    gameDataManager.SetData (gameDataManager.GetGUID (_transform.gameObject), isActivated);
                }
            }

            // Sampled after any press-triggered firing above. Stop below does not update it, so
            // later branches in this frame still see the value from before the stop.
            bool isFiring = IsFiring ();

            if (!isActivated && IsFiring ())
            {
                Stop ();
            }

            if (isActivated)
            {
                if (replayer.GetButton (MainFireAction))
                {
                    // With FullyAutomaticSpeed 1.0 at 60 fps, the counter passes 1 after about 61
                    // frames, so automatic shots come just over a second apart after the shot
                    // fired on the press.
                    automaticFireCounter += Time.deltaTime;

                    if (automaticFireCounter > FullyAutomaticSpeed)
                    {
                        automaticFireCounter = 0;

                        HandleFiring ();
                    }
                }
                // No more input, let's disengage the particle emitter
                else if (isFiring)
                {
                    StopFiring ();
                }

            } else if (isFiring)
            {
                StopFiring ();
            }

            // Do visual and animation effects here...

            if (isFiring)
            {
                // Particle lights will flicker

                if (particleLights)
                {
                    particleLights.intensity = UnityEngine.Random.Range (0.5f, 1.0f);
                }
                if (Rings != null && Rings.Length > 0)
                {
                    float ringCounter = 0;
                    foreach (Transform ring in Rings)
                    {
                        // Ring i spins RingSpeed + 2i degrees per frame around its local up: with
                        // RingSpeed 10 the rings turn 10, 12, 14 degrees. The rate is not scaled
                        // by time.
                        ring.Rotate (Vector3.up * (RingSpeed + (ringCounter * 2)));
                        ringCounter += 1;
                    }
                }
                firingTimeCount += Time.deltaTime;
            }

            // Power usage

            if (counter > 1.0f)
            {
                // Runs at most about once a second. Power is charged only when firing, but the
                // out-of-power stop and the particle adjustment run even when idle.
                counter = 0;

                if (isFiring)
                {
                    powerConsumer.UsePowerPerSecond ();
                }

                if (!powerConsumer.HasPower ())
                {
                    Stop ();
                } else
                {
                    // Adjust particle settings and volume based on power remaining

                    float percentPower = powerConsumer.GetRemainingPower () * 0.01f;

                    // GetRemainingPower is scaled by 0.01. At 3 remaining, percentPower is 0.03,
                    // so lifetime, speed and size become 0.03 × 0.5 = 1.5% of default, and the
                    // volume target is clamped to at least 0.1. At 5 or more, the defaults are
                    // restored.
                    if (percentPower < 0.05f)
                    {
                        part.startLifetime = defaultStartLifetime * percentPower * LowPowerParticleModifier;
                        part.startSpeed = defaultStartSpeed * percentPower * LowPowerParticleModifier;
                        part.startSize = defaultStartSize * percentPower * LowPowerParticleModifier;

                        if (partAdjusted)
                        {
                            partAdjusted.startSpeed = adjustedStartSpeed * percentPower * LowPowerParticleModifier;
                            partAdjusted.startLifetime = adjustedStartLifetime * percentPower * LowPowerParticleModifier;
                            partAdjusted.startSize = adjustedStartSize * percentPower * LowPowerParticleModifier;
                        }

                        targetVolume = Mathf.Clamp (defaultVolume * percentPower, 0.1f, 1);
                    } else
                    {
                        part.startLifetime = defaultStartLifetime;
                        part.startSpeed = defaultStartSpeed;
                        part.startSize = defaultStartSize;

                        if (partAdjusted)
                        {
                            partAdjusted.startSpeed = adjustedStartSpeed;
                            partAdjusted.startLifetime = adjustedStartLifetime;
                            partAdjusted.startSize = adjustedStartSize;
                        }

                        targetVolume = defaultVolume;
                    }
                }
            }

            // Each frame the volume moves the fraction deltaTime of the remaining gap toward the
            // target, about 1.7% per frame at 60 fps.
            ionEmulsifierAudio.volume = Mathf.Lerp (ionEmulsifierAudio.volume, targetVolume, Time.deltaTime);

            counter += Time.deltaTime;
        }
    }

    public IEnumerator Activate ()
    {
        yield return null;
    }

    /// <summary>
    /// Builds all 15 projectiles in one frame and replaces the queue. It needs firebolt and
    /// turrentPoint, and each instance with a Projectile component gets the new queue.
    /// </summary>
    public void FastInstantiateProjectiles ()
    {
            
        projectileQueue = new Queue<GameObject> ();

        for (var i = 0; i < 15; i++)
        {
            GameObject grenade = UnityEngine.Object.Instantiate<GameObject> (firebolt, turrentPoint.position, turrentPoint.rotation) as GameObject;

            grenade.SetActive (false);

            Projectile p = (Projectile)grenade.GetComponent (typeof(Projectile));
            if (p != null)
            {
                p.SetProjectileQueue (projectileQueue);    
            }
            projectileQueue.Enqueue (grenade);
        }
    }

    /// <summary>
    /// Same as FastInstantiateProjectiles but one projectile per frame. The new queue is assigned
    /// first, so _fire during the build sees only the part created so far.
    /// </summary>
    public IEnumerator InstantiateProjectiles ()
    {
        projectileQueue = new Queue<GameObject> ();

        for (var i = 0; i < 15; i++)
        {
            GameObject projectile = UnityEngine.Object.Instantiate<GameObject> (firebolt, turrentPoint.position, turrentPoint.rotation) as GameObject;

            projectile.SetActive (false);

            Projectile p = (Projectile)projectile.GetComponent (typeof(Projectile));
            if (p != null)
            {
                p.SetProjectileQueue (projectileQueue);    
            }
            projectileQueue.Enqueue (projectile);
            yield return null;
        }

        Debug.Log ("ProjectileQueue Count" + projectileQueue.Count);
    }

    /// <summary>
    /// Wraps StopFiring; Start, Update and the low-power check call it.
    /// </summary>
    public void Stop ()
    {
        StopFiring ();
    }

    private GameObject GetTarget ()
    {
        if (turrentPoint)
        {
            RaycastHit hit = new RaycastHit ();

            if (Physics.Raycast (turrentPoint.position, turrentPoint.forward, out hit, TargetingMaxDistance, TargetLayerMask))
            {
                if (hit.collider)
                {
                    Cullee cullee = cullingManager.GetCullee (hit.collider);

                    if (cullee)
                    {
                        return cullee.GetTransform ().gameObject;
                    }
                }
            }
        }

        return null;
    }

    public void OnParticleCollision (GameObject other)
    {

    }

    /// <summary>
    /// Unsubscribing keeps the scene-load handler from running after this component is destroyed.
    /// </summary>
    public void OnDestroy ()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// On the Death or ExitGame scenes it unsubscribes. The pool is re-checked on every scene
    /// except Death, ExitGame and Introduction, and the CullingManager reference is replaced only
    /// if one is found.
    /// </summary>
    public void OnSceneLoaded (Scene loadedScene, LoadSceneMode mode)
    {
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
        {
            CheckLoadProjectiles ();
        }

        GameObject cullingManagerGO = GameObject.Find ("CullingManager");
        if (cullingManagerGO)
        {
            cullingManager = (CullingManager)cullingManagerGO.GetComponent (typeof(CullingManager));
        }
    }

    /// <summary>
    /// Acts only on objects whose name contains "Drill". The pool is built when it is null or when
    /// its front entry was destroyed (Unity null); an empty queue is left as is, and only the front
    /// entry is checked.
    /// </summary>
    private void CheckLoadProjectiles ()
    {
        if (this.name.Contains ("Drill"))
        {
            // If our projectileQueue is null, instantiate projectiles
            if (projectileQueue == null)
            {
 
                FastInstantiateProjectiles ();
            } else
            {
                // If projectileQueue's first object is null, we need to re-instantiate projectiles
                if (projectileQueue.Count > 0)
                {
                    GameObject projectile = projectileQueue.Peek ();
                    if (projectile == null)
                    {
 
                        FastInstantiateProjectiles ();
                    }
                }
            }
        }
    }
}
