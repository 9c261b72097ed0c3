/*
 * Coroutines that interrupt the critter's normal navigation: a brief spin lockout after health
 * damage, a stun-and-land stagger that then starts repositioning, and a timed walk toward a
 * transform to inspect. They share the interruptBusy and interruptState flags; the stagger sets
 * interruptBusy without clearing it, while the inspect coroutine clears both on exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Rewired;
using UnityEngine.Events;

public partial class EnemyCritterOnNavMesh : MonoBehaviour
{
	public IEnumerator _HandleHealthDamage()
	{
		isHandlingHealthDamage = true;
		SetAllowSpin(false);
		// Spin stays disabled for half a second, then resumes with _flipSpin set.
		yield return new WaitForSeconds(0.5f);
		SetAllowSpin(true);
		_flipSpin = true;
		isHandlingHealthDamage = false;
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
		// Each step is awaited in turn, so landing finishes before the random pause starts.
		yield return StartCoroutine(_resetOnNavAgent(0f));
		yield return StartCoroutine(LandOnNavMesh());
		yield return new WaitForSeconds(UnityEngine.Random.Range(1.25f, 1.75f));

		if (Turret)
		{
			Turret.SetStunned(false);
		}
		interruptState = InterruptState.ShouldReposition;
		doHoveringVertChange = true;
		// Started without yield, so this coroutine ends while repositioning runs on its own.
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
				// Partial or invalid paths skip the walk and fall through to the squirm animation.
				if (path.status == NavMeshPathStatus.PathComplete)
				{
					NavigationMeshManager.SetDestination(navAgent, transformToInspect.position);
					yield return new WaitForSeconds(1f);

					PlayMouthSound();
					// Each pass waits one second, so DoInspectTimingCount caps the walk; for
					// example, 5 allows at most five passes after the first one-second wait.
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
		// Reset happens on every exit path, including when no walk took place.
		interruptState = InterruptState.NoInterrupt;
		transformToInspect = null;
		interruptBusy = false;
	}
}
