using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Assets.Scripts.Build_Specific_Codes;
using Rewired;
using Assets.Scripts.Tutorial;
using UnityEngine.Events;

public partial class EnemyCritterOnNavMesh : MonoBehaviour
{
	/// <summary>
	/// Interrupt coroutine: runs to a random reposition target, then heads for the player if a
	/// complete path exists. Always leaves interruptBusy false and interruptState at NoInterrupt on
	/// exit.
	/// </summary>
	public IEnumerator _DoRepositionWithTarget()
	{
		currentInterruptName = "_DoRepositionWithTarget Interrupt";
		interruptBusy = true;
		navAgent.speed = defaultNavAgentSpeed * 1.4f;
		navAgent.stoppingDistance = 0f;

		Vector3 targetPos = default(Vector3);
		if (RepositionTargets != null && RepositionTargets.Length > 0)
		{
			// Random.Range with int arguments excludes the upper bound, so every index 0..Length-1
			// can be picked.
			targetPos = RepositionTargets[UnityEngine.Random.Range(0, RepositionTargets.Length)].position;
		}

		// Vector3.zero doubles as "no target chosen", so a target placed exactly at the world
		// origin is skipped as well.
		if (targetPos != navAgent.transform.position && targetPos != Vector3.zero && _rigidbody.isKinematic && navAgent.enabled && navAgent.isOnNavMesh)
		{
			NavigationMeshManager.StopReset(navAgent);
			yield return null;

			NavigationMeshManager.SetDestination(navAgent, targetPos);
			// Gives the agent a second to build a path and gain speed before stuck checks begin,
			// otherwise the first frames would count as stuck.
			yield return new WaitForSeconds(1f);

			int stuckCount = 0;
			while (!hasBeenKilled && !health.IsDead() && navAgent.enabled && navAgent.isOnNavMesh && playerInProximity && !killing)
			{
				if ((curSpeed > 0 || navAgent.velocity.sqrMagnitude > 0.1f) && (!isOffGround || IsSkyDroid))
				{
					SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
				}
				else
				{
					if (!isOffGround)
					{
						SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
					}
					// Airborne frames with no speed still count as stuck, so a hovering creature
					// cannot hold this loop open.
					stuckCount++;
				}

				// More than 5 stalled frames ends the move, so a blocked agent gives up after
				// about 6 frames.
				if (stuckCount > 5 || HasReachedDestinationSimple())
				{
					break;
				}
				yield return null;
			}
		}

		NavMeshPath path = new NavMeshPath();
		if (navAgent.enabled && navAgent.isOnNavMesh && _rigidbody.isKinematic)
		{
			navAgent.CalculatePath(player.position, path);
			if (path.status == NavMeshPathStatus.PathComplete)
			{
				NavigationMeshManager.StopReset(navAgent);
				NavigationMeshManager.SetDestination(navAgent, player.position);
				SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
				if (IsSkyDroid)
				{
					// Sky droids chase the player for 15 seconds instead of 5 before control
					// returns.
					yield return new WaitForSeconds(15f);
				}
				else
				{
					yield return new WaitForSeconds(5f);
				}
			}
		}

		if (curSpeed < 0.1f || (navAgent.velocity.sqrMagnitude < 0.2f && !hasBeenKilled))
		{
			SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
		}
		navAgent.speed = defaultNavAgentSpeed;
		navAgent.stoppingDistance = defaultNavAgentStoppingDist;
		interruptState = InterruptState.NoInterrupt;
		interruptBusy = false;
		currentInterruptName = "_DoRepositionWithTarget Interrupt done";
	}

