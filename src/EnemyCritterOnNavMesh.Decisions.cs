/*
 * Runs a nav-mesh critter's per-frame behaviour. Update measures speed from frame-to-frame
 * movement, drives footstep particles, turning and hovering, and on randomized timers refreshes
 * sensing (SetConditions, then ExecuteActions) and combat conditions. ExecuteActions starts at
 * most one action or interrupt coroutine per pass, and the actionBusy and interruptBusy flags hold
 * off the next until the running one clears its flag. The movement coroutines loop until
 * continueAction drops or the distance band set by sensing changes. After death or while killing
 * is set, Update starts the kill coroutine and plays the dead animation instead.
 */
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.AI;

public partial class EnemyCritterOnNavMesh : MonoBehaviour
{
	public virtual void Update()
	{
		// Unity skips Update on disabled components, so this only matters when Update is called
		// directly.
		if (!this.enabled)
			return;
		if (!health.IsDead() && !killing)
		{
			// Speed comes from displacement over the frame; moving 0.1 units in a 0.02 s frame
			// gives curSpeed 5.
			Vector3 vector = _transform.position - previousPosition;
			curSpeed = vector.magnitude / Time.deltaTime;
			previousPosition = _transform.position;
			if (IsSkyDroid)
			{
				// Only horizontal motion counts here, so a droid hovering straight up or down
				// reads as not moving.
				movingOnX = vector.x != 0 || vector.z != 0;
			}
			// Footstep particles are started only while moving, grounded and on terrain; each
			// system is reactivated, has emission enabled and is played if idle.
			if (curSpeed != 0f && !isOffGround && onTerrain && FootStepsParticleSystems != null && FootStepsParticleSystems.Length > 0)
			{
				int num = 0;
				ParticleSystem[] footStepsParticleSystems = FootStepsParticleSystems;
				for (int length = footStepsParticleSystems.Length; num < length; num++)
				{
					if (!footStepsParticleSystems[num].gameObject.activeSelf)
						footStepsParticleSystems[num].gameObject.SetActive(value: true);
					ParticleSystem.EmissionModule emission = footStepsParticleSystems[num].emission;
					emission.enabled = true;
					if (!footStepsParticleSystems[num].isPlaying)
						footStepsParticleSystems[num].Play();
				}
			}
			// The counter is never reset, so once it passes the limit the limit drops to 0 and
			// every later frame with positive speed realigns to the terrain.
			if (terrainOrientationCounter <= terrainOrientationMaxCounter)
			{
				terrainOrientationCounter += Time.deltaTime;
			}
			else if (!(curSpeed <= 0f))
			{
				terrainOrientationMaxCounter = 0f;
				UpdateRotationFromTerrain(Time.deltaTime);
			}
			if (curSpeed == 0f)
			{
				// An idle pose is forced only when no action or interrupt owns the animation and
				// the critter is not in a standing fight.
				if (!actionBusy && !interruptBusy && currentEnemyTransitionState != EnemyTransitionState.StandingFight)
				{
					SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
				}
				// Dot with up is the player's height difference: turn to face when it lies within
				// plus or minus LookRotationUpDotLimit, or when _shouldFindPlayer holds and the
				// player is no more than 5 units below.
				if ((!(Vector3.Dot(player.position - _transform.position, Vector3.up) >= LookRotationUpDotLimit) &&
				        Vector3.Dot(player.position - _transform.position, Vector3.up) > -LookRotationUpDotLimit) ||
				        _shouldFindPlayer(GetAggressiveDistance * 2f) && Vector3.Dot(player.position - _transform.position, Vector3.up) > -5f)
				{
					if (!(playerDistance >= GetAggressiveDistance * 2f))
					{
						// The turn fraction is 1.5 times deltaTime, capped at 1, then scaled by
						// TurnSpeedModifier; at 60 fps that is about 2.5% of the remaining angle
						// per frame.
						float num2 = Mathf.Min(1.5f * Time.deltaTime, 1f);
						Vector3 vector2 = player.position - _transform.position;
						targetRotation = Quaternion.Lerp(_transform.rotation, Quaternion.LookRotation(vector2), num2 * TurnSpeedModifier);
					}
				}
			}
			if (IsDroid && !attackActionBusy)
			{
				// Droids not attacking ease the armature back to its rest rotation; the turret may
				// fire again only once Unity's approximate quaternion equality reports it home.
				_armature.localRotation = Quaternion.Lerp(_armature.localRotation, armatureOriginalRotation, Time.deltaTime * (SpinningAttackSpeed * 1.5f));
				if (_armature.localRotation == armatureOriginalRotation && (bool)Turret && !IsSkyDroid)
				{
					Turret.AllowFiring = true;
				}
				if (attackDistanceState != AttackDistanceState.ShouldAttack)
				{
					doHoveringVertChange = true;
				}
			}
			// Sensing runs every 0.1 to 0.15 s; SetConditions must come first because
			// ExecuteActions reads the distance band, visibility and interrupt state it writes.
			if (senseCounter <= senseMaxCounter)
			{
				senseCounter += Time.deltaTime;
			}
			else
			{
				senseCounter = 0f;
				senseMaxCounter = UnityEngine.Random.Range(0.1f, 0.15f);
				SetConditions();
				ExecuteActions();
			}
			if (combatConditionCounter <= combatConditionMaxCounter)
			{
				combatConditionCounter += Time.deltaTime;
			}
			else
			{
				combatConditionCounter = 0f;
				// Combat conditions are refreshed on a slower random 1.1 to 2.5 s period.
				combatConditionMaxCounter = UnityEngine.Random.Range(1.1f, 2.5f);
				SetCombatConditions();
			}
			if (IsWinged && !isStunned && !isOffGround && doHoveringVertChange)
			{
				// Near the player the top target is scaled by 1.125 as a whole vector and the
				// bottom target is placed 0.25 below maxY.
				Vector3 vector3 = maxY;
				Vector3 vector4 = minY;
				if (playerDistance < GetAggressiveDistance)
				{
					vector3 *= 1.125f;
					vector4.y = maxY.y - 0.25f;
				}
				// The two flag pairs make the critter sink until within 0.1 of the bottom, then
				// rise until within 0.1 of the top, and so on; only one SmoothDamp runs per frame,
				// sharing currentVelocityDamp.
				if (!reachedBottom || _transform.localPosition.y > vector3.y - 0.1f)
				{
					reachedTop = true;
					reachedBottom = false;
				}
				else
				{
					_transform.localPosition = Vector3.SmoothDamp(_transform.localPosition, vector3, ref currentVelocityDamp, VerticalChangeSpeed);
				}
				if (!reachedTop || _transform.localPosition.y < vector4.y + 0.1f)
				{
					reachedBottom = true;
					reachedTop = false;
				}
				else
				{
					_transform.localPosition = Vector3.SmoothDamp(_transform.localPosition, vector4, ref currentVelocityDamp, VerticalChangeSpeed);
				}
			}
			// targetRotation is written to the transform on every living frame, so turning must go
			// through targetRotation or it is overwritten here.
			_transform.rotation = targetRotation;
		}
		else
		{
			// This branch repeats every frame after death; the hasBeenKilled check is what stops
			// _kill from being started again.
			if (!hasBeenKilled)
			{
				StartCoroutine(_kill());
			}
			if (hasTurret && Turret.AllowFiring)
			{
				Turret.AllowFiring = false;
			}
			SetTransitionStateAnimationSpeed(EnemyTransitionState.Dead, 1f);
		}
	}

