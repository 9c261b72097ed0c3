/*
 * A bomb the player arms, throws or releases, and sets off on impact. On blast it pushes and
 * damages nearby bodies, hurts and shakes the player by distance, and swaps in a wreck mesh or
 * object. Awake caches components and builds the audio sources. Start restores the exploded and
 * deactivated flags saved under the GUID. Activate toggles arming, and OnCollisionEnter starts
 * WaitToExplode once the bomb is armed and thrown or released. Explode saves state and runs
 * PlayExplosion, which calls _doExplosiveForce, fades the fuse light and then starts
 * WaitForExplosiveParticles to clean up.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Rewired;
using System.Collections.Generic;

[System.Serializable]
public class Explosive : MonoBehaviour {
	/// <summary>
	/// When true, Awake expects child objects named "Fuse" and "FuseLight", and later fuse branches
	/// test fuseParticlesGO to know they exist.
	/// </summary>
	public bool HasFuse = true;

	public AudioClip ExplosionSound;
	public AudioClip FuseSound;
	public AudioClip DetonatorSound;
	public float ExplosionVolume = 0.7f;
	public float ExplosionPitch = 0.9f;
	public float ExplosionDuration = 0.5f;
	public float ExplosionSpatialBlend = 0.8f;
	public float ExplosionMinDistance = 10f;
	public float BaseExplosiveForcePower = 1000f;
	/// <summary>
	/// Serves both as the OverlapSphere radius and as the divisor for the per-target falloff in
	/// _doExplosiveForce.
	/// </summary>
	public float BaseExplosiveForceRadius = 25f;
	public float BaseExplosiveForceUpMod = 50f;
	public float WaitToExplodeTime = 2f;
	[Tooltip("Replace the original mesh with a death mesh.  If not set, no replacement takes place.")]
	public Mesh DeadMesh;
	public GameObject DeadGO;
	[Tooltip("Dead GO, if set, destroyed once player dist is greater than")]
	public float DestroyDeadDist = 30f;

	private GameObject _deadGoInstance;

	private Transform _transform;
	private Rigidbody _rigidbody;
	private RigidbodyAudio _rigidbodyAudio;

	private ParticleSystem fuseParticles;
	private ParticleSystem explosionParticles;
	private ParticleSystem soundWaveParticles;
	private GameObject fuseParticlesGO;
	private GameObject explosionParticlesGO;
	private Light fuseLight;

	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;

	private string guid;

	private AudioSource fuseAudio;
	private AudioSource explosiveAudio;
	private AudioSource detonatorAudio;

	private Transform player;
	private PlayerAttributes playerAttributes;
	private Collider playerCollider;

	/// <summary>
	/// Both flags are persisted through gameDataManager under the GUID plus "_exploded" or
	/// "_deactivated".
	/// </summary>
	private bool exploded;
	private bool deactivated;

	private Activatable activatable;

	private CullingManager cullingManager;
	private PlayerAttributesFeedback playerAttributesFeedback;

	private bool playerActivated; // whether this has been activated by the player (through switch or equipping)
	/// <summary>
	/// Set by Released(), it lets a collision arm the blast even when RigidbodyAudio does not
	/// report a throw.
	/// </summary>
	private bool released;

	private SkinnedMeshRenderer meshedRenderer;
	private MeshFilter meshedFilter;

	private Headbob playerHeadbob;

	private Transform[] childTransforms;

	private FixedJoint stickyBombJoint;

	private DoorStatusLight statusLight;

	/// <summary>
	/// Update adds frame time here, and each time it passes detonatorCounterMax it resets and
	/// replays the detonator clip if it is silent.
	/// </summary>
	private float detonatorCounter;
	private float detonatorCounterMax = 2f;
	/// <summary>
	/// Taken from the object name, it turns on sticking to the hit object and the rigidbody sleep
	/// after the blast.
	/// </summary>
	private bool isStickyBomb;

	/// <summary>
	/// Stops repeated collisions during the delay from starting more WaitToExplode coroutines.
	/// </summary>
	private bool isWaitingToExplode;

	public virtual void Awake() {
		_transform = transform;
		_rigidbody = _transform.GetComponent(typeof(Rigidbody)) as Rigidbody;
		_rigidbodyAudio = _transform.GetComponent(typeof(RigidbodyAudio)) as RigidbodyAudio;
		isStickyBomb = _transform.name.Contains("Sticky");

		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = _transform.GetComponent(typeof(GameDataSerializable)) as GameDataSerializable;
		// Needs an object named "CullingManager" at Awake, and OnSceneLoaded looks it up again
		// after each load.
		cullingManager = GameObject.Find("CullingManager").GetComponent(typeof(CullingManager)) as CullingManager;
		activatable = _transform.GetComponent(typeof(Activatable)) as Activatable;

		Cullee cullee = _transform.GetComponent(typeof(Cullee)) as Cullee;

		AudioManager audioManager = AudioManager.GetInstance();
		// Pitch is set here, but PlayExplosion randomizes it again for every blast.
		explosiveAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_explosive", cullee);
		explosiveAudio.priority = 50;
		explosiveAudio.volume = ExplosionVolume;
		explosiveAudio.pitch = ExplosionPitch;
		explosiveAudio.spatialBlend = ExplosionSpatialBlend;
		explosiveAudio.minDistance = ExplosionMinDistance;

		if (HasFuse) {
			fuseAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_explosive_fuse", cullee);
			fuseAudio.priority = 50;
			fuseAudio.volume = 0.5f;
			fuseAudio.pitch = 1f;
			fuseAudio.spatialBlend = 1f;
			fuseAudio.clip = FuseSound;
			fuseAudio.loop = true;

			// These lookups assume children named exactly "Fuse" and "FuseLight".
			fuseParticlesGO = _transform.Find("Fuse").gameObject;
			fuseParticles = fuseParticlesGO.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
			fuseLight = _transform.Find("FuseLight").GetComponent(typeof(Light)) as Light;
			var fem = fuseParticles.emission;
			fem.enabled = true;
		}

		if (DetonatorSound) {
			detonatorAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_detonator", cullee);
			detonatorAudio.priority = 50;
			detonatorAudio.volume = 0.7f;
			detonatorAudio.spatialBlend = 1f;
			detonatorAudio.minDistance = 10f;
			detonatorAudio.clip = DetonatorSound;
		}

		statusLight = _transform.GetComponentInChildren(typeof(DoorStatusLight)) as DoorStatusLight;

		// The blast particles stay hidden with emission off until PlayExplosion turns them on.
		explosionParticlesGO = _transform.Find("HealthDamageTypeNXT3Explosion").gameObject;
		explosionParticles = explosionParticlesGO.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
		var em = explosionParticles.emission;
		em.enabled = false;

		player = GameObject.FindWithTag("Player").GetComponent(typeof(Transform)) as Transform;
		PlayerManager playerManager = player.GetComponent(typeof(PlayerManager)) as PlayerManager;
		playerAttributes = playerManager.GetPlayerAttributes();
		playerCollider = playerManager.GetPlayerCollider();
		playerHeadbob = playerManager.GetHeadbob();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();

		meshedRenderer = _transform.GetComponentInChildren(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		meshedFilter = _transform.GetComponentInChildren(typeof(MeshFilter)) as MeshFilter;
		childTransforms = _transform.GetComponentsInChildren<Transform>();

		// Removed in OnDestroy, and early when the "Death" or "ExitGame" scene loads.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual void Start() {
		// Saved flags default to false, so a bomb with no saved data starts live.
		exploded = gameDataManager.GetData(gameDataSerializable.GUID + "_exploded", false);
		deactivated = gameDataManager.GetData(gameDataSerializable.GUID + "_deactivated", false);
		// Moving to the Ignore Raycast layer keeps default-mask raycasts from hitting a spent or
		// disarmed bomb.
		if (deactivated) UpdateLayerIgnoreRaycast();

		// An exploded bomb is rebuilt quietly as a wreck, with no sound, particles or flash.
		if (exploded) {
			UpdateDeadMesh();
			TurnOff();
			if (fuseParticlesGO) fuseLight.enabled = false;
			explosionParticlesGO.SetActive(false);
		} else {
			if (fuseParticlesGO) {
				fuseLight.enabled = false;
				fuseParticlesGO.SetActive(true);
			}
			explosionParticlesGO.SetActive(false);
		}
	}

	public virtual void Update () {
		// For example, at 60 fps the counter passes 2 after about 121 frames, so the beep repeats
		// at most roughly every two seconds while armed.
		if (playerActivated && !exploded && detonatorAudio) {
			if (detonatorCounter > detonatorCounterMax) {
				detonatorCounter = 0;
				if (!detonatorAudio.isPlaying) detonatorAudio.Play();
			}
			detonatorCounter += Time.deltaTime;
		}
	}

	public virtual bool IsPlayerActivated() {
		return playerActivated;
	}

	/// <summary>
	/// Toggles arming. The first call arms the bomb, and a second call disarms it and calls
	/// Deactivate, which saves the deactivated flag. ContinuousDynamic helps a thrown bomb register
	/// hits at speed.
	/// </summary>
	public virtual IEnumerator Activate() {
		if (!exploded) {
			playerActivated = !playerActivated;
			if (playerActivated) {
				_rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
				if (statusLight) statusLight.SetWaiting();
				if (detonatorAudio && !detonatorAudio.isPlaying) detonatorAudio.Play();
				if (fuseParticlesGO) {
					fuseParticlesGO.SetActive(true);
					var fem = fuseParticles.emission;
					fem.enabled = true;
					fuseParticles.Play();
					fuseAudio.Play();
					fuseLight.enabled = true;
				}
			} else {
				if (statusLight) statusLight.SetInactive();
				if (detonatorAudio) detonatorAudio.Stop();
				Deactivate();
			}
		}
		// The toggle runs on the coroutine's first step, and the only yield lets it be started
		// with StartCoroutine.
		yield return null;
	}

	public virtual void Deactivate() {
		deactivated = true;
		gameDataManager.SetData(gameDataSerializable.GUID + "_deactivated", deactivated);
		UpdateLayerIgnoreRaycast();
		_rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;

		if (fuseParticlesGO) {
			var fem = fuseParticles.emission;
			fem.enabled = false;
			fuseAudio.Stop();
			fuseLight.enabled = false;
		}
	}

	/// <summary>
	/// Only the children cached in Awake are changed, so children added later keep their layer.
	/// </summary>
	private void UpdateLayerIgnoreRaycast() {
		int ignoreRaycastLayer = LayerMask.NameToLayer ("Ignore Raycast");
		_transform.gameObject.layer = ignoreRaycastLayer;
		foreach (Transform ui in childTransforms) {
			ui.gameObject.layer = ignoreRaycastLayer;
		}
	}

	/// <summary>
	/// State is saved before the effects run, so a save taken mid-explosion already restores the
	/// wreck.
	/// </summary>
	public virtual void Explode() {
		exploded = true;
		deactivated = true;
		gameDataManager.SetData(gameDataSerializable.GUID + "_exploded", exploded);
		gameDataManager.SetData(gameDataSerializable.GUID + "_deactivated", deactivated);
		StartCoroutine(PlayExplosion());
	}

	public virtual void Released() {
		released = true;
	}

	public virtual IEnumerator PlayExplosion() {
		explosiveAudio.clip = ExplosionSound;
		// With the default pitch of 0.9, each blast picks a pitch between 0.4 and 1.4.
		explosiveAudio.pitch = Random.Range(ExplosionPitch - 0.5f, ExplosionPitch + 0.5f);
		explosiveAudio.Play();

		explosionParticlesGO.SetActive(true);
		var em = explosionParticles.emission;
		em.enabled = true;

		if (fuseParticlesGO) {
			var fem = fuseParticles.emission;
			fem.enabled = false;
		}

		if (statusLight) statusLight.SetInactive();
		if (detonatorAudio) detonatorAudio.Stop();

		// Do explosive force AFTER turning off the fuse particles
		_doExplosiveForce(_transform.position);

		if (fuseParticlesGO) {
			// The fuse light becomes a brief flash, 35 times the range and 2.5 times the
			// intensity, and the loop below fades it out.
			fuseLight.range *= 35f;
			fuseLight.intensity *= 2.5f;
		}
		explosionParticles.Play(); // Play explosion BEFORE replacing mesh

		UpdateDeadMesh();
		if (DeadGO != null) _deadGoInstance = Instantiate(DeadGO, _transform.position, _transform.rotation);

		// Distance tiers: up to 3.5 takes 85 damage and the strongest shake, above 3.5 up to 10
		// takes 30, above 10 and under 20 only shakes, and 20 or more has no effect. With
		// ExplosionDuration 0.5, the shakes last 0.45, 0.375 and 0.25 seconds.
		float distance = Vector3.Distance(playerHeadbob.GetTransform().position, _transform.position);
		if (distance < 20f) {
			if (distance > 10f) {
				if (!playerHeadbob.IsShaking()) {
					StartCoroutine(playerHeadbob.Shake(ExplosionDuration * 0.5f, 0.7f));
				}				
			} else if (distance > 3.5f) {
				// Player's close, take some damage
				playerAttributesFeedback.TakeFullDamage(-30, _transform.position);
				if (!playerHeadbob.IsShaking()) {
					StartCoroutine(playerHeadbob.Shake(ExplosionDuration * 0.75f, 1.5f));
				}				
			} else {
				// Player's REALLY close, take a lot of damage
				playerAttributesFeedback.TakeFullDamage(-85, _transform.position);
				if (!playerHeadbob.IsShaking()) {
					StartCoroutine(playerHeadbob.Shake(ExplosionDuration * 0.9f, 2.5f));
				}				
			}
		}

		TurnOff();
		// Reduce light over some time
		if (fuseParticlesGO) {
			// The range and intensity go linearly to zero over 1.25 seconds, so at 0.625 seconds
			// both are halved. Lerp clamps the final overshoot.
			float duration = 1.25f;
			float startTime = Time.time;
			float timeDiff = Time.time - startTime;
			float amount = 0;
			float startRange = fuseLight.range;
			float startIntensity = fuseLight.intensity;
			while (timeDiff < duration) {
				timeDiff = Time.time - startTime;
				amount = timeDiff / duration;
				fuseLight.range = Mathf.Lerp(startRange, 0, amount);
				fuseLight.intensity = Mathf.Lerp(startIntensity, 0, amount);
				yield return null;
			}
			fuseLight.enabled = false;
		}
		// Without a fuse these lines run in the same frame as the blast, and with one they run
		// after the fade.
		_rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		StartCoroutine(WaitForExplosiveParticles());
		UpdateLayerIgnoreRaycast();
	}

	public virtual void TurnOff() {
		if (fuseParticlesGO) {
			fuseAudio.Stop();
			fuseParticlesGO.SetActive(false);
		}
		// Disabling Activatable blocks any further activation of a spent bomb.
		activatable.enabled = false;
	}

	public virtual IEnumerator WaitForExplosiveParticles() {
		if (DeadGO) Destroy(stickyBombJoint);
		// IsAlive(true) also checks child systems, and the check repeats every frame until all
		// particles have died.
		while (explosionParticles.IsAlive(true)) {
			yield return null;
		}
		explosionParticles.Stop();
		explosionParticlesGO.SetActive(false);

		if (DeadGO && _deadGoInstance) StartCoroutine(WaitToDestroyGO());

		if (isStickyBomb) {
			// clean up for performance
			_rigidbody.velocity = Vector3.zero;
			_rigidbody.angularVelocity = Vector3.zero;
			_rigidbody.Sleep();
		}
	}

	public virtual IEnumerator WaitToDestroyGO() {
		// The counter rises before each one-second wait and the loop breaks once it passes 30. The
		// wreck is therefore hidden once the player is DestroyDeadDist away, or after about 31
		// seconds at most.
		var counter = 0;
		while (Vector3.Distance(_transform.position, player.position) < DestroyDeadDist) {
			counter++;
			yield return new WaitForSeconds(1f);
			if (counter > 30) break;
		}
		_deadGoInstance.SetActive(false);
	}

	public virtual IEnumerator WaitToExplode() {
		isWaitingToExplode = true;
		yield return new WaitForSeconds(WaitToExplodeTime);
		Explode();
		isWaitingToExplode = false;
	}

	public virtual void OnCollisionEnter(Collision col) {
		// A collision counts only for an armed, unexploded bomb that was thrown or released and is
		// not already counting down.
		if (!_rigidbodyAudio.WasThrown() && !released) return; // only explode if thrown
		if (exploded) return;
		if (!playerActivated) return; // only explode via a player action
		if (isWaitingToExplode) return; // don't explode until the wait has finished

		// On a sticky bomb's first hit, a new empty parent is placed under the hit collider's
		// transform so the bomb rides along with it. The local scale is restored after
		// reparenting, and making the body kinematic keeps it pinned at the contact point.
		if (isStickyBomb && _transform.parent == null) {
			GameObject connectedBodyParent = new GameObject();
			connectedBodyParent.transform.parent = col.contacts[0].otherCollider.transform;
			Vector3 origScale = _transform.localScale;
			_transform.SetParent(connectedBodyParent.transform);
			_transform.localScale = origScale;
			_transform.position = col.contacts[0].point;
			_rigidbody.isKinematic = true;
		}

		StartCoroutine(WaitToExplode());
	}

	/// <summary>
	/// Unparenting and turning off kinematic first frees a stuck bomb from the host it was riding
	/// on before forces are applied.
	/// </summary>
	public virtual void _doExplosiveForce(Vector3 center) {
		float power = BaseExplosiveForcePower;
		float radius = BaseExplosiveForceRadius;
		float upMod = BaseExplosiveForceUpMod;

		List<Rigidbody> processedRigidbodies = new List<Rigidbody>();
		Collider[] cols = Physics.OverlapSphere(center, radius);
		_rigidbody.isKinematic = false;
		_transform.parent = null;
		for (var i = 0; i < cols.Length; i++) {
			Transform t = cols[i].transform;

			// Terrain-named objects and the bomb itself are skipped.
			if (!t.gameObject.name.StartsWith("Terrain") && t != _transform) {
				Cullee cullee = cullingManager.GetCullee(cols[i]);

				if (cullee && cullee.GetRigidbodies() != null && cullee.GetRigidbodies().Length > 0) {
					// Apply damage and explosive force to enemy
					Rigidbody rb = cullee.GetRigidbodies()[0];

					// Each cullee is handled once through its first rigidbody, even when several
					// of its colliders fall inside the sphere.
					if (rb != null && !processedRigidbodies.Contains(rb)) {
						processedRigidbodies.Add(rb);

						float dist = Vector3.Distance(_transform.position, cullee.GetTransform().position);
						// For example, at 5 units with radius 25 the value is 1 - 0.2 = 0.8, and
						// at or past the radius it is 0. It scales only the upward modifier.
						float percentExplosiveForce = 1f - Mathf.Clamp(dist / BaseExplosiveForceRadius, 0, 1f);

						EnemyCritterOnNavMesh encm = cullee.GetEnemyCritterOnNavMesh();
						if (encm != null) {
							Health encmHealth = encm.GetHealth();

							// An enemy left under 5 health after the blast damage takes a further
							// Collision decrease and gets physics forced on.
							if (encmHealth != null && !encmHealth.IsDead()) encmHealth.Decrease(HealthDamageType.Explosion);

							if (encmHealth.Amount < 5f) {
								encmHealth.Decrease(HealthDamageType.Collision);
								encm.ForceEnablePhysics();
							}
						} else {
							Health health = cullee.GetHealth();
							if (health != null && !health.IsDead()) if (percentExplosiveForce < BaseExplosiveForceRadius * 0.5f) health.Decrease(HealthDamageType.Explosion); else health.Decrease(HealthDamageType.Collision);
						}

						// Force goes only to the cullee's first rigidbody.
						rb.AddExplosionForce(power, center, radius, upMod * percentExplosiveForce);
					}
				}
			}
		}
	}

	/// <summary>
	/// A SkinnedMeshRenderer takes priority over a MeshFilter, and nothing changes when DeadMesh is
	/// unset.
	/// </summary>
	private void UpdateDeadMesh() {
		if (meshedRenderer && DeadMesh) { // SkinnedMeshRenderer
			if (meshedRenderer.sharedMesh != DeadMesh) meshedRenderer.sharedMesh = DeadMesh;
		} else if (meshedFilter && DeadMesh) { // MeshFilter
			if (meshedFilter.sharedMesh != DeadMesh) meshedFilter.sharedMesh = DeadMesh;
		}
	}

	private string GetGUID() {
		if (string.IsNullOrEmpty(guid)) {
			guid = gameDataSerializable.GUID;
			if (string.IsNullOrEmpty(guid)) guid = gameDataManager.GetGUID(_transform.gameObject);
		}
		return guid;
	}

	public virtual void OnDestroy() {
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/**
	 * Invoked when the scene is loaded
	 */
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
		// If the player has died or is leaving the game, remove the callbacks
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame") {
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		// A scene load can replace the CullingManager, so the cached reference is refreshed here.
		GameObject cman = GameObject.Find("CullingManager");
		if (cman) cullingManager = cman.GetComponent(typeof(CullingManager)) as CullingManager;
	}
}
