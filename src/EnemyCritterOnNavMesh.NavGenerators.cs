/*
 * Runs an enemy critter through four frame-stepped coroutines: a timed charge at the player,
 * crossing an off-mesh link by a straight slide or an arc, easing the body back onto its agent
 * after being off the ground, and the death sequence. Each generator's nested Enumerator keeps its
 * locals as fields and resumes by the numbered _state. Each Enumerator works on the shared self
 * instance, reading and writing its agent, transforms, animation state and flags such as
 * interruptBusy, traversingLink, doHoveringVertChange and isOffGround. State 0 is the entry, and
 * other numbers are resume points. State 1, set by YieldDefault(1), has no case, so later MoveNext
 * calls fall to default and return false.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

using System;
using System.Collections.Generic;
using Boo.Lang;

public partial class EnemyCritterOnNavMesh : MonoBehaviour
{
    internal sealed partial class DoAttackChargeGenerator : GenericGenerator<YieldInstruction>
    {
        internal EnemyCritterOnNavMesh self;

        public DoAttackChargeGenerator(EnemyCritterOnNavMesh self_)
        {
            this.self = self_;
        }

        public override IEnumerator<YieldInstruction> GetEnumerator()
        {
            return new Enumerator(this.self);
        }

        internal sealed partial class Enumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
        {
            /// <summary>
            /// Number of 0.2 s distance polls done in state 4, capped at 600.
            /// </summary>
            internal int count;
            /// <summary>
            /// Player position captured once in state 2, so the charge aims there even if the
            /// player then moves.
            /// </summary>
            internal Vector3 chargeDest;
            internal NavMeshPath path;
            internal EnemyCritterOnNavMesh self;

            public Enumerator(EnemyCritterOnNavMesh self_)
            {
                this.self = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 0:
                        // Held true for the whole charge and cleared only in the shared exit
                        // below.
                        self.interruptBusy = true;
                        if (self.navAgent.enabled && self.navAgent.isOnNavMesh)
                        {
                            count = 0;
                            // Waits for the nested _resetOnNavAgent(0f) coroutine to finish before
                            // planning the charge; state 2 resumes after it.
                            return Yield(2, self.StartCoroutine(self._resetOnNavAgent(0f)));
                        }
                        break;
                    case 2:
                        if (self.navAgent.enabled)
                        {
                            chargeDest = self.player.position;
                            path = new NavMeshPath();
                            self.navAgent.CalculatePath(chargeDest, path);
                            // Only a complete path starts the charge; a partial or invalid path
                            // falls through to the exit without changing speed.
                            if (path.status == NavMeshPathStatus.PathComplete)
                            {
                                // Example: a default acceleration of 8 becomes 10 and a default
                                // speed of 4 becomes 6.
                                self.navAgent.acceleration = self.defaultNavAgentAcceleration * 1.25f;
                                self.navAgent.speed = self.defaultNavAgentSpeed * 1.5f;
                                NavigationMeshManager.SetDestination(self.navAgent, chargeDest);
                                self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                                return Yield(3, new WaitForSeconds(0.5f));
                            }
                        }
                        break;
                    case 3:
                        // Example: with GetAggressiveDistance 4, polling continues while more than
                        // 3 units remain.
                        if (self.navAgent.remainingDistance > self.GetAggressiveDistance * 0.75f)
                        {
                            return Yield(4, new WaitForSeconds(0.2f));
                        }
                        break;
                    case 4:
                        count++;
                        // The first poll comes from state 3, and count hits 601 on the 601st entry
                        // here, so at most 601 waits of 0.2 s (about 120 s) follow the initial 0.5
                        // s before the exit runs, even if the agent is still far away.
                        if (count <= 600 && self.navAgent.remainingDistance > self.GetAggressiveDistance * 0.75f)
                        {
                            return Yield(4, new WaitForSeconds(0.2f));
                        }
                        break;
                    default:
                        return false;
                }

                // Shared exit for every break above. It runs whether the charge arrived, timed out
                // or never started, and the agent check guards the navigation calls on the early
                // exits.
                if (self.navAgent.enabled && self.navAgent.isOnNavMesh)
                {
                    NavigationMeshManager.StopReset(self.navAgent);
                    // Replaces the fixed charge target with the player's current position.
                    NavigationMeshManager.SetDestination(self.navAgent, self.player.position);
                }
                // Resets the behaviour and interrupt flags so the critter is back in
                // AggressivePlayer mode.
                self.currentAttackBehaviour = EnemyCritterAttackBehaviour.AggressivePlayer;
                self.interruptState = InterruptState.NoInterrupt;
                self.interruptBusy = false;
                // Parks the state at 1, which has no case, so further MoveNext calls return false.
                YieldDefault(1);
                return false;
            }
        }
    }

    [Serializable]
    internal sealed class UseOffMeshLinkInterruptSubRoutineGenerator : GenericGenerator<WaitForSeconds>
    {
        internal bool useParabola;

        internal EnemyCritterOnNavMesh self;

        public UseOffMeshLinkInterruptSubRoutineGenerator(bool useParabola, EnemyCritterOnNavMesh self_)
        {
            this.useParabola = useParabola;
            self = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(useParabola, self);
        }

        [Serializable]
        internal sealed class Enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            /// <summary>
            /// Snapshot of the link being crossed, read once at entry.
            /// </summary>
            internal OffMeshLinkData link;

            internal Vector3 posFrom;

            internal Vector3 posTo;

            /// <summary>
            /// Signed end height minus start height; it sets both the arc's height and its
            /// duration.
            /// </summary>
            internal float heightDiff;

            internal float t;

            /// <summary>
            /// Jump duration in seconds, since t gains deltaTime / step per frame.
            /// </summary>
            internal float step;

            internal float y;

            internal bool useParabola;

            internal EnemyCritterOnNavMesh self;

            public Enumerator(bool useParabola, EnemyCritterOnNavMesh self_)
            {
                this.useParabola = useParabola;
                self = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 0:
                        self.currentActionName = "UseOffMeshLink Interrupt SubRoutine";
                        // Without an active agent there is no link to follow, so it ends without
                        // touching traversingLink.
                        if (!self.navAgent.enabled || !self.navAgent.isOnNavMesh)
                        {
                            return Finish();
                        }
                        // A second entry while a traversal is flagged exits at once, so two
                        // coroutines never drive the same link.
                        if (self.traversingLink)
                        {
                            return Finish();
                        }
                        self.traversingLink = true;
                        link = self.navAgent.currentOffMeshLinkData;
                        // The body lands at the link end raised by defaultNavAgentOffset, the same
                        // value restored as baseOffset in UpdateNavMeshAgentGenerator.
                        posTo = link.endPos + Vector3.up * self.defaultNavAgentOffset;
                        if (useParabola)
                        {
                            posFrom = self.navAgent.transform.position;
                            heightDiff = posTo.y - self.navAgent.transform.position.y;
                            t = 0f;
                            // Example: a 3-unit climb with HighGroundParabolicJumpStepT 6 gives a
                            // step of 0.5, so the arc takes about half a second; taller links take
                            // longer.
                            step = Mathf.Abs(heightDiff) / self.HighGroundParabolicJumpStepT;
                            self.SetTransitionStateAnimationSpeed(EnemyTransitionState.SpringJump, 1f);
                            // A 0.2 s wind-up on the SpringJump animation before the body moves.
                            return Yield(2, new WaitForSeconds(0.2f));
                        }
                        return MoveTowardsLinkEnd();
                    // State 2 follows the wind-up, and state 3 is each later frame of the arc.
                    case 2:
                    case 3:
                        return JumpAlongParabola();
                    case 4:
                        return MoveTowardsLinkEnd();
                    default:
                        return false;
                }
            }

            private bool JumpAlongParabola()
            {
                if (t < 1f)
                {
                    // 4(t - t²) is 0 at both ends and 1 at t = 0.5, so the peak offset is
                    // heightDiff times HighGroundParabolicJumpVertexMod. For example, a 2-unit
                    // climb with a modifier of 1.5 peaks 3 units above the straight line. A
                    // negative heightDiff bows the path downward.
                    y = heightDiff * 4f * (t - t * t) * self.HighGroundParabolicJumpVertexMod;
                    // SmoothStep eases the straight-line progress in and out, and the arc offset
                    // is added on top.
                    self.navAgent.transform.position = Vector3.Lerp(posFrom, posTo, Mathf.SmoothStep(0f, 1f, t)) + y * Vector3.up;
                    t += Time.deltaTime / step;
                    // Switches to Idle for the last quarter of the jump.
                    if (t > 0.75f)
                    {
                        self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
                    }
                    return YieldDefault(3);
                }
                return CompleteLink();
            }

            private bool MoveTowardsLinkEnd()
            {
                // This compares the agent's transform with the target while moving the agent's
                // transform; the loop ends once it reports posTo.
                if (self.navAgent.transform.position != posTo)
                {
                    // Moves at the agent's speed in units per second. MoveTowards lands exactly on
                    // posTo once within one frame's step, and Vector3 inequality uses a small
                    // tolerance, so the loop ends.
                    self.navAgent.transform.position = Vector3.MoveTowards(self.navAgent.transform.position, posTo, self.navAgent.speed * Time.deltaTime);
                    return YieldDefault(4);
                }
                return CompleteLink();
            }

            private bool CompleteLink()
            {
                self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
                // Tells the agent the link is crossed so it carries on along its path.
                // traversingLink is cleared only here, after a traversal that set it.
                self.navAgent.CompleteOffMeshLink();
                self.traversingLink = false;
                return Finish();
            }

            private bool Finish()
            {
                // Every exit, the early ones included, passes through here, so the action label is
                // always cleared.
                self.currentActionName = string.Empty;
                YieldDefault(1);
                return false;
            }
        }
    }

    [Serializable]
    internal sealed class UpdateNavMeshAgentGenerator : GenericGenerator<WaitForSeconds>
    {
        internal EnemyCritterOnNavMesh self;

        public UpdateNavMeshAgentGenerator(EnemyCritterOnNavMesh self_)
        {
            self = self_;
        }

        public override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(self);
        }

        [Serializable]
        internal sealed class Enumerator : GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal Vector3 targetPos;

            internal float remainingDuration;

            internal float t;

            internal EnemyCritterOnNavMesh self;

            public Enumerator(EnemyCritterOnNavMesh self_)
            {
                self = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 0:
                        // Sky droids skip the whole landing sequence and leave every flag as it
                        // was.
                        if (self.IsSkyDroid)
                        {
                            YieldDefault(1);
                            return false;
                        }
                        // Stops the agent and pauses hover height changes until Finish turns them
                        // back on.
                        NavigationMeshManager.StopReset(self.navAgent);
                        self.doHoveringVertChange = false;
                        targetPos = self.navAgent.transform.position;
                        // The target is the agent's position raised by the body's resting local
                        // height.
                        targetPos.y += self.startLocalPosition.y;
                        remainingDuration = 0.75f;
                        t = 0f;
                        return MoveToNavAgent();
                    case 2:
                        return MoveToNavAgent();
                    case 3:
                        return SettleToStartPosition();
                    case 4:
                        self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                        // Removes whatever gap the eased lerps left.
                        self._transform.localPosition = self.startLocalPosition;
                        return Finish();
                    default:
                        return false;
                }
            }

            private bool MoveToNavAgent()
            {
                // This runs while t < 0.75, with t gaining deltaTime / 0.75 per frame, so the
                // phase lasts about 0.56 s. The lerp factor never reaches 1, and each frame lerps
                // from the current position, so the body converges on targetPos without being
                // placed exactly on it.
                if (t < remainingDuration)
                {
                    self._transform.position = Vector3.Lerp(self._transform.position, targetPos, Mathf.SmoothStep(0f, 1f, t));
                    t += Time.deltaTime / 0.75f;
                    // t passes 0.33 after about 0.25 s.
                    if (t > 0.33f)
                    {
                        self.SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                    }
                    return YieldDefault(2);
                }
                // In the second phase t gains deltaTime / 0.5 and stops at 0.5, which takes about
                // 0.25 s.
                remainingDuration = 0.5f;
                t = 0f;
                return SettleToStartPosition();
            }

            private bool SettleToStartPosition()
            {
                if (t < remainingDuration)
                {
                    // Works in local space, pulling the body back toward its resting offset from
                    // its parent.
                    self._transform.localPosition = Vector3.Lerp(self._transform.localPosition, self.startLocalPosition, Mathf.SmoothStep(0f, 1f, t));
                    t += Time.deltaTime / 0.5f;
                    return YieldDefault(3);
                }
                self._playFootstep();
                // Stopping distance and base offset are restored only once the body has settled.
                self.navAgent.stoppingDistance = self.defaultNavAgentStoppingDist;
                self.navAgent.baseOffset = self.defaultNavAgentOffset;
                // Only a living critter gets the 0.25 s pause, the Squirm animation and the exact
                // snap in state 4; a dead one goes straight to Finish.
                if (!self.health.IsDead())
                {
                    return Yield(4, new WaitForSeconds(0.25f));
                }
                return Finish();
            }

            private bool Finish()
            {
                // Reached from both the dead and the living branch, so the ground and hover flags
                // are restored either way.
                self.isOffGround = false;
                self.doHoveringVertChange = true;
                YieldDefault(1);
                return false;
            }
        }
    }

    [Serializable]
    internal sealed class DestroyDeadAfterSecondsGenerator : GenericGenerator<YieldInstruction>
    {
        internal EnemyCritterOnNavMesh self;

        public DestroyDeadAfterSecondsGenerator(EnemyCritterOnNavMesh self_)
        {
            self = self_;
        }

        public override IEnumerator<YieldInstruction> GetEnumerator()
        {
            return new Enumerator(self);
        }

        [Serializable]
        internal sealed class Enumerator : GenericGeneratorEnumerator<YieldInstruction>, IEnumerator
        {
            internal Collider[] colliders;

            internal DeadGOParticles deadParticles;

            internal EnemyCritterOnNavMesh self;

            public Enumerator(EnemyCritterOnNavMesh self_)
            {
                self = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 0:
                        // If killing is already set, the whole routine is skipped.
                        if (self.killing)
                        {
                            YieldDefault(1);
                            return false;
                        }
                        self.HandleDeath();
                        if (self.DeadGO != null)
                        {
                            // The dead prefab is placed at the body's current position and
                            // rotation and kept in _deadGoInstance.
                            self._deadGoInstance = UnityEngine.Object.Instantiate<GameObject>(self.DeadGO, self._transform.position, self._transform.rotation);
                            // This overload returns colliders on active objects only, so colliders
                            // on inactive children stay as they were.
                            colliders = self._transform.GetComponentsInChildren<Collider>();
                            for (int i = 0; i < colliders.Length; i++)
                            {
                                colliders[i].enabled = false;
                            }
                            self.UpdateDeadMesh();
                            if (self.Turret != null)
                            {
                                self.Turret.gameObject.SetActive(false);
                            }
                            deadParticles = self._deadGoInstance.GetComponent<DeadGOParticles>();
                            // Unity's bool conversion is false when the component is missing.
                            if (deadParticles)
                            {
                                deadParticles.HandleDeath();
                            }
                            // WaitToDestroyGO runs alongside and is not awaited. This branch skips
                            // the 8 s wait and the drag changes and goes straight to the speed
                            // check.
                            self.StartCoroutine(self.WaitToDestroyGO());
                            return WaitUntilStopped();
                        }
                        // Without a dead prefab, the body is left to move freely for 8 s before it
                        // is damped.
                        return Yield(2, new WaitForSeconds(8f));
                    case 2:
                        // High linear drag, the configured angular drag and zeroed spin bring the
                        // body to rest.
                        self._rigidbody.drag = 5f;
                        self._rigidbody.angularDrag = self.DeathAngularDrag;
                        self._rigidbody.angularVelocity = Vector3.zero;
                        return WaitUntilStopped();
                    case 3:
                        return WaitUntilStopped();
                    case 4:
                        // The agent is turned off only after the body is still and the nested
                        // _waitForActionsInterrupts coroutine has finished.
                        self.navAgent.enabled = false;
                        YieldDefault(1);
                        return false;
                    default:
                        return false;
                }
            }

            private bool WaitUntilStopped()
            {
                // Polls every 0.5 s in state 3 until speed is 0.5 or below. For example, 0.6 keeps
                // waiting and 0.5 stops.
                if (self._rigidbody.velocity.magnitude > 0.5f)
                {
                    return Yield(3, new WaitForSeconds(0.5f));
                }
                // Zeroes any leftover drift and puts the body to sleep so physics stops moving it.
                self._rigidbody.velocity = Vector3.zero;
                self._rigidbody.Sleep();
                return Yield(4, self.StartCoroutine(self._waitForActionsInterrupts()));
            }
        }
    }
}