	public virtual Transform GetTransform()
	{
		return _transform;
	}

	public virtual void SetConditions()
	{
		// Normalizing a zero velocity yields zero, so this is zero when the agent is still.
		angularVelocityRot = navAgent.transform.InverseTransformDirection(navAgent.velocity).normalized;
		playerDistance = Vector3.Distance(_transform.position, player.position);
		isOnNavMesh_ = navAgent.isOnNavMesh;
		if (highestPoint != null)
		{
			// The sight line starts from highestPoint when one is assigned, otherwise from the
			// pivot.
			playerInProximity = PhysicsUtility.IsPlayerVisible(highestPoint.position, player.position, playerVisibilityLayer, SightDistance);
		}
		else
		{
			playerInProximity = PhysicsUtility.IsPlayerVisible(_transform.position, player.position, playerVisibilityLayer, SightDistance);
		}
		canSeePlayer = PhysicsUtility.IsPositionInView(_transform, player.position, FieldOfViewAngle);
		// Seeing the player needs all three: a clear line within SightDistance, the player inside
		// the field of view, and the player manager reporting detection.
		canSeePlayer = playerInProximity && canSeePlayer && playerManager.IsDetected(_transform.position);
		_setAttackDistanceState();
		_setInterruptState();
	}

	public virtual void SetCombatConditions()
	{
		// The block is skipped only once the critter is both aggressive and flipped; a later
		// switch away from AggressivePlayer lets damage set ShouldEvade again.
		if (currentAttackBehaviour != EnemyCritterAttackBehaviour.AggressivePlayer || !_flippedAttackBehaviour)
		{
			// A positive last-damage time means the critter has been hit, which turns it
			// aggressive and requests an evade interrupt.
			if (!(health.GetLastDamageTime() <= 0))
			{
				currentAttackBehaviour = EnemyCritterAttackBehaviour.AggressivePlayer;
				if (!_flippedAttackBehaviour)
				{
					_flippedAttackBehaviour = true;
					// On the first flip a true flag is written under the DoCombatPDK key, built
					// from the GUID when none is set, and the turret is handed the key.
					if (string.IsNullOrEmpty(DoCombatPDK))
					{
						DoCombatPDK = gameDataSerializable.GUID + "_docombatpdk";
						gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_docombatpdk"), true);
					}
					else
					{
						gameDataManager.SetData(DoCombatPDK, true);
					}
					if ((bool)Turret)
					{
						Turret.ActivateDoCombatPDK(DoCombatPDK);
					}
				}
				interruptState = InterruptState.ShouldEvade;
			}
		}
		// High ground is only re-evaluated while the player is within twice the aggressive
		// distance; otherwise closestHighGround keeps its last value.
		if (!(playerDistance >= GetAggressiveDistance * 2f) && highGrounds != null && highGrounds.Count > 0)
		{
			highGrounds = PhysicsUtility.SortTransformsByDistance(_transform, highGrounds);
			// The nearest entry after sorting is kept only within MaxValidHighGroundDistance;
			// beyond it the choice is cleared.
			if (!(Vector3.Distance(_transform.position, highGrounds[0].position) > MaxValidHighGroundDistance))
			{
				if (closestHighGround == null || !(highGrounds[0].position == closestHighGround.position))
				{
					closestHighGround = highGrounds[0];
				}
			}
			else
			{
				closestHighGround = null;
			}
		}
	}