	/// <summary>
	/// Interrupt coroutine: lands, picks a retreat point behind the creature using several
	/// fallbacks, walks there and heals on arrival, then resumes chasing if the player is far.
	/// </summary>
	public IEnumerator Retreat()
	{
		float fallbackRange = 10f;
		currentInterruptName = "Retreat Interrupt";
		interruptBusy = true;

		if (navAgent.enabled && navAgent.isOnNavMesh && !killing && _rigidbody.isKinematic)
		{
			if (IsWinged)
			{
				VerticalChangeSpeed = defaultVerticalChangeSpeed * 2f;
			}
			NavigationMeshManager.StopReset(navAgent);
			yield return StartCoroutine(LandOnNavMesh());

			_sortPruneValidNavDests();
			navAgent.stoppingDistance = 0f;
			// Above 20 health the retreat is fast (speed x1.5, accel x2); at 20 or less it is slow
			// (speed x0.5). Sky droids override both with x1.75 and x5.
			if (health.Amount > 20)
			{
				navAgent.acceleration = defaultNavAgentAcceleration * 2f;
				navAgent.speed = defaultNavAgentSpeed * 1.5f;
			}
			else
			{
				navAgent.acceleration = defaultNavAgentAcceleration;
				navAgent.speed = defaultNavAgentSpeed * 0.5f;
			}
			if (IsSkyDroid)
			{
				navAgent.acceleration = defaultNavAgentAcceleration * 5f;
				navAgent.speed = defaultNavAgentSpeed * 1.75f;
			}

			Vector3 retreatPos = default(Vector3);
			if (IsDroid && !canSeePlayer)
			{
				retreatPos = firstHomePosition;
			}
			else
			{
				// Two attempts, one frame apart, to find a point that differs from the last
				// retreat point, so repeated retreats do not return to the same spot.
				for (int i = 0; i < 2; i++)
				{
					yield return null;
					retreatPos = Vector3.zero;
					// Aims twice the aggressive distance behind; e.g. an aggressive distance of 6
					// aims 12 units back and searches within 6.
					retreatPos = LoadClosebyRandomVector3Destinations(_transform, _transform.TransformPoint(-transform.forward * (GetAggressiveDistance * 2)), (int)GetAggressiveDistance);
					if (retreatPos != Vector3.zero && (lastRetreatPos == Vector3.zero || retreatPos != lastRetreatPos))
					{
						lastRetreatPos = retreatPos;
						break;
					}
				}

				if (retreatPos != Vector3.zero)
				{
					NavMeshPath path = new NavMeshPath();
					navAgent.CalculatePath(retreatPos, path);
					// A point without a complete path is dropped, so the reachable-search
					// fallbacks below get tried instead.
					if (path.status != NavMeshPathStatus.PathComplete)
					{
						retreatPos = Vector3.zero;
					}
				}

				if (retreatPos == Vector3.zero)
				{
					for (int j = 0; j < 2; j++)
					{
						yield return null;
						retreatPos = Vector3.zero;
						retreatPos = LoadClosebyReachableVector3Destinations(_transform, _transform.TransformPoint(-_transform.forward * GetAggressiveDistance), (int)GetAggressiveDistance);
						if (retreatPos != Vector3.zero)
						{
							lastRetreatPos = retreatPos;
							break;
						}
					}
				}

				if (retreatPos == Vector3.zero)
				{
					// Last directional fallback: 10 units back within a fixed range of 10,
					// independent of the aggressive distance.
					retreatPos = LoadClosebyReachableVector3Destinations(_transform, _transform.TransformPoint(-_transform.forward * 10f), (int)fallbackRange);
					if (retreatPos != Vector3.zero)
					{
						lastRetreatPos = retreatPos;
					}
				}

				// Final fallback picks any stored valid destination; if that list is empty
				// retreatPos stays zero and no move happens.
				if (retreatPos == Vector3.zero && _currentValidNavDests.Count > 0)
				{
					retreatPos = _currentValidNavDests[UnityEngine.Random.Range(0, _currentValidNavDests.Count)];
					lastRetreatPos = retreatPos;
				}
			}

			if (navAgent.enabled && navAgent.isOnNavMesh && retreatPos != Vector3.zero && _rigidbody.isKinematic)
			{
				retreatDestAttempts = 1;
				float startTime = Time.time;
				if (!isOffGround)
				{
					SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
				}
				// Short delay lets the walk animation start before the agent begins to move.
				yield return new WaitForSeconds(0.2f);

				navAgent.SetDestination(retreatPos);
				int stuckCount = 0;
				while (!hasBeenKilled && !health.IsDead() && navAgent.enabled && navAgent.isOnNavMesh && retreatDestAttempts < 3 && !killing && _rigidbody.isKinematic)
				{
					if (playerDistance <= GetAggressiveDistance)
					{
						_doParticleAttackIfWarrented(false);
					}

					if (!isOffGround && navAgent.isOnNavMesh && navAgent.hasPath && (curSpeed > 0 || navAgent.velocity.sqrMagnitude > 0.5f) && navAgent.remainingDistance > 0.2f)
					{
						SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
					}
					else
					{
						SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
						stuckCount++;
					}

					// Timeout (10 s) and stuck limit do not apply to sky droids; they leave only
					// on death, kill, losing the agent or healing enough.
					if ((Time.time - startTime > 10f || stuckCount > 5) && !IsSkyDroid)
					{
						break;
					}

					if (HasReachedDestinationSimple())
					{
						health.Increase(HealingWhileRetreatAmount);
						SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
						// Each arrival tick heals once and then waits 0.5 s, so healing accrues
						// about twice a second while parked.
						yield return new WaitForSeconds(0.5f);

						if (IsSkyDroid)
						{
							// Sky droids stay until health exceeds 99; others leave once it
							// exceeds 7.
							if (health.Amount > 99f)
							{
								break;
							}
						}
						else if (health.Amount > 7f)
						{
							break;
						}
					}
					yield return null;
				}
			}
			else
			{
				// Counter wraps back to 1 after reaching 3, so the loop guard retreatDestAttempts
				// < 3 cannot stay false forever.
				if (retreatDestAttempts >= 3)
				{
					retreatDestAttempts = 0;
				}
				retreatDestAttempts++;
			}
		}

		if (hasBeenKilled)
		{
			interruptState = InterruptState.NoInterrupt;
		}
		else
		{
			if (curSpeed == 0 && !isOffGround)
			{
				SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
			}
			navAgent.stoppingDistance = defaultNavAgentStoppingDist;
			navAgent.acceleration = defaultNavAgentAcceleration;
			navAgent.speed = defaultNavAgentSpeed;
			// Resumes the chase only when the player is beyond attack range, so a close player is
			// not overridden here.
			if (navAgent.enabled && navAgent.isOnNavMesh && _rigidbody.isKinematic && playerDistance > MoveToAttackDistance)
			{
				NavigationMeshManager.SetDestination(navAgent, player.position);
				yield return new WaitForSeconds(0.2f);
			}
			interruptState = InterruptState.NoInterrupt;
		}
		VerticalChangeSpeed = defaultVerticalChangeSpeed;
		interruptBusy = false;
		currentInterruptName = "Retreat Interrupt done";
	}

