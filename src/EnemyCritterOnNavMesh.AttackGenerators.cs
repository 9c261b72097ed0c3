/*
 * Runs an enemy's multi-frame stalk and attack behaviours as hand-written coroutine enumerators
 * that Unity can step. Each enumerator builds its private Run iterator on the first MoveNext, then
 * forwards every value Run yields until Run ends. The enumerators share all their real state
 * through the owning EnemyCritterOnNavMesh: busy flags, continueAction, interruptState, the
 * NavMeshAgent's speed and stopping distance, and the per-enemy attack counters. The stalk and
 * move-towards loops repeat until a branch clears continueAction or changes interruptState, then
 * restore agent defaults and clear their busy flags. The move-towards loop starts the curve, spin
 * and landing coroutines and waits for each one to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public partial class EnemyCritterOnNavMesh : MonoBehaviour
{
    internal sealed partial class StalkPlayerCoroutine
    {
        /// <summary>
        /// Runs the slow stalking approach. It repeatedly walks to a random point near the player
        /// until attackDistanceState stops being ShouldStalk.
        /// </summary>
        [Serializable]
        internal sealed class StalkPlayerEnumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal Vector3 startPosition;
            internal bool stalkStarted;
            internal bool reachedStalkPoint;
            internal int stalkCount;
            internal float aggressiveDistance;
            internal int attempt;
            internal AttackDistanceState distanceState;
            internal EnemyCritterOnNavMesh self;
            /// <summary>
            /// Created lazily from Run on the first MoveNext. It holds all progress, so each later
            /// MoveNext resumes Run exactly where its last yield left off.
            /// </summary>
            private IEnumerator<WaitForSeconds> steps;

            public StalkPlayerEnumerator(EnemyCritterOnNavMesh self_)
            {
                this.self = self_;
            }

            /// <summary>
            /// Passes each WaitForSeconds from Run to the base class's Yield. Once Run is
            /// exhausted, it calls YieldDefault and returns false, which tells Unity's coroutine
            /// runner that the stalk has finished.
            /// </summary>
            public override bool MoveNext()
            {
                if (this.steps == null)
                {
                    this.steps = this.Run();
                }
                if (this.steps.MoveNext())
                {
                    return this.Yield(2, this.steps.Current);
                }
                this.YieldDefault(1);
                return false;
            }

            private IEnumerator<WaitForSeconds> Run()
            {
                // The name is set on entry and replaced with the Completed label at the end. The
                // Completed label is written even when the gate below fails and no stalking
                // happens.
                this.self.currentActionName = "StalkPlayer";
                // When this gate fails, Run goes straight to the default-restoring lines after the
                // block, and no yield happens at all.
                if (this.self._shouldContinueAction())
                {
                    // actionBusy stays true for the whole stalk and is cleared only after the
                    // loop. If the coroutine is stopped from outside before then, it is never
                    // cleared.
                    this.self.actionBusy = true;
                    this.startPosition = this.self._transform.position;
                    NavigationMeshManager.StopReset(this.self.navAgent);
                    this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
                    // A zero stopping distance makes the agent walk right onto each random stalk
                    // point. The default is restored after the loop.
                    this.self.navAgent.stoppingDistance = 0f;
                    // Stalking speed is randomised below the default and then scaled down. For
                    // example, with defaultNavAgentSpeed 4, Random.Range(2, 5) * 0.75 gives a
                    // speed between 1.5 and 3.75.
                    this.self.navAgent.speed = Random.Range(this.self.defaultNavAgentSpeed - 2f, this.self.defaultNavAgentSpeed + 1f) * 0.75f;
                    this.stalkStarted = false;
                    this.reachedStalkPoint = false;
                    // A sky droid's turret is blocked from firing while it stalks. It is allowed
                    // again only when the loop exits normally.
                    if (this.self.IsSkyDroid && this.self.Turret != null)
                    {
                        this.self.Turret.AllowFiring = false;
                    }
                    this.stalkCount = 0;
                    // Each pass ends with a 0.2 s wait. A pass that reaches a stalk point also
                    // waits 1 s first, so the condition is rechecked every 0.2 to 1.2 s.
                    while (this.self._shouldContinueAction())
                    {
                        this.self.PlayStalkingSound();
                        // aggressiveDistance is read fresh each pass. It is overridden to 10 when
                        // DoCombatPDK is empty or when gameDataManager already holds data under
                        // that key.
                        this.aggressiveDistance = this.self.GetAggressiveDistance;
                        if (string.IsNullOrEmpty(this.self.DoCombatPDK) || this.self.gameDataManager.HasData(this.self.DoCombatPDK))
                        {
                            this.aggressiveDistance = 10f;
                        }
                        // The Idle animation is used only when curSpeed is exactly 0 and the enemy
                        // is on the ground. Any movement, or being off the ground, selects Walk.
                        if (this.self.curSpeed == 0 && !this.self.isOffGround)
                        {
                            this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
                        }
                        else
                        {
                            this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                        }
                        // Only ShouldStalk keeps the stalk going. Every other distance state goes
                        // to the else branch, which clears continueAction.
                        if (this.self.attackDistanceState == AttackDistanceState.ShouldStalk)
                        {
                            // Arriving at a stalk point stops the agent, idles it for one second,
                            // and then picks the next point near the player. While still
                            // travelling, the pass only updates animation and waits.
                            if (this.self.HasReachedDestinationSimple())
                            {
                                // A new threshold between 30 and 60 s is drawn on every check. The
                                // mouth sound therefore plays at an irregular interval, and it
                                // also plays whenever lastMouthSound still equals -0.1.
                                if (Time.time - this.self.lastMouthSound > Random.Range(30f, 60f) || this.self.lastMouthSound == -0.1f)
                                {
                                    this.self.PlayMouthSound();
                                }
                                NavigationMeshManager.StopReset(this.self.navAgent);
                                this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
                                yield return new WaitForSeconds(1f);
                                this.reachedStalkPoint = true;
                                // At most two tries, attempt 1 and 2, are made, and the search
                                // radius is divided by the attempt number. For example, with
                                // MoveToAttackDistance 20, the first radius is 30 to 35 and the
                                // second is 15 to 17.5. If both tries fail, the agent stays
                                // stopped and the next pass tries again.
                                for (this.attempt = 1; this.attempt < 3; this.attempt++)
                                {
                                    if (this.self._moveTowardsClosebyRandom(this.self.player, Random.Range((this.self.MoveToAttackDistance + 10f) / this.attempt, (this.self.MoveToAttackDistance + 15f) / this.attempt)))
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                this.reachedStalkPoint = false;
                            }
                        }
                        else
                        {
                            this.reachedStalkPoint = false;
                            // The state is copied once, and every branch ends the stalk the same
                            // way, by clearing continueAction. The loop condition is then
                            // rechecked after the 0.2 s wait below.
                            this.distanceState = this.self.attackDistanceState;
                            if (this.distanceState == AttackDistanceState.ShouldMoveToAttack)
                            {
                                this.self.continueAction = false;
                            }
                            else if (this.distanceState == AttackDistanceState.ShouldAttack)
                            {
                                this.self.continueAction = false;
                            }
                            else
                            {
                                this.self.continueAction = false;
                            }
                        }
                        yield return new WaitForSeconds(0.2f);
                    }
                    if (this.self.IsSkyDroid && this.self.Turret != null)
                    {
                        this.self.Turret.AllowFiring = true;
                    }
                }
                // These restores run on every normal exit, including when the initial gate failed.
                // They put back the speed and stopping distance changed at the start.
                this.self.navAgent.speed = this.self.defaultNavAgentSpeed;
                this.self.navAgent.stoppingDistance = this.self.defaultNavAgentStoppingDist;
                this.self.actionBusy = false;
                this.self.currentActionName = "StalkPlayer Completed";
            }
        }
    }

    /// <summary>
    /// Stores only the enemy. Each GetEnumerator call returns a new enumerator with its own Run
    /// iterator, so every enumeration starts the approach-and-attack sequence from the top.
    /// </summary>
    [Serializable]
    internal sealed class MoveTowardsPlayerGenerator : Boo.Lang.GenericGenerator<YieldInstruction>
    {
        internal EnemyCritterOnNavMesh self;

        public MoveTowardsPlayerGenerator(EnemyCritterOnNavMesh self_)
        {
            this.self = self_;
        }

        public override IEnumerator<YieldInstruction> GetEnumerator()
        {
            return new MoveTowardsPlayerEnumerator(this.self);
        }

        [Serializable]
        internal sealed class MoveTowardsPlayerEnumerator : Boo.Lang.GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
        {
            internal Vector3 forwardDestination;
            internal Vector3 positionSum;
            internal AttackDistanceState distanceState;
            internal NavMeshPath pathToPlayer;
            internal Vector3 jumpTarget;
            internal Vector3 flyingTarget;
            internal Vector3 averagePlayerDirection;
            internal EnemyCritterOnNavMesh self;
            /// <summary>
            /// Built from Run on the first MoveNext and then stepped by each later call. This
            /// follows the same lazy pattern as the stalk enumerator.
            /// </summary>
            private IEnumerator<YieldInstruction> steps;

            public MoveTowardsPlayerEnumerator(EnemyCritterOnNavMesh self_)
            {
                this.self = self_;
            }

            public override bool MoveNext()
            {
                if (this.steps == null)
                {
                    this.steps = this.Run();
                }
                if (this.steps.MoveNext())
                {
                    return this.Yield(2, this.steps.Current);
                }
                this.YieldDefault(1);
                return false;
            }

            /// <summary>
            /// Guards the NavMeshAgent calls that Unity only accepts while the agent is enabled and
            /// placed on a NavMesh, such as SetDestination, ResetPath and CalculatePath.
            /// </summary>
            private bool AgentReady()
            {
                return this.self.navAgent.enabled && this.self.navAgent.isOnNavMesh;
            }

            private IEnumerator<YieldInstruction> Run()
            {
                this.self.currentActionName = "MoveTowardsPlayer";
                // The action runs only with no pending interrupt, no kill in progress, and a
                // kinematic rigidbody. Otherwise Run skips to the cleanup at the end without
                // yielding.
                if (this.self.interruptState == InterruptState.NoInterrupt && !this.self.killing && this.self._rigidbody.isKinematic)
                {
                    this.self.actionBusy = true;
                    // Chase speed is randomised above the default. For example, with
                    // defaultNavAgentSpeed 4, Random.Range(3, 6) * 1.5 gives a speed between 4.5
                    // and 9.
                    this.self.navAgent.speed = Random.Range(this.self.defaultNavAgentSpeed - 1f, this.self.defaultNavAgentSpeed + 2f) * 1.5f;
                    if (this.AgentReady())
                    {
                        NavigationMeshManager.StopReset(this.self.navAgent);
                    }
                    // standingFightCount counts passes in which the enemy is judged stuck or
                    // standing. It restarts at 0 for every run.
                    this.self.standingFightCount = 0;
                    // Each `continue` below comes right after continueAction is cleared or
                    // interruptState is changed. The `continue` re-evaluates this condition, which
                    // then fails, so the loop ends.
                    while (this.self.continueAction && !this.self.health.IsDead() && !this.self.killing && this.self._rigidbody.isKinematic && this.self.interruptState == InterruptState.NoInterrupt)
                    {
                        if (this.self.IsWinged)
                        {
                            // Winged enemies change height twice as fast while chasing. The
                            // default is put back in the cleanup after the loop.
                            this.self.VerticalChangeSpeed = this.self.defaultVerticalChangeSpeed * 2f;
                        }
                        // While an attack or an interrupt is in progress, a pass does nothing but
                        // wait one frame at the bottom of the loop.
                        if (!this.self.attackActionBusy && !this.self.interruptBusy && this.self.interruptState == InterruptState.NoInterrupt)
                        {
                            this.self._doParticleAttackIfWarrented(false);
                            this.self._makeChargeCallIfNeeded();
                            this.self.navAgent.stoppingDistance = this.self.defaultNavAgentStoppingDist;
                            // ShouldMoveToAttack closes the distance and watches for getting
                            // stuck. Every other distance state goes to the attack branch further
                            // down.
                            if (this.self.attackDistanceState == AttackDistanceState.ShouldMoveToAttack)
                            {
                                if (this.self.IsDroid)
                                {
                                    if (this.self.IsSkyDroid)
                                    {
                                        // When reposition targets exist, a sky droid abandons the
                                        // chase with 80% probability per pass, since Random.value
                                        // must exceed 0.2. It does this by flagging a reposition
                                        // and leaving the loop.
                                        if (this.self.RepositionTargets != null && this.self.RepositionTargets.Length > 0 && Random.value > 0.2f)
                                        {
                                            this.self.interruptState = InterruptState.ShouldRepositionWithTarget;
                                            this.self.continueAction = false;
                                            continue;
                                        }
                                        if (this.self.Turret != null && !this.self.health.IsDead())
                                        {
                                            this.self.Turret.AllowFiring = true;
                                        }
                                        if (this.self.navAgent.velocity.sqrMagnitude > 0 || this.self.movingOnX)
                                        {
                                            this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                                        }
                                    }
                                    // Far from the player, meaning at or beyond the aggressive
                                    // distance, the agent stops at that distance. Closer in, it
                                    // closes to the spinning-attack stopping distance instead.
                                    if (this.self.playerDistance >= this.self.GetAggressiveDistance)
                                    {
                                        this.self.navAgent.stoppingDistance = this.self.GetAggressiveDistance;
                                        if (!this.self.navAgent.hasPath)
                                        {
                                            // The cast truncates the stopping distance, so 2.7
                                            // becomes 2. A returned Vector3.zero is treated as "no
                                            // destination found", and the agent heads for the
                                            // player's position instead.
                                            this.forwardDestination = this.self.TargetForwardDestination(this.self._transform, this.self.player, (int)this.self.SpinningAttackStoppingDistance);
                                            if (this.forwardDestination != Vector3.zero)
                                            {
                                                if (this.AgentReady())
                                                {
                                                    NavigationMeshManager.SetDestination(this.self.navAgent, this.forwardDestination);
                                                }
                                            }
                                            else if (this.AgentReady())
                                            {
                                                NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                                            }
                                        }
                                        else
                                        {
                                            // While a path exists, the destination is re-aimed at
                                            // the player's current position on every pass, so the
                                            // route follows a moving player.
                                            this.self.PlayMouthSound();
                                            if (this.AgentReady())
                                            {
                                                NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.self.navAgent.stoppingDistance = this.self.SpinningAttackStoppingDistance;
                                        this.self.PlayMouthSound();
                                        if (this.AgentReady())
                                        {
                                            NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                                        }
                                    }
                                }
                                else
                                {
                                    // For a non-droid, the Fight animation plus a 0.2 s pause
                                    // happens only while standingFightCount is 0. The destination
                                    // is refreshed only when the player is beyond the stopping
                                    // distance, one frame after deciding to do so.
                                    if (this.self.standingFightCount == 0)
                                    {
                                        this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                                        yield return new WaitForSeconds(0.2f);
                                    }
                                    if (this.AgentReady() && this.self.playerDistance > this.self.navAgent.stoppingDistance)
                                    {
                                        yield return null;
                                        NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                                    }
                                    yield return new WaitForSeconds(0.2f);
                                }

                                this.self._doParticleAttackIfWarrented(false);
                                // On a partial path with the enemy barely moving, each pass counts
                                // as a standing fight and records its position. The retreat
                                // threshold is drawn anew each pass. For example, with
                                // StandingFightCountMax 10, retreat happens once the count exceeds
                                // a random value between 5 and 12.5.
                                if (this.self.navAgent.pathStatus == NavMeshPathStatus.PathPartial && (this.self.curSpeed == 0 || this.self.navAgent.velocity.sqrMagnitude < 1.1f) && (!this.self.isOffGround || this.self.IsSkyDroid))
                                {
                                    this.self.standingFightCount++;
                                    this.self._averagedPosition.Add(this.self._transform.position);
                                    this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.StandingFight, 1f);
                                    if (this.self.standingFightCount > Random.Range(this.self.StandingFightCountMax * 0.5f, this.self.StandingFightCountMax * 1.25f))
                                    {
                                        this.self.standingFightCount = 0;
                                        this.self.interruptState = InterruptState.ShouldRetreat;
                                    }
                                }
                                else if (this.self.navAgent.pathStatus == NavMeshPathStatus.PathComplete && (this.self.curSpeed == 0 || this.self.navAgent.velocity.sqrMagnitude < 1.1f) && (!this.self.isOffGround || this.self.IsSkyDroid))
                                {
                                    // On a complete path while stalled, a missing or stale path
                                    // gets the destination re-issued, and a reposition follows
                                    // after more than half of StandingFightCountMax passes. With a
                                    // valid path, the reposition waits for the full max. For
                                    // example, with a max of 10, the thresholds are above 5 and
                                    // above 10.
                                    if (!this.self.navAgent.hasPath || this.self.navAgent.isPathStale)
                                    {
                                        this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.StandingFight, 1f);
                                        yield return null;
                                        this.self.PlayMouthSound();
                                        if (this.AgentReady())
                                        {
                                            NavigationMeshManager.StopReset(this.self.navAgent);
                                            NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                                            yield return new WaitForSeconds(0.2f);
                                        }
                                        this.self.standingFightCount++;
                                        if (this.self.standingFightCount > this.self.StandingFightCountMax * 0.5f)
                                        {
                                            this.self.interruptState = InterruptState.ShouldReposition;
                                            this.self.standingFightCount = 0;
                                            this.self.continueAction = false;
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        this.self.standingFightCount++;
                                        this.self._averagedPosition.Add(this.self._transform.position);
                                        this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.StandingFight, 1f);
                                        this.self._doParticleAttackIfWarrented(false);
                                        if (this.self.standingFightCount > this.self.StandingFightCountMax)
                                        {
                                            this.self.interruptState = InterruptState.ShouldReposition;
                                            this.self.standingFightCount = 0;
                                            this.self.continueAction = false;
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any movement, or being a sky droid, clears the
                                    // standing-fight count. Sky droids only switch between the
                                    // Fight and StandingFight animations depending on velocity.
                                    this.self.standingFightCount = 0;
                                    if (this.self.navAgent.velocity.sqrMagnitude > 0.1f || this.self.IsSkyDroid)
                                    {
                                        if (this.self.IsSkyDroid)
                                        {
                                            if (this.self.navAgent.velocity.sqrMagnitude > 0.1f)
                                            {
                                                this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                                            }
                                            else
                                            {
                                                this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.StandingFight, 1f);
                                            }
                                        }
                                        else
                                        {
                                            // For ground enemies, the mean of the stored positions
                                            // is compared with the current position plus world
                                            // forward. When it is within RepositionVelThresh and
                                            // more than 50 samples exist, the enemy repositions.
                                            // When it is outside the threshold, the samples are
                                            // cleared.
                                            if (this.self._averagedPosition.Count > 0)
                                            {
                                                this.positionSum = Vector3.zero;
                                                foreach (Vector3 position in this.self._averagedPosition)
                                                {
                                                    this.positionSum += position;
                                                }
                                                if (Vector3.Distance(this.positionSum / this.self._averagedPosition.Count, this.self._transform.position + Vector3.forward) <= this.self.RepositionVelThresh)
                                                {
                                                    if (this.self._averagedPosition.Count > 50)
                                                    {
                                                        this.self.interruptState = InterruptState.ShouldReposition;
                                                        this.self._averagedPosition.Clear();
                                                        this.self.continueAction = false;
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    this.self._averagedPosition.Clear();
                                                    this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                                                }
                                            }
                                            // One sample is appended per moving pass. A reposition
                                            // at the check above therefore needs at least 51
                                            // passes whose mean stays near the current position.
                                            this.self._averagedPosition.Add(this.self._transform.position);
                                        }
                                    }
                                    else
                                    {
                                        // A non-sky-droid enemy that is neither moving nor stalled
                                        // on a complete or partial path plays the Squirm
                                        // animation.
                                        this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                                    }
                                    if (this.self.IsSkyDroid && this.self.standingFightCount > this.self.StandingFightCountMax)
                                    {
                                        this.self.interruptState = InterruptState.ShouldReposition;
                                        this.self.standingFightCount = 0;
                                    }
                                }
                            }
                            else
                            {
                                // The state is copied once per pass. ShouldAttack runs the attack
                                // logic, ShouldMoveToAttack does nothing here, and any other state
                                // ends the action.
                                this.distanceState = this.self.attackDistanceState;
                                if (this.distanceState == AttackDistanceState.ShouldMoveToAttack)
                                {
                                }
                                else if (this.distanceState == AttackDistanceState.ShouldAttack)
                                {
                                    // Droids switch the agent to the spinning-attack stopping
                                    // distance, acceleration and speed. They set a destination
                                    // only when no path exists yet, then wait one frame.
                                    if (this.self.IsDroid)
                                    {
                                        this.self.PlayMouthSound();
                                        this.self.navAgent.stoppingDistance = this.self.SpinningAttackStoppingDistance;
                                        this.self.navAgent.acceleration = this.self.SpinningAttackNavAgentAcceleration;
                                        this.self.navAgent.speed = this.self.SpinningAttackNavAgentSpeed;
                                        if (this.AgentReady() && !this.self.navAgent.hasPath)
                                        {
                                            NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                                            yield return null;
                                        }
                                        if (this.self.IsSkyDroid && this.self.Turret != null && !this.self.health.IsDead())
                                        {
                                            this.self.Turret.AllowFiring = true;
                                        }
                                    }
                                    else
                                    {
                                        this.self._doParticleAttackIfWarrented(false);
                                        this.self.navAgent.stoppingDistance = this.self.defaultNavAgentStoppingDist;
                                        // A fresh path to the player is calculated only near the
                                        // end of the current path or when the path is partial. For
                                        // example, with a default stopping distance of 1.5, that
                                        // means remaining distance under 3.5. An incomplete result
                                        // makes the enemy reposition and leave the loop.
                                        if (this.AgentReady() && (this.self.navAgent.remainingDistance < this.self.defaultNavAgentStoppingDist + 2f || this.self.navAgent.pathStatus == NavMeshPathStatus.PathPartial))
                                        {
                                            this.pathToPlayer = new NavMeshPath();
                                            this.self.navAgent.CalculatePath(this.self.player.position, this.pathToPlayer);
                                            if (this.pathToPlayer.status == NavMeshPathStatus.PathComplete)
                                            {
                                                NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                                                yield return new WaitForSeconds(0.2f);
                                            }
                                            else
                                            {
                                                this.self.interruptState = InterruptState.ShouldReposition;
                                                this.self.continueAction = false;
                                                continue;
                                            }
                                        }
                                        // This stalled test is stricter than the approach one:
                                        // squared speed below 0.25, which is 0.5 units per second.
                                        // Past StandingFightCountMax, ground enemies reposition,
                                        // while a sky droid just resets its counter and keeps
                                        // attacking.
                                        if ((this.self.curSpeed == 0 || this.self.navAgent.velocity.sqrMagnitude < 0.25f) && (!this.self.isOffGround || this.self.IsSkyDroid))
                                        {
                                            this.self.standingFightCount++;
                                            this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.StandingFight, 1f);
                                            if (this.self.standingFightCount > this.self.StandingFightCountMax)
                                            {
                                                if (!this.self.IsSkyDroid)
                                                {
                                                    this.self.interruptState = InterruptState.ShouldReposition;
                                                    this.self.continueAction = false;
                                                    continue;
                                                }
                                                this.self.standingFightCount = 0;
                                            }
                                        }
                                        else
                                        {
                                            this.self.standingFightCount = 0;
                                            this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                                        }
                                    }

                                    // A high-ground move needs the feature enabled, a known high
                                    // ground, and more than MaxLastTimeHighGroundAttack seconds
                                    // since the last one. Setting ShouldMoveToHighGround alone
                                    // ends the loop, because the loop requires NoInterrupt.
                                    if (this.self.AllowHighGroundAttacks && this.self.closestHighGround != null && Time.time - this.self.lastTimeHighGroundAttack > this.self.MaxLastTimeHighGroundAttack && Random.value > 0)
                                    {
                                        this.self.lastTimeHighGroundAttack = Time.time;
                                        this.self.interruptState = InterruptState.ShouldMoveToHighGround;
                                    }
                                    else
                                    {
                                        // Only the first enabled attack type whose conditions hold
                                        // runs in a pass, checked in the order jump, then flying,
                                        // then spinning. Each of them requires canSeePlayer.
                                        if (this.self.DoJumpingAttack && this.self.canSeePlayer)
                                        {
                                            // A jump aims 1.5 units in front of the player camera,
                                            // or one unit in front of the player when TargetCamera
                                            // is off. Run then waits for the curve attack and the
                                            // landing before clearing attackActionBusy. At the
                                            // consecutive limit, the enemy lands, takes no jump,
                                            // and resets the counter.
                                            if (this.self.jumpAttackCount < this.self.MaxConsectutiveJumpAttacks && !this.self.attackActionBusy)
                                            {
                                                this.self.isOffGround = true;
                                                this.jumpTarget = this.self.playerCameraTransform.position + this.self.playerCameraTransform.forward * 1.5f;
                                                if (!this.self.TargetCamera)
                                                {
                                                    this.jumpTarget = this.self.player.position + this.self.player.forward;
                                                }
                                                this.self.SetVariedNavAgentStoppingDistanceSpeed();
                                                if (this.AgentReady())
                                                {
                                                    NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                                                }
                                                this.self.jumpAttackCount++;
                                                this.self.PlayMouthSound();
                                                yield return this.self.StartCoroutine(this.self.DoCurveAttack(this.jumpTarget, this.self.JumpAttackDuration));
                                                yield return this.self.StartCoroutine(this.self.LandOnNavMesh());
                                                // Clearing attackActionBusy here makes the
                                                // combination on the continueAction line below
                                                // false. A completed jump therefore ends this
                                                // MoveTowardsPlayer run.
                                                this.self.attackActionBusy = false;
                                            }
                                            else
                                            {
                                                this.self.navAgent.speed = this.self.defaultNavAgentSpeed;
                                                yield return this.self.StartCoroutine(this.self.LandOnNavMesh());
                                                this.self._doParticleAttackIfWarrented(false);
                                                this.self.jumpAttackCount = 0;
                                            }
                                        }
                                        else if (this.self.DoFlyingAttack && this.self.canSeePlayer)
                                        {
                                            if (this.self.flyingAttackCount < this.self.MaxConsectutiveFlyingAttacks)
                                            {
                                                // The flying target is the camera position raised
                                                // 0.5 and pushed FlyingAttackTargetVariance along
                                                // the camera's forward. Without TargetCamera, it is
                                                // built from the player's averaged direction plus 2
                                                // up and the variance along world forward.
                                                this.flyingTarget = this.self.playerCameraTransform.position + this.self.playerCameraTransform.up * 0.5f + this.self.playerCameraTransform.forward * this.self.FlyingAttackTargetVariance;
                                                if (!this.self.TargetCamera)
                                                {
                                                    this.averagePlayerDirection = this.self.physicsFPSWalker.GetPlayerDirection().GetAverageDirection();
                                                    this.flyingTarget = this.averagePlayerDirection + Vector3.up * 2f + Vector3.forward * this.self.FlyingAttackTargetVariance;
                                                }
                                                if (this.AgentReady())
                                                {
                                                    this.self.navAgent.speed = this.self.FlyingAttackNavAgentSpeed;
                                                    this.self.navAgent.stoppingDistance = this.self.FlyingCurveAttackStoppingDistance;
                                                    NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                                                }
                                                this.self.flyingAttackCount++;
                                                // After the destination is set, a half-second wait
                                                // passes before the enemy is marked off the ground
                                                // and the flying curve attack starts.
                                                yield return new WaitForSeconds(0.5f);
                                                this.self.isOffGround = true;
                                                this.self.PlayMouthSound();
                                                yield return this.self.StartCoroutine(this.self.DoFlyingCurveAttack(this.flyingTarget, this.self.FlyingAttackDuration));
                                                yield return this.self.StartCoroutine(this.self.LandOnNavMesh());
                                                this.self.isOffGround = false;
                                                this.self.attackActionBusy = false;
                                            }
                                            else
                                            {
                                                // At the consecutive flying limit, no attack is
                                                // made. The enemy lands if it is still airborne and
                                                // the counter restarts at 0.
                                                if (this.self.isOffGround)
                                                {
                                                    yield return this.self.StartCoroutine(this.self.LandOnNavMesh());
                                                }
                                                this.self.isOffGround = false;
                                                this.self.flyingAttackCount = 0;
                                            }
                                            // Both flying outcomes stop the agent and put back its
                                            // default speed and stopping distance.
                                            if (this.AgentReady())
                                            {
                                                NavigationMeshManager.StopReset(this.self.navAgent);
                                            }
                                            this.self.navAgent.speed = this.self.defaultNavAgentSpeed;
                                            this.self.navAgent.stoppingDistance = this.self.defaultNavAgentStoppingDist;
                                        }
                                        else if (this.self.DoSpinningAttack && this.self.canSeePlayer && this.self.playerDistance < this.self.SpinningAttackStoppingDistance * 2)
                                        {
                                            if (this.self.spinningAttackCount < this.self.MaxConsectutiveSpinAttacks)
                                            {
                                                this.self.spinningAttackCount++;
                                                // After the spin finishes, the path is cleared and
                                                // the acceleration and speed changed for droid
                                                // attacks are restored. Clearing attackActionBusy
                                                // then ends the run through the continueAction line
                                                // below.
                                                yield return this.self.StartCoroutine(this.self.DoArmatureSpinningAttack());
                                                if (this.AgentReady())
                                                {
                                                    this.self.navAgent.ResetPath();
                                                }
                                                this.self.navAgent.acceleration = this.self.defaultNavAgentAcceleration;
                                                this.self.navAgent.speed = this.self.defaultNavAgentSpeed;
                                                this.self.attackActionBusy = false;
                                            }
                                            else
                                            {
                                                // At the consecutive spin limit, the enemy only
                                                // plays a mouth sound and resets the counter, so the
                                                // next eligible pass can spin again.
                                                this.self.PlayMouthSound();
                                                this.self.spinningAttackCount = 0;
                                            }
                                        }
                                        yield return null;
                                    }
                                }
                                else
                                {
                                    this.self.continueAction = false;
                                }
                                // In the attack branch, the loop continues only while an attack
                                // still marks attackActionBusy. A pass that finishes an attack, or
                                // starts none, ends the action.
                                this.self.continueAction = this.self.continueAction && this.self.attackActionBusy;
                            }
                        }
                        // A one-frame wait at the end of every pass keeps the loop from spinning
                        // more than once per frame when no branch yields.
                        yield return null;
                    }
                }
                // The cleanup runs after the loop ends or when the entry checks fail. It restores
                // the vertical change speed and agent speed and clears both busy flags, so another
                // action can start.
                this.self.VerticalChangeSpeed = this.self.defaultVerticalChangeSpeed;
                this.self.navAgent.speed = this.self.defaultNavAgentSpeed;
                this.self.actionBusy = false;
                this.self.attackActionBusy = false;
                this.self.currentActionName = "MoveTowardsPlayer Completed";
            }
        }
    }

    /// <summary>
    /// Captures a jump target and a duration. Each GetEnumerator call creates a new enumerator with
    /// copies of them, so every enumeration performs the full out-and-back hop.
    /// </summary>
    [Serializable]
    internal sealed class CurveAttackGenerator : Boo.Lang.GenericGenerator<Coroutine>
    {
        internal Vector3 targetPos;
        internal float duration;
        internal EnemyCritterOnNavMesh self;

        public CurveAttackGenerator(Vector3 targetPos, float duration, EnemyCritterOnNavMesh self_)
        {
            this.targetPos = targetPos;
            this.duration = duration;
            this.self = self_;
        }

        public override IEnumerator<Coroutine> GetEnumerator()
        {
            return new CurveAttackEnumerator(this.targetPos, this.duration, this.self);
        }

        [Serializable]
        internal sealed class CurveAttackEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, IEnumerator
        {
            internal Vector3 startPosition;
            internal Vector3 outwardControlPoint;
            internal Vector3 returnControlPoint;
            internal Vector3 targetPos;
            internal float duration;
            internal EnemyCritterOnNavMesh self;
            private IEnumerator<Coroutine> steps;

            public CurveAttackEnumerator(Vector3 targetPos, float duration, EnemyCritterOnNavMesh self_)
            {
                this.targetPos = targetPos;
                this.duration = duration;
                this.self = self_;
            }

            public override bool MoveNext()
            {
                if (this.steps == null)
                {
                    this.steps = this.Run();
                }
                if (this.steps.MoveNext())
                {
                    return this.Yield(2, this.steps.Current);
                }
                this.YieldDefault(1);
                return false;
            }

            private IEnumerator<Coroutine> Run()
            {
                // The hop marks attackActionBusy and never clears it, so the caller has to reset
                // the flag after the hop and landing.
                this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.JumpAttack, 1f);
                this.self.attackActionBusy = true;
                this.startPosition = this.self._transform.position;
                // duration is used as the Lerp fraction, and Vector3.Lerp clamps it to 0..1. For
                // example, a duration of 0.5 puts the control point halfway to the target, and 1
                // or more puts it on the target.
                this.outwardControlPoint = Vector3.Lerp(this.startPosition, this.targetPos, this.duration);
                // The control point is raised by HopAttackHeight plus or minus
                // CurveAttackVariance. For example, height 2 with variance 0.5 lifts it by a
                // random 1.5 to 2.5.
                this.outwardControlPoint.y = this.outwardControlPoint.y + Random.Range(this.self.HopAttackHeight - this.self.CurveAttackVariance, this.self.HopAttackHeight + this.self.CurveAttackVariance);
                // Run waits for the outward curve to finish. Then it triggers a particle attack
                // and curves back toward the recorded start position.
                yield return this.self.StartCoroutine(this.self.DoCurvedTranslate(this.self._transform, this.targetPos, this.outwardControlPoint, this.duration, this.self.DoTestPositions));
                this.self._doParticleAttackIfWarrented(false);
                // The return control point is taken from where the outward curve actually ended,
                // so the way back starts from the real position rather than the requested target.
                this.returnControlPoint = Vector3.Lerp(this.self._transform.position, this.startPosition, this.duration);
                yield return this.self.StartCoroutine(this.self.DoCurvedTranslate(this.self._transform, this.startPosition, this.returnControlPoint, this.duration, true));
                // baseOffset is reset to the default once the enemy is back, since the curved
                // movement can leave it changed.
                this.self.navAgent.baseOffset = this.self.defaultNavAgentOffset;
            }
        }
    }

    /// <summary>
    /// Holds only the flying target. Each GetEnumerator call creates a new enumerator that performs
    /// the swoop and then chases the player for a set time.
    /// </summary>
    [Serializable]
    internal sealed class FlyingCurveAttackGenerator : Boo.Lang.GenericGenerator<Coroutine>
    {
        internal Vector3 targetPos;
        internal EnemyCritterOnNavMesh self;

        public FlyingCurveAttackGenerator(Vector3 targetPos, EnemyCritterOnNavMesh self_)
        {
            this.targetPos = targetPos;
            this.self = self_;
        }

        public override IEnumerator<Coroutine> GetEnumerator()
        {
            return new FlyingCurveAttackEnumerator(this.targetPos, this.self);
        }

        [Serializable]
        internal sealed class FlyingCurveAttackEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, IEnumerator
        {
            internal Vector3 startPosition;
            internal Vector3 controlPoint;
            internal float elapsed;
            internal float rotationStep;
            internal Vector3 targetPos;
            internal EnemyCritterOnNavMesh self;
            private IEnumerator<Coroutine> steps;

            public FlyingCurveAttackEnumerator(Vector3 targetPos, EnemyCritterOnNavMesh self_)
            {
                this.targetPos = targetPos;
                this.self = self_;
            }

            public override bool MoveNext()
            {
                if (this.steps == null)
                {
                    this.steps = this.Run();
                }
                if (this.steps.MoveNext())
                {
                    return this.Yield(2, this.steps.Current);
                }
                this.YieldDefault(1);
                return false;
            }

            private IEnumerator<Coroutine> Run()
            {
                // Hover height changes are switched off for the whole attack and switched back on
                // at the end of Run. If the coroutine is stopped early, they stay off.
                this.self.attackActionBusy = true;
                this.self.doHoveringVertChange = false;
                this.self.navAgent.stoppingDistance = this.self.FlyingCurveAttackStoppingDistance;
                this.self.navAgent.speed = this.self.FlyingAttackNavAgentSpeed;
                this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.PrepareAttack, 1f);
                // One frame in the PrepareAttack pose happens before the enemy heads for the
                // player and launches.
                yield return null;
                if (this.self.navAgent.enabled && this.self.navAgent.isOnNavMesh)
                {
                    NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                }
                this.startPosition = this.self._transform.position;
                // The fraction 1.5 is clamped to 1 by Vector3.Lerp, so the control point starts
                // exactly at targetPos before being raised by the hop height.
                this.controlPoint = Vector3.Lerp(this.startPosition, this.targetPos, 1.5f);
                this.controlPoint.y = this.controlPoint.y + Random.Range(this.self.HopAttackHeight - this.self.CurveAttackVariance, this.self.HopAttackHeight + this.self.CurveAttackVariance);
                this.self.SetTransitionStateAnimationSpeed(EnemyTransitionState.JumpAttack, 1f);
                // The swoop curve is given a fixed 1.5 as its duration argument.
                // FlyingAttackDuration governs only the chase that follows.
                yield return this.self.StartCoroutine(this.self.DoCurvedTranslate(this.self._transform, this.targetPos, this.controlPoint, 1.5f, this.self.DoTestPositions));
                this.elapsed = 0f;
                while (this.elapsed < this.self.FlyingAttackDuration && !this.self.health.IsDead() && !this.self.killing)
                {
                    // elapsed grows 1.1 times faster than real time, so the chase lasts about
                    // FlyingAttackDuration / 1.1 seconds. For example, 3 gives roughly 2.7 s, and
                    // it ends sooner on death or a kill.
                    this.elapsed += Time.deltaTime * 1.1f;
                    this.rotationStep = Mathf.Min(1.5f * Time.deltaTime, 1f);
                    // Each frame the enemy turns part of the way toward the player. At 50 fps the
                    // base step is min(0.03, 1), which is then scaled by 0.85 times
                    // LookRotationSpeedModifier.
                    this.self._transform.rotation = Quaternion.Lerp(this.self._transform.rotation, Quaternion.LookRotation(this.self.player.position - this.self._transform.position), this.rotationStep * (this.self.LookRotationSpeedModifier * 0.85f));
                    this.self._doParticleAttackIfWarrented(false);
                    // The destination is refreshed only while the player is beyond the flying
                    // stopping distance, so the agent stops pushing in once it is close.
                    if (this.self.navAgent.enabled && this.self.navAgent.isOnNavMesh && this.self.playerDistance > this.self.FlyingCurveAttackStoppingDistance)
                    {
                        NavigationMeshManager.SetDestination(this.self.navAgent, this.self.player.position);
                    }
                    yield return null;
                }
                // The nav-agent reset, with a curve bend of 5, is skipped when the enemy has been
                // killed.
                if (!this.self.hasBeenKilled)
                {
                    yield return this.self.StartCoroutine(this.self._resetOnNavAgent(5f));
                }
                this.self.doHoveringVertChange = true;
            }
        }
    }

    [Serializable]
    internal sealed partial class ResetOnNavAgentGenerator : Boo.Lang.GenericGenerator<Coroutine>
    {
        /// <summary>
        /// Stored unchanged and passed to _resetOnNavAgent when the enumerator starts.
        /// </summary>
        internal float curveBend;
        internal EnemyCritterOnNavMesh self;

        public ResetOnNavAgentGenerator(float curveBend, EnemyCritterOnNavMesh self_)
        {
            this.curveBend = curveBend;
            this.self = self_;
        }

        public override IEnumerator<Coroutine> GetEnumerator()
        {
            return new ResetOnNavAgentEnumerator(this.curveBend, this.self);
        }

        [Serializable]
        internal sealed class ResetOnNavAgentEnumerator : Boo.Lang.GenericGeneratorEnumerator<Coroutine>, IEnumerator
        {
            internal float curveBend;
            internal EnemyCritterOnNavMesh self;
            private IEnumerator steps;

            public ResetOnNavAgentEnumerator(float curveBend, EnemyCritterOnNavMesh self_)
            {
                this.curveBend = curveBend;
                this.self = self_;
            }

            /// <summary>
            /// Wraps the enemy's _resetOnNavAgent iterator, creating it on the first MoveNext. `as
            /// Coroutine` turns any yielded value that is not a Coroutine into null before it is
            /// handed on.
            /// </summary>
            public override bool MoveNext()
            {
                if (this.steps == null)
                {
                    this.steps = this.self._resetOnNavAgent(this.curveBend);
                }
                if (this.steps.MoveNext())
                {
                    return this.Yield(2, this.steps.Current as Coroutine);
                }
                this.YieldDefault(1);
                return false;
            }
        }
    }
}
