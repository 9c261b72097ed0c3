/*
 * Runs a one-time meteor strike. Update polls a player-data key about once a second, and when the
 * key appears it saves a "_triggered" flag and starts PlayMeteorSmoke. That coroutine waits, moves
 * the meteor from StartPosition to EndPosition, yields to ExplosionEffects and then starts
 * ReducePower. ExplosionEffects fades the explosion light and starts HandleConcussiveDamage only
 * when LoadSceneOnImpact is set; that coroutine knocks the player back and loads the next scene.
 * Awake caches the player components that these coroutines share, and Start restores the saved
 * flag.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MeteorCrash : MonoBehaviour
{

	public string OnTriggerPDK;
	public float OnTriggerDurationToEvent = 30f;
	public AudioClip MeteorSoundFX;
	public Transform StartPosition;
	public Transform EndPosition;
	public float TravelDuration = 1.1f;
	public Light ExplosionLight;
	public InteractiveRobot MQInteractiveRobot;
	public ParticleSystem CraterImpactParticles;
	public float SolarArrayExplosionWait = 0.7f;
	public ParticleSystem SolarArrayExplosion;
	public string LoadSceneOnImpact;
	[Tooltip("A PDK to use to ensure the LoadSceneOnImpact only happens once")]
	public string LoadSceneOnImpactPDK;
	public SceneChangeAudio DreamSceneChangeAudio;
	public Transform PlayerHeadExplosionPosition;
	public float PlayerExplosionForce = 1000f;
	public float PlayerExplosionUpwardsModifier = 50f;
	public float PlayerExplosionRadius = 1000f;
	public Transform PlayerExplosionPosition;
	public PlayerVocalAudioType PlayerVocalSoundImpact;
	public AudioSource ExplosionBlastSoundFX;

	private Transform _transform;
	private ParticleSystem _meteorSmoke;
	private GameDataManager gameDataManager; 
	/// <summary>
	/// Once true, Update stops polling. It is restored from saved data in Start, so a strike that
	/// already happened does not replay.
	/// </summary>
	private bool triggered;
	private AudioSource meteorAudio;
	private Headbob playerHeadbob;
	private ResourceManager resourceManager;

	private PlayerInteractiveRobot playerInteractiveRobot;
	private SceneManagerHelper sceneManagerHelper;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private PlayerImageEffects playerImageEffects;
	private Rigidbody playerRigidbody;
	private PhysicsFPSWalker physicsFPSWalker;
	private PlayerManager playerManager;
	private PlayerVocalAudio playerVocalAudio;
	private Transform player;
	private PlayerInventory playerInventory;
	private EscapeMenu escapeMenu;

	/// <summary>
	/// Holds the seconds since the last key check. The check runs only after more than 1.01 s, e.g.
	/// 61 frames at 60 fps (61 × 0.0167 ≈ 1.017).
	/// </summary>
	private float counter;
	/// <summary>
	/// Stays true while PlayMeteorSmoke runs, so Update cannot start a second sequence during that
	/// time.
	/// </summary>
	private bool busy;

    public virtual void Awake()
    {
        _transform = transform;
        // The meteor's own particle system is used later with no null check, so it must exist on
        // this GameObject.
        _meteorSmoke = (ParticleSystem)_transform.GetComponent(typeof(ParticleSystem));
        AudioManager audioManager = AudioManager.GetInstance();
        meteorAudio = audioManager.AddAudioSource(gameObject, LowPassFilterLayer.Default, "_meteor");
        meteorAudio.clip = MeteorSoundFX;
        // A spatial blend of 0 makes the sound 2D, so it has the same loudness wherever the meteor
        // is.
        meteorAudio.spatialBlend = 0;
        gameDataManager = GameDataManager.GetInstance();

        // An object tagged "Player" is required; without one, FindWithTag returns null and the
        // GetComponent call throws.
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));

        playerHeadbob = playerManager.GetHeadbob();
        playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
        sceneManagerHelper = playerManager.GetSceneManagerHelper();
        playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
        playerRigidbody = playerManager.GetPlayerRigidbody();
        physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        playerInventory = playerManager.GetPlayerInventory();
        escapeMenu = playerManager.GetEscapeMenu();
        playerImageEffects = playerManager.GetPlayerImageEffects();

        // An object tagged "PlayerDataManager" that carries a ResourceManager is also required.
        resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager")
            .GetComponent(typeof(ResourceManager));
    }


	// Use this for initialization
    public virtual void Start()
    {
        // The saved flag uses the key OnTriggerPDK + "_triggered", kept apart from the key that
        // starts the event.
        triggered = gameDataManager.GetPlayerData(OnTriggerPDK + "_triggered", false);
        if (triggered && _meteorSmoke.isPlaying)
            _meteorSmoke.Stop();
    }
    
	// Update is called once per frame
    public virtual void Update()
    {
        if (!triggered)
        {
            // Cache expensive PDK tests
            if (counter > 1.01f)
            {
                counter = 0;

                // Only the presence of the key matters here, not its value.
                if (!busy && gameDataManager.HasPlayerDataValue(OnTriggerPDK))
                {
                    triggered = true;
                    // The flag is saved before the sequence starts, so reloading partway through
                    // does not replay the strike.
                    gameDataManager.SetPlayerData(OnTriggerPDK + "_triggered", triggered);

                    StartCoroutine(PlayMeteorSmoke());
                }
            }

            counter += Time.deltaTime;
        }
    }


	/// <summary>
	/// Plays some awesome smoke, sound effects, and then moves the box collider trigger from above to below, giving
	/// the player a false sense of doom.
	/// </summary>
	/// <returns></returns>
    public virtual IEnumerator PlayMeteorSmoke()
    {
        busy = true;

        yield return new WaitForSeconds(OnTriggerDurationToEvent);
        _meteorSmoke.Play();
        meteorAudio.Play();
        float duration = TravelDuration;
        float startTime = Time.time;
        // timeDiff starts at 0, so the loop body runs at least once whenever TravelDuration is
        // positive.
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Vector3 start = StartPosition.position;
        Vector3 end = EndPosition.position;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            // On the last frame amount can slightly exceed 1. Vector3.Lerp clamps it, so the
            // meteor ends exactly on EndPosition. With the default 1.1 s, the meteor is halfway at
            // 0.55 s.
            amount = timeDiff / duration;
            _transform.position = Vector3.Lerp(start, end, amount);

            // Play is called on every remaining frame once the wait has passed, which with the
            // defaults is from 0.7 s to 1.1 s. If the wait is not shorter than TravelDuration, the
            // solar array never plays.
            if (SolarArrayExplosion && timeDiff > SolarArrayExplosionWait)
                SolarArrayExplosion.Play();
            
            yield return null;
        }

        if (_meteorSmoke.isPlaying)
            _meteorSmoke.Stop();

        // Waits for the light fade to finish. ReducePower is started but not awaited, so busy
        // clears right away.
        yield return StartCoroutine(ExplosionEffects());

        StartCoroutine(ReducePower());
        busy = false;
    }


	/// <summary>
	/// Drains the player's power completely
	/// </summary>
	/// <returns>The power.</returns>
    public  virtual IEnumerator ReducePower()
    {
        StartCoroutine(playerHeadbob.Shake(1.5f, 2f));
        LevelResource lr = resourceManager.GetCurrentLevelResource();
        // Energy at or below 0.2 is left as it is and no warning state is set, though the shake
        // still plays.
        bool hasEnergyToReduce = lr.GetTotalEnergy() > 0.2f;

        if (hasEnergyToReduce)
        {
            gameDataManager.SetPlayerData("facility_warning_state", true);

            yield return new WaitForSeconds(0.5f);

            // Energy is zeroed half a second after the warning state is set. It is then saved so
            // the drain persists.
            lr.SetTotalEnergy(0);
            resourceManager.SaveLevelResources();
            
        }
    }


	/// <summary>
	/// Drains the current health of the player through concussive damage.
	/// </summary>
	/// <returns>The concussive damage.</returns>
	public virtual IEnumerator HandleConcussiveDamage()
    {
        // Disable things
        playerManager.FreezeKeyboard();
        // The keyboard stays frozen and the dizzy effect stays on until DoConcussiveDamage
        // finishes below.
        playerImageEffects.EnableDizzyEffect();
        yield return new WaitForSeconds(0.5f);

        playerVocalAudio.PlayVocalAudioType(PlayerVocalSoundImpact);


        playerRigidbody.AddExplosionForce(PlayerExplosionForce, PlayerExplosionPosition.position, PlayerExplosionRadius,
            PlayerExplosionUpwardsModifier, ForceMode.Force);
        DreamSceneChangeAudio.PlayAudio();

        if (playerManager.HasExamineObject())
            playerInventory.TakeInventoryItem(playerManager.GetExamineObject().GetInventoryItem());

        ExplosionBlastSoundFX.Play();
        StartCoroutine(playerHeadbob.Shake(1.5f, 7f));
        Debug.Log("MeteorCrash: concussive damage...");

        
        yield return StartCoroutine(playerAttributesFeedback.DoConcussiveDamage(0.5f));


        playerManager.UnfreezeKeyboard();
        playerImageEffects.DisableDizzyEffect();

        // The static spawn position records where the knockback left the player, so the next scene
        // places them there.
        SceneManagerHelper.CustomSpawnPosition = player.position;

        // Load the next scene
        Debug.Log("MeteorCrash: loading next scene...");

        // With a guard key set, the scene loads only on the first impact, and the key is saved
        // before loading. Later impacts call StopCollapsing instead. Without a guard key, every
        // impact loads the scene.
        if(!String.IsNullOrEmpty(LoadSceneOnImpactPDK))
            if (!gameDataManager.HasPlayerDataValue(LoadSceneOnImpactPDK))
            {
                gameDataManager.SetPlayerData(LoadSceneOnImpactPDK, true);
                sceneManagerHelper.LoadLevel(LoadSceneOnImpact, false, VisualTransitionColor.White);
            }
            else
            {
                yield return StartCoroutine(playerAttributesFeedback.StopCollapsing());
            }
        else
            sceneManagerHelper.LoadLevel(LoadSceneOnImpact, false, VisualTransitionColor.White);
    }


	/// <summary>
	/// Controls lighting and various particle effects
	/// </summary>
	/// <returns>The effects.</returns>
    public virtual IEnumerator ExplosionEffects()
    {
        ExplosionLight.enabled = true;
        // If the crater particles are already playing, they are stopped and one frame passes
        // before Play restarts them.
        if (CraterImpactParticles.isPlaying)
        {
            DebugLogging.Log("MeteorCrash: stopping crater impact particles...", DebugLevel.Info);
            CraterImpactParticles.Stop();
            yield return null;
        }

        // HandleConcussiveDamage is started without being awaited, so the knockback and scene load
        // run alongside the light fade.
        if (!String.IsNullOrEmpty(LoadSceneOnImpact))
            StartCoroutine(HandleConcussiveDamage());

        DebugLogging.Log("MeteorCrash: playing crater impact particles...", DebugLevel.Info);
        CraterImpactParticles.Play();   // This particle effect is a sub in the CraterImpactBurst particle effect
        float duration = TravelDuration;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        // The fade runs from the light's current intensity to 0 over TravelDuration. For example,
        // an intensity of 8 is 4 at 0.55 s with the default 1.1 s.
        float start = ExplosionLight.intensity;
        float end = 0;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            ExplosionLight.intensity = Mathf.Lerp(start, end, amount);

            yield return null;
        }

        // The last frame's amount is at least 1 and Mathf.Lerp clamps, so the intensity is 0 when
        // the light is disabled.
        ExplosionLight.enabled = false;
    }


}
