/*
 * Drives a turret that turns toward the player and fires pooled projectiles at them. Awake must
 * run first: it finds the player's transforms, builds a pool of 20 inactive projectiles and
 * collects objects tagged TurretTarget. Each frame, Update refreshes distance and visibility every
 * quarter to half second through SetConditions, then slerps toward the player and starts either
 * the _fireSingle or the _fireMultiple coroutine. The firing flag keeps those coroutines from
 * overlapping. Once fireCount reaches its limit, doReload runs; the reloading flag keeps it from
 * starting twice. The playerDistance value that SetConditions computes is reused by targetPlayer,
 * _fire and _fireSingle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Assertions;
using System;

[System.Serializable]

public partial class MiningDroidTurret : MonoBehaviour {
	
	/// <summary>
	/// Multiplies the per-frame slerp factor in Update: at 60 fps the base factor is 1.5/60 =
	/// 0.025, so a value of 2 turns the turret through 0.05 of the remaining angle each frame.
	/// </summary>
	public float LookRotationSpeedModifier = 1.0f;
	 
	public GameObject ProjectilePrefab;
	public float ProjectileSpeed = 2500f;
	public float ProjectileTimeLimit = 2.0f;
	public AudioClip ShotFiredSound;
	
	/// <summary>
	/// Update replaces this with a random value between 0.25 and 0.5 after every scan, so the
	/// Inspector value only times the first scan.
	/// </summary>
	public float ScanMaxCounter = 0.25f;

	public float SightDistance = 80f;
	public float FieldOfViewAngle = 60f;
	[Tooltip("The lower this is, the better chance for a single fire shot")]
	public float SingleFireChance = 0.25f;
	[Tooltip("Duration between each single fire shot, so it doesn't feel like a multiple shot. Gets added to ProjectileTimeLimit and takes into account player distance")]
	public float SingleFireDuration = 4f;

    [Space(5f)]
    public float LeadingShotUnit = 11f;
	public float LeadShotMidDist = 35f;
	public float LeadShotCloseDist = 7f;
	public float LeadShotMidDistMod = .7f;
	public float LeadShotWalkingMod = 0.5f;

    /// <summary>
    /// _fire increments fireCount; once fireCount reaches this value, Update starts doReload
    /// instead of firing.
    /// </summary>
    public int MaxFireCountBeforeReload = 10;
    public AudioClip ReloadSound;
	public DoorStatusLight ReloadStatusLight;

    [Space(5f)]
	public bool AllowFiring = true;
    public bool AllowHoming;
    /// <summary>
    /// When empty, the turret fires freely; otherwise it fires only after GameDataManager holds
    /// this key.
    /// </summary>
    public string DoCombatPDK;
	
	public GameObject TestPositionCube;

	private Transform _transform;
	private Transform player;
	private Transform playerCameraTransform;
	private Transform playerHelmetBottom;
	private PlayerManager playerManager;
	private PhysicsFPSWalker physicsFPSWalker;
	private LayerMask playerVisibilityLayer;
	private GameDataManager gameDataManager;

	/// <summary>
	/// Filled in Awake and handed to each Projectile. _fire dequeues one object per shot and does
	/// nothing while the queue is empty.
	/// </summary>
	private Queue<GameObject> projectileQueue = new Queue<GameObject>();
	private Transform turrentPoint;
	private float lastShotFiredCount = -0.1f;
	/// <summary>
	/// Set by both fire coroutines for their whole run, including the cooldown wait, so Update
	/// never starts a second volley.
	/// </summary>
	private bool firing;
	private float scanCounter;
	private AudioSource ionShotFiredAudio;
	
	private float playerDistance;
	private bool playerInProximity;
	private bool canSeePlayer;
	private Quaternion currentRotation;
	private Transform currentTarget;
	private bool isStunned;
	private Vector3 currentLookPos;
	private bool isOperational = true;
	private int fireCount;

	private AudioSource ReloadAudio;
	private bool reloading;
	
	private List<Transform> turretTargets = new List<Transform>();
	
	/// <summary>
	/// Set to Targeting or Inactive by Update and to Firing by _fire; read through
	/// GetTurretDetectionState.
	/// </summary>
	private TurretDetectionState turretDetectionState;

    public void Awake()
	{
		this._transform = transform;
		// Needs an object tagged Player with a PlayerManager and the
		// Neck/PlayerCamera/PlayerHelmet child path; a missing piece throws here.
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		playerCameraTransform = (Transform) player.Find("Neck/PlayerCamera/").GetComponent(typeof(Transform));
		playerHelmetBottom = (Transform) player.Find("Neck/PlayerCamera/PlayerHelmet/BottomHelmetPosition/").GetComponent(typeof(Transform));
		
		gameDataManager = GameDataManager.GetInstance();
		
        Transform weaponBase = _transform.Find("Weapon/TurretPoint");
        // Without a Weapon/TurretPoint child, no pool is built and turrentPoint stays null.
        if (weaponBase) {
            turrentPoint = (Transform)weaponBase.GetComponent(typeof(Transform));
            for (int i = 0; i < 20; i++) {
                GameObject t = (GameObject)Instantiate(ProjectilePrefab, turrentPoint.position, turrentPoint.rotation);
                t.SetActive(false);

                Projectile p = (Projectile)t.GetComponent(typeof(Projectile));
				if(p != null)
					p.SetProjectileQueue(projectileQueue);

				projectileQueue.Enqueue(t);
			}
		}

        AudioManager am = AudioManager.GetInstance();
        if (ShotFiredSound != null) {
            ionShotFiredAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_miningdroidturretshotfired");
            ionShotFiredAudio.clip = ShotFiredSound;
            ionShotFiredAudio.priority = 50;
            // _fire replaces this pitch with a new random value on every shot.
            ionShotFiredAudio.pitch = UnityEngine.Random.Range(.85f, .95f);
            ionShotFiredAudio.spatialBlend = .9f;
        }

        if(ReloadSound != null) {
			ReloadAudio = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_miningdroidturretreload");
            ReloadAudio.clip = ReloadSound;
			ReloadAudio.priority = 50;
			ReloadAudio.pitch = 1;
			ReloadAudio.spatialBlend = 1f;
			ReloadAudio.minDistance = 10;
		}

		playerVisibilityLayer = (1 << LayerMask.NameToLayer("Default")) | 
                                (1 << LayerMask.NameToLayer("Concrete")) | 
                                (1 << LayerMask.NameToLayer("PlayerLayer")) |
                                (1 << LayerMask.NameToLayer("Clues"));
        _loadTurretTargets();
	}
	
	public bool DoAttackByPDK()
	{
		// True only when a key is configured and already present in the game data.
		return !string.IsNullOrEmpty(DoCombatPDK) && gameDataManager.HasData(DoCombatPDK);
	}
	
	public void ActivateDoCombatPDK(string overridePDK)
	{
		if(!string.IsNullOrEmpty(DoCombatPDK))
			gameDataManager.SetData(DoCombatPDK, true);
		else
		{
			// With no key configured, the override becomes the key and is set at once, so Update's
			// gate opens on the next frame.
			DoCombatPDK = overridePDK;
			gameDataManager.SetData(overridePDK, true);
		}
	}
	
	public void SetStunned(bool stun)
	{
		isStunned = stun;
	}
	
	public void SetIsOperational(bool op)
	{
		isOperational = op;
	}
	
	public void Update()
    {
        if(isOperational) {
            // scanCounter accumulates frame time until it passes ScanMaxCounter, so visibility is
            // rechecked a few times a second rather than every frame.
            if (scanCounter <= ScanMaxCounter) scanCounter += Time.deltaTime; else {
                scanCounter = 0;
                ScanMaxCounter = UnityEngine.Random.Range(.25f, 0.5f);
                SetConditions();
            }

            // A stunned turret neither rotates, fires nor changes detection state.
            if (!isStunned) {
                // Proximity alone starts tracking only when AllowFiring is true.
                if (canSeePlayer || (playerInProximity && AllowFiring)) {
                    if (!firing)
                        turretDetectionState = TurretDetectionState.Targeting;

                    Vector3 position = playerHelmetBottom.position - _transform.position;
			        Quaternion quaternion = Quaternion.LookRotation(position);
			        // Capped at 1.1; at 60 fps the factor is 1.5 * 0.0167 ≈ 0.025 of the remaining
			        // rotation per frame.
			        float angle = Mathf.Min(1.5f * Time.deltaTime, 1.1f);
			        this._transform.rotation = Quaternion.Slerp(_transform.rotation, quaternion, angle*LookRotationSpeedModifier);

                    if (String.IsNullOrEmpty(DoCombatPDK) || gameDataManager.HasData(DoCombatPDK)) {
                        if (fireCount < MaxFireCountBeforeReload) {
                            var chance = UnityEngine.Random.value;
                            if (chance > SingleFireChance) {
                                if (!firing) {
                                    // Single shots need a clear line from the barrel to the
                                    // camera; bursts repeat this check per shot inside
                                    // _fireMultiple.
                                    if(PhysicsUtility.IsPlayerVisible(turrentPoint.position, playerCameraTransform.position, 
                                        playerVisibilityLayer, SightDistance))
                                    {
                                        StartCoroutine(_fireSingle());
								        lastShotFiredCount = 0;
                                    }
                                }
                            } else {
                                if (!firing)
                                    StartCoroutine(_fireMultiple());
                            }

                            lastShotFiredCount += Time.deltaTime;
                        } else if (!reloading) {
                            // Set before the coroutine starts so later frames inside the limit
                            // branch do not start another reload.
                            reloading = true;
                            StartCoroutine(doReload());
                        }
                    }
                } else {
                    turretDetectionState = TurretDetectionState.Inactive;    
                }
            }
        }
    }

	/// <summary>
	/// Marks the status light invalid while the reload clip plays, polling once per second, so a
	/// reload lasts the clip length rounded up to whole seconds. Without a ReloadSound nothing
	/// yields, so the count resets within the StartCoroutine call.
	/// </summary>
	public IEnumerator doReload()
	{
        if (ReloadSound) {
            if(ReloadStatusLight)
                ReloadStatusLight.SetInvalid();
            
            if (!ReloadAudio.isPlaying)
                ReloadAudio.Play();

            while (ReloadAudio.isPlaying)
                yield return new WaitForSeconds(1f);
        }

        if(ReloadStatusLight)
            ReloadStatusLight.SetInactive();

        fireCount = 0;
		reloading = false;
	}
	
	public TurretDetectionState GetTurretDetectionState()
	{
		return turretDetectionState;
	}

    public void SetConditions()
    {
        playerDistance = Vector3.Distance(_transform.position, playerHelmetBottom.position);
        // Within SightDistance the player always counts as in proximity. Beyond it, proximity
        // rests on PhysicsUtility.IsPlayerVisible from the turret body.
        if (playerDistance <= SightDistance) {
            playerInProximity = true;
        } else {
            playerInProximity = PhysicsUtility.IsPlayerVisible(_transform.position, 
                playerCameraTransform.position, playerVisibilityLayer, SightDistance);
        }

        // Is player visible / in sight of the camera?
        canSeePlayer = PhysicsUtility.IsPositionInView(_transform, 
            playerHelmetBottom.position, FieldOfViewAngle) && playerInProximity;
    }

    public void SetTarget(Transform t) => currentTarget = t;

    /// <summary>
    /// Picks an aim point by movement state. Example with the defaults while running at 20 units
    /// (under LeadShotMidDist 35): the lead is 11/2 * 0.7 = 3.85 units along the movement
    /// direction; beyond 35 units it is the full 11. Walking gives 5.5, under 35 units it gives 5.5
    /// * 0.7 = 3.85, and under 7 units it is one unit along the helmet's forward.
    /// </summary>
    public Vector3 targetPlayer() {
        playerDirection = physicsFPSWalker.GetPlayerDirection();
        
        Vector3 playerHeadVector = player.position + Vector3.up;
        Vector3 playerTarget = playerHeadVector;
        
        Vector3 playerForwad = playerDirection.GetOriginalDirection();
        // A zero movement direction falls back to where the camera faces, so the lead vector is
        // never zero while moving.
        if(playerForwad == Vector3.zero)
            playerForwad = playerCameraTransform.forward;

        if (physicsFPSWalker.IsCrouching() || physicsFPSWalker.IsProne()) {
            // Target Player Direction: Crouched / Slow walking
            playerTarget = playerCameraTransform.position;
        } else if (physicsFPSWalker.IsRunning()) {
            // Target Player Direction: Running
			playerTarget = playerHelmetBottom.position + (playerForwad * LeadingShotUnit);
			if(playerDistance < LeadShotMidDist)
			{
				// Target Player Direction: Mid-Distance
				playerTarget = playerHelmetBottom.position + (playerForwad * ((LeadingShotUnit/2f)*LeadShotMidDistMod));
			}
        } else if (physicsFPSWalker.IsWalking()) {
            // Target Player Direction: Walking
			playerTarget = playerHelmetBottom.position + (playerForwad * (LeadingShotUnit*LeadShotWalkingMod));
			if(playerDistance < LeadShotMidDist)
			{
				playerTarget = playerHelmetBottom.position + (playerForwad * ((LeadingShotUnit/4f)*LeadShotMidDistMod));
				// Target Player Direction: Mid-Distance
				playerTarget = playerHelmetBottom.position + (playerForwad * ((LeadingShotUnit*LeadShotWalkingMod)*LeadShotMidDistMod));
			}
			if(playerDistance < LeadShotCloseDist)
			{
				// Target Player Direction: Close Distance
				playerTarget = playerHelmetBottom.position + playerHelmetBottom.forward;
			}
        } else {
			// Trying to reduce the head from explode from such shorted distances
			float ranTemp = UnityEngine.Random.value;
			if(ranTemp > 0 && UnityEngine.Random.value > 0.5f)
				playerTarget = playerCameraTransform.position + playerCameraTransform.forward;
        }

        if(TestPositionCube != null)
			Instantiate (TestPositionCube, playerTarget, Quaternion.identity);

        return playerTarget;
    }

    public void _fire(Transform target) {
        if (projectileQueue.Count > 0) {
            GameObject t = projectileQueue.Dequeue();
            if (t != null) {
                if (turretTargets != null) {
                    // A TurretTarget with health within 20 units of the intended target replaces
                    // it. The barrel re-aims there, and the projectile follows it instead of the
                    // player.
                    var ft = FindTurretTarget(target);
                    if (ft) {
                        turrentPoint.LookAt(ft);
                        target = ft;
                    }
                }

                t.SetActive(true);
				Projectile p = (Projectile)t.GetComponent(typeof(Projectile));
                // Pooled objects keep their last pose and motion, so position, rotation and both
                // velocities are reset before Fire.
                p.GetTransform().position = turrentPoint.position;
                p.GetTransform().rotation = turrentPoint.rotation;
                p.GetRigidbody().angularVelocity = Vector3.zero;
                p.GetRigidbody().velocity = Vector3.zero;
                p.SetTarget(target);
                if(p != null) {
					// At under 15 units, the projectile gets an impact collider distance of 1.
					if(playerDistance < 15f) p.EnableImpactColliderDist = 1f;
                    p.Fire();
                    fireCount++;
                    turretDetectionState = TurretDetectionState.Firing;
                }

                if(ionShotFiredAudio != null && ShotFiredSound != null) {
                    ionShotFiredAudio.pitch = UnityEngine.Random.Range(.75f, 1.25f);
                    ionShotFiredAudio.Play();
                }
			}
		}
	}
	
	public IEnumerator _fireSingle()
	{
		firing = true;
        
        Vector3 playerTarget = targetPlayer();
		turrentPoint.LookAt(playerTarget);
		_fire(player);

        // Reset barrel rotation
        turrentPoint.rotation = Quaternion.identity;
		turrentPoint.localRotation = Quaternion.identity;

        // Within a quarter of SightDistance (20 units by default), the cooldown is
        // ProjectileTimeLimit plus 15–40% of SingleFireDuration, e.g. 2 + 4 * 0.3 = 3.2 s;
        // otherwise it is 2 + 4 = 6 s.
        if(playerDistance < SightDistance*0.25f)
			yield return new WaitForSeconds(ProjectileTimeLimit + SingleFireDuration*(UnityEngine.Random.Range(.15f, .4f))); // short range
		else
			yield return new WaitForSeconds(ProjectileTimeLimit + SingleFireDuration);

		lastShotFiredCount = 0;
		firing = false;
	}
	
	public IEnumerator _fireMultiple()
	{
		firing = true;
        Vector3 playerTarget = targetPlayer();
		turrentPoint.LookAt(playerTarget);

        // Integer Random.Range excludes its upper bound, so it returns 3 or 4, and it is redrawn
        // on each loop check. An iteration where the player is hidden fires nothing and does not
        // wait.
        for (int i=0; i<UnityEngine.Random.Range(3,5); i++)
		{
			if(PhysicsUtility.IsPlayerVisible(turrentPoint.position, playerCameraTransform.position, playerVisibilityLayer, SightDistance))
			{
				float fova = 179f;
				// Within 8 units a 179-degree cone nearly always counts as in view; farther out,
				// the cone is twice FieldOfViewAngle (120 degrees by default).
				if(playerDistance > 8f)
					fova = FieldOfViewAngle*2;
				if(PhysicsUtility.IsPositionInView(turrentPoint.position, playerCameraTransform.position, fova))
				{
					playerTarget = targetPlayer();
					turrentPoint.LookAt(playerTarget);
					_fire(player);
					// Spaces shots 0.75 * ProjectileTimeLimit apart, 1.5 s by default.
					yield return new WaitForSeconds(ProjectileTimeLimit*0.75f);
				}
				else
				{
					// The player leaving the cone ends the burst early.
					break;
				}
			}
		}

        // Reset barrel rotation
        turrentPoint.rotation = Quaternion.identity;
		turrentPoint.localRotation = Quaternion.identity;
	
		// Cooldown of 2.5 * ProjectileTimeLimit, 5 s by default, before firing is released.
		yield return new WaitForSeconds(ProjectileTimeLimit*2.5f);
		
		lastShotFiredCount = 0;
		firing = false;
	}
	
	public void _loadTurretTargets()
	{
		// Collected once from Awake, so objects tagged later are never considered.
		foreach (GameObject ui in GameObject.FindGameObjectsWithTag("TurretTarget"))
        {
            turretTargets.Add(ui.transform); 
        }
	}
	
	public Transform FindTurretTarget(Transform currentTarget)
	{
		if(turretTargets != null && turretTargets.Count > 0)
		{
			// Replaces the list with a copy sorted by distance to currentTarget. Only the nearest
			// entry is tested, and it must have a Health component with Amount above zero.
			turretTargets = PhysicsUtility.SortTransformsByDistance (currentTarget, turretTargets);
			if(Vector3.Distance(currentTarget.position, turretTargets[0].position) <= 20)
			{
				Health targetHealth = (Health)turretTargets[0].GetComponent(typeof(Health));
				if(targetHealth && targetHealth.Amount > 0)
				{
					return turretTargets[0];
				}
			}
		}
		
		return null;
	}


}
