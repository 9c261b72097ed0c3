/*
 * Acts as a damageable nest that reacts to spawn events and records hits. Awake caches its own
 * health, the player's collider and a 3D spawn audio source. OnSpawn then starts the Shake
 * coroutine, particles and a random clip, and the shared isShaking flag blocks overlapping
 * effects. While the nest is alive, OnCollisionEnter sets a hit latch on player or bullet contact,
 * and WasRecentlyHit reads and clears it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CritterHomeNest : MonoBehaviour
{
    public float ShakeIntensity = 0.05f;
    public float ShakeDuration = 0.05f;
    public ParticleSystem SpawnEventParticles;
    public AudioClip[] SpawnSounds;
    public float SpawnSoundVolume = 0.75f;

    Transform player;
    PlayerManager playerManager;
    Collider playerCollider;
    Transform _transform;
    Rigidbody _rigidbody;
    Terrain _terrain;
    Health health;
    /// <summary>
    /// Set for the whole Shake coroutine; OnSpawn checks it, so a spawn event during a shake plays
    /// no shake, particles or sound.
    /// </summary>
    bool isShaking = false;
    AudioSource spawnAudio;
    /// <summary>
    /// Latched by OnCollisionEnter and cleared only by WasRecentlyHit, so several collisions
    /// between two reads count as one hit.
    /// </summary>
    bool wasHit;

    public virtual void Awake()
    {
        _transform = transform;
        _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
        _terrain = Terrain.activeTerrain;
        // Needs an object tagged Player carrying a PlayerManager when Awake runs; the collider
        // fetched from it is compared by reference in OnCollisionEnter.
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerCollider = playerManager.GetPlayerCollider();
        health = (Health)_transform.GetComponent(typeof(Health));

        AudioManager audioManager = AudioManager.GetInstance();
        spawnAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_spawn");
        spawnAudio.priority = 100;
        spawnAudio.pitch = 1f;
        // Spatial blend 1 makes the spawn sound fully 3D, at full volume within 10 units of the
        // nest.
        spawnAudio.spatialBlend = 1f;
        spawnAudio.minDistance = 10f;
        spawnAudio.volume = SpawnSoundVolume;
    }

    public virtual bool WasRecentlyHit()
    {
        // Read-and-clear: after one hit, two calls return true and then false.
        bool hit = wasHit;
        wasHit = false;
        return hit;
    }

    public virtual void OnSpawn()
    {
        if (!isShaking)
        {
            StartCoroutine(Shake(ShakeIntensity));

            if (SpawnEventParticles)
            {
                ParticleSystem.EmissionModule em = SpawnEventParticles.emission;
                em.enabled = true;

                if (!SpawnEventParticles.isPlaying)
                    SpawnEventParticles.Play();
            }

            if (SpawnSounds != null && SpawnSounds.Length > 0)
            {
                spawnAudio.clip = SpawnSounds[Random.Range(0, SpawnSounds.Length)];
                spawnAudio.Play();
            }
        }
    }

    public virtual IEnumerator Shake(float intensity)
    {
        isShaking = true;
        float currentDuration = 0;

        Quaternion originRotation = _transform.localRotation;
        // Using <= means at least one jittered frame runs even when ShakeDuration is zero; at 60
        // fps the default 0.05 s covers about three to four frames.
        while (currentDuration <= ShakeDuration)
        {
            _transform.localRotation = new Quaternion(
                originRotation.x + Random.Range(-intensity, intensity),
                originRotation.y + Random.Range(-intensity, intensity),
                originRotation.z + Random.Range(-intensity, intensity),
                originRotation.w
            );

            currentDuration += Time.deltaTime;
            yield return null;
        }

        // Restores the rotation captured before the loop, so the jitter leaves no lasting offset.
        _transform.localRotation = originRotation;
        isShaking = false;
    }

    public virtual Health GetHealth()
    {
        return health;
    }

    public virtual void OnCollisionEnter(Collision col)
    {
        if (!health.IsDead())
        {
            if (col.collider == playerCollider)
            {
                wasHit = true;
            }
            else if (col != null)
            {
                // Any other collider counts as a hit only if its object name contains Bullet.
                if (col.gameObject.name.Contains("Bullet"))
                    wasHit = true;
            }
        }
    }
}
