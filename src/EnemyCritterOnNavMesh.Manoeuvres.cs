/*
 * Coroutines that drive an enemy's timed manoeuvres: a spinning chase attack, a burst of particle
 * projectiles, building reachable patrol points around its starting spot, a sideways dodge, and a
 * move to a reachable point around the player. They share the nav agent, whose speed, acceleration
 * and stopping distance they change and reset to defaults on exit. They also share flags such as
 * interruptBusy. DoDodge hands over to a reposition by setting interruptState to ShouldReposition,
 * and DoReposition sets NoInterrupt or ShouldRetreat depending on whether the move succeeded.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;

public partial class EnemyCritterOnNavMesh : MonoBehaviour {
	public IEnumerator SpinningAttack(){
		attackActionBusy = true;
		if (Turret != null && !health.IsDead()) Turret.AllowFiring = AllowFiringDuringSpinningAttack;
		SetTransitionStateAnimationSpeed(EnemyTransitionState.JumpAttack, 1f);
		navAgent.stoppingDistance = SpinningAttackStoppingDistance;
		navAgent.speed = SpinningAttackNavAgentSpeed;
		navAgent.acceleration = SpinningAttackNavAgentAcceleration;
		// The spin direction starts as a coin toss.
		bool spinPositive = Random.value <= 0.5f;
		float elapsed = 0;
		// The spin ends when the duration runs out, an interrupt begins, the critter dies or is
		// killing, or its rigidbody stops being kinematic.
		while (elapsed < SpinningAttackDuration && !interruptBusy && !health.IsDead() && !killing && _rigidbody.isKinematic) {
			// Outside the stopping distance it keeps chasing the player, and inside it halts while
			// still spinning.
			if (playerDistance > SpinningAttackStoppingDistance) {
				if (navAgent.enabled && navAgent.isOnNavMesh) NavigationMeshManager.SetDestination(navAgent, player.position);
			} else if (navAgent.enabled && navAgent.isOnNavMesh) {
				NavigationMeshManager.StopReset(navAgent);
			}
			// Elapsed time runs 1.1 times faster than real time, so a SpinningAttackDuration of
			// 5.5 lasts about 5 seconds.
			elapsed += Time.deltaTime * 1.1f;
			if (_allowSpin) {
				// _flipSpin is a one-shot request: it is consumed here and reverses the direction
				// once.
				if (_flipSpin) {
					spinPositive = !spinPositive;
					_flipSpin = false;
				}
				// This turns about local Z at 10 * SpinningAttackSpeed degrees per second, so a
				// speed of 36 gives one full turn per second.
				if (spinPositive) _armature.Rotate(0f, 0f, 10f * SpinningAttackSpeed * Time.deltaTime, Space.Self);
				else _armature.Rotate(0f, 0f, -(10f * SpinningAttackSpeed * Time.deltaTime), Space.Self);
			}
			_doParticleAttackIfWarrented(false);
			yield return null;
		}
		navAgent.enabled = true;
		navAgent.baseOffset = defaultNavAgentOffset;
		navAgent.speed = defaultNavAgentSpeed;
		navAgent.acceleration = defaultNavAgentAcceleration;
	}

	public IEnumerator DoProjectileAttack(){
		yield return new WaitForSeconds(Random.Range(0.25f, 0.5f));
		if (combatParticleSystem != null && !health.IsDead()) {
			ParticleSystem particles = combatParticleSystem.GetParticleSystem();
			// A burst only starts if none is already emitting, so overlapping calls don't stack.
			if (!particles.isEmitting) {
				particles.enableEmission = true;
				// Each round emits CombatParticleEmitRate particles, but only while the player is
				// in range and visible. A round that fails the check passes at once without
				// waiting.
				for (int i = 0; i < CombatParticleSystemEmitRate; i++) {
					if (playerDistance <= ProjectileAttackDistance && canSeePlayer && !health.IsDead()) {
						particles.Emit((int)CombatParticleEmitRate);
						yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
						StartCoroutine(ForcePlayMouthSound());
					}
				}
			}
		}
	}

	public IEnumerator LoadHomePatrolPoints(){
		yield return new WaitForSeconds(1f);
		firstHomePosition = _transform.position;
		// The home point is lowered by the agent height plus its base offset, from the hovering
		// transform toward the ground.
		firstHomePosition.y -= navAgent.height + defaultNavAgentOffset;
		// Sky droids with reposition targets take those positions as patrol points without path
		// checks.
		if (IsSkyDroid && RepositionTargets != null && RepositionTargets.Length > 0) {
			foreach (Transform target in RepositionTargets) {
				_idlePatrolPositions.Add(target.position);
			}
		} else {
			Vector3[] positions = null;
			// An agent that is off the mesh is disabled for a second and then re-enabled before
			// paths are sampled.
			if (!navAgent.isOnNavMesh) {
				navAgent.enabled = false;
				yield return new WaitForSeconds(1f);
				navAgent.enabled = true;
			}
			// Rings 2 to 4 divide MoveToAttackDistance, so a distance of 30 gives radii 15, 10 and
			// 7 after truncation.
			for (int ring = 2; ring < 5; ring++) {
				positions = EncircleTargetForNavGetAll(firstHomePosition, (int)(MoveToAttackDistance / ring));
				if (positions.Length > 0) positions = RandomizeBuiltinArray(positions);
				for (int i = 0; i < positions.Length; i++) {
					// A zero vector marks an empty candidate slot, and only candidates with
					// complete paths are kept.
					if (positions[i] != Vector3.zero) {
						NavMeshPath path = new NavMeshPath();
						if (navAgent.enabled && navAgent.isOnNavMesh) {
							navAgent.CalculatePath(positions[i], path);
							if (path.status == NavMeshPathStatus.PathComplete) _idlePatrolPositions.Add(positions[i]);
						}
					}
					// Yielding after each candidate spreads the path calculations over frames.
					yield return null;
				}
				yield return null;
			}
		}
		loadedHomePatrolPoints = true;
	}

	public IEnumerator DoDodge(){
		interruptBusy = true;
		doHoveringVertChange = false;
		Vector3 startPosition = _transform.position;
		// The dodge goes 4 units right or left, with even odds, and 0.5 up. It arcs through a
		// midpoint raised by 1 unit.
		Vector3 targetPosition = _transform.position + _transform.up * 0.5f + _transform.right * 4f;
		if (Random.value > 0.5f) targetPosition = _transform.position + _transform.up * 0.5f + -(_transform.right * 4f);
		Vector3 curvePoint = Vector3.Lerp(startPosition, targetPosition, 0.5f);
		curvePoint.y += 1f;
		yield return StartCoroutine(DoCurvedTranslate(_transform, targetPosition, curvePoint, 0.5f, false));
		yield return StartCoroutine(_resetOnNavAgent(0f));
		doHoveringVertChange = true;
		interruptState = InterruptState.ShouldReposition;
		interruptBusy = false;
	}

	public IEnumerator DoReposition(){
		interruptBusy = true;
		currentInterruptName = "_DoReposition Interrupt start";
		// If this guard fails, interruptState is left as it was and only the busy flag and the
		// agent defaults are reset.
		if (navAgent.enabled && navAgent.isOnNavMesh && !killing && _rigidbody.isKinematic) {
			NavigationMeshManager.StopReset(navAgent);
			yield return StartCoroutine(LandOnNavMesh());
			bool repositioned = true;
			// The agent moves faster with zero stopping distance so it reaches the exact chosen
			// point.
			navAgent.acceleration = defaultNavAgentAcceleration * 2f;
			navAgent.speed = defaultNavAgentSpeed * 1.5f;
			navAgent.stoppingDistance = 0f;
			Vector3[] candidates = null;
			Vector3 destination = default(Vector3);
			Vector3 center = player.position;
			// The circle centre's height is the terrain under the player for ground units, or a
			// fixed 200 for sky droids.
			if (_terrain) center.y = !IsSkyDroid ? _terrain.SampleHeight(player.position) : 200f;
			candidates = EncircleTargetForNavGetAll(center, (int)(GetAggressiveDistance * RepositionDistanceMod));
			if (candidates.Length > 0) candidates = RandomizeBuiltinArray(candidates);
			if (navAgent.enabled && navAgent.isOnNavMesh) {
				// The search starts at index 1 of the shuffled candidates, and the first one with
				// a complete path wins.
				for (int i = 1; i < candidates.Length; i++) {
					if (candidates[i] != Vector3.zero) {
						NavMeshPath path = new NavMeshPath();
						if (!IsSkyDroid && _terrain) candidates[i].y = _terrain.SampleHeight(candidates[i]);
						navAgent.CalculatePath(candidates[i], path);
						if (path.status == NavMeshPathStatus.PathComplete) {
							destination = candidates[i];
							break;
						}
					}
					yield return null;
				}
			}
			// If no candidate worked, the first cached valid destination is used.
			if (destination == Vector3.zero && _currentValidNavDests.Count > 0) destination = _currentValidNavDests[0];
			int stuckCount = 0;
			if (destination != navAgent.transform.position && destination != Vector3.zero && _rigidbody.isKinematic) {
				if (navAgent.enabled && navAgent.isOnNavMesh) {
					NavigationMeshManager.StopReset(navAgent);
					SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
					yield return new WaitForSeconds(0.2f);
					navAgent.SetDestination(destination);
					stuckCount = 0;
					float startTime = Time.time;
					while (!hasBeenKilled && !health.IsDead() && navAgent.enabled && navAgent.isOnNavMesh && !killing) {
						// Ground units give up after 5 seconds, which counts as a failed
						// reposition.
						if (Time.time - startTime > 5f && !IsSkyDroid) {
							repositioned = false;
							break;
						}
						// While it is moving it plays Walk. Each stalled frame plays Squirm on the
						// ground and adds to stuckCount.
						if ((curSpeed > 0 || navAgent.velocity.sqrMagnitude > 0.5f) && (!isOffGround || IsSkyDroid)) {
							SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
						} else {
							if (!isOffGround) SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
							stuckCount++;
						}
						if (HasReachedDestinationSimple()) break;
						yield return null;
					}
				}
			} else {
				repositioned = false;
			}
			navAgent.speed = defaultNavAgentSpeed;
			if (repositioned && _rigidbody.isKinematic) {
				// After five or more stalled frames it heads for the player instead, stopping 2
				// units short.
				if (stuckCount >= 5 || destination == Vector3.zero) {
					navAgent.stoppingDistance = 2f;
					NavMeshPath playerPath = new NavMeshPath();
					if (navAgent.enabled && navAgent.isOnNavMesh) {
						navAgent.CalculatePath(player.position, playerPath);
						if (playerPath.status == NavMeshPathStatus.PathComplete) {
							NavigationMeshManager.StopReset(navAgent);
							NavigationMeshManager.SetDestination(navAgent, player.position);
							yield return new WaitForSeconds(0.2f);
							SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
						}
					}
				}
				interruptState = InterruptState.NoInterrupt;
			} else {
				// A failed or skipped move makes the next interrupt a retreat.
				interruptState = InterruptState.ShouldRetreat;
			}
		}
		navAgent.acceleration = defaultNavAgentAcceleration;
		navAgent.stoppingDistance = defaultNavAgentStoppingDist;
		navAgent.speed = defaultNavAgentSpeed;
		interruptBusy = false;
		currentInterruptName = "_DoReposition Interrupt done";
	}
}