	public virtual void UpdateAudioPriorties()
	{
		// Unity AudioSource priority runs from 0 (most important) to 256, so within 100 units the
		// sources rise to 50 and attack collisions to 25.
		if (playerDistance <= 100f)
		{
			health.UpdateAudioPriorities(50);
			mouthAudio.priority = 50;
			bodyAudio.priority = 50;
			attackCollisionAudio.priority = 25;
			walkingStepAudio.priority = 50;
			flappingHoodAudio.priority = 50;
		}
		else
		{
			health.UpdateAudioPriorities(125);
			mouthAudio.priority = 125;
			bodyAudio.priority = 125;
			attackCollisionAudio.priority = 125;
			walkingStepAudio.priority = 125;
			flappingHoodAudio.priority = 125;
		}
	}

	public virtual PlayerDetectionState GetPlayerDetectionState()
	{
		// Hidden unless seen; in the move-to-attack band the result is Danger within
		// ProjectileAttackDistance and Caution beyond, so with 15 as that limit a player at 12 is
		// Danger.
		if (canSeePlayer)
		{
			switch (attackDistanceState)
			{
				case AttackDistanceState.ShouldAttack:
					return PlayerDetectionState.Danger;
				case AttackDistanceState.ShouldMoveToAttack:
					if (!(playerDistance > ProjectileAttackDistance))
					{
						return PlayerDetectionState.Danger;
					}
					return PlayerDetectionState.Caution;
				default:
					return PlayerDetectionState.Caution;
			}
		}
		return PlayerDetectionState.Hidden;
	}

