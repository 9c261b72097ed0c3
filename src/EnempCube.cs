/*
 * Runs one enemy critter's AI on a timer. While Health reports it alive, Update reorients the body
 * to the ground and, on a randomized sense tick, regains a little health, runs SetConditions and
 * starts ExecuteActions. ExecuteActions reads attackDistanceState and interruptState and starts
 * one of BeWary, StalkPlayer, MoveTowardsPlayer or Retreat. The busy and continue flags are the
 * shared state that lets a behaviour loop and lets a later tick stop it. MoveTowardsPlayer
 * launches DoCurveAttack hops, and OnCollisionEnter turns contact with the player into damage and
 * alerts nearby critters. On death the body is handed to physics.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Rewired;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class EnempCube : MonoBehaviour
{
	/// <summary>
	/// Passed to PhysicsUtility.IsPositionInView in SetConditions; canSeePlayer also needs the
	/// IsPlayerVisible check to pass.
	/// </summary>
	[Tooltip("The field of view for this critter as far as detecting the target")]public float FieldOfViewAngle=160f;
	/// <summary>
	/// Range given to PhysicsUtility.IsPlayerVisible, and in SetHeardSomething the largest distance
	/// at which a non-grenade sound is acted on.
	/// </summary>
	[Tooltip("How far forward does the target have to be before the critter sees them")]public float SightDistance=80f;
	/// <summary>
	/// Upper edge of the ShouldBeWary band in _setAttackDistanceState; this and the three
	/// thresholds below must stay in descending order for the bands to work.
	/// </summary>
	[Tooltip("How far forward does the target have to be before the critter sees them")]public float BeWaryDistance=60f;
	[Tooltip("How far forward does the target have to be before the critter sees them")]public float StalkDistance=40f;
	[Tooltip("How far forward does the target have to be before the critter sees them")]public float MoveToAttackDistance=30f;
	[Tooltip("The distance to the target for triggering a projectile styled jump attack")]public float JumpAttackDistance=5f;
	[Tooltip("The distance to the target for triggering a drop attack from up above")]public float DropAttackDistance=4f;
	/// <summary>
	/// Added with a random ±0.5 to the control point's height in DoCurveAttack, so the default 5
	/// lifts it 4.5 to 5.5 above the hop's midpoint.
	/// </summary>
	[Tooltip("The azimuth of the attack hop attack curve to the target. Must be greater than 1")]public float HopAttackHeight=5f;
	/// <summary>
	/// In the attack band, combat particles fire only while playerDistance is at or below this.
	/// </summary>
	[Tooltip("The distance to the target when triggering a projectile styled attack")]public float ProjectileAttackDistance=10f;
	/// <summary>
	/// Number of bursts in DoCombatParticles, spaced 0.1s apart; CombatParticleEmitRate below is
	/// the particle count per burst, truncated to int, so the defaults give one burst of 5
	/// particles.
	/// </summary>
	[Tooltip("The rate at which the combat particle system will fire")]public int CombatParticleSystemEmitRate=1;
	public float CombatParticleEmitRate=5f;
	[Tooltip("Get aggressive if the player gets this close while undetected")]public float GetAggressiveDistance=6f;
	/// <summary>
	/// The outbound hop lasts this value ±0.25s and the return hop half of that, so the default 0.5
	/// gives 0.25 to 0.75s out; values of 0.25 or less allow a zero or negative duration.
	/// </summary>
	[Tooltip("Duration of the Jump attack. Reset is half of value set")]public float JumpAttackDuration=0.5f;
	[Tooltip("How far to retreat from the player when hurt")]public float RetreatDistance=20f;
	/// <summary>
	/// Radius of the sphere searched by SetNearbyCrittersState when this critter hits the player.
	/// </summary>
	[Tooltip("Check for hive critters in this radius")]public float CheckForCrittersRadius=20f;
	/// <summary>
	/// MoveTowardsPlayer allows this many hops in a row, then resets jumpAttackCount and pauses 1
	/// to 1.5s instead of hopping.
	/// </summary>
	public int MaxConsectutiveJumpAttacks=3;
	[Tooltip("Sounds for walking or flying")]public AudioClip[] MovementSounds;
	public float MovementSoundPitch=1f;
	/// <summary>
	/// PlayMouthSound picks from this array at random; an empty array plays nothing.
	/// </summary>
	public AudioClip[] MouthSounds;
	public float MouthSoundPitch=1f;
	public AudioClip AttackMouthSound;
	/// <summary>
	/// Must be assigned in the Inspector; Awake reads its speed and baseOffset as defaults and
	/// turns off its rotation so UpdateRotationFromTerrain sets facing.
	/// </summary>
	public UnityEngine.AI.NavMeshAgent navAgent;
	/// <summary>
	/// When true, Awake also looks up the two back raycasters and GetAverageTerrainUp casts four
	/// rays; when false only the two front hits are used.
	/// </summary>
	public bool UseFourTerrainNormalRaycasts=true;

	Vector3 startLocalPosition;
	/// <summary>
	/// SetTestMaterial indexes entries 0 to 5, so a non-empty array needs at least six materials.
	/// </summary>
	public Material[] Materials;
	Renderer rend;
	Transform _transform;
	Rigidbody _rigidbody;
	Transform _armature;
	Animator _animator;
	Collider _collider;
	Health health;
	CombatParticleSystem combatParticleSystem;
	public ParticleSystem[] BulletImpactParticleSystems;
	Terrain _terrain;
	Transform terrainRaycasterLF;
	Transform terrainRaycasterRF;
	Transform terrainRaycasterRB;
	Transform terrainRaycasterLB;
	Transform player;
	Transform playerCameraTransform;
	Rigidbody playerRigidbody;
	PlayerManager playerManager;
	PlayerAttributesFeedback playerAttributesFeedback;
	CapsuleCollider playerBodyCollider;
	PhysicsFPSWalker physicsFPSWalker;
	LayerMask playerVisibilityLayer;
	Transform transformToInspect;
	/// <summary>
	/// Accumulates deltaTime until it passes senseMaxCounter, which is re-rolled every tick.
	/// </summary>
	float senseCounter=0f;
	float senseMaxCounter=0.25f;
	float terrainOrientationCounter=0f;
	float terrainOrientationMaxCounter=0.1f;
	int jumpAttackCount=0;
	/// <summary>
	/// A negative value means nothing has been heard yet.
	/// </summary>
	float lastTimeHeardSomething=-1f;
	float lastTimeTargetAttackHit=0f;
	float defaultNavAgentSpeed;
	/// <summary>
	/// Set by RegisterWasAttacked; _setInterruptState gives ShouldDefend for 8 seconds after this
	/// time.
	/// </summary>
	float lastTimeWasHit;
	Vector3 firstHomePosition;
	bool playerInProximity;
	bool canSeePlayer;
	float playerDistance;
	/// <summary>
	/// Normalized agent velocity in local space, despite the name; its x part is the sideways
	/// direction read by SetTestMaterial, and zero velocity gives a zero vector.
	/// </summary>
	Vector3 angularVelocityRot;
	float defaultNavAgentOffset;
	/// <summary>
	/// actionBusy and continueAction gate and stop the distance behaviours; interruptBusy and
	/// continueInterrept do the same for Retreat.
	/// </summary>
	bool actionBusy;
	bool continueAction;
	bool attackActionBusy;
	bool interruptBusy;
	bool continueInterrept;
	float defaultBodyPitch;
	AudioSource mouthAudio;
	AudioSource bodyAudio;
	AudioSource attackCollisionAudio;
	bool enabledPhysics;
	/// <summary>
	/// Keeps its last value when the player is beyond BeWaryDistance, because
	/// _setAttackDistanceState assigns only inside its bands.
	/// </summary>
	AttackDistanceState attackDistanceState=AttackDistanceState.Idle;
	InterruptState interruptState=InterruptState.NoInterrupt;
	/// <summary>
	/// AggressiveCritter makes OnCollisionEnter ignore everything except flare and ion hits; a hit
	/// on the player sets it back to AggressivePlayer.
	/// </summary>
	[Tooltip("Mostly for testing AI behavior, but could also be a mechanic")]public EnemyCritterAttackBehaviour attackBehaviour=EnemyCritterAttackBehaviour.AggressivePlayer;
	
	public virtual void Awake() 
	{
		
		_transform = this.transform;
		_terrain = Terrain.activeTerrain;
		// While alive the body is kinematic with no gravity so the NavMeshAgent moves it; Update
		// turns both on at death so it falls.
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		_rigidbody.maxAngularVelocity= 7f;
		_rigidbody.isKinematic= true;
		_rigidbody.useGravity= false;
		_collider = (Collider)_transform.GetComponent(typeof(Collider));
		health = (Health)_transform.GetComponent(typeof(Health));
		// FindCrittersInProximity searches only the Clues layer, so this is what lets other
		// critters find this one.
		_transform.gameObject.layer=LayerMask.NameToLayer("Clues");
		firstHomePosition= _transform.position;
		startLocalPosition= _transform.localPosition;
		// Find returns null for a missing child, so a prefab without Armature, the terrain
		// raycasters or the player's Neck/PlayerCamera and PlayerAttributesFeedback children
		// throws here.
		_armature = (Transform)_transform.Find("Armature").GetComponent(typeof(Transform));
		_animator = (Animator)_transform.GetComponent(typeof(Animator));
		combatParticleSystem = (CombatParticleSystem)_transform.GetComponentInChildren(typeof(CombatParticleSystem));
		int layer1= LayerMask.NameToLayer("Default");
		int layer2= LayerMask.NameToLayer("Concrete");
		int layer3= LayerMask.NameToLayer("PlayerLayer");
		// Each layer index becomes one bit; with Default at index 0 and, say, Concrete at 8 and
		// PlayerLayer at 9, the mask is 1 | 256 | 512 = 769.
		playerVisibilityLayer=(1 << layer1) | (1 << layer2) | (1 << layer3);
		// Needs exactly one reachable object tagged Player; FindWithTag returns null otherwise and
		// the GetComponent call throws.
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerCameraTransform = (Transform)player.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerBodyCollider = (CapsuleCollider)player.GetComponent(typeof(CapsuleCollider));
		physicsFPSWalker = (PhysicsFPSWalker)player.GetComponent(typeof(PhysicsFPSWalker));
		playerAttributesFeedback = (PlayerAttributesFeedback)player.Find("PlayerAttributesFeedback").GetComponent(typeof(PlayerAttributesFeedback));
		// Saved so MoveTowardsPlayer can restore speed after doubling it and DoCurveAttack can
		// restore baseOffset.
		defaultNavAgentSpeed= navAgent.speed;
		defaultNavAgentOffset= navAgent.baseOffset;
		navAgent.updateRotation= false;
		// The integer Random.Range excludes its maximum, so priorities run from 30 to 69, which
		// spreads avoidance priority across a group.
		navAgent.avoidancePriority=UnityEngine.Random.Range(30,70);
		// Jitters the stopping distance by up to 0.05 either way, so agents sent to one point stop
		// at slightly different ranges.
		navAgent.stoppingDistance= UnityEngine.Random.Range(navAgent.stoppingDistance-0.05f,navAgent.stoppingDistance+0.05f);
		AudioManager instance = AudioManager.GetInstance();
		LowPassFilterLayer filterLayer = LowPassFilterLayer.Default;
		mouthAudio= instance.AddAudioSource(_transform.gameObject,filterLayer,"_mouth");
		// Unity treats a lower priority number as more important, so mouth and body audio (50)
		// outrank the attack collision source (75).
		mouthAudio.priority=50;
		bodyAudio= instance.AddAudioSource(_transform.gameObject,filterLayer,"_body");
		bodyAudio.priority=50;
		bodyAudio.pitch= MovementSoundPitch;
		defaultBodyPitch= bodyAudio.pitch;
		attackCollisionAudio= instance.AddAudioSource(_transform.gameObject,filterLayer,"_attackcollision");
		attackCollisionAudio.priority=75;
		terrainRaycasterLF = (Transform)_transform.Find("TerrainRaycasterLF").GetComponent(typeof(Transform));
		terrainRaycasterRF = (Transform)_transform.Find("TerrainRaycasterRF").GetComponent(typeof(Transform));
		// The back raycasters stay null in two-ray mode, and GetAverageTerrainUp reads them only
		// in four-ray mode.
		if (UseFourTerrainNormalRaycasts)
		{
			terrainRaycasterRB = (Transform)_transform.Find("TerrainRaycasterRB").GetComponent(typeof(Transform));
			terrainRaycasterLB = (Transform)_transform.Find("TerrainRaycasterLB").GetComponent(typeof(Transform));
		}
		rend = (Renderer)_transform.GetComponent(typeof(Renderer));
	}
	
	public virtual void Update() 
	{
		// All AI work stops once Health reports death.
		if (!health.IsDead())
		{
			if (terrainOrientationCounter > terrainOrientationMaxCounter)
			{
				terrainOrientationMaxCounter=0;
				UpdateRotationFromTerrain(Time.deltaTime);
			}
			else
			{
				terrainOrientationCounter+= Time.deltaTime;
			}
			// A tick fires when the counter passes the limit; with a limit of 0.25 at 60 fps that
			// takes 16 frames (16 × 0.0167 ≈ 0.267).
			if (senseCounter > senseMaxCounter)
			{
				senseCounter=0;
				// Re-rolling the interval keeps critters spawned together from ticking on the same
				// frame.
				senseMaxCounter= UnityEngine.Random.Range(0.2f,0.28f);
				// Passive regeneration of 0.05 to 0.1 per tick, roughly 0.18 to 0.5 health per
				// second at 0.2 to 0.28s per tick.
				health.Increase(UnityEngine.Random.Range(0.05f,0.1f));
				// SetConditions must run first because ExecuteActions reads the states it writes.
				SetConditions();
				// A new ExecuteActions starts every tick; its own busy checks decide whether it
				// starts anything.
				StartCoroutine(ExecuteActions());
			}
			else
			{
				senseCounter+= Time.deltaTime;
			}
		}
		else
		{
			_animator.speed=0;
			_rigidbody.isKinematic= false;
			_rigidbody.useGravity=true;
		}
	}
	
	public virtual void SetConditions() 
	{
		angularVelocityRot = navAgent.transform.InverseTransformDirection(navAgent.velocity).normalized;
		playerDistance= Vector3.Distance(_transform.position,player.position);
		// canSeePlayer ends up true only when both the visibility check and the view-cone check
		// pass.
		playerInProximity= PhysicsUtility.IsPlayerVisible(_transform.position,player.position,playerVisibilityLayer,SightDistance);
		canSeePlayer= PhysicsUtility.IsPositionInView(_transform,player.position,FieldOfViewAngle);
		canSeePlayer=playerInProximity && canSeePlayer;
		// The distance band is set before SetTestMaterial, which reads it to pick a material.
		_setAttackDistanceState();
		_setInterruptState();
		SetTestMaterial();
	}
	
	public virtual IEnumerator ExecuteActions() 
	{
		if (interruptState==InterruptState.NoInterrupt)
		{
			if (!actionBusy)
			{
				// Staggers decisions by 0.025 to 0.5s; because ticks arrive about every 0.25s, an
				// earlier ExecuteActions may start a behaviour during this wait, hence the second
				// actionBusy check.
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.025f,0.5f));
				if (actionBusy)
				{
					yield break;
				}
				// A running behaviour loops only while this is true; the interrupt branch clears
				// it so the behaviour ends on its next frame.
				continueAction= true;
				if (playerInProximity)
				{
					switch (attackDistanceState)
					{
						// ShouldAttack has no case here and falls to default, so a critter already
						// inside JumpAttackDistance with no behaviour running starts nothing; hops
						// come only from a running MoveTowardsPlayer.
						case AttackDistanceState.Idle:
							break;
						case AttackDistanceState.ShouldBeWary:
							Debug.Log("SHOULD BE WARY");
							actionBusy= true;
							StartCoroutine(BeWary());
							break;
						case AttackDistanceState.ShouldStalk:
							Debug.Log("SHOULD BE STALK");
							actionBusy= true;
							StartCoroutine(StalkPlayer());
							break;
						// Moving in to attack also needs the player inside the view cone, not just
						// visible.
						case AttackDistanceState.ShouldMoveToAttack:
							if (canSeePlayer)
							{
								Debug.Log("SHOULD BE MOVE TO ATTACK");
								actionBusy= true;
								StartCoroutine(MoveTowardsPlayer());
							}
							break;
						default:
							break;
					}
				}
			}
		}
		else
		{
			continueAction= false;
			// Only ShouldRetreat starts a handler after this wait; ShouldDefend, HeardSomething
			// and ShouldInspectSomething only stop the distance behaviours.
			yield return new WaitForSeconds(0.5f);
			if (!interruptBusy)
			{
				switch (interruptState)
				{
					case InterruptState.ShouldRetreat:
						Debug.Log("SHOULD RETREAT");
						interruptBusy= true;
						StartCoroutine(Retreat());
						break;
					default:
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// The four checks are disjoint bands; with the defaults, distance 50 gives ShouldBeWary, 35
	/// ShouldStalk, 10 ShouldMoveToAttack, 5 or less ShouldAttack, and 70 leaves the previous
	/// state.
	/// </summary>
	public virtual void _setAttackDistanceState() 
	{
		float distance= Vector3.Distance(_transform.position,player.position);
		if (distance <= BeWaryDistance && distance > StalkDistance)
		{
			attackDistanceState= AttackDistanceState.ShouldBeWary;
		}
		if (distance <= StalkDistance && distance > MoveToAttackDistance)
		{
			attackDistanceState= AttackDistanceState.ShouldStalk;
		}
		if (distance <= MoveToAttackDistance && distance > JumpAttackDistance)
		{
			attackDistanceState= AttackDistanceState.ShouldMoveToAttack;
		}
		if (distance <= JumpAttackDistance)
		{
			attackDistanceState= AttackDistanceState.ShouldAttack;
		}
	}
	
	public virtual void _setInterruptState() 
	{
		// Being hit in the last 8 seconds overrides every other interrupt, including
		// ShouldInspectSomething.
		if (Time.time - lastTimeWasHit < 8f)
		{
			interruptState=InterruptState.ShouldDefend;
		}
		else
		{
			// ShouldInspectSomething persists from tick to tick until a hit replaces it with
			// ShouldDefend.
			if (interruptState != InterruptState.ShouldInspectSomething)
			{
				interruptState= InterruptState.NoInterrupt;
				// For example, at 29.9 health the critter retreats; regeneration past 30 sets
				// NoInterrupt on the next tick, which ends Retreat.
				if (health.Amount < 30f)
				{
					interruptState= InterruptState.ShouldRetreat;
				}
			}
		}
	}
	
	/// <summary>
	/// Sets animation state 1 and waits frame by frame until the band leaves ShouldBeWary or
	/// continueAction is cleared.
	/// </summary>
	public virtual IEnumerator BeWary() 
	{
		actionBusy= true;
		_animator.speed=1f;
		navAgent.speed= defaultNavAgentSpeed;
		_animator.SetInteger("TransitionState",1);
		while (continueAction)
		{
			if (attackDistanceState != AttackDistanceState.ShouldBeWary)
			{
				continueAction=false;
				break;
			}
			yield return null;
		}
		actionBusy=false;
	}
	
	public virtual IEnumerator StalkPlayer() 
	{
		actionBusy= true;
		Vector3 startPos= _transform.position;
		// Clearing the path makes HasReachedDestinationSimple report true, so the first loop pass
		// picks a stalk point at once.
		navAgent.ResetPath();
		navAgent.speed= defaultNavAgentSpeed;
		bool lastDir= false;
		bool isStalking= false;
		_animator.speed=1f;
		while (continueAction && !health.IsDead())
		{
			if (_animator.GetInteger("TransitionState") != 2)
			{
				_animator.SetInteger("TransitionState",2);
			}
			if (attackDistanceState == AttackDistanceState.ShouldStalk)
			{
				// A new point is chosen only after the previous one is reached.
				if (HasReachedDestinationSimple())
				{
					isStalking= true;
					Vector3 targetPos= LoadClosebyRandomDestinations(player);
					// If the chosen point equals the critter's own position, no destination is
					// set.
					if (targetPos != _transform.position)
					{
						navAgent.SetDestination(targetPos);
					}
				}
				else
				{
					isStalking= false;
					_animator.SetInteger("TransitionState",1);
				}
			}
			else
			{
				isStalking= false;
				// Every other band ends stalking; a later tick picks the next behaviour.
				switch (attackDistanceState)
				{
					case AttackDistanceState.ShouldMoveToAttack:
						continueAction=false;
						break;
					case AttackDistanceState.ShouldAttack:
						continueAction=false;
						break;
					default:
						continueAction=false;
						break;
				}
			}
			yield return null;
		}
		actionBusy=false;
	}
	
	public virtual IEnumerator MoveTowardsPlayer() 
	{
		actionBusy=true;
		// Speed is the default ±0.05, doubled; a default of 3.5 gives 6.9 to 7.1.
		navAgent.speed= (UnityEngine.Random.Range(defaultNavAgentSpeed-0.05f,defaultNavAgentSpeed+0.05f)) * 2;
		while (continueAction && !health.IsDead())
		{
			// While a hop runs, the loop only waits frames.
			if (!attackActionBusy)
			{
				if (_animator.GetInteger("TransitionState") != 2)
				{
					_animator.SetInteger("TransitionState",2);
					_animator.speed= 2;
				}
				if (attackDistanceState == AttackDistanceState.ShouldMoveToAttack)
				{
					_animator.speed=2;
					// The destination is refreshed every frame to follow the player's current
					// position.
					navAgent.SetDestination(player.position);
				}
				else
				{
					switch (attackDistanceState)
					{
						case AttackDistanceState.ShouldAttack:
							// The agent is stopped and its path cleared so that the hop can move
							// the transform directly.
							navAgent.Stop();
							navAgent.ResetPath();
							// Aims 0.75 below the camera and 0.75 along world −x; a camera at (10,
							// 1.7, 5) gives (9.25, 0.95, 5).
							Vector3 targetPos= playerCameraTransform.position;
							targetPos.x=targetPos.x - 0.75f;
							targetPos.y=targetPos.y - 0.75f;
							if (playerDistance <= ProjectileAttackDistance)
							{
								if (combatParticleSystem != null)
								{
									if (!combatParticleSystem.GetParticleSystem().isEmitting)
									{
										StartCoroutine(DoCombatParticles(player));
									}
								}
							}
							// With the default 3, the first three passes through this branch each
							// hop, and the fourth resets the count and pauses.
							if (jumpAttackCount < MaxConsectutiveJumpAttacks)
							{
								++jumpAttackCount;
								yield return new WaitForSeconds(UnityEngine.Random.Range(0.4f,0.75f));
								// DoCurveAttack is started rather than awaited; StartCoroutine
								// runs it up to its first yield, so attackActionBusy is already
								// true when this loop next checks it.
								StartCoroutine(DoCurveAttack(targetPos,UnityEngine.Random.Range(JumpAttackDuration - 0.25f,JumpAttackDuration + 0.25f)));
							}
							else
							{
								jumpAttackCount=0;
								yield return new WaitForSeconds(UnityEngine.Random.Range(1f,1.5f));
							}
							break;
						default:
							// This branch runs only when attackActionBusy is false, so
							// continueAction becomes false and the loop ends.
							continueAction= attackActionBusy;
							break;
					}
				}
			}
			yield return null;
		}
		actionBusy= false;
		navAgent.speed= defaultNavAgentSpeed;
	}
	
	public virtual IEnumerator DoCurveAttack(Vector3 targetPos, float duration) 
	{
		_animator.SetInteger("TransitionState",9);
		attackActionBusy=true;
		Vector3 startPos= _transform.localPosition;
		// DoCurvedTranslate moves localPosition, so the world target is converted into the
		// parent's space; with no parent, local and world are the same.
		Vector3 localTarget = _transform.parent != null ? _transform.parent.InverseTransformPoint(targetPos) : targetPos;
		// The control point is the midpoint raised by about HopAttackHeight; a start of (0,0,0)
		// and target of (4,1,0) give (2,0.5,0) lifted to about (2,5.5,0).
		Vector3 cp = Vector3.Lerp(startPos,localTarget,0.5f);
		cp.y += UnityEngine.Random.Range(HopAttackHeight - 0.5f,HopAttackHeight + 0.5f);
		yield return StartCoroutine(DoCurvedTranslate(_transform,localTarget,cp,duration));
		// The return hop runs from wherever the outbound hop ended back to the start, with an
		// unlifted midpoint control and half the duration.
		cp = Vector3.Lerp(_transform.localPosition,startPos,0.5f);
		yield return StartCoroutine(DoCurvedTranslate(_transform,startPos,cp,duration / 2));
		navAgent.baseOffset=defaultNavAgentOffset;
		attackActionBusy=false;
	}
	
	public virtual IEnumerator DoCombatParticles(Transform target) 
	{
		// Emits CombatParticleSystemEmitRate bursts 0.1s apart, then forces a mouth sound even if
		// one is already playing.
		if (combatParticleSystem != null && !health.IsDead())
		{
			ParticleSystem ps= combatParticleSystem.GetParticleSystem();
			ps.enableEmission=true;
			for (int i=0; i < CombatParticleSystemEmitRate; i++)
			{
				ps.Emit((int)CombatParticleEmitRate);
				yield return new WaitForSeconds(0.1f);
			}
			PlayMouthSound(true);
		}
	}
	
	public virtual IEnumerator Retreat() 
	{
		interruptBusy=true;
		continueInterrept=true;
		// With the agent disabled, Retreat does nothing but clear interruptBusy.
		if (navAgent.enabled)
		{
			bool retreating= false;
			_animator.SetInteger("TransitionState",2);
			while (continueInterrept && !health.IsDead())
			{
				// Adds 0.05 health every frame while retreating, about 3 per second at 60 fps, on
				// top of the per-tick regeneration.
				health.Increase(0.05f);
				if (interruptState == InterruptState.ShouldRetreat)
				{
					Vector3 targetPos= player.TransformDirection(Vector3.forward * RetreatDistance);
					// The home destination, the position at Awake, is set only once per retreat,
					// when the agent has no current path.
					if (!retreating && HasReachedDestinationSimple())
					{
						navAgent.SetDestination(firstHomePosition);
						retreating=true;
					}
				}
				else
				{
					retreating=false;
					continueInterrept=false;
					break;
				}
				yield return null;
			}
			// Returns to animation state 1 and clears the path.
			_animator.SetInteger("TransitionState",1);
			navAgent.Stop();
			navAgent.ResetPath();
		}
		interruptBusy= false;
	}
	
	public virtual void SetHeardSomething(Transform heardSomethingTransform) 
	{
		if (!health.IsDead())
		{
			// The bool cast is Unity's object check, which also treats destroyed objects as false;
			// a name starting with "sonicgrenade" in any letter case always triggers inspection.
			if ((bool)heardSomethingTransform && heardSomethingTransform.name.ToLower().StartsWith("sonicgrenade"))
			{
				transformToInspect= heardSomethingTransform;
				interruptState= InterruptState.ShouldInspectSomething;
				lastTimeHeardSomething= Time.time;
			}
			else if (transformToInspect != null)
			{
				if (	(Time.time - lastTimeHeardSomething > 8f) || (lastTimeHeardSomething < 0))
				{
					if (Vector3.Distance(_transform.position,heardSomethingTransform.position) < SightDistance)
					{
						transformToInspect= heardSomethingTransform;
						interruptState= InterruptState.HeardSomething;
						lastTimeHeardSomething= Time.time;
					}
				}
			}
		}
	}
	
	public virtual void PlayMouthSound() 
	{
PlayMouthSound(false);
	}
	
	/// <summary>
	/// With force set, the current clip is restarted even while playing; without it, a call made
	/// while the mouth audio is playing is ignored.
	/// </summary>
	public virtual void PlayMouthSound(bool force) 
	{
		if (enabled)
		{
			if (force || !mouthAudio.isPlaying)
			{
				if (MouthSounds.Length > 0)
				{
					// The integer Random.Range excludes its maximum, so any index from 0 to
					// Length−1 can be picked.
					mouthAudio.clip= MouthSounds[UnityEngine.Random.Range(0,MouthSounds.Length)];
					mouthAudio.pitch= MouthSoundPitch;
					mouthAudio.Play();
				}
			}
		}
	}
	
	/// <summary>
	/// Sets and restarts the single attack clip on its own source, so it can overlap mouth and body
	/// audio.
	/// </summary>
	public virtual void PlayAttackSound() 
	{
		if (enabled)
		{
			attackCollisionAudio.clip= AttackMouthSound;
			attackCollisionAudio.Play();
		}
	}
	
	public virtual void OnCollisionEnter(Collision col) 
	{
		if (	!health.IsDead())
		{
			Transform hit= GetRootTransform(col.transform);
			// Objects whose names start with EmergencyFlare or Ion do ion damage before the
			// attackBehaviour check, so they hurt the critter in every mode.
			if (col.gameObject.name.StartsWith("EmergencyFlare") || col.gameObject.name.StartsWith("Ion"))
			{
				Debug.Log(Time.time + " - " + _transform.name + " EnempCube: <color=green>collided</color> with " + hit.name + " vs original " + col.transform.name);
				health.Decrease(HealthDamageType.Ion);
			}
			else
			{
				if (attackBehaviour == EnemyCritterAttackBehaviour.AggressiveCritter)
				{
					return;
				}
				if ( hit.CompareTag("Player") )
				{
					int i=0;
					ContactPoint[] ci = col.contacts;
					int lengthci = ci.Length;
					// Scans contacts until one touches the player's body capsule; the break
					// applies damage only once per collision.
					while (i < lengthci)
					{
						ContactPoint contact = ci[i];
						if (contact.otherCollider == playerBodyCollider)
						{
							// Infection starts only if none is already in progress.
							if (!playerAttributesFeedback.IsTakingInfection())
							{
								StartCoroutine(playerAttributesFeedback.SetInfection(_transform.position));
							}
							// A critter lower than the player hits a random leg; otherwise it hits
							// head, torso and one random arm, each choice about 50/50.
							if (_transform.position.y < physicsFPSWalker.GetPosition().y)
							{
								if (UnityEngine.Random.value > 0.5f)
								{
									playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftLeg,_transform.position);
								}
								else
								{
									playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightLeg,_transform.position);
								}
							}
							else
							{
								playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head,_transform.position);
								playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso,_transform.position);
								if (UnityEngine.Random.value > 0.5f)
								{
									playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm,_transform.position);
								}
								else
								{
									playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm,_transform.position);
								}
							}
							PlayAttackSound();
							// After damage, records the hit time and sets every living critter
							// within CheckForCrittersRadius to attack the player.
							RegisterTargetAttackHit(player.gameObject);
							attackBehaviour = EnemyCritterAttackBehaviour.AggressivePlayer;
							SetNearbyCrittersState();
							break;
						}
						++i;
					}
				}
				else if ((col != null) && col.gameObject.name.StartsWith("FireBullet") && BulletImpactParticleSystems != null)
				{
					foreach (ParticleSystem p in BulletImpactParticleSystems)
					{
						p.Play();
					}
					if (health.Amount <= 10f)
					{
						health.Decrease(HealthDamageType.Collision);
					}
					else
					{
						health.Decrease(HealthDamageType.Collision);
					}
					GameObject.Destroy(col.gameObject,0.1f);
				}
			}
		}
	}
	
	/// <summary>
	/// Climbs parents until it reaches the root or a parent tagged PropsCuller; for A under B under
	/// C tagged PropsCuller, passing A returns B.
	/// </summary>
	public virtual Transform GetRootTransform(Transform t) 
	{
		return t.parent && !t.parent.CompareTag("PropsCuller") ? GetRootTransform(t.parent) : t;
	}
	
	public virtual void RegisterWasAttacked(GameObject other) 
	{
		// && binds tighter than ||, so this accepts the player or any critter other than this one.
		if (other.CompareTag("EnemyCritter") && other != _transform.gameObject || other.CompareTag("Player"))
		{
			lastTimeWasHit = Time.time;
		}
	}
	
	public virtual void RegisterTargetAttackHit(GameObject target) 
	{
		if (target.CompareTag("EnemyCritter") && target != _transform.gameObject || target.CompareTag("Player"))
		{
			lastTimeTargetAttackHit = Time.time;
		}
	}
	
	public virtual Collider GetCollider() 
	{
		return _collider;
	}
	
	/// <summary>
	/// Only logs; t is the other object's parent when it has one, else its root.
	/// </summary>
	public virtual void OnParticleCollision(GameObject other) 
	{
		Transform t= GetRootTransform(other.transform);
		if (other.gameObject.transform.parent)
		{
			t= other.gameObject.transform.parent;
		}
		Debug.Log(Time.time + " - " + _transform.name + " EnempCube OnParticleCollision " + name + " " + t.gameObject.name);
	}
	
	/// <summary>
	/// Each axis matches if the values agree at one decimal place or at whole numbers: 1.24 and
	/// 1.16 both round to 1.2, and 2.4 and 1.6 both round to 2. Math.Round defaults to rounding
	/// halves to even, so 2.5 becomes 2.
	/// </summary>
	public virtual bool IsCloseEnough(Vector3 v1, Vector3 v2) 
	{
		bool xClose= Math.Round((double)v1.x,1) == Math.Round((double)v2.x,1);
		bool yClose= Math.Round((double)v1.y,1) == Math.Round((double)v2.y,1);
		bool zClose= Math.Round((double)v1.z,1) == Math.Round((double)v2.z,1);
		if (!xClose)
		{
			xClose= Math.Round((double)v1.x) == Math.Round((double)v2.x);
		}
		if (!yClose)
		{
			yClose= Math.Round((double)v1.y) == Math.Round((double)v2.y);
		}
		if (!zClose)
		{
			zClose= Math.Round((double)v1.z) == Math.Round((double)v2.z);
		}
		return xClose && yClose && zClose;
	}
	
	/// <summary>
	/// Samples the curve only while elapsed time is at most duration, so the last sample's t is at
	/// most 1 and can fall short by up to one frame.
	/// </summary>
	public virtual IEnumerator DoCurvedWorldTranslate(Transform target, Vector3 targetPos, Vector3 controlPoint, float duration) 
	{
		float currentDuration=0;
		Vector3 startPos= target.position;
		Vector3 cp = Vector3.Lerp(startPos,targetPos,0.5f);
		while (currentDuration <= duration)
		{
			target.position= PhysicsUtility.CalculateBezierPoint(currentDuration / duration,startPos,targetPos,controlPoint);
			currentDuration+= Time.deltaTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// Same curve in the target's local space; DoCurveAttack relies on this, which is why it
	/// converts its target into the parent's space.
	/// </summary>
	public virtual IEnumerator DoCurvedTranslate(Transform target, Vector3 targetPos, Vector3 controlPoint, float duration) 
	{
		float currentDuration=0;
		Vector3 startPos= target.localPosition;
		Vector3 cp = Vector3.Lerp(startPos,targetPos,0.5f);
		while (currentDuration <= duration)
		{
			target.localPosition= PhysicsUtility.CalculateBezierPoint(currentDuration / duration,startPos,targetPos,controlPoint);
			currentDuration+= Time.deltaTime;
			yield return null;
		}
	}
	
	public virtual void SetSpeed(float speed) 
	{
		navAgent.speed= speed;
	}
	
	/// <summary>
	/// True when the agent is within stoppingDistance with no pending path and either has no path
	/// or is stationary; otherwise true only with no path and none pending, as just after
	/// ResetPath.
	/// </summary>
	public virtual bool HasReachedDestinationSimple() 
	{
		bool result=false;
		if (!navAgent.pathPending && Vector3.Distance(navAgent.destination,navAgent.transform.position) <= navAgent.stoppingDistance)
		{
			if (!navAgent.hasPath || navAgent.velocity.sqrMagnitude == 0)
			{
				Debug.Log("HasReachedDestinationSimple YES - NO PATH or SQLMag " + navAgent.velocity.sqrMagnitude);
				result=true;
			}
			else
			{
				Debug.Log("HasReachedDestinationSimple NO");
				result=false;
			}
		}
		else
		{
			Debug.Log("HasReachedDestinationSimple NO PATH CHECK");
			result= !navAgent.pathPending && !navAgent.hasPath;
		}
		return result;
	}
	
	public virtual void SetTestMaterial() 
	{
		if (Materials.Length > 0)
		{
			if (rend)
			{
				// Sideways motion past ±0.1 picks materials 4 or 5 before the distance band is
				// considered; otherwise the band picks 0 to 3.
				if (angularVelocityRot.x > 0.1f)
				{
					rend.sharedMaterial = Materials[4];
				}
				else if (angularVelocityRot.x < - 0.1f)
				{
					rend.sharedMaterial = Materials[5];
				}
				else
				{
					switch (attackDistanceState)
					{
						case AttackDistanceState.ShouldStalk:
							rend.sharedMaterial = Materials[1];
							break;
						case AttackDistanceState.ShouldMoveToAttack:
							rend.sharedMaterial = Materials[2];
							break;
						case AttackDistanceState.ShouldAttack:
							rend.sharedMaterial = Materials[3];
							break;
						default:
							rend.sharedMaterial = Materials[0];
							break;
					}
				}
			}
		}
	}
	
	public virtual Vector3 GetTerrainNormal() 
	{
		Debug.Log("GetTerrainNormal called");
		// Converts to 0–1 terrain coordinates; a terrain at the origin sized 1000×1000 with the
		// critter at x=250, z=750 samples (0.25, 0.75).
		Vector3 terrainLocalPos = (_transform.position - _terrain.transform.position);
		Vector2 normalizedPos = new Vector2((terrainLocalPos.x / _terrain.terrainData.size.x),(terrainLocalPos.z / _terrain.terrainData.size.z));
		return _terrain.terrainData.GetInterpolatedNormal(normalizedPos.x,normalizedPos.y);
	}
	
	public virtual Vector3 GetAverageTerrainUp() 
	{
		RaycastHit hitLF = default(RaycastHit);
		RaycastHit hitRF = default(RaycastHit);
		RaycastHit hitRB = default(RaycastHit);
		RaycastHit hitLB = default(RaycastHit);
		// Each ray starts one unit above its raycaster and goes straight down with no distance
		// limit and no layer mask.
		Physics.Raycast(terrainRaycasterLF.position + Vector3.up,Vector3.down,out hitLF);
		Physics.Raycast(terrainRaycasterRF.position + Vector3.up,Vector3.down,out hitRF);
		if (UseFourTerrainNormalRaycasts)
		{
			Physics.Raycast(terrainRaycasterLB.position + Vector3.up,Vector3.down,out hitLB);
			Physics.Raycast(terrainRaycasterRB.position + Vector3.up,Vector3.down,out hitRB);
		}
		// With four raycasts the up vector is the normalized sum of cross products of the edges
		// between raycast hits; with two it is the average of the two hit normals.
		// Hits that miss stay at zero and add nothing.
		Vector3 fromLBtoRB = hitRB.point - hitLB.point;
		Vector3 fromRFtoRB = hitRF.point - hitRB.point;
		Vector3 fromLFtoLB = Vector3.zero;
		Vector3 fromRFtoLF = Vector3.zero;
		if (UseFourTerrainNormalRaycasts)
		{
			fromLFtoLB = hitLF.point - hitRF.point;
			fromRFtoLF = hitRB.point - hitLF.point;
		}
		Vector3 normal1 = Vector3.Cross(fromRFtoRB,fromLBtoRB);
		Vector3 normal2 = Vector3.Cross(fromLFtoLB,fromRFtoRB);
		Vector3 normal3 = Vector3.zero;
		Vector3 normal4 = Vector3.zero;
		if (UseFourTerrainNormalRaycasts)
		{
			normal3 = Vector3.Cross(fromRFtoLF,fromLFtoLB);
			normal4 = Vector3.Cross(fromLBtoRB,fromRFtoLF);
		}
		Vector3 average = Vector3.zero;
		if (UseFourTerrainNormalRaycasts)
		{
			average = (normal1 + normal2 + normal3 + normal4).normalized;
		}
		else
		{
			average = (hitLF.normal + hitRF.normal).normalized;
		}
		Debug.DrawLine(terrainRaycasterLF.position,hitLF.point,Color.green);
		Debug.DrawLine(terrainRaycasterRF.position,hitRF.point,Color.green);
		return average;
	}
	
	public virtual void UpdateRotationFromTerrain(float deltaTime) 
	{
		if (navAgent.enabled)
		{
			if (navAgent.hasPath)
			{
				Vector3 incomingNormal = GetAverageTerrainUp();
				Vector3 steeringSlopeTarget = navAgent.steeringTarget - _transform.position;
				Quaternion masterRot = _transform.rotation;
				// A facing built around world up is tilted by the rotation from world up to the
				// ground normal, then eased in with t = deltaTime/0.2, about 0.083 per call at 60
				// fps.
				if (steeringSlopeTarget.magnitude > 0.1f || incomingNormal.magnitude > 0.1f)
				{
					Quaternion directionRot = Quaternion.LookRotation(steeringSlopeTarget,Vector3.up);
					Quaternion terrainNormalRot = Quaternion.FromToRotation(Vector3.up,incomingNormal);
					masterRot = terrainNormalRot * directionRot;
				}
				_transform.rotation = Quaternion.Slerp(_transform.rotation,masterRot,deltaTime / 0.2f);
			}
		}
	}
	
	public virtual void SetCritterState(EnemyCritterAttackBehaviour cab) 
	{
		attackBehaviour= cab;
	}
	
	/// <summary>
	/// Sets every living critter from FindCrittersInProximity to AggressivePlayer; this critter is
	/// included if its own collider is found.
	/// </summary>
	public virtual void SetNearbyCrittersState() 
	{
		List<EnempCube> inProximity= FindCrittersInProximity(_transform.position,CheckForCrittersRadius);
		var enumerator3 = UnityRuntimeServices.GetEnumerator(inProximity);
		while (enumerator3.MoveNext())
		{
			object item = enumerator3.Current;
			if (!(item is EnempCube))
				item = RuntimeServices.Coerce(item, typeof(EnempCube));
			EnempCube rbc= (EnempCube)item;
			rbc.SetCritterState(EnemyCritterAttackBehaviour.AggressivePlayer);
			UnityRuntimeServices.Update(enumerator3, (object)rbc);
		}
	}
	
	public virtual List<EnempCube> FindCrittersInProximity(Vector3 center, float radius) 
	{
		int num = LayerMask.NameToLayer("Clues");
		int layerMask =  1 << num;
		// Searches only the Clues layer, then keeps colliders tagged EnemyCritter whose Health
		// exists, is not dead and is above zero; no match gives an empty list.
		Collider[] hitColliders = Physics.OverlapSphere(center,radius,layerMask);
		List<EnempCube> arr = new List<EnempCube>();
		if ((hitColliders != null) && (hitColliders.Length > 0))
		{
			EnempCube rbc;
			Health h;
			foreach (Collider hit in hitColliders)
			{
				if (hit.CompareTag("EnemyCritter"))
				{
					rbc= (EnempCube)hit.gameObject.GetComponent(typeof(EnempCube));
					h= rbc.GetHealth();
					if (h && !h.IsDead() && h.Amount > 0)
					{
						arr.Add(rbc);
					}
				}
			}
		}
		return arr;
	}
	
	public virtual Vector3 LoadClosebyRandomDestinations(Transform t) 
	{
		// Tries ring points around the player at radius 30, skipping the first and last, and
		// returns the first one that lands on Walkable NavMesh within the agent's height.
		Vector3[] circleEncirclingTarget= PhysicsUtility.EncircleTarget(player,30);
		Vector3 pos = Vector3.zero;
		UnityEngine.AI.NavMeshHit hit= default(UnityEngine.AI.NavMeshHit);
		for (int i=1; i < circleEncirclingTarget.Length - 1; ++i)
		{
			if (!RuntimeServices.EqualityOperator(circleEncirclingTarget[i],null) && UnityEngine.AI.NavMesh.SamplePosition(circleEncirclingTarget[i], out hit,navAgent.height,1 << UnityEngine.AI.NavMesh.GetAreaFromName("Walkable")))
			{
				return hit.position;
			}
		}
		// Failing that, tries one random point within 20 units of t; if that also misses the
		// NavMesh, t's own position is returned.
		Vector3 radiusPos = t.position + UnityEngine.Random.insideUnitSphere * 20f;
		if (!UnityEngine.AI.NavMesh.SamplePosition(radiusPos, out hit,navAgent.height,1 << UnityEngine.AI.NavMesh.GetAreaFromName("Walkable")))
		{
			return t.position;
		}
		return hit.position;
	}
	
	public virtual Health GetHealth() 
	{
		return health;
	}
	
	public virtual void Main() 
	{
	}
}
