/*
 * Detects enemies around an armed bomb and, once the bomb has been released and a second has
 * passed, stuns them, hurts and shakes the player by distance, and plays a force-shield burst. The
 * parent's EMPBombTrigger decides whether the bomb is armed. While it is armed, Update pulses the
 * small shield, rescans a sphere about every 1.5 s, and starts HandleExplosion once the scan is
 * not empty. HandleExplosion runs PlayExplosion alongside its own work and saves the exploded flag
 * under the parent's GUID, which Start reads back so an exploded bomb stays inert.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class EMPBomb : MonoBehaviour
{
	public AudioClip EMPSound;
	[Tooltip("Sound it makes when activated, waiting to detonate")]
	public AudioClip Tick;
	[Tooltip("How much around this bomb will be checked for enemies")]
	public float EMPBombRadius = 8.0f;
	public float ForceShieldScaleDuration = 1;
	public Vector3 ForceShieldScale = new Vector3(27, 27, 27);
	public float ForceShieldLightRange = 25.0f;

    private Transform _transform;
	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;
	/// <summary>
	/// Saved under GUID + "_did_explode"; once true, Update only keeps the shield hidden.
	/// </summary>
	private bool didExplode = false;
    private ParticleSystem empParticles;
	private AudioSource empAudio;
	private Transform forceShield;
	private Light forceShieldLight;
	private CullingManager cullingManager;
	private Headbob playerHeadbob;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private Transform shield;
	private EMPBombTrigger empBombTrigger;
	private Vector3 defaultShieldScale;
	private RigidbodyAudio rigidbodyAudio;
	private Vector3 targetShieldScale;
	/// <summary>
	/// Velocity state that SmoothDamp carries from frame to frame, so it must stay a field.
	/// </summary>
	private Vector3 shieldScaleModifier;
	/// <summary>
	/// Seconds since the last scan; the first interval is 1.5 s and later ones are redrawn between
	/// 1.4 and 1.6 s.
	/// </summary>
	private float counter = 0;
	private float counterMax = 1.5f;
	/// <summary>
	/// Colliders from the latest scan; one enemy may add several colliders, so HandleExplosion
	/// dedupes by Health.
	/// </summary>
	private List<Collider> enemies = new List<Collider>();
	/// <summary>
	/// Blocks rescans, tick sounds and a second HandleExplosion while one is in progress.
	/// </summary>
	private bool isHandlingExplosion = false;

	public void Awake()
	{
        _transform = transform;
        // Expects a parent carrying the trigger, save data, RigidbodyAudio, particles and a
        // ForceShield/Shield hierarchy; a missing piece throws here.
        empBombTrigger = (EMPBombTrigger)_transform.parent.GetComponent(typeof(EMPBombTrigger));
        cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
		gameDataSerializable = (GameDataSerializable)_transform.parent.GetComponent(typeof(GameDataSerializable));
		gameDataManager = GameDataManager.GetInstance();
        empParticles = (ParticleSystem)_transform.parent.GetComponentInChildren(typeof(ParticleSystem));
		rigidbodyAudio = (RigidbodyAudio)_transform.parent.GetComponent(typeof(RigidbodyAudio));
		forceShield = _transform.parent.Find("ForceShield");
		forceShieldLight = (Light)forceShield.GetComponentInChildren(typeof(Light));
		shield = forceShield.Find("Shield");
		defaultShieldScale = shield.localScale;

		Cullee cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		AudioManager audioManager = AudioManager.GetInstance();
		empAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_emp_audio", cullee);

		PlayerManager playerManager = (PlayerManager)GameObject.FindWithTag("Player").GetComponent(typeof(PlayerManager));
        playerHeadbob = playerManager.GetHeadbob();
        playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();

		// Removed again only when a Death or ExitGame scene loads.
		SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void Start()
	{
		// An already exploded bomb is restored as inert, and the shield starts hidden until the
		// trigger arms it.
		didExplode = gameDataManager.GetData(gameDataSerializable.GUID + "_did_explode", false);
		shield.gameObject.SetActive(false);
    }

	public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
			SceneManager.sceneLoaded -= OnSceneLoaded;

		// Stored colliders are dropped for ordinary scene loads but kept for Death, ExitGame and
		// Introduction.
		if (!(loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "Introduction"))
		{
			enemies.Clear();
		}

		// The cached manager is replaced only when the new scene has one.
		GameObject found = GameObject.Find("CullingManager");
		if (found)
			cullingManager = (CullingManager)found.GetComponent(typeof(CullingManager));
	}

	public void Update()
	{
		if (!didExplode)
		{
			if (empBombTrigger.IsActivated())
			{
				if (!shield.gameObject.activeInHierarchy)
					shield.gameObject.SetActive(true);

				// Branch runs once the interval is exceeded, roughly 1.5 s of frames: it rescans,
				// plays the tick if nothing sounds and resets the counter.
				if (counter > counterMax)
				{
					counter = 0;
					counterMax = Random.Range(1.4f, 1.6f);

					if (!isHandlingExplosion)
						WatchForEnemies();

					// The larger target holds only on this frame; the next frame returns to
					// default, so SmoothDamp gives a brief swell rather than a held size.
					targetShieldScale = defaultShieldScale * 3;

					if (!empAudio.isPlaying && !isHandlingExplosion)
					{
						empAudio.clip = Tick;
						empAudio.spatialBlend = 1;
						empAudio.minDistance = 1;
						empAudio.Play();
					}

					Debug.Log("EMPBomb: last released time " + rigidbodyAudio.GetReleasedTime());
				}
				else
				{
					targetShieldScale = defaultShieldScale;
				}

				counter += Time.deltaTime;
				
				// Needs a positive release time more than one second old, a non-empty scan and no
				// running explosion. Example: released at 20.0, nothing starts before Time.time
				// passes 21.0, and even then only after a scan has filled the list.
				if (!(Time.time - rigidbodyAudio.GetReleasedTime() <= 1) && !(rigidbodyAudio.GetReleasedTime() <= 0) && enemies.Count > 0 && !isHandlingExplosion)
				{
				    StartCoroutine(HandleExplosion());
				}
			}
			else
			{
				targetShieldScale = defaultShieldScale;
				
				if (shield.gameObject.activeInHierarchy)
					shield.gameObject.SetActive(false);
			}

			// Eases toward the target with a 0.15 s smoothing time.
			shield.localScale = Vector3.SmoothDamp(shield.localScale, targetShieldScale, ref shieldScaleModifier, 0.15f);
		}
		else if (shield.gameObject.activeInHierarchy)
			shield.gameObject.SetActive(false);
	}

	bool IsEnemy(Transform t)
	{
		// Unity's bool conversion makes a null or destroyed transform count as not an enemy.
		return t && (t.CompareTag("SentryRobot") || t.CompareTag("EnemyCritter"));
	}

	/// <summary>
	/// Called by EMPBombTrigger on every toggle.
	/// </summary>
	public void ResetEnemies()
	{
		enemies.Clear();
	}

	public IEnumerator PlayExplosion()
	{
		// Play EMP Particles
		var em = empParticles.emission;
		em.enabled = true;
		empParticles.Play();

		// Play EMP Sound
        empAudio.spatialBlend = 0.9f;
        empAudio.minDistance = 5;
		empAudio.clip = EMPSound;
		empAudio.Play();

		// Handle force shield scaling & (De)activation
        forceShieldLight.enabled = true;
        Vector3 defaultScale = forceShield.localScale;
        Vector3 startScale = forceShield.localScale;
        Vector3 endScale = ForceShieldScale;
		// Example: with ForceShieldScaleDuration 1, growth takes 0.25 s, the hold 0.5 s and
		// shrinking 0.25 s.
		float duration = ForceShieldScaleDuration * 0.25f;
		float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;

        while (timeDiff < duration)
        {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep 6t^5 - 15t^4 + 10t^3 eases both ends; the last frame can push t past 1,
			// but Vector3.Lerp and Mathf.Lerp clamp it so end values are reached.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			forceShield.localScale = Vector3.Lerp(startScale, endScale, amount);
			forceShieldLight.range = Mathf.Lerp(0, ForceShieldLightRange, amount);
			yield return null;
        }

		yield return new WaitForSeconds(ForceShieldScaleDuration * 0.5f);

        duration = ForceShieldScaleDuration * 0.25f;
        startTime = Time.time;        
        timeDiff = Time.time - startTime;
        amount = 0;

        // Shrinks from wherever growth stopped back to the scale captured before growing, with
        // linear timing.
        startScale = forceShield.localScale;
        endScale = defaultScale;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            forceShield.localScale = Vector3.Slerp(startScale, endScale, amount);
			forceShieldLight.range = Mathf.Lerp(ForceShieldLightRange, 0, amount);
            yield return null;
        }

		forceShieldLight.enabled = false;
		// The force shield object stays inactive afterwards.
		forceShield.gameObject.SetActive(false);
    }

	public void WatchForEnemies()
	{
		// Each scan replaces the list, so enemies that left the radius are dropped.
		enemies.Clear();

		Collider[] hitColliders = Physics.OverlapSphere(_transform.position, EMPBombRadius);

		for (int i = 0; i < hitColliders.Length; i++)
			if (!enemies.Contains(hitColliders[i]) && IsEnemy(hitColliders[i].transform))
			{
				Debug.Log("EMPBomb: found enemy in trigger - " + hitColliders[i].transform, hitColliders[i].transform.gameObject);
	            enemies.Add(hitColliders[i]);
			}
	}

	public IEnumerator HandleExplosion()
	{
		// Set before the delay so Update cannot start a second coroutine during the half-second
		// wait.
		isHandlingExplosion = true;

        Debug.Log("EMPBomb: exploding...");
        yield return new WaitForSeconds(0.5f);

        // Started, not awaited, so stuns and player damage land at once while the effect plays on.
        StartCoroutine(PlayExplosion());

		if (!cullingManager)
			cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));

		// Tracking Health objects stuns each enemy once, for 10, and only if it is not already
		// stunned.
		List<Health> uniqueHealths = new List<Health>();

        foreach (Collider collider in enemies)
        {
            Cullee cullee = cullingManager.GetCullee(collider);
			if (cullee)
			{
				Health health = cullee.GetHealth();
				if (health && !uniqueHealths.Contains(health))
				{
					uniqueHealths.Add(health);
					if (!health.IsStunned())
						StartCoroutine(health.Stun(10));
                }
            }
        }

		float distance = Vector3.Distance(playerHeadbob.GetTransform().position, _transform.position);
		// Bands: over 5 and under 10 only shakes; over 1.5 up to 5 passes -20 to TakeFullDamage;
		// 1.5 or less passes -70. Example: at 3 units, -20 and shake strength 1.5; every shake
		// lasts 80% of the EMP clip.
		if (distance < 10)
		{
			if (distance > 5)
			{
				if (!playerHeadbob.IsShaking())
					StartCoroutine(playerHeadbob.Shake(EMPSound.length * 0.8f, 0.7f));
			}
			else if (distance > 1.5f)
			{
                playerAttributesFeedback.TakeFullDamage(-20, _transform.position);
                if (!playerHeadbob.IsShaking())
                    StartCoroutine(playerHeadbob.Shake(EMPSound.length * 0.8f, 1.5f));
            }
            else
            {
                playerAttributesFeedback.TakeFullDamage(-70, _transform.position);
                if (!playerHeadbob.IsShaking())
                    StartCoroutine(playerHeadbob.Shake(EMPSound.length * 0.8f, 2.5f));
            }
        }

		// Saving here keeps the bomb inert across reloads, and Update hides the shield from the
		// next frame.
		didExplode = true;

        gameDataManager.SetData(gameDataSerializable.GUID + "_did_explode", didExplode);
		enemies.Clear();
		isHandlingExplosion = false;
    }
}