	public virtual void ExecuteActions()
	{
		// Normal actions need no pending interrupt and a kinematic rigidbody, meaning the nav
		// agent rather than physics is moving the body.
		if (interruptState == InterruptState.NoInterrupt && !interruptBusy && !killing && _rigidbody.isKinematic)
		{
			if (!actionBusy)
			{
				// continueAction is raised before a coroutine starts because each action loop
				// exits once it is cleared.
				continueAction = true;
				if (playerInProximity)
				{
					switch (attackDistanceState)
					{
						case AttackDistanceState.Idle:
							break;
						case AttackDistanceState.ShouldBeWary:
							actionBusy = true;
							StartCoroutine(BeWary());
							break;
						case AttackDistanceState.ShouldStalk:
							actionBusy = true;
							if (canSeePlayer)
							{
								StartCoroutine(StalkPlayer());
							}
							else
							{
								StartCoroutine(BeWary());
							}
							break;
						case AttackDistanceState.ShouldMoveToAttack:
							// Attack movement also waits for the DoCombatPDK flag when a key
							// exists; if that gate fails, actionBusy stays false and the next
							// sense pass retries.
							if (canSeePlayer || _shouldFindPlayer(GetAggressiveDistance * 2f))
							{
								if (string.IsNullOrEmpty(DoCombatPDK) || gameDataManager.HasData(DoCombatPDK))
								{
									actionBusy = true;
									StartCoroutine(MoveTowardsPlayer());
								}
							}
							else
							{
								actionBusy = true;
								StartCoroutine(StalkPlayer());
							}
							break;
						case AttackDistanceState.ShouldAttack:
							if (string.IsNullOrEmpty(DoCombatPDK) || gameDataManager.HasData(DoCombatPDK))
							{
								actionBusy = true;
								StartCoroutine(MoveTowardsPlayer());
							}
							break;
						// Any band not listed falls back to patrolling, but only while the player
						// is within IdlePatrolDistance.
						default:
							if (!(playerDistance >= IdlePatrolDistance))
							{
								actionBusy = true;
								StartCoroutine(IdlePatrol());
							}
							break;
					}
				}
				else if (!(playerDistance >= IdlePatrolDistance))
				{
					actionBusy = true;
					StartCoroutine(IdlePatrol());
				}
			}
		}
		else
		{
			// Clearing continueAction ends the running action loop; the interrupt starts only
			// after actionBusy, interruptBusy and attackActionBusy are all clear, so it can wait
			// several sense passes.
			continueAction = false;
			if (!interruptBusy && !actionBusy && !attackActionBusy)
			{
				// States without a case, such as IsUpsideDown or NoInterrupt reached through
				// killing or a non-kinematic body, start nothing.
				switch (interruptState)
				{
					case InterruptState.IsElectrocuted:
						interruptBusy = true;
						StartCoroutine(_DoElectrocuted());
						break;
					case InterruptState.IsConfused:
						interruptBusy = true;
						StartCoroutine(_DoConfused());
						break;
					case InterruptState.ShouldRetreat:
						interruptBusy = true;
						StartCoroutine(Retreat());
						break;
					case InterruptState.ShouldInspectSomething:
						interruptBusy = true;
						StartCoroutine(_DoInspect());
						break;
					case InterruptState.ShouldFlee:
						interruptBusy = true;
						StartCoroutine(_DoFlee());
						break;
					case InterruptState.ShouldReposition:
						interruptBusy = true;
						StartCoroutine(_DoReposition());
						break;
					case InterruptState.ShouldRepositionWithTarget:
						interruptBusy = true;
						StartCoroutine(_DoRepositionWithTarget());
						break;
					case InterruptState.ShouldMoveToHighGround:
						interruptBusy = true;
						StartCoroutine(DoMoveToHighGround());
						break;
					case InterruptState.ShouldLandAndRecover:
						interruptBusy = true;
						StartCoroutine(_DoImpactRecover());
						break;
					case InterruptState.ShouldDoAttackCharge:
						interruptBusy = true;
						StartCoroutine(_DoAttackCharge());
						break;
					case InterruptState.ShouldEvade:
						interruptBusy = true;
						StartCoroutine(_DoEvade());
						break;
				}
			}
		}
	}

