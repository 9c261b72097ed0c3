/*
 * Runs a one-time laboratory explosion once a player-data key appears, and restores its lingering
 * smoke on later loads. Awake gathers the player, data and audio references and creates two audio
 * sources on this object. Start then checks a per-instance key: if it is stored, only the smoke
 * starts. Otherwise a coroutine polls for the trigger key and then runs Explode, which records the
 * key, plays a random explosion sound, roof dust, a camera shake, a helmet message and a vocal
 * phrase.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

[Serializable]
public class LaboratoryExplosion : MonoBehaviour
{
    public string WarningBroadcastMessage = "WarningSevereMalfunctionDetected";

    /// <summary>
    /// Polled as given, without the GUID prefix that PlayerDataKeyName receives.
    /// </summary>
    public string WaitForPlayerDataKey = "has_lab_exploded";

    public float PostWaitCountdownTime = 960;

    /// <summary>
    /// Stored per instance after GetPlayerDataKeyNameCheck prepends the GUID.
    /// </summary>
    public string PlayerDataKeyName = "has_lab_exploded";

    /// <summary>
    /// Optional key set to true by Explode, skipped when empty or already holding a value.
    /// </summary>
    public string OnTriggerGlobalPDK;

    public string FacilityStatePlayerDataKey = "facility_warning_state";

    public PlayerVocalAudioType PostExplosionPhrase;

    public float TriggerDistance = 30000;

    /// <summary>
    /// One clip is picked at random per explosion, so an empty array makes the indexing throw.
    /// </summary>
    public AudioClip[] ExplosionSounds;

    public ParticleSystem ExplosionSmoke;

    /// <summary>
    /// Awake sets the max distance to twice this value, so 100 gives 200.
    /// </summary>
    public float ExplosionSoundMinDistance = 100;

    public float ExplosionSoundVolume = 2;

    public float ExplosionSpatialBlend = 0.8f;

    /// <summary>
    /// Found by tag in Awake and moved to the roof object hit by the upward ray.
    /// </summary>
    private ParticleSystem nearbyAmbientDust;

    public AudioClip NearbyAmbientDustSound;

    public LayerMask NearbyAmbientDustLayer;

    private Transform _transform;

    private AudioSource explosionAudio;

    private AudioSource ambientAudio;

    private GameDataManager gameDataManager;

    private ResourceManager resourceManager;

    private Transform player;

    private PlayerHelmet playerHelmet;

    private Headbob playerHeadbob;

    private PhysicsFPSWalker physicsFPSWalker;

    private PlayerVocalAudio playerVocalAudio;

    private GameDataSerializable gameDataSerializable;

    private SecurityBot securityBot;

    /// <summary>
    /// Resolves every reference by tag and throws when this object has no GameDataSerializable.
    /// </summary>
    public virtual void Awake()
    {
        _transform = transform;
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        gameDataManager = GameDataManager.GetInstance();
        AudioManager audioManager = AudioManager.GetInstance();
        explosionAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_explosion");
        explosionAudio.minDistance = ExplosionSoundMinDistance;
        explosionAudio.maxDistance = ExplosionSoundMinDistance * 2;
        explosionAudio.volume = ExplosionSoundVolume;
        // Lower numbers are higher priority in Unity, so the explosion (1) wins over the ambient
        // source (5).
        explosionAudio.priority = 1;
        explosionAudio.spatialBlend = ExplosionSpatialBlend;
        ambientAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_ambient");
        ambientAudio.priority = 5;
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        if (!gameDataSerializable)
            throw new UnityException("Missing GameDataSerializable");
        resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
        nearbyAmbientDust = (ParticleSystem)GameObject.FindWithTag("RoofDustParticles").GetComponent(typeof(ParticleSystem));
    }

    /// <summary>
    /// With GUID "abc" this yields "abchas_lab_exploded", which keeps this instance's state apart
    /// from other instances.
    /// </summary>
    public virtual string GetPlayerDataKeyNameCheck()
    {
        return (!gameDataSerializable) ? PlayerDataKeyName : gameDataSerializable.GUID + PlayerDataKeyName;
    }

    public virtual void Start()
    {
        physicsFPSWalker = (PhysicsFPSWalker)player.GetComponent(typeof(PhysicsFPSWalker));
        // Depends on the player found in Awake and on the child path
        // Neck/PlayerCamera/PlayerHelmet.
        playerHelmet = (PlayerHelmet)player.Find("Neck/PlayerCamera").Find("PlayerHelmet").GetComponent(typeof(PlayerHelmet));
        playerHeadbob = (Headbob)player.Find("Neck").GetComponent(typeof(Headbob));
        // A stored value means the explosion already happened, so only the aftermath smoke is
        // restored.
        if (gameDataManager.HasPlayerDataValue(GetPlayerDataKeyNameCheck()))
            StartExplosionSmoke();
        else
            StartCoroutine(WaitForLaboratoryExplosionByPlayerDataKey());
    }

    public virtual void StartExplosionSmoke()
    {
        if (ExplosionSmoke)
        {
            ExplosionSmoke.enableEmission = true;
            ExplosionSmoke.Play();
        }
    }

    public virtual void StopExplosionSmoke()
    {
        if (ExplosionSmoke)
        {
            ExplosionSmoke.enableEmission = false;
            ExplosionSmoke.Stop();
        }
    }

    public virtual IEnumerator WaitForLaboratoryExplosionByPlayerDataKey()
    {
        // Smoke stays off while waiting, so the scene shows its state before the explosion.
        StopExplosionSmoke();
        // Indoors, polling starts only after five seconds.
        if (playerHelmet.IsIndoors())
            yield return new WaitForSeconds(5f);
        while (!gameDataManager.HasPlayerDataKey(WaitForPlayerDataKey))
            yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));
        yield return StartCoroutine(Explode());
    }

    public virtual void ShowAmbientDustEffects()
    {
        RaycastHit hitInfo = default(RaycastHit);
        // The origin is one unit up and one unit forward of the player, cast 50 units straight up;
        // with no hit on the layer, no dust or sound plays.
        Vector3 origin = player.position + Vector3.up + player.forward;
        if (!Physics.Raycast(origin, Vector3.up, out hitInfo, 50, NearbyAmbientDustLayer))
            return;
        Transform transform = hitInfo.transform;
        // Dust and sound go to the hit object's origin, not to the exact hit point.
        nearbyAmbientDust.transform.position = transform.position;
        ambientAudio.transform.position = transform.position;
        nearbyAmbientDust.Play();
        ambientAudio.clip = NearbyAmbientDustSound;
        ambientAudio.Play();
    }

    /// <summary>
    /// Plays the same sound, dust and shake as Explode but records no data, uses a weaker shake
    /// (0.6) and shows a milder message.
    /// </summary>
    public virtual IEnumerator SimulateExplosion()
    {
        DebugLogging.Log("LaboratoryExplosion: simulating explosion " + _transform.name + "...", DebugLevel.DEBUG);
        explosionAudio.clip = ExplosionSounds[Random.Range(0, ExplosionSounds.Length)];
        explosionAudio.pitch = Random.Range(0.85f, 1);
        explosionAudio.Play();
        yield return new WaitForSeconds(0.1f);
        ShowAmbientDustEffects();
        if (physicsFPSWalker.IsGrounded())
            StartCoroutine(playerHeadbob.Shake(explosionAudio.clip.length * 0.5f, 0.6f));
        playerHelmet.SetMessageText("Warning: A system failure has been detected.");
    }

    public virtual IEnumerator Explode()
    {
        DebugLogging.Log("LaboratoryExplosion: exploding " + _transform.name + "...", DebugLevel.DEBUG);
        // Written before the first yield, so a later load takes the smoke branch in Start even if
        // this coroutine stops early.
        gameDataManager.SetPlayerData(GetPlayerDataKeyNameCheck(), true);
        if (!string.IsNullOrEmpty(OnTriggerGlobalPDK) && !gameDataManager.HasPlayerDataValue(OnTriggerGlobalPDK))
            gameDataManager.SetPlayerData(OnTriggerGlobalPDK, true);
        explosionAudio.clip = ExplosionSounds[Random.Range(0, ExplosionSounds.Length)];
        explosionAudio.pitch = Random.Range(0.85f, 1);
        explosionAudio.Play();
        yield return new WaitForSeconds(0.1f);
        ShowAmbientDustEffects();
        if (physicsFPSWalker.IsGrounded())
            StartCoroutine(playerHeadbob.Shake(explosionAudio.clip.length * 0.5f, 0.75f));
        // The facility key, message, smoke and phrase follow five seconds after the blast sound.
        yield return new WaitForSeconds(5f);
        if (!string.IsNullOrEmpty(FacilityStatePlayerDataKey))
            gameDataManager.SetPlayerData(FacilityStatePlayerDataKey, true);
        playerHelmet.SetMessageText("Warning: A catastrophic equipment failure has been detected in the laboratory.");
        StartExplosionSmoke();
        playerVocalAudio.PlayVocalAudioType(PostExplosionPhrase);
    }

    public virtual bool IsOutdoors()
    {
        // True when the lookup of the active scene name in the two listed names reports -1.
        return !(CollectionUtility.IndexOf(new string[] { "Canyon", "LandingSite" }, SceneManager.GetActiveScene().name) != -1);
    }

    public virtual void Main()
    {
    }
}