	public IEnumerator _HandleHealthDamage()
	{
		isHandlingHealthDamage = true;
		SetAllowSpin(false);
		// Spin is blocked for half a second after damage, then re-enabled with its direction
		// flipped.
		yield return new WaitForSeconds(0.5f);
		SetAllowSpin(true);
		_flipSpin = true;
		isHandlingHealthDamage = false;
	}

	public IEnumerator _DoElectrocuted()
	{
		interruptBusy = true;
		navAgent.baseOffset = defaultNavAgentOffset;
		yield return StartCoroutine(_resetOnNavAgent(0f));

		float elapsed = 0f;
		// The wait runs only if the state is still IsElectrocuted after resetting the agent;
		// another interrupt set meanwhile skips it.
		if (interruptState == InterruptState.IsElectrocuted)
		{
			// Counts whole seconds, so electrocution lasts at most 10 seconds.
			while (elapsed < 10 && !health.IsDead() && !killing)
			{
				elapsed++;
				yield return new WaitForSeconds(1f);
			}
		}

		// State is cleared only if nothing else replaced it during the wait, so a newer interrupt
		// is not erased.
		if (interruptState == InterruptState.IsElectrocuted)
		{
			interruptState = InterruptState.NoInterrupt;
		}
		interruptBusy = false;
		yield return null;
	}

	public IEnumerator _DoConfused()
	{
		interruptBusy = true;
		isStunned = true;
		if (Turret)
		{
			Turret.SetStunned(true);
		}
		navAgent.baseOffset = defaultNavAgentOffset;
		yield return StartCoroutine(_resetOnNavAgent(0f));

		if (interruptState == InterruptState.IsConfused)
		{
			// Stays confused as long as health reports stunned, checked once a second.
			while (health.IsStunned() && !health.IsDead() && !killing)
			{
				yield return new WaitForSeconds(1f);
			}
		}

		if (interruptState == InterruptState.IsConfused)
		{
			interruptState = InterruptState.NoInterrupt;
		}
		interruptBusy = false;
		if (Turret)
		{
			Turret.SetStunned(false);
		}
		isStunned = false;
	}