	public virtual void _setAttackDistanceState()
	{
		float num = Vector3.Distance(_transform.position, player.position);
		// Bands are checked from far to near, so a nearer match overrides; with BeWary 40, Stalk
		// 30, MoveToAttack 20 and Aggressive 10, a distance of 25 gives ShouldStalk and 8 gives
		// ShouldAttack.
		if (!(num > BeWaryDistance) && !(num <= StalkDistance))
		{
			attackDistanceState = AttackDistanceState.ShouldBeWary;
		}
		if (!(num > StalkDistance) && !(num <= MoveToAttackDistance))
		{
			attackDistanceState = AttackDistanceState.ShouldStalk;
		}
		if (!(num > MoveToAttackDistance) && !(num <= GetAggressiveDistance))
		{
			attackDistanceState = AttackDistanceState.ShouldMoveToAttack;
		}
		// Beyond BeWaryDistance no branch matches and the state keeps its previous value.
		if (!(num > GetAggressiveDistance))
		{
			attackDistanceState = AttackDistanceState.ShouldAttack;
		}
	}

	public virtual void _loadHighGrounds()
	{
		int num = 0;
		// Each call appends every HighGround-tagged object, so calling twice lists each one twice.
		GameObject[] array = GameObject.FindGameObjectsWithTag("HighGround");
		for (int length = array.Length; num < length; num++)
		{
			highGrounds.Add(array[num].transform);
		}
	}

	public virtual void _setInterruptState()
	{
		// Electrocuted and confused states are not replaced here; otherwise upside-down wins over
		// stunned, which wins over electrocute damage, and with none of these the state is left as
		// it was.
		if (interruptState != InterruptState.IsElectrocuted && interruptState != InterruptState.IsConfused)
		{
			if (IsUpsideDown())
			{
				interruptState = InterruptState.IsUpsideDown;
			}
			else if (health.IsStunned())
			{
				interruptState = InterruptState.IsConfused;
			}
			else if (health.GetLastHealthDamageType() == HealthDamageType.Electrocute)
			{
				interruptState = InterruptState.IsElectrocuted;
			}
		}
	}

	public virtual bool HasTurret()
	{
		return hasTurret;
	}

	public virtual bool _shouldFindPlayer(float dist)
	{
		// True only when the player is within dist and strictly below the critter, as a
		// non-negative up dot means level or above.
		if (!(playerDistance >= dist) && !(Vector3.Dot(player.position - _transform.position, Vector3.up) >= 0f))
		{
			return true;
		}
		return false;
	}

	public virtual bool _shouldContinueAction()
	{
		// Actions stop on an evade request, when the agent is off the nav mesh or disabled, when
		// physics takes over the body, or on death.
		if (interruptState != InterruptState.IsDead && interruptState != InterruptState.ShouldEvade && navAgent.enabled && navAgent.isOnNavMesh && _rigidbody.isKinematic && continueAction && !hasBeenKilled && !health.IsDead() && !killing)
		{
			return true;
		}
		return false;
	}

	public virtual bool _shouldContinueInterrupt()
	{
		// Interrupts ignore continueAction and the nav mesh check, so they can run while the agent
		// is off the mesh.
		if (interruptState != InterruptState.IsDead && navAgent.enabled && _rigidbody.isKinematic && !hasBeenKilled && !health.IsDead() && !killing)
		{
			return true;
		}
		return false;
	}

