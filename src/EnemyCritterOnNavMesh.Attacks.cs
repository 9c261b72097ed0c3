/*
 * Runs the critter's combat as Unity coroutines driving a NavMeshAgent: MoveTowardsPlayer loops
 * frame by frame, either closing on the player or attacking, depending on attackDistanceState, and
 * waits on the jump, flying-curve and spinning attack coroutines it starts. The loop and those
 * coroutines coordinate through shared fields (actionBusy, attackActionBusy, interruptBusy,
 * continueAction, isOffGround and interruptState). The loop writes interruptState to ask for a
 * reposition, retreat or high-ground move and then usually ends itself. _DoReposition and _DoEvade
 * act as interrupts, holding interruptBusy while they move the body and clearing it when they
 * finish. Attacks change the agent's speed, acceleration and stopping distance and put the
 * defaults back afterwards, which later passes rely on.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.AI;
using UnityScript.Lang;

public partial class EnemyCritterOnNavMesh : MonoBehaviour
{
    /// <summary>
    /// Main approach-and-attack loop. Each pass does one unit of work and yields at least one
    /// frame. Leaving the loop, whether by a cleared continueAction, death, a kill sequence, a
    /// non-kinematic rigidbody or a pending interrupt, always ends in the reset block at the
    /// bottom, which releases actionBusy and attackActionBusy.
    /// </summary>
    public virtual IEnumerator MoveTowardsPlayer()
    {
        currentActionName = "MoveTowardsPlayer";
        // Starts only when no interrupt is pending, no kill is running and the rigidbody is
        // kinematic. Otherwise the coroutine skips straight to the reset block and finishes in the
        // same frame.
        if (interruptState == InterruptState.NoInterrupt && !killing && _rigidbody.isKinematic)
        {
            actionBusy = true;
            // Speed is randomised once per call. For example, a defaultNavAgentSpeed of 4 gives
            // Range(3, 6) * 1.5, so a speed between 4.5 and 9. It is restored to the default on
            // exit.
            navAgent.speed = UnityEngine.Random.Range(defaultNavAgentSpeed - 1f, defaultNavAgentSpeed + 2f) * 1.5f;
            // Agent calls throughout are guarded by enabled and isOnNavMesh, because Unity rejects
            // path requests from an agent that is disabled or off the NavMesh.
            if (((Behaviour)navAgent).enabled && navAgent.isOnNavMesh)
                NavigationMeshManager.StopReset(navAgent);
            standingFightCount = 0;
            // continueAction is cleared by the branches below, which ask for an interrupt and then
            // use continue. This loop test is re-evaluated immediately, so the loop ends without
            // another yield.
            while (continueAction && !health.IsDead() && !killing && _rigidbody.isKinematic &&
                   interruptState == InterruptState.NoInterrupt)
            {
                // Winged critters climb and dive at double speed while pursuing. The value is
                // reset to the default after the loop.
                if (IsWinged)
                    VerticalChangeSpeed = defaultVerticalChangeSpeed * 2f;
                // While an attack or interrupt coroutine owns the body, the pass does nothing but
                // yield at the bottom.
                if (!attackActionBusy && !interruptBusy && interruptState == InterruptState.NoInterrupt)
                {
                    _doParticleAttackIfWarrented(false);
                    _makeChargeCallIfNeeded();
                    navAgent.stoppingDistance = defaultNavAgentStoppingDist;
                    if (attackDistanceState == AttackDistanceState.ShouldMoveToAttack)
                    {
                        if (IsDroid)
                        {
                            if (IsSkyDroid)
                            {
                                // Sky droids with reposition targets hand off to a target-based
                                // reposition on about 80% of passes (Random.value > 0.2).
                                if (RepositionTargets != null && RepositionTargets.Length > 0 &&
                                    UnityEngine.Random.value > 0.2f)
                                {
                                    interruptState = InterruptState.ShouldRepositionWithTarget;
                                    continueAction = false;
                                    continue;
                                }

                                if (Turret && !health.IsDead())
                                    Turret.AllowFiring = true;
                                if (navAgent.velocity.sqrMagnitude > 0 || movingOnX)
                                    SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                            }

                            // When beyond the aggressive distance, the agent stops at that
                            // distance. A fresh destination ahead of the player is only computed
                            // when the agent has no path. A zero result from
                            // TargetForwardDestination is treated as "no point" and the player's
                            // own position is used instead.
                            if (!(playerDistance < GetAggressiveDistance))
                            {
                                navAgent.stoppingDistance = GetAggressiveDistance;
                                if (!navAgent.hasPath)
                                {
                                    Vector3 dest = TargetForwardDestination(_transform, player,
                                        (int) SpinningAttackStoppingDistance);
                                    if (dest != Vector3.zero)
                                    {
                                        if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                                            NavigationMeshManager.SetDestination(navAgent, dest);
                                    }
                                    else
                                    {
                                        if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                                            NavigationMeshManager.SetDestination(navAgent, player.position);
                                    }
                                }
                                else
                                {
                                    PlayMouthSound();
                                    if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                                        NavigationMeshManager.SetDestination(navAgent, player.position);
                                }
                            }
                            else
                            {
                                // Already inside the aggressive distance, so the droid closes to
                                // the spinning-attack stopping distance.
                                navAgent.stoppingDistance = SpinningAttackStoppingDistance;
                                PlayMouthSound();
                                if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                                    NavigationMeshManager.SetDestination(navAgent, player.position);
                            }
                        }
                        else
                        {
                            // Non-droids switch to the Fight animation and pause 0.2 s only on the
                            // first pass of a closing run, while standingFightCount is still 0.
                            if (standingFightCount == 0)
                            {
                                SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                                yield return new WaitForSeconds(0.2f);
                            }

                            // Re-targets the player only while outside the stopping distance, one
                            // frame later. Every non-droid pass then waits at least 0.2 s.
                            if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh &&
                                !(playerDistance <= navAgent.stoppingDistance))
                            {
                                yield return null;
                                NavigationMeshManager.SetDestination(navAgent, player.position);
                            }

                            yield return new WaitForSeconds(0.2f);
                        }

                        _doParticleAttackIfWarrented(false);
                        // Stall on a partial path: the agent barely moves (sqrMagnitude under 1.1,
                        // so under about 1.05 units/s) and is grounded, or is a sky droid. Each
                        // such pass counts toward a retreat and records the position for the
                        // averaging test further down.
                        if (navAgent.pathStatus == NavMeshPathStatus.PathPartial &&
                            (curSpeed == 0 || !(navAgent.velocity.sqrMagnitude >= 1.1f)) &&
                            (!isOffGround || IsSkyDroid))
                        {
                            standingFightCount++;
                            _averagedPosition.Add(_transform.position);
                            SetTransitionStateAnimationSpeed(EnemyTransitionState.StandingFight, 1.0f);
                            // The limit is re-rolled on every pass. With StandingFightCountMax of
                            // 8, the count must exceed a random value between 4 and 10, so a
                            // retreat can come anywhere from the 5th to the 10th stalled pass.
                            if (standingFightCount >
                                UnityEngine.Random.Range(StandingFightCountMax * 0.5f,
                                    StandingFightCountMax * 1.25f))
                            {
                                standingFightCount = 0;
                                interruptState = InterruptState.ShouldRetreat;
                            }
                        }
                        else if (navAgent.pathStatus == NavMeshPathStatus.PathComplete &&
                                 (curSpeed == 0 || !(navAgent.velocity.sqrMagnitude >= 1.1f)) &&
                                 (!isOffGround || IsSkyDroid))
                        {
                            // Stalled on a complete path but with no path or a stale one: the
                            // agent is reset and re-targeted at the player. A reposition is
                            // requested sooner, after more than half of StandingFightCountMax such
                            // passes, than in the branch below.
                            if (!navAgent.hasPath || navAgent.isPathStale)
                            {
                                SetTransitionStateAnimationSpeed(EnemyTransitionState.StandingFight, 1f);
                                yield return null;
                                PlayMouthSound();
                                if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                                {
                                    NavigationMeshManager.StopReset(navAgent);
                                    NavigationMeshManager.SetDestination(navAgent, player.position);
                                    yield return new WaitForSeconds(0.2f);
                                }

                                standingFightCount++;
                                if (standingFightCount > StandingFightCountMax * 0.5f)
                                {
                                    interruptState = InterruptState.ShouldReposition;
                                    standingFightCount = 0;
                                    continueAction = false;
                                    continue;
                                }
                            }
                            else
                            {
                                // Stalled while still holding a valid complete path. The agent
                                // gets the full StandingFightCountMax passes before a reposition
                                // is requested.
                                standingFightCount++;
                                _averagedPosition.Add(_transform.position);
                                SetTransitionStateAnimationSpeed(EnemyTransitionState.StandingFight, 1.0f);
                                _doParticleAttackIfWarrented(false);
                                if (standingFightCount > StandingFightCountMax)
                                {
                                    interruptState = InterruptState.ShouldReposition;
                                    standingFightCount = 0;
                                    continueAction = false;
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // The agent is moving, or is a sky droid, so the standing count
                            // restarts. Sky droids only choose between the Fight and StandingFight
                            // animations by speed.
                            standingFightCount = 0;
                            if (navAgent.velocity.sqrMagnitude > 0.1f || IsSkyDroid)
                            {
                                if (IsSkyDroid)
                                {
                                    if (navAgent.velocity.sqrMagnitude > 0.1f)
                                    {
                                        SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                                    }
                                    else
                                    {
                                        SetTransitionStateAnimationSpeed(EnemyTransitionState.StandingFight, 1f);
                                    }
                                }
                                else
                                {
                                    // Averages the recorded positions to detect circling in place.
                                    // If the mean lies within RepositionVelThresh of a point one
                                    // unit forward (world +Z) of the current position, the samples
                                    // keep piling up. Otherwise they are discarded and the Fight
                                    // animation resumes.
                                    if (_averagedPosition.Count > 0)
                                    {
                                        Vector3 avgPos = default(Vector3);
                                        IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(_averagedPosition);
                                        while (enumerator.MoveNext())
                                        {
                                            Vector3 apV = (Vector3) enumerator.Current;
                                            avgPos += apV;
                                            UnityRuntimeServices.Update(enumerator, apV);
                                        }

                                        if (Vector3.Distance(avgPos / _averagedPosition.Count,
                                            _transform.position + Vector3.forward) <= RepositionVelThresh)
                                        {
                                            // More than 50 samples are needed before giving up.
                                            // For non-droids, which wait at least 0.2 s per pass,
                                            // that is at least about 10 s of little net movement.
                                            if (_averagedPosition.Count > 50)
                                            {
                                                interruptState = InterruptState.ShouldReposition;
                                                _averagedPosition.Clear();
                                                continueAction = false;
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            _averagedPosition.Clear();
                                            SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                                        }
                                    }

                                    // Every moving ground pass adds one sample, so the list grows
                                    // until it is cleared by the average test or by a reposition.
                                    _averagedPosition.Add(_transform.position);
                                }
                            }
                            else
                            {
                                // Not moving and not a sky droid: plays the Squirm animation in
                                // place.
                                SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                            }

                            if (IsSkyDroid && standingFightCount > StandingFightCountMax)
                            {
                                interruptState = InterruptState.ShouldReposition;
                                standingFightCount = 0;
                            }
                        }
                    }
                    else
                    {
                        // Not closing in, so the attack state decides. Any state other than
                        // ShouldMoveToAttack or ShouldAttack clears continueAction and ends the
                        // loop.
                        AttackDistanceState attackState = attackDistanceState;
                        if (attackState == AttackDistanceState.ShouldMoveToAttack)
                        {
                        }
                        else if (attackState == AttackDistanceState.ShouldAttack)
                        {
                            // Droids switch the agent to spinning-attack stopping distance,
                            // acceleration and speed. They only request a path to the player when
                            // the agent has none, so an existing path is kept.
                            if (IsDroid)
                            {
                                PlayMouthSound();
                                navAgent.stoppingDistance = SpinningAttackStoppingDistance;
                                navAgent.acceleration = SpinningAttackNavAgentAcceleration;
                                navAgent.speed = SpinningAttackNavAgentSpeed;
                                if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh && !navAgent.hasPath)
                                {
                                    NavigationMeshManager.SetDestination(navAgent, player.position);
                                    yield return null;
                                }

                                if (IsSkyDroid && Turret && !health.IsDead())
                                    Turret.AllowFiring = true;
                            }
                            else
                            {
                                _doParticleAttackIfWarrented(false);
                                navAgent.stoppingDistance = defaultNavAgentStoppingDist;
                                // Non-droids re-check reachability when close to the end of the
                                // path or on a partial path. A fresh full path to the player is
                                // followed. If the player cannot be reached completely, a
                                // reposition is requested and the loop exits.
                                if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                                    if (navAgent.remainingDistance < defaultNavAgentStoppingDist + 2 ||
                                        navAgent.pathStatus == NavMeshPathStatus.PathPartial)
                                    {
                                        NavMeshPath path = new NavMeshPath();
                                        navAgent.CalculatePath(player.position, path);
                                        if (path.status == NavMeshPathStatus.PathComplete)
                                        {
                                            NavigationMeshManager.SetDestination(navAgent, player.position);
                                            yield return new WaitForSeconds(0.2f);
                                        }
                                        else
                                        {
                                            interruptState = InterruptState.ShouldReposition;
                                            continueAction = false;
                                            continue;
                                        }
                                    }

                                // Standing still while attacking uses a lower movement threshold
                                // than while closing: sqrMagnitude 0.25, so a speed of 0.5. Sky
                                // droids only reset the counter when it overflows. Ground critters
                                // give up and reposition.
                                if ((curSpeed == 0 || !(navAgent.velocity.sqrMagnitude >= 0.25f)) &&
                                    (!isOffGround || IsSkyDroid))
                                {
                                    standingFightCount++;
                                    SetTransitionStateAnimationSpeed(EnemyTransitionState.StandingFight, 1f);
                                    if (standingFightCount > StandingFightCountMax)
                                    {
                                        if (!IsSkyDroid)
                                        {
                                            interruptState = InterruptState.ShouldReposition;
                                            continueAction = false;
                                            continue;
                                        }

                                        standingFightCount = 0;
                                    }
                                }
                                else
                                {
                                    standingFightCount = 0;
                                    SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                                }
                            }

                            // High-ground moves are rate limited by MaxLastTimeHighGroundAttack.
                            // With 10 s, a second request cannot come within 10 s of the last one.
                            // If a request is made, this pass makes no jump, flying or spin
                            // attack.
                            if (AllowHighGroundAttacks && closestHighGround && Time.time - lastTimeHighGroundAttack > MaxLastTimeHighGroundAttack && !(UnityEngine.Random.value <= 0))
                            {
                                lastTimeHighGroundAttack = Time.time;
                                interruptState = InterruptState.ShouldMoveToHighGround;
                            }
                            else
                            {
                                // The attack kinds are mutually exclusive in this order: jump,
                                // flying, spin. Each needs canSeePlayer.
                                if (DoJumpingAttack && canSeePlayer)
                                {
                                    if (jumpAttackCount < MaxConsectutiveJumpAttacks && !attackActionBusy)
                                    {
                                        isOffGround = true;
                                        // The jump lands 1.5 units in front of the player camera,
                                        // or one unit ahead of the player transform when
                                        // TargetCamera is off.
                                        Vector3 targetPos = playerCameraTransform.position +
                                                            playerCameraTransform.forward * 1.5f;
                                        if (TargetCamera == false) targetPos = player.position + player.forward;
                                        SetVariedNavAgentStoppingDistanceSpeed();
                                        if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                                            NavigationMeshManager.SetDestination(navAgent, player.position);

                                        // After MaxConsectutiveJumpAttacks jumps in a row, one
                                        // pass lands the critter and resets the counter instead of
                                        // jumping, so jumping resumes on a later pass.
                                        jumpAttackCount++;
                                        PlayMouthSound();
                                        // DoCurveAttack sets attackActionBusy and this caller
                                        // clears it after landing. The loop therefore sees no busy
                                        // attack on its next check.
                                        yield return StartCoroutine(DoCurveAttack(targetPos, JumpAttackDuration));
                                        yield return StartCoroutine(LandOnNavMesh());
                                        attackActionBusy = false;
                                    }
                                    else
                                    {
                                        navAgent.speed = defaultNavAgentSpeed;
                                        yield return StartCoroutine(LandOnNavMesh());
                                        _doParticleAttackIfWarrented(false);
                                        jumpAttackCount = 0;
                                    }
                                }
                                else if (DoFlyingAttack && canSeePlayer)
                                {
                                    if (flyingAttackCount < MaxConsectutiveFlyingAttacks)
                                    {
                                        // Flying attacks aim half a unit above the camera and
                                        // FlyingAttackTargetVariance ahead of it. Without camera
                                        // targeting they aim at the player's averaged direction
                                        // vector, offset upward by 2 and along world +Z.
                                        Vector3 targetPos = playerCameraTransform.position +
                                                            playerCameraTransform.up * 0.5f +
                                                            playerCameraTransform.forward * FlyingAttackTargetVariance;
                                        if (TargetCamera == false)
                                        {
                                            Vector3 avgDir = physicsFPSWalker.GetPlayerDirection()
                                                .GetAverageDirection();
                                            targetPos = avgDir + Vector3.up * 2f +
                                                        Vector3.forward * FlyingAttackTargetVariance;
                                        }

                                        if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                                        {
                                            navAgent.speed = FlyingAttackNavAgentSpeed;
                                            navAgent.stoppingDistance = FlyingCurveAttackStoppingDistance;
                                            NavigationMeshManager.SetDestination(navAgent, player.position);
                                        }

                                        flyingAttackCount++;
                                        // Gives the agent 0.5 s to start moving toward the player
                                        // before the critter leaves the ground.
                                        yield return new WaitForSeconds(0.5f);
                                        isOffGround = true;
                                        PlayMouthSound();
                                        yield return StartCoroutine(
                                            DoFlyingCurveAttack(targetPos, FlyingAttackDuration));
                                        yield return StartCoroutine(LandOnNavMesh());
                                        isOffGround = false;
                                        attackActionBusy = false;
                                    }
                                    else
                                    {
                                        // After the maximum number of consecutive flights, the
                                        // critter is landed only if still airborne, and the
                                        // counter restarts.
                                        if (isOffGround == true)
                                            yield return StartCoroutine(LandOnNavMesh());
                                        isOffGround = false;
                                        flyingAttackCount = 0;
                                    }

                                    // Flying changed the agent's speed and stopping distance, so
                                    // both attack outcomes restore the defaults here.
                                    if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                                        NavigationMeshManager.StopReset(navAgent);
                                    navAgent.speed = defaultNavAgentSpeed;
                                    navAgent.stoppingDistance = defaultNavAgentStoppingDist;
                                }
                                else if (DoSpinningAttack && canSeePlayer &&
                                         !(playerDistance >= SpinningAttackStoppingDistance * 2))
                                {
                                    if (spinningAttackCount < MaxConsectutiveSpinAttacks)
                                    {
                                        spinningAttackCount++;
                                        // The spin coroutine moves the agent itself. Afterwards
                                        // the path is cleared and speed and acceleration are
                                        // restored before attackActionBusy is released.
                                        yield return StartCoroutine(DoArmatureSpinningAttack());
                                        if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                                            navAgent.ResetPath();
                                        navAgent.acceleration = defaultNavAgentAcceleration;
                                        navAgent.speed = defaultNavAgentSpeed;
                                        attackActionBusy = false;
                                    }
                                    else
                                    {
                                        // Every MaxConsectutiveSpinAttacks spins, one pass only
                                        // plays the mouth sound and resets the counter.
                                        PlayMouthSound();
                                        spinningAttackCount = 0;
                                    }
                                }

                                yield return null;
                            }
                        }
                        else
                        {
                            continueAction = false;
                        }

                        // Keeps looping only if continueAction is still set and an attack still
                        // holds attackActionBusy. Finished attacks clear that flag, so the action
                        // normally ends after one attack pass.
                        continueAction = !continueAction ? false : attackActionBusy;
                    }
                }

                yield return null;
            }
        }

        // Restores the values this action changed and releases both busy flags, whichever way the
        // loop ended.
        VerticalChangeSpeed = defaultVerticalChangeSpeed;
        navAgent.speed = defaultNavAgentSpeed;
        actionBusy = false;
        attackActionBusy = false;
        currentActionName = "MoveTowardsPlayer Completed";
    }

    /// <summary>
    /// Starts a combat particle burst when the critter is alive, the particle system is idle and
    /// the cooldown has elapsed. The player must also be in projectile range and visible, or
    /// _shouldFindPlayer must report true for twice the aggressive distance. When
    /// OnlyDoCombatParticlesFromAnimation is set, only calls with fromAnim true can fire. Every
    /// call in this file passes false.
    /// </summary>
    void _doParticleAttackIfWarrented(bool fromAnim)
    {
        if (!hasBeenKilled && !health.IsDead())
            if (OnlyDoCombatParticlesFromAnimation == false ||
                OnlyDoCombatParticlesFromAnimation && fromAnim != false)
                if (playerDistance <= ProjectileAttackDistance && canSeePlayer ||
                    _shouldFindPlayer(GetAggressiveDistance * 2))
                    if (combatParticleSystem && !combatParticleSystem.GetParticleSystem().isEmitting &&
                        Time.time - lastTimeParticleAttack > MaxLastTimeParticleAttack)
                    {
                        // The burst runs on its own and is not awaited. The timestamp starts the
                        // cooldown immediately: with MaxLastTimeParticleAttack of 3, a request at
                        // 10 s blocks further bursts until after 13 s.
                        StartCoroutine(DoCombatParticles(player));
                        lastTimeParticleAttack = Time.time;
                    }
    }

    /// <summary>
    /// Hops out to targetPos along a raised curve and back to the starting point, firing particles
    /// at the far end. It sets attackActionBusy but leaves clearing it to the caller.
    /// </summary>
    public virtual IEnumerator DoCurveAttack(Vector3 targetPos, float duration)
    {
        SetTransitionStateAnimationSpeed(EnemyTransitionState.JumpAttack, 1);

        attackActionBusy = true;
        Vector3 startPos = _transform.position;
        // Vector3.Lerp clamps t to 0..1, so a duration of 1 or more places the control point on
        // targetPos. With HopAttackHeight 2 and CurveAttackVariance 0.5, it is then raised by 1.5
        // to 2.5.
        Vector3 cp = Vector3.Lerp(startPos, targetPos, duration);
        cp.y += UnityEngine.Random.Range(HopAttackHeight - CurveAttackVariance, HopAttackHeight + CurveAttackVariance);
        yield return StartCoroutine(DoCurvedTranslate(_transform, targetPos, cp, duration, DoTestPositions));

        _doParticleAttackIfWarrented(false);

        // The return control point uses the same clamped t, so for durations of 1 or more it sits
        // at the start position. The return leg always passes true for the last argument.
        Vector3 cp2 = Vector3.Lerp(_transform.position, startPos, duration);
        yield return StartCoroutine(DoCurvedTranslate(_transform, startPos, cp2, duration, true));
        // Restores the agent's base offset after the hop.
        navAgent.baseOffset = defaultNavAgentOffset;
    }

    /// <summary>
    /// Rises toward targetPos along a curve, then hovers for FlyingAttackDuration. While hovering
    /// it turns to face the player, fires particles and follows on the agent. Hover height
    /// adjustment is switched off for the whole attack and turned back on at the end.
    /// </summary>
    public virtual IEnumerator DoFlyingCurveAttack(Vector3 targetPos, float duration)
    {
        attackActionBusy = true;
        doHoveringVertChange = false;

        navAgent.stoppingDistance = FlyingCurveAttackStoppingDistance;
        navAgent.speed = FlyingAttackNavAgentSpeed;
        SetTransitionStateAnimationSpeed(EnemyTransitionState.PrepareAttack, 1);

        yield return null;
        if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
            NavigationMeshManager.SetDestination(navAgent, player.position);
        Vector3 startPos = _transform.position;
        // The Lerp factor 1.5 clamps to 1, so the control point is targetPos raised by the random
        // hop height. The rise always takes 1.5 s.
        Vector3 cp = Vector3.Lerp(startPos, targetPos, 1.5f);
        cp.y += UnityEngine.Random.Range(HopAttackHeight - CurveAttackVariance, HopAttackHeight + CurveAttackVariance);
        SetTransitionStateAnimationSpeed(EnemyTransitionState.JumpAttack, 1);
        yield return StartCoroutine(DoCurvedTranslate(_transform, targetPos, cp, 1.5f, DoTestPositions));

        float c = 0;
        // Time runs 1.1x fast, so a FlyingAttackDuration of 3 lasts about 2.7 s. Death or a kill
        // ends the hover early.
        while (!(c >= FlyingAttackDuration) && !health.IsDead() && !killing)
        {
            c += Time.deltaTime * 1.1f;
            // The turn factor is capped at 1. At 60 fps it is about 0.025 per frame, scaled by
            // LookRotationSpeedModifier * 0.85.
            float str = Mathf.Min(1.5f * Time.deltaTime, 1f);
            _transform.rotation = Quaternion.Lerp(_transform.rotation,
                Quaternion.LookRotation(player.position - _transform.position),
                str * (LookRotationSpeedModifier * 0.85f));
            _doParticleAttackIfWarrented(false);
            // The agent only chases while the player is farther than the flying stopping distance,
            // so the critter hangs back instead of closing in.
            if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh && playerDistance > FlyingCurveAttackStoppingDistance)
                NavigationMeshManager.SetDestination(navAgent, player.position);
            yield return null;
        }

        // A killed critter is left where it is. Otherwise the body is brought back onto the agent
        // with a high curve (bend of 5).
        if (!hasBeenKilled)
            yield return StartCoroutine(_resetOnNavAgent(5f));
        doHoveringVertChange = true;
    }

    /// <summary>
    /// DoArmatureSpinningAttack reads _allowSpin every frame, so changing it starts or stops the
    /// rotation mid-spin without ending the attack.
    /// </summary>
    public virtual void SetAllowSpin(bool b)
    {
        _allowSpin = b;
    }

    /// <summary>
    /// Returns the body to the agent when the two transforms have drifted apart. The agent is
    /// stopped and the coroutine waits until its speed is 0.1 or less (sqrMagnitude 0.01). Then the
    /// body follows a curve to the agent's position, raised by startLocalPosition.y. When the body
    /// is kinematic and already close, nothing happens.
    /// </summary>
    public virtual IEnumerator _resetOnNavAgent(float curveBend)
    {
        if (_rigidbody.isKinematic && !IsCloseEnough(_transform.position, navAgent.transform.position))
        {
            NavigationMeshManager.StopReset(navAgent);
            navAgent.baseOffset = defaultNavAgentOffset;
            while (navAgent.velocity.sqrMagnitude > 0.01f)
            {
                yield return null;
            }


            Vector3 returnPos = navAgent.transform.position;
            returnPos.y += startLocalPosition.y;
            // The control point sits halfway along the spherical interpolation and is raised by
            // curveBend. _DoEvade passes 0 for a flatter return, and the flying attack passes 5.
            Vector3 cp2 = Vector3.Slerp(_transform.position, returnPos, 0.5f);
            cp2.y += curveBend;
            SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
            yield return StartCoroutine(DoCurvedTranslate(_transform, returnPos, cp2,
                JumpLandingSpeed * 0.85f, DoTestPositions));
            _playFootstep();
        }
    }

    /// <summary>
    /// Spins the armature around its local Z axis while the agent closes to the spinning stopping
    /// distance. The spin ends when the duration runs out, an interrupt starts, the critter dies or
    /// is being killed, or physics takes over the body. Afterwards the agent is re-enabled and its
    /// offset, speed and acceleration defaults are restored. attackActionBusy is left for the
    /// caller to clear.
    /// </summary>
    public virtual IEnumerator DoArmatureSpinningAttack()
    {
        attackActionBusy = true;
        if (Turret && !health.IsDead())
            Turret.AllowFiring = AllowFiringDuringSpinningAttack;

        SetTransitionStateAnimationSpeed(EnemyTransitionState.JumpAttack, 1f);

        navAgent.stoppingDistance = SpinningAttackStoppingDistance;
        navAgent.speed = SpinningAttackNavAgentSpeed;
        navAgent.acceleration = SpinningAttackNavAgentAcceleration;
        // The spin direction is a coin flip for each attack.
        bool leftSpin = true;
        if (UnityEngine.Random.value > 0.5f) leftSpin = false;

        float c = 0;
        while (!(c >= SpinningAttackDuration) && !interruptBusy && !health.IsDead() && !killing && _rigidbody.isKinematic)
        {
            // Beyond the stopping distance the agent keeps chasing. Inside it, the agent is
            // stopped so the critter spins in place.
            if (playerDistance > SpinningAttackStoppingDistance)
            {
                if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                    NavigationMeshManager.SetDestination(navAgent, player.position);
            }
            else
            {
                if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                    NavigationMeshManager.StopReset(navAgent);
            }

            // With SpinningAttackDuration of 5, the 1.1x rate ends the spin after about 4.5 s.
            c += Time.deltaTime * 1.1f;

            if (_allowSpin)
            {
                // _flipSpin is consumed once: it reverses the direction a single time and is
                // cleared.
                if (_flipSpin)
                {
                    leftSpin = !leftSpin;
                    _flipSpin = false;
                }

                // Rotation is 10 * SpinningAttackSpeed degrees per second. A SpinningAttackSpeed
                // of 36 gives one full turn per second.
                if (leftSpin)
                    _armature.Rotate(0, 0, 10f * SpinningAttackSpeed * Time.deltaTime);
                else
                    _armature.Rotate(0, 0, -(10f * SpinningAttackSpeed * Time.deltaTime));
            }

            _doParticleAttackIfWarrented(false);
            yield return null;
        }

        navAgent.enabled = true;
        navAgent.baseOffset = defaultNavAgentOffset;
        navAgent.speed = defaultNavAgentSpeed;
        navAgent.acceleration = defaultNavAgentAcceleration;
    }

    /// <summary>
    /// After a random 0.25 to 0.5 s delay, emits up to CombatParticleSystemEmitRate batches of
    /// CombatParticleEmitRate particles, 0.1 to 0.2 s apart. Each batch also starts a mouth sound.
    /// </summary>
    public virtual IEnumerator DoCombatParticles(Transform target)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.25f, 0.5f));
        if (combatParticleSystem && !health.IsDead())
        {
            ParticleSystem ps = combatParticleSystem.GetParticleSystem();
            // The system is re-checked after the delay, so a burst already emitting is not
            // doubled.
            if (!ps.isEmitting)
            {
                ps.enableEmission = true;
                // Batches are skipped, not ended, while the player is out of range or hidden.
                // Skipped iterations do not wait, so the loop finishes quickly once the player is
                // out of reach.
                for (int i = 0; i < CombatParticleSystemEmitRate; i++)
                    if (playerDistance <= ProjectileAttackDistance && canSeePlayer
                        && !health.IsDead())
                    {
                        ps.Emit((int) CombatParticleEmitRate);
                        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
                        StartCoroutine(ForcePlayMouthSound());
                    }
            }
        }
    }

    /// <summary>
    /// Waits one second, records the home position, then fills _idlePatrolPositions. Sky droids
    /// with reposition targets use those targets. Other critters use ring points around home that
    /// the agent can reach by a complete path. loadedHomePatrolPoints is set only when the whole
    /// scan is done.
    /// </summary>
    public virtual IEnumerator _loadIdlePatrolPositions()
    {
        yield return new WaitForSeconds(1f);
        firstHomePosition = _transform.position;
        // Lowers the recorded home point by the agent height plus its base offset, so the rings
        // are built at ground level rather than at body height.
        firstHomePosition.y -= navAgent.height + defaultNavAgentOffset;
        if (IsSkyDroid && RepositionTargets != null && RepositionTargets.Length > 0)
        {
            foreach (Transform t in RepositionTargets) _idlePatrolPositions.Add(t.position);
        }
        else
        {
            Vector3[] targetPositions = null;
            // An agent that is off the mesh is disabled for one second and then re-enabled. If it
            // is still off the mesh, the path checks below skip every candidate and no points are
            // added.
            if (!navAgent.isOnNavMesh)
            {
                navAgent.enabled = false;
                yield return new WaitForSeconds(1f);
                navAgent.enabled = true;
            }

            // Three rings at decreasing radii: MoveToAttackDistance / 2, / 3 and / 4. A distance
            // of 12 gives radii 6, 4 and 3, each truncated to an int.
            for (int x = 2; x < 5; x++)
            {
                targetPositions = EncircleTargetForNavGetAll(firstHomePosition,
                    (int) (MoveToAttackDistance / x));
                if (targetPositions.Length > 0)
                    targetPositions = RandomizeBuiltinArray(targetPositions);
                for (int i = 0; i < targetPositions.Length; i++)
                {
                    if (targetPositions[i] != Vector3.zero)
                    {
                        NavMeshPath path = new NavMeshPath();
                        if (((Behaviour)navAgent).enabled && navAgent.isOnNavMesh)
                        {
                            navAgent.CalculatePath(targetPositions[i], path);
                            if (path.status == NavMeshPathStatus.PathComplete)
                                _idlePatrolPositions.Add(targetPositions[i]);
                        }
                    }

                    // One frame is yielded per candidate, which spreads the path calculations over
                    // many frames.
                    yield return null;
                }

                yield return null;
            }
        }

        loadedHomePatrolPoints = true;
    }


    /// <summary>
    /// Dodges 4 units to the right or left (50/50) and half a unit up, along a curve raised 1 unit
    /// in half a second. The body is then returned to the agent and a reposition is requested.
    /// </summary>
    public virtual IEnumerator _DoEvade()
    {
        interruptBusy = true;
        doHoveringVertChange = false;
        Vector3 startPos = _transform.position;

        Vector3 targetPos = _transform.position + _transform.up * 0.5f + _transform.right * 4f;
        if (UnityEngine.Random.value > 0.5f)
            targetPos = _transform.position + _transform.up * 0.5f + -(_transform.right * 4f);
        Vector3 cp = Vector3.Lerp(startPos, targetPos, 0.5f);
        cp.y += 1f;
        yield return StartCoroutine(DoCurvedTranslate(_transform, targetPos, cp, 0.5f, false));

        yield return StartCoroutine(_resetOnNavAgent(0f));

        doHoveringVertChange = true;
        interruptState = InterruptState.ShouldReposition;
        interruptBusy = false;
    }

    /// <summary>
    /// Interrupt that lands the critter and moves it, faster than normal, to a point on a ring
    /// around the player that it can reach. Success returns it to NoInterrupt. A missing target or
    /// a ground critter taking longer than 5 s sets ShouldRetreat. If the opening check fails
    /// (agent off the mesh, a kill running or physics active), only the agent defaults are restored
    /// and interruptState is left unchanged.
    /// </summary>
    public virtual IEnumerator _DoReposition()
    {
        // Counts frames in which the agent made no progress. Five or more sends the critter
        // straight at the player afterwards.
        int stopped = 0;
        interruptBusy = true;
        currentInterruptName = "_DoReposition Interrupt start";
        if (((Behaviour)navAgent).enabled && navAgent.isOnNavMesh && !killing && _rigidbody.isKinematic)
        {
            NavigationMeshManager.StopReset(navAgent);
            yield return StartCoroutine(LandOnNavMesh());
            bool couldRepo = true;

            // Doubles acceleration, raises speed by 50% and uses a stopping distance of 0, so the
            // agent goes right up to the chosen point.
            navAgent.acceleration = defaultNavAgentAcceleration*2;
            navAgent.speed = defaultNavAgentSpeed * 1.5f;
            navAgent.stoppingDistance = 0;
            Vector3[] targetPositions = null;
            Vector3 targetPos = new Vector3();
            Vector3 tv = player.position;
            // The ring centre's height comes from the terrain under the player. Sky droids use a
            // fixed height of 200.
            if (_terrain)
                tv.y = IsSkyDroid ? 200 : _terrain.SampleHeight(player.position);
            // The radius is truncated to an int. For example, GetAggressiveDistance 7.5 times
            // RepositionDistanceMod 1.5 is 11.25, which gives 11.
            targetPositions = EncircleTargetForNavGetAll(tv, (int) (GetAggressiveDistance * RepositionDistanceMod));

            if (targetPositions.Length > 0)
                targetPositions = RandomizeBuiltinArray(targetPositions);
            if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                for (int i = 1; i < targetPositions.Length; i++)
                {
                    if (targetPositions[i] != Vector3.zero)
                    {
                        NavMeshPath path = new NavMeshPath();
                        if (!IsSkyDroid && _terrain)
                            targetPositions[i].y = _terrain.SampleHeight(targetPositions[i]);
                        navAgent.CalculatePath(targetPositions[i], path);
                        // Takes the first shuffled candidate with a complete path and stops
                        // scanning. Each rejected candidate costs one frame.
                        if (path.status == NavMeshPathStatus.PathComplete)
                        {
                            targetPos = targetPositions[i];
                            break;
                        }
                    }

                    yield return null;
                }

            // If no ring point was usable, the first entry of _currentValidNavDests is used as a
            // fallback.
            if (targetPos == Vector3.zero && _currentValidNavDests.Count> 0)
                targetPos = _currentValidNavDests[0];

            if (!RuntimeServices.EqualityOperator(targetPos, null) && targetPos != navAgent.transform.position &&
                targetPos != Vector3.zero && _rigidbody.isKinematic)
            {
                if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                {
                    NavigationMeshManager.StopReset(navAgent);
                    SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                    yield return new WaitForSeconds(0.2f);
                    // The Walk animation gets 0.2 s to start before the destination is set
                    // directly on the agent.
                    navAgent.SetDestination(targetPos);
                    stopped = 0;
                    float startedReposition = Time.time;
                    int loopCount = 0;
                    while (!hasBeenKilled && !health.IsDead() &&
                           ((Behaviour)navAgent).enabled &&  navAgent.isOnNavMesh && !killing)
                    {
                        // Ground critters that are still travelling after 5 s abandon the move,
                        // which leads to a retreat. Sky droids keep going.
                        if (Time.time - startedReposition > 5f)
                        {
                            if (IsSkyDroid == false)
                            {
                                couldRepo = false;
                                break;
                            }
                        }
                        loopCount++;
                        // A frame counts as stalled when the critter is not moving, or when a
                        // ground critter is airborne. Squirm plays only while on the ground.
                        if ((curSpeed <= 0 && navAgent.velocity.sqrMagnitude <= 0.5f) || (isOffGround && !IsSkyDroid))
                        {
                            if (!isOffGround)
                                SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                            stopped++;
                        }
                        else
                        {
                            SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                        }
                        if (HasReachedDestinationSimple())
                        {
                            break;
                        }
                        yield return null;
                    }
                }
            }
            else
                couldRepo = false;

            navAgent.speed = defaultNavAgentSpeed;
            // A failed or timed-out move sets ShouldRetreat instead of NoInterrupt.
            if (couldRepo && _rigidbody.isKinematic)
            {
                // A move that stalled five or more frames ends by heading straight for the player,
                // with a stopping distance of 2, if a complete path exists.
                if (stopped >= 5 || RuntimeServices.EqualityOperator(targetPos, null) || targetPos == Vector3.zero)
                {
                    navAgent.stoppingDistance = 2f;
                    NavMeshPath path = new NavMeshPath();
                    if (((Behaviour) navAgent).enabled && navAgent.isOnNavMesh)
                    {
                        navAgent.CalculatePath(player.position, path);
                        if (path.status == NavMeshPathStatus.PathComplete)
                        {
                            NavigationMeshManager.StopReset(navAgent);
                            NavigationMeshManager.SetDestination(navAgent, player.position);
                            yield return new WaitForSeconds(0.2f);
                            SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                        }
                    }
                }

                interruptState = InterruptState.NoInterrupt;
            }
            else
                interruptState = InterruptState.ShouldRetreat;
        }

        // These defaults are restored on every exit path, including when the opening check failed
        // and nothing moved.
        navAgent.acceleration = defaultNavAgentAcceleration;
        navAgent.stoppingDistance = defaultNavAgentStoppingDist;
        navAgent.speed = defaultNavAgentSpeed;
        interruptBusy = false;
        currentInterruptName = "_DoReposition Interrupt done";
    }
}
