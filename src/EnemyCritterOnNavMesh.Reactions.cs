/*
 * Reactions of a nav-mesh enemy critter: coroutines that run as interrupts (moving to high ground,
 * repositioning, retreating, electrocution, confusion, impact recovery), handlers for collisions,
 * particle hits and heard sounds, and audio helpers. Each interrupt coroutine sets interruptBusy
 * and currentInterruptName, raises or lowers navAgent speed, acceleration or stopping distance,
 * and on the way out restores the defaults and sets interruptState back to NoInterrupt. The event
 * handlers do not move the agent; they only write interruptState, often with a random roll that
 * depends on health and player distance. Movement goes through NavigationMeshManager.StopReset and
 * SetDestination, and arrival is polled with HasReachedDestinationSimple. _DoImpactRecover ends by
 * starting _DoReposition, so it leaves interruptBusy set.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class EnemyCritterOnNavMesh : MonoBehaviour {

    /// <summary>
    /// Runs to closestHighGround when its HighGround allows visits, counts the critter as on high
    /// ground only after it crosses an off-mesh link, then tracks the player from there and, after
    /// HighGroundAttackWaitCount arrivals, jumps down along a curve. Both waiting loops run only
    /// while _shouldContinueInterrupt allows it.
    /// </summary>
    public virtual IEnumerator DoMoveToHighGround () {
        // Used only as the integer search radius given to LoadTargetVector3Destinations when the
        // player is close.
        float tooClose = 4f;
        interruptBusy = true;
        currentInterruptName = "DoMoveToHighGround";

        if (closestHighGround) {
            HighGround hg = closestHighGround.GetComponent<HighGround>();
            Vector3 hgPos = closestHighGround.position;
            // just run to it
            navAgent.speed = defaultNavAgentSpeed * 1.25f;
            bool usedLink = false;
            // An object without a HighGround component gives a null hg, which skips the whole
            // approach.
            if (navAgent.enabled && navAgent.isOnNavMesh && closestHighGround && hg && hg.AllowVisits()) {
                NavigationMeshManager.StopReset(navAgent);
                NavigationMeshManager.SetDestination(navAgent, hgPos);
                // Gives the agent a second to build its path and start moving before the loop
                // polls speed and links.
                yield return new WaitForSeconds(1f);
                // A critter already on high ground skips the approach and goes straight to
                // tracking.
                if (!isOnHighGround)
                    while (_shouldContinueInterrupt()) {
                        NavigationMeshManager.SetDestination(navAgent, hgPos);
                        // Moving and grounded (or any sky droid) plays Fight; stopped and grounded
                        // plays Squirm; otherwise the animation is left as it is.
                        if ((curSpeed > 0 || navAgent.velocity.sqrMagnitude > 0.1f) && (!isOffGround || IsSkyDroid))
                            SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                        else if (!isOffGround)
                            SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                        // Reaching the top counts only through an off-mesh link; usedLink limits
                        // this to one traversal. The flag is then saved under the GUID plus
                        // "_onhighground" so it persists.
                        if (!usedLink && navAgent.isOnOffMeshLink) {
                            usedLink = true;
                            yield return StartCoroutine(UseOffMeshLink(true));
                            isOnHighGround = true;
                            gameDataManager.SetData(gameDataSerializable.GUID + "_onhighground", isOnHighGround);
                            break;
                        }

                        yield return null;
                    }
                // Tracking phase: the destination is the player's position, so each arrival means
                // the agent has come as close as the high ground allows.
                if (isOnHighGround) {
                    int trackCount = 0;
                    if (navAgent.enabled && navAgent.isOnNavMesh) {
                        NavigationMeshManager.StopReset(navAgent);
                        NavigationMeshManager.SetDestination(navAgent, player.position);
                        yield return null;
                    }
                    while (_shouldContinueInterrupt()) {
                        if (curSpeed == 0 && !isOffGround)
                            SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
                        else
                            SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                        if (HasReachedDestinationSimple ()) {
                            // The threshold is rolled again on every check. For example, 45 s
                            // since the last sound passes only when the roll is below 45. A
                            // lastMouthSound of -0.1 always passes.
                            if (Time.time-lastMouthSound>UnityEngine.Random.Range(30f,60f)||lastMouthSound==-0.1f)
                                PlayMouthSound();
                            SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
                            yield return new WaitForSeconds (0.25f);
                            // Each arrival costs at least 0.25 s plus the 1 s wait at the loop's
                            // end, so the jump comes after roughly HighGroundAttackWaitCount such
                            // cycles.
                            trackCount++;
                            if (navAgent.enabled && navAgent.isOnNavMesh) {
                                NavigationMeshManager.SetDestination(navAgent, player.position);
                                yield return null;
                            }
                        }
                        // Setting isOffGround first keeps this block from running again while the
                        // jump is in progress.
                        if (trackCount >= HighGroundAttackWaitCount && !isOffGround) {
                            isOffGround = true;
                            // stop moving 
                            if (navAgent.enabled && navAgent.isOnNavMesh)
                                navAgent.Stop();
                            Vector3 targetPos = player.position;
                            // Aims 2 units below the player's position. Near the player it
                            // searches for a destination within radius 4; otherwise it uses the
                            // high ground's landing site closest to the critter.
                            targetPos.y = targetPos.y - 2f;
                            if (playerDistance <= HighGroundAttackDistance) {
                                targetPos = LoadTargetVector3Destinations (targetPos, (int)tooClose);
                            } else {
                                if (hg) {
                                    Transform landingSite = hg.GetClosestLandingSite (_transform);
                                    targetPos = landingSite.position;
                                }
                            }
                            // A zero vector means no destination was found, and no jump happens.
                            if (targetPos != Vector3.zero) {
                                Vector3 startPos = _transform.position;
                                // The control point sits 40% of the way along and 5 units higher.
                                // For a start of (0,10,0) and a target of (10,0,0), the lerp gives
                                // (4,6,0), so cp is (4,11,0), an arc over 0.75 s.
                                Vector3 cp = Vector3.Lerp (startPos, targetPos, 0.4f);
                                cp.y += 5f;
                                yield return StartCoroutine (DoCurvedTranslate (_transform, targetPos, cp, 0.75f, true));
                                // The Bezier motion moved only the transform, so the agent is
                                // warped and the transform is pinned so both agree at the landing
                                // point.
                                bool res = navAgent.Warp(targetPos);
                                _transform.position = targetPos;
                                isOnHighGround = false;
                                gameDataManager.SetData(gameDataSerializable.GUID + "_onhighground", isOnHighGround);
                                yield return StartCoroutine (LandOnNavMesh ());
                                lastTimeHighGroundAttack = Time.time;
                                break;
                            }
                        }
                        // Each tracking pass may fire a particle attack, then waits a second, so
                        // the loop polls about once per second.
                        _doParticleAttackIfWarrented (false);
                        yield return new WaitForSeconds (1f);
                    }
                }
            }
        }
        // Cleanup runs on every exit, including when there is no high ground or visits are
        // refused.
        navAgent.speed = defaultNavAgentSpeed;
        navAgent.stoppingDistance = defaultNavAgentStoppingDist;
        interruptState = InterruptState.NoInterrupt;
        interruptBusy = false;
        currentInterruptName = string.Empty;
    }

    /// <summary>
    /// Runs at 1.4x speed, with zero stopping distance, to a random RepositionTargets point while
    /// the player stays in proximity. If a complete path to the player exists, it then heads for
    /// the player and waits 5 s (15 s for sky droids).
    /// </summary>
    public virtual IEnumerator _DoRepositionWithTarget (){
        currentInterruptName = "_DoRepositionWithTarget Interrupt";
        interruptBusy = true;
		navAgent.speed = defaultNavAgentSpeed*1.4f;
		navAgent.stoppingDistance = 0f;

		// With no targets the point stays zero, and the check below then skips the approach.
		Vector3  targetPos = default(Vector3);
		if (RepositionTargets!=null && RepositionTargets.Length>0)
			targetPos = RepositionTargets[UnityEngine.Random.Range (0, RepositionTargets.Length)].position;
		if ( targetPos!=null && 
             targetPos != navAgent.transform.position && 
             targetPos != Vector3.zero && 
             _rigidbody.isKinematic &&
		     navAgent.enabled && 
             navAgent.isOnNavMesh
            ) {
            NavigationMeshManager.StopReset(navAgent);
            // One frame passes between the stop and the new destination.
            yield return null;
            NavigationMeshManager.SetDestination(navAgent, targetPos);
            yield return new WaitForSeconds(1f);
			// stopped is never reset, so more than five stalled frames in total end the approach,
			// even if they are not consecutive.
			int stopped = 0;
            while (!hasBeenKilled &&
                    !health.IsDead() &&
                    navAgent.enabled &&
                    navAgent.isOnNavMesh &&
                    playerInProximity &&
                    !killing
                    ) {
                if ((curSpeed > 0 || navAgent.velocity.sqrMagnitude > 0.1f) && (!isOffGround || IsSkyDroid))
                    SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                else {
                    if (!isOffGround)
                        SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
					stopped++;
				}
				if (stopped>5 || HasReachedDestinationSimple ()) {
                    break;
                }

                yield return null;
			}
		}

		// quick path reset in case we're stuck
		NavMeshPath path1 = new NavMeshPath ();
		if (navAgent.enabled && navAgent.isOnNavMesh && _rigidbody.isKinematic) {
			navAgent.CalculatePath (player.position, path1);
			if (path1.status == NavMeshPathStatus.PathComplete) {
                NavigationMeshManager.StopReset(navAgent);
                NavigationMeshManager.SetDestination(navAgent, player.position);
                SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                if (IsSkyDroid)
					yield return new WaitForSeconds (15f);
				else
					yield return new WaitForSeconds (5f);
			}
		}

        // Ends on Squirm when the agent is nearly still, as it would be after a wait that did not
        // get it moving.
        if (curSpeed < 0.1f || (navAgent.velocity.sqrMagnitude < 0.2f && !hasBeenKilled))
            SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
        navAgent.speed = defaultNavAgentSpeed;
        navAgent.stoppingDistance = defaultNavAgentStoppingDist;
        interruptState = InterruptState.NoInterrupt;
        interruptBusy = false;
        // The name is set to a "done" marker here, not emptied as in DoMoveToHighGround.
        currentInterruptName = "_DoRepositionWithTarget Interrupt done";
    }

    /// <summary>
    /// An empty list is left untouched. Otherwise it is pruned, then replaced by a copy sorted by
    /// distance from this critter.
    /// </summary>
    public virtual void _sortPruneValidNavDests () {
        if (_currentValidNavDests.Count > 0) {
            PruneNavDestList ();
            _currentValidNavDests = PhysicsUtility.SortVector3ByDistance (_transform, _currentValidNavDests);
        }
    }

	/// <summary>
	/// Picks a retreat point through a chain of fallbacks, runs there, heals on arrival until
	/// health is high enough, then restores the agent and heads back toward the player if it is
	/// far.
	/// </summary>
	public virtual IEnumerator Retreat (){
        // Search radius for the third fallback, the point 10 units behind.
        float runSpacing = 10f;
        currentInterruptName = "Retreat Interrupt";
        interruptBusy = true;
        if (navAgent.enabled && 
            navAgent.isOnNavMesh && 
            !killing && 
            _rigidbody.isKinematic) {
            if (IsWinged)
                VerticalChangeSpeed = defaultVerticalChangeSpeed * 2f;
            NavigationMeshManager.StopReset(navAgent);
            // Lands first so the destination searches start from a grounded agent. The sort puts
            // the fallback list of valid destinations in distance order.
            yield return StartCoroutine(LandOnNavMesh());
            _sortPruneValidNavDests ();
            navAgent.stoppingDistance = 0f;
            // Above 20 health it flees at 1.5x speed and twice the acceleration, otherwise at half
            // speed. Sky droids then override both with 1.75x speed and 5x acceleration.
            if (health.Amount > 20) {
                navAgent.acceleration = defaultNavAgentAcceleration * 2f;
                navAgent.speed = defaultNavAgentSpeed * 1.5f;
            }
            else {
                navAgent.acceleration = defaultNavAgentAcceleration;
                navAgent.speed = defaultNavAgentSpeed * 0.5f;
            }
            if (IsSkyDroid) {
                navAgent.acceleration = defaultNavAgentAcceleration * 5f;
                navAgent.speed = defaultNavAgentSpeed * 1.75f;
            }
            // Vector3.zero stands for "no destination" throughout the fallback chain.
            Vector3 retreatDest = new Vector3();
            // use home as a getaway position for droids only when we don't see our attacker
            if (IsDroid && !canSeePlayer)
                retreatDest = firstHomePosition;
            else {
                // Two tries, one frame apart, for a random point near a spot behind the critter at
                // twice the aggressive distance. For example, an aggressive distance of 8 searches
                // within radius 8 around a spot 16 units behind. A point equal to lastRetreatPos
                // triggers the second try, but a repeat from the second try still stands.
                for (int i = 0; i < 2; i++) {
                    yield return null;
                    retreatDest = Vector3.zero;
                    retreatDest = LoadClosebyRandomVector3Destinations (_transform, _transform.TransformPoint (-Vector3.forward * (GetAggressiveDistance * 2)), (int)GetAggressiveDistance);
                    if (retreatDest != Vector3.zero) {
                        if (lastRetreatPos == Vector3.zero || retreatDest != lastRetreatPos) {
                            lastRetreatPos = retreatDest;
                            break;
                        }
                    }
                }
                if (retreatDest != Vector3.zero) {
                    // The candidate is dropped unless the agent has a complete path to it.
                    NavMeshPath testPath = new NavMeshPath ();
                    navAgent.CalculatePath (retreatDest, testPath);
                    if (testPath.status != NavMeshPathStatus.PathComplete)
                        retreatDest = Vector3.zero;
                }
                if (retreatDest == Vector3.zero) {
                    // Second fallback: two tries for a reachable point around a spot one
                    // aggressive distance behind.
                    for (int i = 0; i < 2; i++) {
                        yield return null;
                        retreatDest = Vector3.zero;
                        retreatDest = LoadClosebyReachableVector3Destinations (_transform, _transform.TransformPoint (-Vector3.forward * GetAggressiveDistance), (int)GetAggressiveDistance);
                        if (retreatDest != Vector3.zero) {
                            lastRetreatPos = retreatDest;
                            break;
                        }
                    }
                }
                if (retreatDest == Vector3.zero) {
                    retreatDest = LoadClosebyReachableVector3Destinations (_transform, _transform.TransformPoint (-Vector3.forward * 10f), (int)runSpacing);
                    if (retreatDest != Vector3.zero)			
                        lastRetreatPos = retreatDest;
                }
                if (retreatDest == Vector3.zero && 
                    _currentValidNavDests.Count > 0) {
                    // Last resort: a random entry from the sorted valid destinations.
                    retreatDest = _currentValidNavDests [UnityEngine.Random.Range (0, _currentValidNavDests.Count - 1)];
                    lastRetreatPos = retreatDest;
                }
            }
            if (navAgent.enabled && 
                navAgent.isOnNavMesh && 
                retreatDest!=Vector3.zero &&
                _rigidbody.isKinematic
                ) {
                // A found destination resets the counter to 1. The else branch cycles it 1, 2, 3,
                // 1 on repeated failures.
                retreatDestAttempts=1;
                float startedRetreat = Time.time;
                if (!isOffGround)
                    SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                yield return new WaitForSeconds(0.2f);
                navAgent.SetDestination(retreatDest);
                int stopped=0;
                while (!hasBeenKilled &&
                        !health.IsDead() &&
                        navAgent.enabled &&
                        navAgent.isOnNavMesh &&
                        retreatDestAttempts < 3 &&
                        !killing 
                        && _rigidbody.isKinematic
                        ) {
                    // It keeps shooting if the player gets within aggressive distance while it
                    // flees.
                    if (playerDistance <= GetAggressiveDistance)
                        _doParticleAttackIfWarrented (false);
                    // Walk plays only when grounded, on a path, moving and more than 0.2 from the
                    // end. Every other frame plays Squirm and counts as a stall.
                    if (!isOffGround && navAgent.isOnNavMesh && navAgent.hasPath &&
                        (curSpeed > 0 || navAgent.velocity.sqrMagnitude > 0.5f) && navAgent.remainingDistance > 0.2f) {
                        SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                    } else {
                        SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                        stopped++;
                    }
                    // Ground critters give up after 10 s or more than five stalled frames; sky
                    // droids keep going until the healing condition below ends the loop.
                    if ((Time.time - startedRetreat > 10f || stopped>5) && !IsSkyDroid) {
                        break;
                    }
                    // Each 0.5 s spent at the destination heals HealingWhileRetreatAmount. Sky
                    // droids leave only above 99 health, others above 7. For example, healing 5
                    // from 0 leaves after two heals, at 10.
                    if (HasReachedDestinationSimple ()) {
                        health.Increase (HealingWhileRetreatAmount);
                        SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                        yield return new WaitForSeconds (0.5f);
                        if (IsSkyDroid) {
                            if (health.Amount > 99f)
                                break;
                        } else if (health.Amount > 7){
                            break;
                        }
                    }
                    yield return null;
                }
            } else {
                if (retreatDestAttempts>=3)
                    retreatDestAttempts=0;
                retreatDestAttempts++;
            }
        }
        // A killed critter only clears the interrupt; agent settings are not restored and the
        // player is not retargeted.
        if (hasBeenKilled) {
            interruptState = InterruptState.NoInterrupt;
        } else {
            if (curSpeed==0 && !isOffGround)
                SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
            navAgent.stoppingDistance = defaultNavAgentStoppingDist;
            navAgent.acceleration = defaultNavAgentAcceleration;
            navAgent.speed = defaultNavAgentSpeed;
            // It heads back toward the player only if the player is beyond MoveToAttackDistance.
            if (navAgent.enabled && 
                navAgent.isOnNavMesh && 
                _rigidbody.isKinematic &&
                playerDistance > MoveToAttackDistance) {
                NavigationMeshManager.SetDestination(navAgent, player.position);
                yield return new WaitForSeconds(0.2f);
            }

            interruptState = InterruptState.NoInterrupt;
        }
        VerticalChangeSpeed = defaultVerticalChangeSpeed;
        interruptBusy = false;
        currentInterruptName = "Retreat Interrupt done";
	}
	
	/// <summary>
	/// Ignored while fleeing, retreating or evading, when dead, or when given null.
	/// </summary>
	public virtual void SetHeardSomething (Transform  heardSomethingTransform){
		if (interruptState == InterruptState.ShouldFlee || 
            interruptState == InterruptState.ShouldRetreat || 
            interruptState == InterruptState.ShouldEvade || 
            health.IsDead() ||
            heardSomethingTransform==null
            )
			return;
		// Rate-limited by MaxLastTimeHeardSomething; a negative timestamp means nothing has been
		// heard yet.
		if (Time.time - lastTimeHeardSomething > MaxLastTimeHeardSomething ||
            lastTimeHeardSomething < 0
            ) {
            if (Vector3.Distance(_transform.position, heardSomethingTransform.position)<HearingDistance) {
                transformToInspect = heardSomethingTransform;
                // Objects whose lowercased name starts with this prefix make non-droids flee,
                // while droids inspect them. Everything else is inspected.
                if (transformToInspect.gameObject.name.ToLower().StartsWith("nxt3explosive"))
                    if (IsDroid)
                        interruptState = InterruptState.ShouldInspectSomething;
                    else
                        interruptState = InterruptState.ShouldFlee;
                else
                    interruptState = InterruptState.ShouldInspectSomething;
                // The timestamp moves only when the sound was within HearingDistance, so
                // out-of-range sounds don't start the cooldown.
                lastTimeHeardSomething = Time.time;
            }
		}
	}

    /// <summary>
    /// Does nothing while another clip plays or ForcePlayMouthSound holds isPlayingMouthSounds. Sky
    /// droids are heard up to 800 instead of 250, with a near-3D blend and a 25-unit minimum
    /// distance, so they carry farther.
    /// </summary>
    public virtual void PlayStalkingSound () {
        if (!this.enabled || mouthAudio.isPlaying || isPlayingMouthSounds)
            return;
        if (playerDistance >= (IsSkyDroid?800f:250f) || StalkingSounds.Length<=0)
            return;
        mouthAudio.clip = StalkingSounds[UnityEngine.Random.Range(0, StalkingSounds.Length)];
        mouthAudio.pitch = 1f;
        mouthAudio.volume = 1f;
        mouthAudio.spatialBlend = IsSkyDroid? 0.9f : MouthSoundSpatialBlend;
        mouthAudio.minDistance = IsSkyDroid? 25f: 1f;
        mouthAudio.Play();
    }

    /// <summary>
    /// Same guards and falloff as stalking sounds, but uses the MouthSoundPitch and
    /// MouthSoundVolume fields and the 250 limit for every critter.
    /// </summary>
    public virtual void PlayMouthSound () {
        if (!this.enabled || mouthAudio.isPlaying || isPlayingMouthSounds)
            return;
        if (playerDistance >= 250f || MouthSounds.Length<=0 || playerDistance >= 250f)
            return;
        mouthAudio.clip = MouthSounds [UnityEngine.Random.Range (0, MouthSounds.Length)];
        mouthAudio.pitch = MouthSoundPitch;
        mouthAudio.volume = MouthSoundVolume;
        mouthAudio.spatialBlend = IsSkyDroid? 0.9f : MouthSoundSpatialBlend;
        mouthAudio.minDistance = IsSkyDroid? 25f: 1f;
        mouthAudio.Play ();
    }

    /// <summary>
    /// The flag makes the two sounds above back off while this runs. It stops any current clip and
    /// waits a frame before starting the new one. The flag is cleared as soon as Play is called,
    /// not when the clip ends.
    /// </summary>
    public virtual IEnumerator ForcePlayMouthSound () {
        isPlayingMouthSounds = true;
        if (this.enabled) {
            if (mouthAudio.isPlaying) {
                mouthAudio.Stop();
                yield return null;
            }
            if (MouthSounds.Length>0 && playerDistance < 250f) {
                mouthAudio.clip = MouthSounds[UnityEngine.Random.Range(0, MouthSounds.Length)];
                mouthAudio.pitch = MouthSoundPitch;
                mouthAudio.volume = MouthSoundVolume;
                mouthAudio.spatialBlend = IsSkyDroid ? 0.9f : MouthSoundSpatialBlend;
                mouthAudio.minDistance = IsSkyDroid? 25f: 1f;
                mouthAudio.Play();
            }
        }
        isPlayingMouthSounds = false;
    }

    /// <summary>
    /// PlayOneShot layers the clip over whatever mouthAudio is playing without replacing its clip.
    /// </summary>
    public virtual void PlayChargeSound (bool doRandom) {
	    if (!this.enabled)
		    return;
		if (ChargeSounds != null && ChargeSounds.Length>0 && playerDistance < 250f) {
			mouthAudio.volume = ChargeSoundVolume;
            mouthAudio.PlayOneShot(ChargeSounds[UnityEngine.Random.Range(0, ChargeSounds.Length)], ChargeSoundPitch);
        }
	}

    /// <summary>
    /// Uses attackCollisionAudio, with a random clip when doRandom is set and otherwise the first
    /// clip.
    /// </summary>
    public virtual void PlayAttackSound (bool doRandom) {
	    if (!this.enabled)
		    return;
		if (AttackMouthSounds != null && AttackMouthSounds.Length>0 && playerDistance < 250f) {
			if (doRandom)
				attackCollisionAudio.clip = AttackMouthSounds [UnityEngine.Random.Range (0, AttackMouthSounds.Length)];
			else 
				attackCollisionAudio.clip = AttackMouthSounds [0];
			attackCollisionAudio.volume = AttackMouthSoundVolume;
			attackCollisionAudio.pitch = AttackMouthSoundPitch;
			attackCollisionAudio.Play ();
		}
	}

    /// <summary>
    /// Contact effects are throttled to once per 0.75 s, with a negative lastCollisionTime counting
    /// as never. Choosing the next interrupt below runs on every collision while alive, even inside
    /// the cooldown.
    /// </summary>
    public virtual void OnCollisionEnter(Collision col) {
        if (health.IsDead())
            return;
        if (Time.time - lastCollisionTime > 0.75f ||
            lastCollisionTime < 0
            ) {
            // Damage is applied once per collision, at the first contact on the player collider.
            if (col.collider==playerCollider) {
                foreach (ContactPoint cp in col.contacts) {
                    if (cp.otherCollider == playerCollider) {
                        if (!playerAttributesFeedback.IsTakingInfection())
                            StartCoroutine(playerAttributesFeedback.SetInfection(_transform.position));
                        // A critter lower than the player damages one leg; otherwise it hits head,
                        // torso and one random arm.
                        if (_transform.position.y < physicsFPSWalker.GetPosition().y) {
                            if (UnityEngine.Random.value > 0.5f)
                                playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftLeg, _transform.position);
                            else
                                playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightLeg, _transform.position);
                        } else {
                            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
                            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, _transform.position);
                            if (UnityEngine.Random.value > 0.5f)
                                playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm, _transform.position);
                            else
                                playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm, _transform.position);
                        }
                        PlayAttackSound(true);
                        RegisterTargetAttackHit(player.gameObject);
                        _setAggresiveState();
                        _makeChargeCallIfNeeded();
                        break;
                    }
                }
            }
            // Every throttled collision pushes the critter back, whatever it hit.
            WarpPushBack ();

            if (IsAttackCollision(col))
                _makeChargeCallIfNeeded ();

            lastCollisionTime = Time.time;
        }
        // Sky droids retreat below 30 health and otherwise reposition. Others above 20 health
        // charge with a 30% chance (val over 0.7) only when the player is beyond three times the
        // aggressive distance; otherwise they retreat, evade or recover.
        if (IsSkyDroid) {
            if (health.Amount < 30f){
                interruptState = InterruptState.ShouldRetreat;
            } else {
                interruptState = InterruptState.ShouldReposition;
            }
        } else if (health.Amount > 20f) {
            if (playerDistance > GetAggressiveDistance * 3f) {
                float val = UnityEngine.Random.value;
                if (val > 0.7f)
                    interruptState = InterruptState.ShouldDoAttackCharge;
                else
                    _setRetreatEvadeInterrupt();
            } else {
                _setRetreatEvadeInterrupt();
            }
        } else {
            interruptState = InterruptState.ShouldRetreat;
        }
    }

    /// <summary>
    /// Only the switch into AggressivePlayer requests a charge; later calls change nothing.
    /// </summary>
    public virtual void _setAggresiveState () {
        if (currentAttackBehaviour!=EnemyCritterAttackBehaviour.AggressivePlayer) {
            currentAttackBehaviour = EnemyCritterAttackBehaviour.AggressivePlayer;
            interruptState = InterruptState.ShouldDoAttackCharge;
        }
    }

    /// <summary>
    /// There is a 20% chance to land and recover. Otherwise droids evade and other critters
    /// reposition.
    /// </summary>
    public virtual void _setRetreatEvadeInterrupt () {
        float chance = UnityEngine.Random.value;
        if (chance <= 0.2f)
            interruptState = InterruptState.ShouldLandAndRecover;
        else {
            if (IsDroid)
                interruptState = InterruptState.ShouldEvade;
            else
                interruptState = InterruptState.ShouldReposition;
        }
    }

    /// <summary>
    /// Case-sensitive check of the colliding object's name.
    /// </summary>
    public virtual bool IsAttackCollision(Collision col) {
        return col.gameObject.name.Contains("Bullet") ? true : false;
    }

    public virtual bool IsHandlingHealthDamage () {
        return isHandlingHealthDamage;
    }

    /// <summary>
    /// Stops the agent, then samples the Walkable area within twice the agent height around a point
    /// one unit behind. It warps there only if a sample is found; otherwise it just stays stopped.
    /// </summary>
    public virtual void WarpPushBack () {
        NavigationMeshManager.StopReset(navAgent);
        Vector3 movBack = transform.position + -_transform.forward;
        NavMeshHit navHit;
        if (UnityEngine.AI.NavMesh.SamplePosition(movBack, out navHit, navAgent.height * 2, 1 << NavMesh.GetAreaFromName("Walkable"))) {
            navAgent.Warp(navHit.position);
        }
    }

    /// <summary>
    /// Only droids react, and a damage response already running blocks another.
    /// </summary>
    public virtual void HandleHealthDamage (Health h) {
        if (!IsDroid || isHandlingHealthDamage)
            return;
        StartCoroutine(WaitFinishHealthDamage());
    }

    /// <summary>
    /// Spin is held off for 0.5 s, then re-enabled with _flipSpin set.
    /// </summary>
    public virtual IEnumerator WaitFinishHealthDamage () {
        isHandlingHealthDamage = true;
        SetAllowSpin(false);
        yield return new WaitForSeconds(0.5f);
        SetAllowSpin(true);
        _flipSpin = true;
        isHandlingHealthDamage = false;
    }

    /// <summary>
    /// Climbs parents until there are none or the parent is tagged PropsCuller. For A under B under
    /// a PropsCuller object, calling on A returns B.
    /// </summary>
    public virtual Transform GetRootTransform(Transform t) {
        if (t.parent && !t.parent.CompareTag("PropsCuller")) {
            return GetRootTransform(t.parent);
        } else {
            return t;
        }
    }

    /// <summary>
    /// Only other critters or the player count; a hit from this critter's own object is ignored.
    /// </summary>
    public virtual void RegisterWasAttacked (GameObject other) {
        if ((other.CompareTag("EnemyCritter") && other != _transform.gameObject) ||
                 other.CompareTag("Player"))
            lastTimeWasHit = Time.time;
    }

	/// <summary>
	/// Same filter as RegisterWasAttacked, but it stamps when this critter landed a hit.
	/// </summary>
	public virtual void RegisterTargetAttackHit (GameObject target) {
		if ((target.CompareTag("EnemyCritter") && target != _transform.gameObject) ||
		    target.CompareTag("Player"))
			lastTimeTargetAttackHit = Time.time;
	}

    public virtual Collider GetCollider () {
        return _collider;
    }
    /// <summary>
    /// Be careful as this also counts happening inside the enemy's own machine gun turret
    /// </summary>
    public virtual void OnParticleCollision(GameObject other) {
        Transform rootT = GetRootTransform(other.transform);
        if (other.gameObject.transform.parent)
            rootT = other.gameObject.transform.parent;
        // regardless, a sky droid will choose to run away
        if (IsSkyDroid && health.Amount < 20f) {
            if (interruptState != InterruptState.ShouldRetreat)
                interruptState = InterruptState.ShouldRetreat;
        } else {
            // Above 20 health, a player beyond 2.5 times MoveToAttackDistance brings a 70% charge
            // chance (val over 0.3). For example, a distance of 10 makes 30 count as far.
            // Otherwise it retreats, evades or recovers.
            if (health.Amount > 20f) {
                float val = UnityEngine.Random.value;
                if (playerDistance > MoveToAttackDistance * 2.5f) {
                    // maybe they want to get closer
                    if (val > 0.3f)
                        interruptState = InterruptState.ShouldDoAttackCharge;
                    else
                        _setRetreatEvadeInterrupt();
                } else {
                    _setRetreatEvadeInterrupt();
                }
            } else {
                interruptState = InterruptState.ShouldRetreat;
            }
            _makeChargeCallIfNeeded();
        }
    }

    /// <summary>
    /// Each axis must match at one decimal, or failing that as whole numbers. For example, 2.34 and
    /// 2.46 round to 2.3 and 2.5 but both round to 2, so they match. System.Math.Round rounds
    /// halves to even, so 2.5 becomes 2.
    /// </summary>
    public virtual bool IsCloseEnough(Vector3 v1, Vector3 v2) {
        bool xComp = System.Math.Round(v1.x, 1) == System.Math.Round(v2.x, 1);
        bool yComp = System.Math.Round(v1.y, 1) == System.Math.Round(v2.y, 1);
        bool zComp = System.Math.Round(v1.z, 1) == System.Math.Round(v2.z, 1);
        if (!xComp)
            xComp = System.Math.Round(v1.x) == System.Math.Round(v2.x);
        if (!yComp)
            yComp = System.Math.Round(v1.y) == System.Math.Round(v2.y);
        if (!zComp)
            zComp = System.Math.Round(v1.z) == System.Math.Round(v2.z);
        return (xComp && yComp && zComp);
    }

    /// <summary>
    /// Each frame places t at PhysicsUtility.CalculateBezierPoint for elapsed/duration. The last
    /// frame can stop short of 1, and killing ends it early, so callers may need to set the final
    /// position themselves.
    /// </summary>
    public virtual IEnumerator DoCurvedTranslate (Transform t, Vector3 targetPos, Vector3 controlPoint, float duration, bool doDraw) {
        float currentDuration=0;
        Vector3 startPos = t.position;
        while (currentDuration<=duration && !killing) {
            t.position = PhysicsUtility.CalculateBezierPoint(currentDuration / duration, startPos, targetPos, controlPoint);
            currentDuration+=Time.deltaTime;
            yield return null;
        }
    }

    public virtual void SetSpeed (float speed) {
        navAgent.speed = speed;
    }

    /// <summary>
    /// True only when alive, on the mesh, with no pending path, within stopping distance, and
    /// either pathless or fully stopped. An exception from the agent is logged and counts as not
    /// arrived.
    /// </summary>
    public virtual bool HasReachedDestinationSimple () {
        bool ret = false;
        try {
            if (!health.IsDead() &&
                !killing &&
                navAgent.enabled &&
                navAgent.isOnNavMesh &&
                !navAgent.pathPending &&
                navAgent.enabled &&
                navAgent.isOnNavMesh &&
                navAgent.remainingDistance <= navAgent.stoppingDistance &&
                (!navAgent.hasPath || navAgent.velocity.sqrMagnitude == 0f)
                )
                return true;
        }
        catch (Exception e) {
            Debug.Log(e);
        }
        return ret;
    }

    /// <summary>
    /// Any external impact requests a landing and recovery.
    /// </summary>
    public virtual void RegisterExternalImpact () {
        interruptState = InterruptState.ShouldLandAndRecover;
    }

    /// <summary>
    /// Re-attaches the agent at its default offset, then waits up to 10 one-second ticks. The state
    /// is checked only before the loop, and afterwards it is cleared only if still IsElectrocuted,
    /// so a state set by another source in the meantime survives.
    /// </summary>
    public virtual IEnumerator _DoElectrocuted () {
        interruptBusy = true;
        navAgent.baseOffset = defaultNavAgentOffset;
        yield return StartCoroutine (_resetOnNavAgent (0f));
        float counter = 0;
        if (interruptState == InterruptState.IsElectrocuted)
            while (counter < 10 && !health.IsDead () && !killing) {
                counter++;
                yield return new WaitForSeconds (1f);
            }
        if (interruptState == InterruptState.IsElectrocuted)
            interruptState = InterruptState.NoInterrupt;
        interruptBusy = false;
        yield return null;
    }

    /// <summary>
    /// Stuns the turret and waits in one-second ticks while health reports stunned. As with
    /// electrocution, only a state still equal to IsConfused is cleared.
    /// </summary>
    public virtual IEnumerator _DoConfused () {
        interruptBusy = true;
        isStunned = true;
        if (Turret)
            Turret.SetStunned (true);
        navAgent.baseOffset = defaultNavAgentOffset;
        yield return StartCoroutine (_resetOnNavAgent (0f));
        if (interruptState == InterruptState.IsConfused)
            while (health.IsStunned () && !health.IsDead () && !killing)
                yield return new WaitForSeconds (1f);
        if (interruptState == InterruptState.IsConfused)
            interruptState = InterruptState.NoInterrupt;
        interruptBusy = false;
        if (Turret)
            Turret.SetStunned (false);
        isStunned = false;
    }

    /// <summary>
    /// Suspends hover height changes and stuns the turret, lands, and waits 1.25 to 1.75 s. It then
    /// sets ShouldReposition and starts _DoReposition without waiting, leaving interruptBusy set
    /// for that coroutine.
    /// </summary>
    public virtual IEnumerator _DoImpactRecover () {
        interruptBusy = true;
        doHoveringVertChange = false;
        if (Turret)
            Turret.SetStunned (true);
        NavigationMeshManager.StopReset(navAgent);
        navAgent.baseOffset = defaultNavAgentOffset;
        yield return StartCoroutine (_resetOnNavAgent (0f));
        yield return StartCoroutine (LandOnNavMesh ());
        yield return new WaitForSeconds (UnityEngine.Random.Range (1.25f, 1.75f));
        if (Turret)
            Turret.SetStunned (false);
        interruptState = InterruptState.ShouldReposition;
        doHoveringVertChange = true;
        StartCoroutine (_DoReposition ());
    }
}