	public virtual IEnumerator _walkPatrol(Vector3 patrolPoint)
	{
		int stopped = 0;
		if (navAgent.enabled && navAgent.isOnNavMesh)
		{
			NavigationMeshManager.StopReset(navAgent);
			NavigationMeshManager.SetDestination(navAgent, patrolPoint);
			// The short wait gives the agent time to start moving before the stall counting
			// begins.
			yield return new WaitForSeconds(0.2f);
		}
		while (continueAction && !hasBeenKilled && !health.IsDead() && !interruptBusy && navAgent.enabled && navAgent.isOnNavMesh && !killing)
		{
			if ((curSpeed > 0f || !(navAgent.velocity.sqrMagnitude <= 0.1f)) && (!isOffGround || IsSkyDroid))
			{
				SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
			}
			else if (!isOffGround)
			{
				SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
				// Stalled frames are counted cumulatively and never reset; more than 6 ends the
				// walk.
				stopped++;
				yield return null;
			}
			if (stopped > 6 || HasReachedDestinationSimple())
			{
				continueAction = false;
				break;
			}
			if (PhysicsUtility.IsPositionInView(player.position, _transform.position, 179f))
			{
				continueAction = false;
				break;
			}
			yield return null;
		}
		if (!interruptBusy)
		{
			// Unless an interrupt took over, the critter pauses a second at the end of each leg.
			yield return new WaitForSeconds(1f);
		}
	}

	public virtual IEnumerator IdlePatrol()
	{
		actionBusy = true;
		currentActionName = "IdlePatrol";
		if (loadedHomePatrolPoints)
		{
			// Patrol moves at a third of normal speed and stops exactly on each point; both values
			// are restored before the coroutine ends.
			navAgent.speed = defaultNavAgentSpeed / 3f;
			navAgent.stoppingDistance = 0f;
			if (_idlePatrolPositions.Count > 0)
			{
				int num = 0;
				while (num < _idlePatrolPositions.Count)
				{
					// Points are visited in order while the player is beyond BeWaryDistance, or
					// within twice the aggressive distance but unseen; otherwise the loop ends by
					// heading for a close player or requesting a reposition.
					if (!interruptBusy && (playerDistance > BeWaryDistance || (!(playerDistance >= GetAggressiveDistance * 2f) && !canSeePlayer)))
					{
						if (PhysicsUtility.IsPositionInView(player.position, _transform.position, 179f))
						{
							yield return StartCoroutine(_walkPatrol(_idlePatrolPositions[num]));
						}
						yield return null;
						num++;
						continue;
					}
					if (!(playerDistance >= GetAggressiveDistance))
					{
						NavigationMeshManager.SetDestination(navAgent, player.position);
					}
					else
					{
						interruptState = InterruptState.ShouldReposition;
					}
					break;
				}
			}
			else
			{
				// Without patrol points the agent heads for the player for one second, then
				// requests high ground if it stands on high ground off terrain.
				if ((bool)navAgent && navAgent.enabled && navAgent.isOnNavMesh)
				{
					NavigationMeshManager.SetDestination(navAgent, player.position);
					yield return new WaitForSeconds(1f);
				}
				if (isOnHighGround && !onTerrain)
				{
					interruptState = InterruptState.ShouldMoveToHighGround;
				}
			}
			navAgent.speed = defaultNavAgentSpeed;
			navAgent.stoppingDistance = defaultNavAgentStoppingDist;
		}
		actionBusy = false;
		currentActionName = "IdlePatrol Completed";
	}

