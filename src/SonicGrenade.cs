/*
 * Turns a floating orb into a grenade that goes off once the orb has hovered long enough, saves
 * that it exploded and plays a two-phase force-shield effect. Awake caches the child objects, the
 * player's attributes and collider, and an audio source. Start reads the saved exploded flag and
 * hides the shield if it is set. Update adds up hover time and calls Explode, which saves the flag
 * and starts PlayExplosion. That coroutine runs HandleDetonation once, which drains the player's
 * stamina and stuns enemies inside SonicRadius, and it uses the CullingManager reference that
 * OnSceneLoaded keeps current.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

[System.Serializable]
public class SonicGrenade : MonoBehaviour
{
    private Transform _transform; // Cached transform
    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;
    private string guid;

    // Explosion

    public AudioClip ExplosionSound;
    public float ExplosionVolume = 0.7f;
    public float ExplosionPitch = 0.9f;
    public float SonicRadius = 8f;
    public Vector3 ForceShieldScale = new Vector3(50, 50, 50);
    public float ForceShieldScaleDuration = 1.1f;
    public float ForceShieldLightRange = 25;

    private ParticleSystem explosionParticles;
    private ParticleSystem soundWaveParticles;
    private Transform forceShield;
    private ParticleSystem forceShieldFog;

    private Light forceShieldLight;

    private AudioSource sonicGrenadeAudio;
    private PlayerAttributes playerAttributes;
    private Collider playerCollider;
    private FloatingOrb floatingOrb;

    private bool exploded;
    private Activatable activatable;
    private CullingManager cullingManager;

    /// <summary>
    /// Instance material of the shield renderer; PlayExplosion fades its _TintColor alpha.
    /// </summary>
    private Material distortMaterial;
    private Color defaultDistortTintColor;

    private float hoverCounter;


    void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));

        floatingOrb = (FloatingOrb)GetComponent(typeof(FloatingOrb));
        activatable = (Activatable)GetComponent(typeof(Activatable));

        forceShield = _transform.Find("ForceShield");
        forceShieldFog = (ParticleSystem)forceShield.Find("Fog").GetComponent(typeof(ParticleSystem));
        forceShieldLight = (Light)forceShield.Find("Light").GetComponent(typeof(Light));
        distortMaterial = ((Renderer)forceShield.Find("Shield").GetComponent(typeof(Renderer))).material;
        // Kept so the fade-out phase can lerp from the starting tint to the same colour with zero
        // alpha.
        defaultDistortTintColor = distortMaterial.GetColor("_TintColor");

        Cullee cullee = (Cullee)GetComponent(typeof(Cullee));

        AudioManager audioManager = AudioManager.GetInstance();
        sonicGrenadeAudio = audioManager.AddAudioSource(gameObject, LowPassFilterLayer.Default, "_sonicgrenade", cullee);
        sonicGrenadeAudio.priority = 10;
        sonicGrenadeAudio.volume = ExplosionVolume;
        sonicGrenadeAudio.pitch = ExplosionPitch;
        sonicGrenadeAudio.spatialBlend = 0.5f;

        explosionParticles = (ParticleSystem)GetComponent(typeof(ParticleSystem));
        soundWaveParticles = (ParticleSystem)_transform.Find("Sonic Grenade Particle System").GetComponent(typeof(ParticleSystem));

        // Emission stays off until PlayExplosion turns it on, so the explosion particles show
        // nothing before detonation.
        var em = explosionParticles.emission;
        em.enabled = false;

        Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerAttributes = (PlayerAttributes)player.GetComponent(typeof(PlayerAttributes));
        playerCollider = (Collider)player.GetComponent(typeof(Collider));

        // Removed again in OnDestroy, or in OnSceneLoaded when the Death or ExitGame scene loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public IEnumerator Start()
    {
        // The key is the serializable GUID plus "_exploded"; a key that was never saved reads as
        // false.
        exploded = gameDataManager.GetData(gameDataSerializable.GUID + "_exploded", false);

        forceShieldFog.Stop();
        forceShieldLight.enabled = false;
        if (exploded)
            forceShield.gameObject.SetActive(false);

        // Hover permission is reset only after a 0.1 second wait, not in the first frame.
        yield return new WaitForSeconds(0.1f);
        floatingOrb.ResetAllowHover();
    }

    public FloatingOrb GetFloatingOrb() { return floatingOrb; }

    public bool IsActivated()
    {
        return floatingOrb.IsPlayerActivated();
    }

    void Update()
    {
        // Once exploded, hover time is no longer tracked, so Update cannot trigger Explode twice.
        if (!exploded)
        {
            if (floatingOrb.IsHovering())
            {
                if (!forceShieldFog.isPlaying)
                    forceShieldFog.Play();

                // The counter is never cleared when hovering stops, so hovers add up: 1.5 s and
                // then 1.1 s gives 2.6, which passes 2.5 and detonates.
                hoverCounter += Time.deltaTime;
            }

            if (hoverCounter > 2.5f)
                Explode();
        }        
    }

    public void PickedUp()
    {
    }

    public void Explode()
    {
        // The flag is saved before the animation starts, so a reload with the flag set hides the
        // shield in Start.
        exploded = true;
        gameDataManager.SetData(gameDataSerializable.GUID + "_exploded", exploded);
        StartCoroutine(PlayExplosion());
    }

    public IEnumerator PlayExplosion()
    {
        sonicGrenadeAudio.clip = ExplosionSound;
        sonicGrenadeAudio.Play();

        HandleDetonation();

        var em = explosionParticles.emission;
        em.enabled = true;

        explosionParticles.Play();
        soundWaveParticles.Play();

        forceShieldLight.enabled = true;

        // The original scale is captured so the shield can be restored once both phases finish.
        var defaultScale = forceShield.localScale;
        var startScale = forceShield.localScale;
        var endScale = ForceShieldScale;
        // Each phase takes half of ForceShieldScaleDuration; with 1.1 that is 0.55 s each.
        var duration = ForceShieldScaleDuration * 0.5f;
        var startTime = Time.time;
        var timeDiff = Time.time - startTime;
        float amount = 0;

        while (timeDiff < duration)
        {
            // timeDiff is recomputed before the check, so the last pass can give amount above 1;
            // Vector3.Lerp and Mathf.Lerp clamp it to 1.
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Smootherstep easing, 6t^5 - 15t^4 + 10t^3: t = 0.25 gives about 0.10 and t = 0.5
            // gives 0.5, so growth starts and ends slowly.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

            forceShield.localScale = Vector3.Lerp(startScale, endScale, amount);
            forceShieldLight.range = Mathf.Lerp(0, ForceShieldLightRange, amount);

            yield return null;
        }

        // In the second phase the scale stays at ForceShieldScale while the tint alpha and the
        // light range fall linearly to zero.
        duration = ForceShieldScaleDuration * 0.5f;
        startTime = Time.time;
        timeDiff = Time.time - startTime;
        amount = 0;
        endScale = defaultScale;

        var endColor = defaultDistortTintColor;
        endColor.a = 0;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;

            distortMaterial.SetColor("_TintColor", Color.Lerp(defaultDistortTintColor, endColor, amount));
            forceShieldLight.range = Mathf.Lerp(ForceShieldLightRange, 0, amount);

            yield return null;
        }

        // The default scale is put back only after the shield has faded, just before the shield is
        // hidden and the orb is deactivated.
        forceShield.localScale = endScale;
        forceShieldLight.enabled = false;
        forceShield.gameObject.SetActive(false);
        floatingOrb.Deactivate();
    }

    private string GetGUID()
    {
        // Resolved lazily and cached; falls back to GameDataManager.GetGUID when the serializable
        // component has no GUID.
        if (string.IsNullOrEmpty(guid))
        {
            guid = gameDataSerializable.GUID;

            if (string.IsNullOrEmpty(guid))
                guid = gameDataManager.GetGUID(_transform.gameObject);

        }

        return guid;
    }


    public void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // After a Death or ExitGame load the handler unsubscribes, but the lookup below still runs
        // for that load.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
            SceneManager.sceneLoaded -= OnSceneLoaded;

        GameObject go = GameObject.Find("CullingManager");

        // If no CullingManager is found, the previous reference is kept.
        if (go)
            cullingManager = (CullingManager)go.GetComponent(typeof(CullingManager));
    }

    private bool IsEnemy(Transform t)
    {
        // Unity's bool conversion makes a null or destroyed transform count as not an enemy.
        return t &&
                (t.CompareTag("SentryRobot") || t.CompareTag("EnemyCritter"));
    }

    public void HandleDetonation()
    {
        var detonationRadius = SonicRadius;
        // The results are colliders, so an object with several colliders can be visited more than
        // once.
        Collider[] nearbyObjects = Physics.OverlapSphere(_transform.position, detonationRadius);
        for (int x = 0; x < nearbyObjects.Length; x++)
        {
            // Matching the cached collider limits the stamina loss of 2.5 to the player's own
            // collider; this runs before the terrain and self skip below.
            if (nearbyObjects[x].CompareTag("Player") && nearbyObjects[x] == playerCollider)
            {
                HealthModification healthModification = new HealthModification();
                healthModification.stamina = -2.5f;
                playerAttributes.ApplyHealthModification(healthModification);
            }

            Transform t = nearbyObjects[x].transform;

            if (t.gameObject.name.StartsWith("Terrain") || t == _transform)
                continue;

            if (IsEnemy(t))
            {
                // Enemies are reached through their Cullee. Those without one, or without a
                // non-null first rigidbody, are skipped.
                Cullee rt = cullingManager.GetCullee(nearbyObjects[x]);

                if (!rt || rt.GetRigidbodies() == null || rt.GetRigidbodies().Length == 0)
                    continue;

                Rigidbody rb = rt.GetRigidbodies()[0];

                if (rb == null)
                    continue;

                EnemyCritterOnNavMesh enemyCritter = rt.GetEnemyCritterOnNavMesh();

                if (enemyCritter != null)
                {
                    Health health = enemyCritter.GetHealth();

                    // A 10 second stun is applied only to living critters that are not already
                    // stunned. The coroutine runs on this grenade component.
                    if (!(health == null) && (!health.IsDead() && !health.IsStunned()))
                        StartCoroutine(health.Stun(10f));
                }
            }
        }
    }

    public void Main() { }
}