	public IEnumerator _DoStaggerThenReposition()
	{
		interruptBusy = true;
		doHoveringVertChange = false;
		if (Turret)
		{
			Turret.SetStunned(true);
		}
		NavigationMeshManager.StopReset(navAgent);
		navAgent.baseOffset = defaultNavAgentOffset;
		yield return StartCoroutine(_resetOnNavAgent(0f));
		yield return StartCoroutine(LandOnNavMesh());
		// Random 1.25–1.75 s stagger so several staggered creatures do not recover in sync.
		yield return new WaitForSeconds(UnityEngine.Random.Range(1.25f, 1.75f));

		if (Turret)
		{
			Turret.SetStunned(false);
		}
		interruptState = InterruptState.ShouldReposition;
		doHoveringVertChange = true;
		// Hands over to _DoReposition without clearing interruptBusy; that coroutine is left to
		// release it.
		StartCoroutine(_DoReposition());
	}

	public IEnumerator _DoInspectSomething()
	{
		interruptBusy = true;
		if (navAgent.enabled && navAgent.isOnNavMesh && transformToInspect != null)
		{
			int inspectCount = 0;
			yield return StartCoroutine(_resetOnNavAgent(0f));

			if (navAgent.enabled && NavigationMeshManager.StopReset(navAgent))
			{
				NavMeshPath path = new NavMeshPath();
				navAgent.CalculatePath(transformToInspect.position, path);
				if (path.status == NavMeshPathStatus.PathComplete)
				{
					NavigationMeshManager.SetDestination(navAgent, transformToInspect.position);
					yield return new WaitForSeconds(1f);

					PlayMouthSound();
					// Polls once a second, so DoInspectTimingCount bounds the inspection to
					// roughly that many seconds.
					while (transformToInspect != null && navAgent.enabled && interruptState == InterruptState.ShouldInspectSomething && inspectCount < DoInspectTimingCount && !health.IsDead() && !killing && navAgent.isOnNavMesh && navAgent.remainingDistance > 0)
					{
						if (curSpeed == 0 && navAgent.velocity.sqrMagnitude < 0.1f && !isOffGround)
						{
							SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
						}
						else
						{
							SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
						}
						inspectCount++;
						yield return new WaitForSeconds(1f);
					}
				}
			}
			SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
		}

		if (navAgent.enabled && navAgent.isOnNavMesh)
		{
			NavigationMeshManager.StopReset(navAgent);
		}
		interruptState = InterruptState.NoInterrupt;
		transformToInspect = null;
		interruptBusy = false;
	}

	public IEnumerator _DoFlee()
	{
		interruptBusy = true;
		if (navAgent.enabled && navAgent.isOnNavMesh && transformToInspect != null)
		{
			SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);

			float turnTime = 0f;
			while (turnTime <= 0.5f && !killing)
			{
				// Step capped at 1 so a long frame cannot overshoot the Slerp; the turn lasts
				// about half a second.
				float step = Mathf.Min(1.5f * Time.deltaTime, 1f);
				_transform.rotation = Quaternion.Slerp(_transform.rotation, Quaternion.LookRotation(transformToInspect.position - _transform.position), step * 2f);
				turnTime += Time.deltaTime;
				yield return null;
			}

			int fleeCount = 0;
			float fleeInterval = UnityEngine.Random.Range(0.25f, 0.75f);
			// Flee point is twice the offset from the disturbance, mirrored past the creature;
			// e.g. a disturbance 3 units ahead gives a point 6 units behind.
			Vector3 fleePos = _transform.position + (_transform.position - transformToInspect.position) * 2f;
			SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);

			// At most 7 destination refreshes, each after a random 0.25–0.75 s, so fleeing lasts
			// roughly 2–5 seconds.
			while (interruptState == InterruptState.ShouldFlee && fleeCount < 7 && !health.IsDead() && !killing)
			{
				if (curSpeed == 0 && !isOffGround)
				{
					SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
				}
				else
				{
					SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
				}
				if (fleePos != Vector3.zero)
				{
					NavigationMeshManager.SetDestination(navAgent, fleePos);
				}
				fleeCount++;
				yield return new WaitForSeconds(fleeInterval);
			}

			if (interruptState == InterruptState.ShouldFlee)
			{
				interruptState = InterruptState.NoInterrupt;
			}
			if (navAgent.enabled && navAgent.isOnNavMesh)
			{
				NavigationMeshManager.StopReset(navAgent);
			}
			SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
		}

		transformToInspect = null;
		interruptBusy = false;
	}
}