	public virtual IEnumerator BeWary()
	{
		actionBusy = true;
		currentActionName = "BeWary";
		if (IsSkyDroid && (bool)Turret)
		{
			Turret.AllowFiring = false;
		}
		Vector3 targetPos = new Vector3();
		float sRad = GetAggressiveDistance;
		// Wary speed is half a random value around the default; a default of 6 gives 2.25 to
		// 3.625.
		navAgent.speed = UnityEngine.Random.Range(defaultNavAgentSpeed - 1.5f, defaultNavAgentSpeed + 1.25f) * 0.5f;
		if (IsSkyDroid)
		{
			sRad *= navAgent.transform.localScale.x;
			if (RepositionTargets != null && RepositionTargets.Length > 0)
			{
				targetPos = RepositionTargets[UnityEngine.Random.Range(0, RepositionTargets.Length)].position;
			}
		}
		// A zero target counts as none found; radii sRad/2 through sRad/8 are tried, so sRad 16
		// tries 8, 5, 4, 3, 2, 2, 2 after the int cast.
		if (targetPos == Vector3.zero)
		{
			int iii = 2;
			while (iii < 9)
			{
				targetPos = LoadClosebyRandomDestinations(_transform, _transform, (int)(sRad / (float)iii));
				if (targetPos != Vector3.zero)
				{
					break;
				}
				iii++;
			}
		}
		if (targetPos != 
			_transform.position
			&& targetPos != Vector3.zero
			&& _shouldContinueAction()
			&& navAgent.enabled
			&& navAgent.isOnNavMesh)
		{
			SetVariedNavAgentStoppingDistanceSpeed();
			// Stopping distance is forced to 0 after the varied settings so the agent reaches the
			// exact point.
			navAgent.stoppingDistance = 0f;
			if (NavigationMeshManager.StopReset(navAgent))
			{
				NavMeshPath path = new NavMeshPath();
				navAgent.CalculatePath(targetPos, path);
				// Only a complete path is followed; partial or invalid paths leave the critter
				// where it is.
				if (path.status == NavMeshPathStatus.PathComplete)
				{
					NavigationMeshManager.SetDestination(navAgent, targetPos);
					yield return null;
					int stopped = 0;
					while (continueAction && !hasBeenKilled && !health.IsDead() && !interruptBusy && navAgent.enabled && navAgent.isOnNavMesh && !killing)
					{
						if ((curSpeed > 0f || !(navAgent.velocity.sqrMagnitude <= 0.1f)) && (!isOffGround || IsSkyDroid))
						{
							SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
						}
						else if (!isOffGround)
						{
							SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
							stopped++;
							yield return null;
						}
						// The walk ends after more than 5 stalled frames, on arrival, or once the
						// distance band is no longer ShouldBeWary.
						if (stopped > 5 || HasReachedDestinationSimple() || attackDistanceState != AttackDistanceState.ShouldBeWary)
						{
							continueAction = false;
							break;
						}
						yield return null;
					}
				}
			}
		}
		if (IsSkyDroid && (bool)Turret)
		{
			Turret.AllowFiring = true;
		}
		if (navAgent.enabled && navAgent.isOnNavMesh)
		{
			if (curSpeed < 0.1f || (!(navAgent.velocity.sqrMagnitude >= 0.2f) && !hasBeenKilled))
			{
				SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
			}
			navAgent.speed = defaultNavAgentSpeed;
			navAgent.stoppingDistance = defaultNavAgentStoppingDist;
		}
		currentActionName = "BeWary Completed";
		actionBusy = false;
	}

	public virtual bool _moveTowardsClosebyRandom(Transform target, float radius)
	{
		Vector3 vector = default(Vector3);
		Vector3[] array = null;
		Vector3 position = target.position;
		if ((bool)_terrain)
		{
			// Sky droids aim at a fixed height of 200; ground critters use the terrain height
			// under the target.
			position.y = ((!IsSkyDroid) ? _terrain.SampleHeight(target.position) : 200f);
		}
		array = EncircleTargetForNavGetAll(position, (int)radius);
		if (array.Length > 0)
		{
			// Candidates are shuffled and the first one after index 0 with a complete path is
			// used.
			array = RandomizeBuiltinArray(array);
			if (navAgent.enabled && navAgent.isOnNavMesh)
			{
				for (int i = 1; i < array.Length; i++)
				{
					if (array[i] != Vector3.zero)
					{
						NavMeshPath path = new NavMeshPath();
						if (!IsSkyDroid && (bool)_terrain)
						{
							array[i].y = _terrain.SampleHeight(array[i]);
						}
						navAgent.CalculatePath(array[i], path);
						if (path.status == NavMeshPathStatus.PathComplete)
						{
							vector = array[i];
							break;
						}
					}
				}
			}
		}
		// Returns true only when a destination was set, which lets callers try a smaller radius on
		// false.
		if (vector != _transform.position && vector != Vector3.zero)
		{
			NavigationMeshManager.StopReset(navAgent);
			SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
			NavigationMeshManager.SetDestination(navAgent, vector);
			return true;
		}
		return false;
	}

