/*
 * Animates a set of objects from their current pose to destination poses when HandleFallingEvent
 * is called, with break and impact sounds, particles, a camera shake and a delayed player voice
 * line. Awake finds the player's PlayerManager for its vocal audio and Headbob. Start reads a
 * persisted flag for this GameObject from GameDataManager and, if it is set, snaps every object to
 * its destination. HandleFallingEvent sets that flag at once and runs one coroutine per object,
 * each easing its object over fallDuration and then firing the impact effects.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class FallingObjectEvent : MonoBehaviour
{
    public FallingObject[] FallingObjects;

    [Tooltip("Particles to play at the start of the fall event")]
    public ParticleSystem[] BreakParticles;

    [Tooltip("Particles to play at the impact of the fall event")]
    public ParticleSystem[] ImpactParticles;

    /// <summary>
    /// Values above 0.001 shake the camera: a new shake clamps the value to 0.3–0.5, while an
    /// ongoing shake receives the raw value for 0.25 s.
    /// </summary>
    [Tooltip("If true, the player camera will shake a bit on impact")]
    public float ShakeIntensityOnImpact;

    [Tooltip("A player vocal audio sound snippet to play when this triggers")]
    public PlayerVocalAudioType OnTriggerPlayerVocalAudio;

    [Tooltip("How long after the falling triggers until the player vocal audio plays?")]
    public float OnTriggerPlayerVocalAudioWaitDuration;

    private Transform _transform;

    private GameDataManager gameDataManager;

    private Transform player;

    private PlayerVocalAudio playerVocalAudio;

    private Headbob headbob;

    private Collider gizmosCollider;

    public FallingObjectEvent()
    {
        OnTriggerPlayerVocalAudioWaitDuration = 2.5f;
    }

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        headbob = playerManager.GetHeadbob();
    }

    public virtual void Start()
    {
        // Restores the fallen state on load without replaying it: each body is made kinematic and
        // moved to its destination.
        if (DidFall())
        {
            FallingObject[] fallingObjects = FallingObjects;
            foreach (FallingObject fallingObject in fallingObjects)
            {
                if ((bool)fallingObject.fallingObject)
                {
                    fallingObject.fallingObject.isKinematic = true;
                    if ((bool)fallingObject.fallingObject.transform)
                    {
                        fallingObject.fallingObject.transform.position = fallingObject.destinationTransform.position;
                        fallingObject.fallingObject.transform.rotation = fallingObject.destinationTransform.rotation;
                    }
                }
            }
        }
        // Particle systems that are not already playing get emission disabled, so none emits until
        // the fall turns emission back on.
        if (BreakParticles != null && BreakParticles.Length > 0)
        {
            ParticleSystem[] breakParticles = BreakParticles;
            foreach (ParticleSystem particleSystem in breakParticles)
            {
                if (!particleSystem.isPlaying)
                {
                    ParticleSystem.EmissionModule emission = particleSystem.emission;
                    emission.enabled = false;
                }
            }
        }
        if (ImpactParticles != null && ImpactParticles.Length > 0)
        {
            ParticleSystem[] impactParticles = ImpactParticles;
            foreach (ParticleSystem particleSystem2 in impactParticles)
            {
                if (!particleSystem2.isPlaying)
                {
                    ParticleSystem.EmissionModule emission2 = particleSystem2.emission;
                    emission2.enabled = false;
                }
            }
        }
    }

    public virtual bool DidFall()
    {
        return gameDataManager.HasData(_transform.gameObject, false);
    }

    /// <summary>
    /// DidFall is not checked here, so each call replays the whole fall and voice line; the flag is
    /// written before any animation finishes.
    /// </summary>
    public virtual void HandleFallingEvent()
    {
        FallingObject[] fallingObjects = FallingObjects;
        foreach (FallingObject fo in fallingObjects)
        {
            StartCoroutine(HandleFallingObject(fo));
        }
        gameDataManager.SetData(_transform.gameObject, true);
        StartCoroutine(HandlePlayerVocalAudio());
    }

    private IEnumerator HandlePlayerVocalAudio()
    {
        yield return new WaitForSeconds(OnTriggerPlayerVocalAudioWaitDuration);
        playerVocalAudio.PlayVocalAudioType(OnTriggerPlayerVocalAudio);
    }

    private IEnumerator HandleFallingObject(FallingObject fo)
    {
        if ((bool)fo.breakSoundEffect)
        {
            fo.breakSoundEffect.Play();
        }
        // Every object's coroutine walks all BreakParticles; because systems already playing are
        // skipped, with several objects only the first coroutine starts them.
        if (BreakParticles != null && BreakParticles.Length > 0)
        {
            ParticleSystem[] breakParticles = BreakParticles;
            foreach (ParticleSystem particleSystem in breakParticles)
            {
                if (!particleSystem.isPlaying)
                {
                    ParticleSystem.EmissionModule emission = particleSystem.emission;
                    emission.enabled = true;
                    particleSystem.Play();
                }
            }
        }
        if ((bool)fo.fallingObject)
        {
            float duration = fo.fallDuration;
            // A fallDuration that is zero, negative or NaN falls back to 0.3 s, which keeps the
            // division below finite.
            if (!(duration > 0f))
            {
                duration = 0.3f;
            }
            float startTime = Time.time;
            // timeDiff starts at 0, so the loop body runs at least once.
            float timeDiff = Time.time - startTime;
            float amount = 0f;
            Transform fallTransform = fo.fallingObject.transform;
            Vector3 startP = fallTransform.position;
            Vector3 endP = fo.destinationTransform.position;
            Quaternion startR = fallTransform.rotation;
            Quaternion endR = fo.destinationTransform.rotation;
            while (timeDiff < duration)
            {
                timeDiff = Time.time - startTime;
                amount = timeDiff / duration;
                // Smootherstep, 6t^5 − 15t^4 + 10t^3: t = 0.25 gives about 0.104 and t = 0.5 gives
                // 0.5, easing in and out. On the last frame t can pass 1 (t = 1.1 gives about
                // 1.012), but both Lerp calls clamp to 1, so the object ends exactly on the
                // destination pose.
                amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
                fallTransform.position = Vector3.Lerp(startP, endP, amount);
                fallTransform.rotation = Quaternion.Lerp(startR, endR, amount);
                yield return null;
            }
            // Without a rigidbody there is no motion and no impact sound, and the impact particles
            // fire at once.
            if ((bool)fo.impactSoundEffect)
            {
                fo.impactSoundEffect.Play();
            }
        }
        if (ImpactParticles != null && ImpactParticles.Length > 0)
        {
            ParticleSystem[] impactParticles = ImpactParticles;
            foreach (ParticleSystem particleSystem in impactParticles)
            {
                if (!particleSystem.isPlaying)
                {
                    ParticleSystem.EmissionModule emission = particleSystem.emission;
                    emission.enabled = true;
                    particleSystem.Play();
                }
            }
        }
        if (!(ShakeIntensityOnImpact <= 0.001f))
        {
            // An ongoing shake keeps its timing and only has its intensity overridden for 0.25 s.
            // Otherwise a 0.25 s shake starts, with 0.8 clamped to 0.5 and 0.1 to 0.3.
            if (headbob.IsShaking())
            {
                StartCoroutine(ModifyHeadbobShake());
            }
            else
            {
                StartCoroutine(headbob.Shake(0.25f, Mathf.Clamp(ShakeIntensityOnImpact, 0.3f, 0.5f)));
            }
        }
    }

    public virtual IEnumerator ModifyHeadbobShake()
    {
        // Restores the intensity read before the override, even if something else changed it
        // during the 0.25 s wait.
        float pre = headbob.GetShakeIntensity();
        headbob.SetShakeIntensity(ShakeIntensityOnImpact);
        yield return new WaitForSeconds(0.25f);
        headbob.SetShakeIntensity(pre);
    }

    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.gray;
        Color color = Gizmos.color;
        color.a = 0.2f;
        Gizmos.color = color;
        // The collider is looked up once and cached. The box uses its world bounds size but is
        // centred on the transform position, not on the bounds centre.
        if (!gizmosCollider)
        {
            gizmosCollider = (Collider)transform.GetComponent(typeof(Collider));
        }
        if ((bool)gizmosCollider)
        {
            Gizmos.DrawWireCube(transform.position, new Vector3(gizmosCollider.bounds.extents.x * 2f, gizmosCollider.bounds.extents.y * 2f, gizmosCollider.bounds.extents.z * 2f));
        }
        Gizmos.DrawIcon(transform.position, "FallingObjectEvent.png", true);
    }
}
