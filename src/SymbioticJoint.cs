/*
 * Drives a joint's local scale and rotation from four handlers that Update runs in a fixed order
 * before blending their results. The health and proximity handlers choose scale offsets. These are
 * added to the scale captured in Start and approached with SmoothDamp. The shake handler sometimes
 * starts a coroutine that jitters the rotation and may play a random clip. The movement handler
 * picks a jittered target rotation that Update slerps toward while no shake runs. The proximity,
 * shake and movement checks each keep their own counter against the one DurationCounter. A dead
 * HealthMonitor suppresses proximity scaling, shakes and jitter.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class SymbioticJoint : MonoBehaviour
{
    public bool DoDebug;
    [Tooltip("If greater than one, this will scale based on the player distance")]
    public float PlayerProximityMinDistance = 7;
    [Tooltip("Adds this to the local scale if the player is in a certain distance")]
    public Vector3 PlayerProximityLocalScale = new Vector3(0f, 0.6f, 0f);
    /// <summary>
    /// The smoothTime for SmoothDamp in Update, roughly the seconds needed to reach the target
    /// scale.
    /// </summary>
    public float PlayerScaleSpeedModifier = 0.2f;
    [Tooltip("Should this react to health? If provided, this overrides some other things if it's dead")]
    [Space(5f)]
    public Health HealthMonitor;
    [Tooltip("Modify the default localScale on damage (adds)")]
    public Vector3 HealthScaleOnDamage = new Vector3(0.1f, 0.4f, 0.1f);
    [Tooltip("Modify the default localScale on death (adds)")]
    public Vector3 HealthScaleOnDeath = new Vector3(0f, -0.2f, 0f);
    [Space(5f)]
    [Tooltip("How fast should the rotation happen")]
    public float RotationSpeedModifier = 6.2f;
    [Tooltip("How frequently should we check for our movement direction")]
    public float DurationCounter = 1;
    [Tooltip("Monitor a transform to determine which direction we should rotate to")]
    [Space(5f)]
    public Transform MonitorMovementTransform;
    public Vector3 ForwardRotationMovement = new Vector3(2f, 0, 0);
    public Vector3 BackRotationMovement = new Vector3(-2, 0, 0);
    public Vector3 LeftRotationMovement = new Vector3(0, 0, 2);
    public Vector3 RightRotationMovement = new Vector3(0, 0, -2);
    [Tooltip("Random shake intensity")]
    [Space(5f)]
    public float ShakeIntensity = 0.01f;
    [Tooltip("How often should we check if a random shake should happen")]
    public float ShakeFrequency = 0.9f;
    [Tooltip("A sound effect when a shake happens")]
    public AudioClip[] ShakeSoundFX;
    [Tooltip("How loud is this shake volume")]
    public float ShakeSoundFXVolume = 0.3f;
    private Transform _transform;
    private Vector3 lastPosition;
    private Transform player;
    private Transform monitor;
    private Quaternion defaultLocalRotation;
    private AudioSource symbioticAudio;
    private float counter;
    private Vector3 diffAngle;
    private Quaternion targetRotation;
    private Vector3 angleMod;
    private Vector3 targetScale;
    private Vector3 scaleMod;
    private Vector3 defaultLocalScale;
    private bool doMonitorHealth;
    private Vector3 healthLocalScale;
    private Vector3 playerLocalScale;
    private float proximityCounter;
    /// <summary>
    /// Starts at 100, so shake clips stay silent until the first proximity measurement, unless
    /// PlayerProximityMinDistance * 2 is over 100.
    /// </summary>
    private float lastPlayerDistance = 100;
    private float shakeCounter;
    private bool isShaking;
    private float movementCounter;

    public virtual void Awake()
    {
        _transform = transform;
        monitor = _transform;
        var audioManager = AudioManager.GetInstance();
        // Priority 128 is the default level. HandlePlayerProximity raises it to 2 (0 is highest)
        // while the player is close.
        symbioticAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_symbiotic");
        symbioticAudio.volume = ShakeSoundFXVolume;
        symbioticAudio.priority = 128;

        if (MonitorMovementTransform)
        {
            monitor = MonitorMovementTransform;
        }

        DurationCounter += UnityEngine.Random.Range(0.9f, 1.1f);

        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));

        if (HealthMonitor)
        {
            doMonitorHealth = true;
        }
    }

    public virtual void Start()
    {
        // Captured in Start, after every Awake. The scale targets and the rotation targets are
        // both built on these defaults.
        lastPosition = _transform.position;
        defaultLocalScale = _transform.localScale;
        defaultLocalRotation = _transform.localRotation;
    }

    public virtual void HandleHealthMonitor(float deltaTime)
    {
        if (doMonitorHealth)
        {
            // Death takes precedence over damage. Any last damage type other than None selects the
            // damage offset.
            if (HealthMonitor.IsDead())
            {
                healthLocalScale = HealthScaleOnDeath;
            }
            else if (HealthMonitor.GetLastHealthDamageType() != HealthDamageType.None)
            {
                healthLocalScale = HealthScaleOnDamage;
            }
            else
            {
                healthLocalScale = Vector3.zero;
            }
        }
    }

    public virtual void HandlePlayerProximity(float deltaTime)
    {
        if (proximityCounter > DurationCounter)
        {
            proximityCounter = 0;
            bool letCheck = true;
            
            if (doMonitorHealth && HealthMonitor.IsDead())
            {
                letCheck = false;
            }

            // Reset on every check, so a dead joint or a disabled check leaves no proximity
            // offset. The audio priority is not reset here.
            playerLocalScale = Vector3.zero;

            if (letCheck && PlayerProximityMinDistance > 0)
            {
                // Example: with a minimum of 7, a distance of 5 adds (0, 0.6, 0) and sets priority
                // 2. A distance of 8 adds nothing and sets priority 128.
                lastPlayerDistance = Vector3.Distance(_transform.position, player.position);
                if (lastPlayerDistance < PlayerProximityMinDistance)
                {
                    playerLocalScale = PlayerProximityLocalScale;
                    symbioticAudio.priority = 2;
                }
                else
                {
                    symbioticAudio.priority = 128;
                }
            }
        }
        proximityCounter += deltaTime;
    }

    public virtual void HandleShake(float deltaTime)
    {
        if (shakeCounter > DurationCounter)
        {
            shakeCounter = 0;
            bool letCheck = true;

            if (doMonitorHealth && HealthMonitor.IsDead())
            {
                letCheck = false;
            }

            if (letCheck)
            {
                // The isShaking check stops a second shake coroutine from overlapping one that is
                // already running.
                if (UnityEngine.Random.value > ShakeFrequency && !isShaking)
                {
                    StartCoroutine(StartShaking(ShakeIntensity));
                }
            }
        }

        shakeCounter += deltaTime;
    }

    public virtual IEnumerator StartShaking(float intensity)
    {
        isShaking = true;
        if (intensity <= 0)
        {
            intensity = 0.09f;
        }
        var originRotation = defaultLocalRotation;
        // Without clips, a shake lasts 1 to 3 s. With clips, it lasts the clip length plus 0.5 to
        // 1 s, so a 2 s clip gives 2.5 to 3 s even when the clip is not heard.
        var max = UnityEngine.Random.Range(1f, 3f);
        if (ShakeSoundFX != null && ShakeSoundFX.Length > 0)
        {
            symbioticAudio.clip = ShakeSoundFX[UnityEngine.Random.Range(0, ShakeSoundFX.Length)];
            // With a minimum of 7, the sound plays only if the last measured distance is under 14.
            if (lastPlayerDistance < PlayerProximityMinDistance * 2f)
            {
                symbioticAudio.pitch = UnityEngine.Random.Range(0.75f, 1.1f);
                symbioticAudio.Play();
            }
            max = symbioticAudio.clip.length + UnityEngine.Random.Range(0.5f, 1f);
        }
        var counter = 0f;
        while (counter < max)
        {
            // Each frame draws a fresh offset around the default rotation, so the jitter does not
            // build up.
            _transform.localRotation = GetSubtleRotation(originRotation, intensity);
            counter += Time.deltaTime;
            yield return null;
        }

        // Snaps back to the default rotation. Update's slerp then takes over again once isShaking
        // is false.
        _transform.localRotation = defaultLocalRotation;
        isShaking = false;
    }

    public virtual Quaternion GetSubtleRotation(Quaternion originRotation, float intensity)
    {
        // The random offsets are added straight to the x, y and z components, and w is kept. The
        // result is not renormalized here, so only small intensities give a small tilt.
        return new Quaternion
        (
            originRotation.x + UnityEngine.Random.Range(-intensity, intensity),
            originRotation.y + UnityEngine.Random.Range(-intensity, intensity),
            originRotation.z + UnityEngine.Random.Range(-intensity, intensity),
            originRotation.w
        );
    }

    public virtual void HandleMovementRotation(float deltaTime)
    {
        if (movementCounter > DurationCounter)
        {
            movementCounter = 0;
            bool letCheck = true;

            if (doMonitorHealth && HealthMonitor.IsDead())
            {
                letCheck = false;
            }

            if (letCheck)
            {
                // Example: a ShakeIntensity of 0.01 gives up to ±0.0115 on each component.
                targetRotation = GetSubtleRotation(defaultLocalRotation, ShakeIntensity * 1.15f);
            }
            else
            {
                targetRotation = defaultLocalRotation;
            }

            if (DoDebug)
            {
                Debug.Log("SymbioticJoint: target rotation = " + targetRotation + ", diffAngle = " + diffAngle + ", playerLocalScale = " + playerLocalScale + ", healthLocalScale = " + healthLocalScale);
            }
        }

        movementCounter += deltaTime;
    }

    public virtual void Update()
    {
        HandleHealthMonitor(Time.deltaTime);
        HandlePlayerProximity(Time.deltaTime);
        HandleShake(Time.deltaTime);
        HandleMovementRotation(Time.deltaTime);

        // Example: default (1,1,1), plus the damage offset (0.1,0.4,0.1), plus the player offset
        // (0,0.6,0), gives (1.1,2.0,1.1).
        targetScale = defaultLocalScale + healthLocalScale + playerLocalScale;

        // While a shake runs, the coroutine sets the rotation, and the slerp would fight it.
        if (!isShaking)
        {
            // The t value is deltaTime * 6.2, which is about 0.10 per frame at 60 fps.
            _transform.localRotation = Quaternion.Slerp(_transform.localRotation, targetRotation, Time.deltaTime * RotationSpeedModifier);
        }

        // scaleMod carries SmoothDamp's velocity from frame to frame, so it must stay a field.
        _transform.localScale = Vector3.SmoothDamp(_transform.localScale, targetScale, ref scaleMod, PlayerScaleSpeedModifier);
    }

    public virtual void Main()
    {
    }
}