	public virtual IEnumerator StalkPlayer()
	{
		currentActionName = "StalkPlayer";
		if (_shouldContinueAction())
		{
			actionBusy = true;
			NavigationMeshManager.StopReset(navAgent);
			SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
			navAgent.stoppingDistance = 0f;
			// Stalking speed is three quarters of a random value around the default; a default of
			// 6 gives 3 to 5.25.
			navAgent.speed = UnityEngine.Random.Range(defaultNavAgentSpeed - 2f, defaultNavAgentSpeed + 1f) * 0.75f;
			if (IsSkyDroid && (bool)Turret)
			{
				Turret.AllowFiring = false;
			}
			while (_shouldContinueAction())
			{
				PlayStalkingSound();
				if (curSpeed == 0f && !isOffGround)
				{
					SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
				}
				else
				{
					SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
				}
				if (attackDistanceState == AttackDistanceState.ShouldStalk)
				{
					if (HasReachedDestinationSimple())
					{
						// A mouth sound plays on the first arrival, flagged by lastMouthSound
						// being -0.1, or once a fresh random 30 to 60 s has passed since the last
						// one.
						if (Time.time - lastMouthSound > UnityEngine.Random.Range(30f, 60f) || lastMouthSound == -0.1f)
						{
							PlayMouthSound();
						}
						NavigationMeshManager.StopReset(navAgent);
						SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
						yield return new WaitForSeconds(1f);
						// Two radii are tried; with MoveToAttackDistance 20 the first is 30 to 35
						// and the second 15 to 17.5.
						for (int i_ = 1; i_ < 3; i_++)
						{
							if (_moveTowardsClosebyRandom(player, UnityEngine.Random.Range((MoveToAttackDistance + 10f) / (float)i_, (MoveToAttackDistance + 15f) / (float)i_)))
							{
								break;
							}
						}
					}
				}
				else
				{
					// Every band other than ShouldStalk ends the stalk.
					switch (attackDistanceState)
					{
						default:
							continueAction = false;
							break;
						case AttackDistanceState.ShouldMoveToAttack:
							continueAction = false;
							break;
						case AttackDistanceState.ShouldAttack:
							continueAction = false;
							break;
					}
				}
				yield return new WaitForSeconds(0.2f);
			}
			if (IsSkyDroid && (bool)Turret)
			{
				Turret.AllowFiring = true;
			}
		}
		navAgent.speed = defaultNavAgentSpeed;
		navAgent.stoppingDistance = defaultNavAgentStoppingDist;
		actionBusy = false;
		currentActionName = "StalkPlayer Completed";
	}

	public virtual void _makeChargeCallIfNeeded()
	{
		_setAggresiveState();
		// Charge calls are rate-limited by MaxLastTimeAttackChargeCall; the timestamp updates only
		// when nearby critters are called, so a failed roll lets the sound play again on the next
		// call.
		if (!(Time.time - LastTimeAttackChargeCall <= MaxLastTimeAttackChargeCall))
		{
			PlayChargeSound(doRandom: true);
			if (!(UnityEngine.Random.value <= 0f))
			{
				SetNearbyCrittersState(EnemyCritterAttackBehaviour.Charge);
				LastTimeAttackChargeCall = Time.time;
			}
		}
	}

	public virtual bool _isAggressiveByDistXBehaviour()
	{
		// Within the aggressive distance the critter turns aggressive and may call a charge;
		// farther out it counts as aggressive only when no DoCombatPDK key is set or that key is
		// recorded.
		if (!(playerDistance >= GetAggressiveDistance))
		{
			currentAttackBehaviour = EnemyCritterAttackBehaviour.AggressivePlayer;
			_makeChargeCallIfNeeded();
			return true;
		}
		return string.IsNullOrEmpty(DoCombatPDK) || gameDataManager.HasData(DoCombatPDK);
	}
}
