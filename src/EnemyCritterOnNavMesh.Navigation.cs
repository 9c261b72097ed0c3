/*
 * Drives an enemy critter's movement on the navigation mesh: coroutines for inspecting
 * transformToInspect, fleeing from it, charging the player and crossing off-mesh links. The
 * interrupt coroutines raise interruptBusy on entry, lower it on exit and reset their interrupt
 * fields, so the caller can tell when the next interrupt may start. Ground tilt runs in two steps.
 * GetAverageTerrainUp writes currentTerrainNormal over several frames, and
 * UpdateRotationFromTerrain turns it into targetRotation. The destination helpers sample ring
 * points around a target onto the Walkable area and return Vector3.zero when nothing fits.
 * Animation changes here go through SetTransitionStateAnimationSpeed, which also chooses body
 * audio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Boo.Lang.Runtime;

public partial class EnemyCritterOnNavMesh : MonoBehaviour
{
    /// <summary>
    /// Walks the agent toward transformToInspect and checks once per second, up to
    /// DoInspectTimingCount times. It stops early if the interrupt changes, the target goes away,
    /// the critter dies or starts killing, or remainingDistance reaches zero. Every path ends in
    /// the same tail, which resets interruptState to NoInterrupt, clears transformToInspect and
    /// drops interruptBusy.
    /// </summary>
    private IEnumerator _DoInspect()
    {
        interruptBusy = true;
        if (navAgent.enabled && navAgent.isOnNavMesh)
        {
            if (transformToInspect != null)
            {
                int count = 0;
                // Waits for the agent reset coroutine to finish before planning. StopReset must
                // then succeed before a path is tried.
                yield return StartCoroutine(_resetOnNavAgent(0f));
                if (navAgent.enabled && NavigationMeshManager.StopReset(navAgent))
                {
                    NavMeshPath path = new NavMeshPath();
                    // The path is computed before a destination is set, so a partial or invalid
                    // path skips the walk entirely. The agent is not left heading for a point it
                    // cannot reach.
                    navAgent.CalculatePath(transformToInspect.position, path);
                    if (path.status == NavMeshPathStatus.PathComplete)
                    {
                        NavigationMeshManager.SetDestination(navAgent, transformToInspect.position);
                        
                        yield return new WaitForSeconds(1f);
                        PlayMouthSound();
                        // Each pass takes one second. With DoInspectTimingCount of 5, the walk
                        // lasts at most about five seconds after the first one-second delay.
                        while (transformToInspect != null && navAgent.enabled && interruptState == InterruptState.ShouldInspectSomething && count < DoInspectTimingCount && (!health.IsDead() && !killing && navAgent.isOnNavMesh && navAgent.remainingDistance > 0f))
                        {
                            // Squirm is shown only when the critter is grounded, curSpeed is zero
                            // and the agent moves slower than about 0.32 (squared speed under
                            // 0.1). Every other case walks.
                            if ((curSpeed == 0 && !(navAgent.velocity.sqrMagnitude >= 0.1f)) && !isOffGround)
                            {
                                SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                            }
                            else
                            {
                                SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                            }
                            count++;
                            yield return new WaitForSeconds(1f);
                        }
                    }
                }
                // Reached whether the walk finished or was skipped, so the critter always settles
                // back into Squirm here.
                SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
            }
        }
        // Stops the agent again on exit, even when no destination was ever set.
        if (navAgent.enabled && navAgent.isOnNavMesh)
            NavigationMeshManager.StopReset(navAgent);
        interruptState = InterruptState.NoInterrupt;
        transformToInspect = null;
        interruptBusy = false;
    }
    /// <summary>
    /// First turns to face transformToInspect for just over half a second. It then issues a
    /// destination away from it up to seven times, pausing one randomly chosen 0.25 to 0.75 seconds
    /// between passes.
    /// </summary>
    private IEnumerator _DoFlee()
    {
        interruptBusy = true;
        if (navAgent.enabled && navAgent.isOnNavMesh)
        {
            if (transformToInspect != null)
            {
                SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                float currentDuration = 0f;
                while (!(currentDuration > 0.5f) && !killing)
                {
                    // Slerp clamps its factor to one. At 50 frames per second, strength is 0.03
                    // and the factor is 0.06, so each frame closes about 6 percent of the
                    // remaining turn.
                    float strength = Mathf.Min(1.5f * Time.deltaTime, 1f);
                    _transform.rotation = Quaternion.Slerp(_transform.rotation, Quaternion.LookRotation(transformToInspect.position - _transform.position), strength * 2f);
                    currentDuration += Time.deltaTime;
                    yield return null;
                }
                
                int count = 0;
                float wait = UnityEngine.Random.Range(0.25f,0.75f);
                // Mirrors the threat through the critter and doubles the gap: a critter at (0,0,0)
                // with the threat at (1,0,0) gets (-2,0,0). The point is fixed here, so later
                // movement of the threat does not change it.
                Vector3 dest = _transform.position + (_transform.position - transformToInspect.position)*2f;
                SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                // Seven passes at the fixed random wait give a flee of 1.75 to 5.25 seconds,
                // unless the interrupt changes or the critter dies first.
                while (interruptState == InterruptState.ShouldFlee && count < 7 && (!health.IsDead() && !killing))
                {
                    if ((curSpeed == 0) && !isOffGround)
                    {
                        SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
                    }
                    else
                    {
                        SetTransitionStateAnimationSpeed(EnemyTransitionState.Walk, 1f);
                    }
                    if (dest != Vector3.zero) NavigationMeshManager.SetDestination(navAgent, dest);
                    count++;
                    yield return new WaitForSeconds(wait);
                }
                
                // Only the flee state is cleared, so an interrupt requested during the flee
                // survives for the caller to run next.
                if (interruptState == InterruptState.ShouldFlee)
                    interruptState = InterruptState.NoInterrupt;
                
                if (navAgent.enabled && navAgent.isOnNavMesh) NavigationMeshManager.StopReset(navAgent);
                SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
            }
        }
        // These two resets run on every exit, including when the agent was off the mesh and
        // nothing moved.
        transformToInspect = null;
        interruptBusy = false;
    }
    /// <summary>
    /// Rushes the spot where the player stood when the charge began, at 1.25 times the default
    /// acceleration and 1.5 times the default speed. It ends once the remaining distance falls to
    /// three quarters of GetAggressiveDistance.
    /// </summary>
    private IEnumerator _DoAttackCharge()
    {
        interruptBusy = true;
        
        if (navAgent.enabled && navAgent.isOnNavMesh)
        {
            int count = 0;
            yield return StartCoroutine(_resetOnNavAgent(0f));
            
            if (navAgent.enabled)
            {
                // Captured once, so the agent keeps charging this point even if the player moves.
                Vector3 chargeDest = player.position;

                NavMeshPath path = new NavMeshPath();
                navAgent.CalculatePath(chargeDest, path);

                if (path.status == NavMeshPathStatus.PathComplete)
                {
                    navAgent.acceleration = defaultNavAgentAcceleration * 1.25f;
                    navAgent.speed = defaultNavAgentSpeed * 1.5f;
                    NavigationMeshManager.SetDestination(navAgent, chargeDest);
                    SetTransitionStateAnimationSpeed(EnemyTransitionState.Fight, 1f);
                    yield return new WaitForSeconds(0.5f);
                    // Checked every 0.2 seconds, and the counter breaks out after 601 checks,
                    // about 120 seconds. Example: with GetAggressiveDistance of 8, the charge ends
                    // when 6 units or less remain.
                    while (navAgent.remainingDistance > GetAggressiveDistance * 0.75f)
                    {
                        yield return new WaitForSeconds(0.2f);
                        count++;
                        if (count > 600)
                        {
                            break;
                        }
                    }
                }
            }
        }
        // After the charge the agent is stopped and pointed at the player's current position.
        if (navAgent.enabled && navAgent.isOnNavMesh)
        {
            NavigationMeshManager.StopReset(navAgent);
            NavigationMeshManager.SetDestination(navAgent, this.player.position);
        }
        // Set on every exit, even when no charge path was found, so a Charge request always ends
        // in AggressivePlayer with no pending interrupt.
        currentAttackBehaviour = EnemyCritterAttackBehaviour.AggressivePlayer;
        interruptState = InterruptState.NoInterrupt;
        interruptBusy = false;
    }
    /// <summary>
    /// Carries the agent across its current off-mesh link by moving the transform directly, either
    /// in a straight line at agent speed or along a raised arc. It then calls CompleteOffMeshLink.
    /// While traversingLink is true, a second call does nothing but reset currentActionName.
    /// </summary>
    public virtual IEnumerator UseOffMeshLink(bool useParabola) {
        currentActionName = "UseOffMeshLink Interrupt SubRoutine";
        if (navAgent.enabled && navAgent.isOnNavMesh)
        {
            if ( ! traversingLink )
            {
                traversingLink = true;
                OffMeshLinkData traversalData = navAgent.currentOffMeshLinkData ;
                // Lifted by defaultNavAgentOffset so the transform arrives at the agent's usual
                // height above the link end.
                Vector3 offMeshLinkEndPos = traversalData.endPos + Vector3.up * defaultNavAgentOffset;
                if ( ! useParabola )
                {
                    // MoveTowards reaches the target exactly, so this equality test on the moved
                    // agent's transform does end the loop once the speed is above zero.
                    while ( navAgent.transform.position != offMeshLinkEndPos )
                    {
                        navAgent.transform.position = Vector3.MoveTowards(navAgent.transform.position, offMeshLinkEndPos, navAgent.speed * Time.deltaTime);
                        yield return null;
                    }
                }
                else
                {
                    Vector3 startpos = navAgent.transform.position;
                    // Signed: positive for a climb, negative for a drop.
                    float height = offMeshLinkEndPos.y - navAgent.transform.position.y;
                    float nt = 0f;
                    // Duration grows with vertical distance: a height of 3 with
                    // HighGroundParabolicJumpStepT of 1.5 gives a two-second jump. With no height
                    // difference the duration is zero, so nt becomes infinite after the first
                    // frame and the loop ends at once.
                    float traversalDuration = Mathf.Abs(height) / HighGroundParabolicJumpStepT;
                    
                    SetTransitionStateAnimationSpeed(EnemyTransitionState.SpringJump, 1f);
                    yield return new WaitForSeconds(0.2f);
                    
                    while (nt < 1f)
                    {
                        // 4(nt - nt²) is zero at both ends and 1 at nt 0.5, so the lift peaks
                        // halfway at height times HighGroundParabolicJumpVertexMod. With height 2
                        // and modifier 1, the body is 2 units above the straight line at the
                        // midpoint.
                        float y2 = height * 4f * (nt - nt * nt) * HighGroundParabolicJumpVertexMod;
                        // SmoothStep eases progress along the line, so the jump starts and ends
                        // slowly.
                        navAgent.transform.position = Vector3.Lerp(startpos, offMeshLinkEndPos, Mathf.SmoothStep(0f, 1f, nt)) + y2 * Vector3.up;
                        nt += Time.deltaTime / traversalDuration;
                        // Switches to Idle for the last quarter of the jump, before touching down.
                        if ( !(nt <= 0.75f) )
                            SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
                        yield return null;
                    }
                }
                SetTransitionStateAnimationSpeed(EnemyTransitionState.Idle, 1f);
                // Tells the agent the link is done so normal path following resumes from here.
                navAgent.CompleteOffMeshLink();
                traversingLink = false ;
            }
        }
        currentActionName = string.Empty;
    }
    /// <summary>
    /// Colours the renderer by state. A pitch spin above 0.1 or below -0.1 picks entries 4 or 5.
    /// Otherwise the attack distance state picks entries 1 to 3, with 0 as the fallback. Materials
    /// must hold at least six entries, since indices up to 5 are read.
    /// </summary>
    public virtual void SetTestMaterial()
    {
        if (Materials.Length > 0 && rend)
        {
            if (angularVelocityRot.x > 0.1f)
            {
                rend.sharedMaterial = Materials[4];
            }
            else if (angularVelocityRot.x < -0.1f)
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
    /// <summary>
    /// Turns the critter's offset from the terrain origin into 0..1 coordinates across the terrain
    /// size and reads the interpolated normal there. InverseLerp clamps, so a critter past an edge
    /// gets the edge normal. On a terrain 1000 wide, an offset of 250 gives 0.25.
    /// </summary>
    public virtual Vector3 GetTerrainNormal()
    {
        Vector3 offset = _transform.position - _terrain.transform.position;
        Vector3 size = _terrain.terrainData.size;
        Vector2 normalizedPos = new Vector2(Mathf.InverseLerp(0f, size.x, offset.x), Mathf.InverseLerp(0f, size.z, offset.z));
        return _terrain.terrainData.GetInterpolatedNormal(normalizedPos.x, normalizedPos.y);
    }

    /// <summary>
    /// Spreads its raycasts over several frames. The two front casts run now, the back casts run
    /// one frame apart afterwards, and currentTerrainNormal is written at the end. Each ray starts
    /// one unit above its raycaster and reaches 5 units down, so it finds ground up to 4 units
    /// below the raycaster.
    /// </summary>
    public virtual IEnumerator GetAverageTerrainUp()
    {
        // Tested once at the start: a frame time under 0.05 seconds, above 20 frames per second,
        // allows the back casts later.
        bool acceptibleFPS = 1f / Time.deltaTime > 20f;
        RaycastHit lf = new RaycastHit();
        RaycastHit rf = new RaycastHit();
        RaycastHit rb = new RaycastHit();
        RaycastHit lb = new RaycastHit();
        // The back flags start true, so skipping the back casts does not by itself stop the final
        // update.
        bool lf_b = true, rf_b = true, rb_b = true, lb_b = true;
        lf_b = Physics.Raycast((terrainRaycasterLF.position + Vector3.up), Vector3.down, out lf, 5f, terrainLayerMask);
        rf_b = Physics.Raycast((terrainRaycasterRF.position + Vector3.up), Vector3.down, out rf, 5f, terrainLayerMask);
        
        yield return null;
        
        if (UseFourTerrainNormalRaycasts)
        {
            if (acceptibleFPS)
            {
                // These back casts use the same distance and layer mask as the front pair.
                lb_b = Physics.Raycast((terrainRaycasterLB.position + Vector3.up), Vector3.down, out lb, 5f, terrainLayerMask);
                yield return null;
                rb_b = Physics.Raycast((terrainRaycasterRB.position + Vector3.up), Vector3.down, out rb, 5f, terrainLayerMask);
                yield return null;
            }
        }

        // onTerrain follows the name of the collider hit by the front-left ray. A missed ray
        // leaves onTerrain unchanged.
        if (!RuntimeServices.EqualityOperator(lf, null) && lf.collider != null)
        {
            if (lf.collider.name.StartsWith("Terrain"))
                onTerrain = true;
            else
                onTerrain = false;
        }
        
        Vector3 a = new Vector3();
        Vector3 b = new Vector3();
        Vector3 c = new Vector3();
        Vector3 d = new Vector3();
        Vector3 crossBA = new Vector3();
        Vector3 crossCB = new Vector3();
        Vector3 crossDC = new Vector3();
        Vector3 crossAD = new Vector3();
        // Edge vectors between the hit points. Their pairwise cross products are summed into one
        // up direction below.
        if (UseFourTerrainNormalRaycasts && acceptibleFPS)
        {
            a = rb.point - lb.point;
            b = rf.point - rb.point;
            c = lf.point - rf.point;
            d = rb.point - lf.point;
        }
        else
        {
            // With two rays, a third point one unit forward and one unit right of the front-left
            // hit stands in for the missing corners. The cross of the edges to it gives the
            // normal.
            Vector3 p3 = lf.point + _transform.forward + _transform.right;
            a = p3 - lf.point;
            b = p3 - rf.point;
        }
        
        // If four-ray mode is on but the frame rate check failed, all edge vectors are still zero,
        // so every cross product and upDir come out zero.
        if (UseFourTerrainNormalRaycasts)
        {
            crossBA = Vector3.Cross(b, a);
            crossCB = Vector3.Cross(c, b);
            crossDC = Vector3.Cross(d, c);
            crossAD = Vector3.Cross(a, d);
        }
        else
        {
            crossBA = Vector3.Cross(b, a);
            crossCB = Vector3.Cross(c, b);
        }

        Vector3 upDir = new Vector3();
        if (UseFourTerrainNormalRaycasts)
            upDir = (crossBA + crossCB + crossDC + crossAD).normalized;    
        else
        {
            upDir = crossBA.normalized;
        }
        
        // The normal is replaced only when every cast that ran found ground and the result points
        // up or level; otherwise the previous normal stays. In the zero case above, a zero normal
        // can be stored. The 0.1 minimum magnitude in UpdateRotationFromTerrain then skips
        // tilting.
        if (lf_b)
        {
            if (rf_b)
            {
                if (lb_b)
                {
                    if (rb_b)
                    {
                        if (upDir.y >= 0)
                            currentTerrainNormal =  upDir;   
                    }
                }
            }
        }
    }    

    /// <summary>
    /// Starts a fresh GetAverageTerrainUp run on each call but uses whatever currentTerrainNormal
    /// already holds, so tilt trails the ground by a few frames. Winged critters skip the casts and
    /// use world up. The result goes to targetRotation, not to the transform.
    /// </summary>
    public virtual void UpdateRotationFromTerrain(float deltaTime)
    {
        if (isOffGround)
            return;

        if (!IsWinged)
            StartCoroutine(GetAverageTerrainUp());
        else
        {
            currentTerrainNormal = Vector3.up;
        }
        
        // Faces the next path corner while the agent has a path, otherwise the player.
        Vector3 lookDirection = player.position - _transform.position;
        if (navAgent.hasPath)
            lookDirection = navAgent.steeringTarget - _transform.position;
        // Flattening y keeps the heading level; the terrain rotation then supplies the tilt.
        lookDirection.y = 0.001f;
        Quaternion desiredRotation = _transform.rotation;
        float minNormalMagnitude = !UseFourTerrainNormalRaycasts ? 0.0f : 0.1f;
        if (lookDirection.magnitude > 0.1f && currentTerrainNormal.magnitude >= minNormalMagnitude)
        {
            Quaternion lookRotation = Quaternion.LookRotation(lookDirection, Vector3.up);
            // Turns the current up onto the ground normal and is applied on top of the level
            // heading.
            Quaternion terrainRotation = Quaternion.FromToRotation(_transform.up, currentTerrainNormal);
            if (!RuntimeServices.EqualityOperator(terrainRotation, Vector3.zero) && !RuntimeServices.EqualityOperator(lookRotation, Vector3.zero))
                desiredRotation = terrainRotation * lookRotation;
        }
        // Eases toward the goal by deltaTime times LookRotationSpeedModifier. At 0.02 seconds and
        // a modifier of 5, a tenth of the gap closes per call.
        targetRotation = Quaternion.Slerp(_transform.rotation, desiredRotation, deltaTime * LookRotationSpeedModifier);
    }
    
    /// <summary>
    /// Chooses a random movement clip for the given state whenever the body source is silent. On
    /// death all four sources are stopped, and while killing no new clip is chosen. A chosen clip
    /// is assigned at any range but plays only when playerDistance is under 250.
    /// </summary>
    public virtual void UpdateBodyAudioSound(EnemyTransitionState ts)
    {
        if (health.IsDead())
        {
            bodyAudio.loop = false;
            bodyAudio.Stop();
            mouthAudio.Stop();
            walkingStepAudio.Stop();
            flappingHoodAudio.Stop();
        }

        if (!bodyAudio.isPlaying && !killing)
        {
            AudioClip ac = null;
            // Squirm and Dead choose no clip. Idle and any unlisted state make a sound only for
            // winged critters.
            switch (ts)
            {
                case EnemyTransitionState.Idle:
                    if (IsWinged)
                        ac = MovementSounds[UnityEngine.Random.Range(0, MovementSounds.Length)];
                    break;
                case EnemyTransitionState.Walk:
                    ac = MovementSounds[UnityEngine.Random.Range(0, MovementSounds.Length)];
                    break;
                case EnemyTransitionState.Fight:
                    ac = MovementSounds[UnityEngine.Random.Range(0, MovementSounds.Length)];
                    break;
                case EnemyTransitionState.Squirm:
                    break;
                case EnemyTransitionState.Dead:
                    if (IsWinged) 
                        ac = null;
                    break;
                case EnemyTransitionState.Flight:
                    ac = MovementSounds[UnityEngine.Random.Range(0, MovementSounds.Length)];
                    break;
                case EnemyTransitionState.PrepareAttack:
                    ac = MovementSounds[UnityEngine.Random.Range(0, MovementSounds.Length)];
                    break;
                case EnemyTransitionState.Attack:
                    ac = MovementSounds[UnityEngine.Random.Range(0, MovementSounds.Length)];
                    break;
                default:
                    if (IsWinged)
                        ac = MovementSounds[UnityEngine.Random.Range(0, MovementSounds.Length)];
                    break;
            }
            if (ac && bodyAudio.enabled)
            {
                bodyAudio.clip = ac;
                if (!(playerDistance >= 250f))
                    bodyAudio.Play();
            }
        }
    }

    /// <summary>
    /// Only Charge queues an interrupt. Other behaviours change currentAttackBehaviour and leave
    /// interruptState as it was.
    /// </summary>
    public virtual void SetCritterState(EnemyCritterAttackBehaviour attackBehaviour)
    {
        currentAttackBehaviour = attackBehaviour;
        
        if (currentAttackBehaviour == EnemyCritterAttackBehaviour.Charge)
            interruptState = InterruptState.ShouldDoAttackCharge;
            
    }

    /// <summary>
    /// Passes one behaviour to every living critter within CheckForCrittersRadius.
    /// FindCrittersInProximity leaves out the calling critter.
    /// </summary>
    public virtual void SetNearbyCrittersState(EnemyCritterAttackBehaviour attackBehaviour)
    {
        List<EnemyCritterOnNavMesh> currentNearbyCritters = FindCrittersInProximity(_transform.position, CheckForCrittersRadius);
        foreach( EnemyCritterOnNavMesh ecs in currentNearbyCritters)
            ecs.SetCritterState(attackBehaviour);
    }    
    /// <summary>
    /// Overlaps a sphere on the Clues layer and keeps colliders tagged EnemyCritter. A collider's
    /// component must sit on another object and have a Health that is present, not dead and above
    /// zero. An empty list, never null, is returned when nothing qualifies.
    /// </summary>
    public virtual List<EnemyCritterOnNavMesh> FindCrittersInProximity(Vector3 center, float radius)
    {
        int layer = LayerMask.NameToLayer("Clues");
        // Masking with 31 keeps the shift within the 32 bits of an int mask.
        int mask = 1 << (layer & 31);
        Collider[] colliderArray = Physics.OverlapSphere(center, radius, mask);
        List<EnemyCritterOnNavMesh> critterList = new List<EnemyCritterOnNavMesh>();
        if (colliderArray != null && colliderArray.Length > 0)
        {
            foreach (Collider ui in colliderArray)
            {
                if (ui.CompareTag("EnemyCritter"))
                {
                    EnemyCritterOnNavMesh ecs = (EnemyCritterOnNavMesh) ui.gameObject.GetComponent(typeof (EnemyCritterOnNavMesh));
                    if (ecs != null && ecs.gameObject != this.gameObject)
                    {
                        Health h = ecs.GetHealth();
                        
                        if (h && !h.IsDead() && h.Amount > 0)
                            critterList.Add(ecs);   
                    }
                }
            }
        }
        return critterList;
    }
    /// <summary>
    /// If the target lies within twice the agent height of Walkable mesh, the target itself is
    /// returned, not the sampled point. Otherwise the ring offsets are shuffled and tried in turn,
    /// returning the first sampled hit, or Vector3.zero if none lands.
    /// </summary>
    public virtual Vector3 LoadTargetVector3Destinations(Vector3 target, int rad)
    {
        NavMeshHit hit = new NavMeshHit();
        
        if (!NavMesh.SamplePosition (target, out hit, this.navAgent.height * 2f, 1 << (NavMesh.GetAreaFromName ("Walkable") & 31)))
        {
            Vector3[] arr = PhysicsUtility.EncircleVector3(target, rad);
            if (arr.Length > 0)
            {
                arr = RandomizeBuiltinArray(arr);  
                for (int index = 1; index < arr.Length - 1; ++index)
                {
                    // Ring entries are offsets here and are added to the target before sampling.
                    if (!RuntimeServices.EqualityOperator(arr[index], null) && NavMesh.SamplePosition(arr[index] + target, out hit, this.navAgent.height * 2f, 1 << (NavMesh.GetAreaFromName("Walkable") & 31)))
                    {
                        return hit.position;
                    }
                }
            }
        }
        else
        {
            return target;
        }

        return Vector3.zero;
    }
    
    /// <summary>
    /// Uses EncircleTarget's points as given, without adding the target, and returns the first one
    /// near Walkable mesh. If none fits, it samples a random point within 20 units of origin.
    /// Vector3.zero means both attempts failed.
    /// </summary>
    public virtual Vector3 LoadClosebyRandomDestinations(Transform origin, Transform target, int rad)
    {
        Vector3[] arr = PhysicsUtility.EncircleTarget(target, rad);
        NavMeshHit hit = new NavMeshHit();
        
        if (arr.Length > 0)
        {
            arr = RandomizeBuiltinArray(arr);  
            for (int index = 1; index < arr.Length - 1; ++index)
            {
                if (!RuntimeServices.EqualityOperator(arr[index], null) && NavMesh.SamplePosition(arr[index], out hit, this.navAgent.height * 2f, 1 << (NavMesh.GetAreaFromName ("Walkable") & 31)))
                {
                    // The list stops growing at 20 entries, but the hit is returned either way.
                    if (_currentValidNavDests.Count < 20)
                        _currentValidNavDests.Add(hit.position);
                        
                    return hit.position;
                }
            }
        }
        Vector3 randomDirection = origin.position + UnityEngine.Random.insideUnitSphere * 20f;
        if (NavMesh.SamplePosition(randomDirection, out hit, this.navAgent.height*2f, 1 << (NavMesh.GetAreaFromName ("Walkable") & 31)))
            return hit.position;
        
        return Vector3.zero;
    }
    
    /// <summary>
    /// Works like LoadClosebyRandomDestinations, except the ring entries are offsets added to
    /// target before sampling.
    /// </summary>
    public virtual Vector3 LoadClosebyRandomVector3Destinations(Transform origin, Vector3 target, int rad)
    {
        Vector3[] arr = PhysicsUtility.EncircleVector3(target, rad);
        NavMeshHit hit = new NavMeshHit();
        
        if (arr.Length > 0)
        {
            arr = RandomizeBuiltinArray(arr);
            for (int index = 1; index < arr.Length - 1; ++index)
            {
                if (!RuntimeServices.EqualityOperator(arr[index], null) && NavMesh.SamplePosition(arr[index] + target, out hit, this.navAgent.height * 2f, 1 << (NavMesh.GetAreaFromName ("Walkable") & 31)))
                {
                    if (_currentValidNavDests.Count < 20)
                        _currentValidNavDests.Add(hit.position);
                    return hit.position;
                }
            }
        }
        Vector3 randomDirection = origin.position + UnityEngine.Random.insideUnitSphere * 20f;
        if (NavMesh.SamplePosition(randomDirection, out hit, this.navAgent.height*2f, 1 << (NavMesh.GetAreaFromName ("Walkable") & 31)))
            return hit.position;
        
        return Vector3.zero;
    }
    
    /// <summary>
    /// Like the random variant, but the agent must also have a complete path to the sampled point,
    /// and there is no random fallback. Vector3.zero means no ring point was reachable.
    /// </summary>
    public virtual Vector3 LoadClosebyReachableVector3Destinations(Transform origin, Vector3 target, int rad)
    {
        Vector3[] arr = PhysicsUtility.EncircleVector3(target, rad);
        NavMeshHit hit = new NavMeshHit();
        
        if (arr.Length > 0)
        {
            arr = RandomizeBuiltinArray(arr);
            // One path object serves every attempt; CalculatePath overwrites it each time.
            NavMeshPath navMeshPath = new NavMeshPath();
            for (int index = 1; index < arr.Length - 1; ++index)
            {
                
                if (!RuntimeServices.EqualityOperator(arr[index], null) && NavMesh.SamplePosition(arr[index] + target, out hit, this.navAgent.height * 2f, 1 << (NavMesh.GetAreaFromName ("Walkable") & 31)))
                {
                    navAgent.CalculatePath(hit.position, navMeshPath);
                    if (navMeshPath.status == NavMeshPathStatus.PathComplete)
                    {
                        if (_currentValidNavDests.Count < 20)
                            _currentValidNavDests.Add(hit.position);
                        return hit.position;
                    }
                }
            }
        }
        
        return Vector3.zero;
    }
    
    /// <summary>
    /// This stores the raw ring point, not the sampled mesh position. Unfilled slots are dropped
    /// before GetClosestDest weighs them.
    /// </summary>
    public virtual Vector3 TargetForwardDestination(Transform origin, Transform target, int rad)
    {
        Vector3[] arr = PhysicsUtility.EncircleTarget(target, rad);
        Vector3[] sortableItems = new Vector3[arr.Length];
        NavMeshHit hit = new NavMeshHit();
        int validCount = 0;
        if (arr.Length > 0)
        {
            for (int index = 1; index < arr.Length; ++index)
            {
                if (!RuntimeServices.EqualityOperator(arr[index], null) && NavMesh.SamplePosition(arr[index], out hit, this.navAgent.height * 2f, 1 << (NavMesh.GetAreaFromName ("Walkable") & 31)))
                {
                    sortableItems[validCount] = arr[index];
                    ++validCount;
                }
            }
        }
        System.Array.Resize(ref sortableItems, validCount);
        // Of the points that passed sampling, the one nearest the critter wins, or Vector3.zero if
        // none passed.
        return GetClosestDest(sortableItems);
    }
    /// <summary>
    /// Ring points keep the target's height before sampling. Returns the nearest hit, or zero when
    /// no point landed on the mesh.
    /// </summary>
    public virtual Vector3 EncircleTargetForNav(Vector3 target, int rad)
    {
        Vector3[] arr = PhysicsUtility.EncircleVector3(target, rad);
        Vector3[] sortableItems = new Vector3[arr.Length];
        NavMeshHit hit = new NavMeshHit();
        int validCount = 0;
        if (arr.Length > 0)
        {
            for (int index = 0; index < arr.Length; ++index)
            {
                if (!RuntimeServices.EqualityOperator(arr[index], null))
                {
                    Vector3 trueDest = arr[index] + target;
                    trueDest.y = target.y;
                    if (NavMesh.SamplePosition(trueDest, out hit, this.navAgent.height * 2f, 1 << (NavMesh.GetAreaFromName ("Walkable") & 31)))
                    {
                        // The sampled mesh position is kept here, unlike TargetForwardDestination,
                        // which keeps the raw ring point.
                        sortableItems[validCount] = hit.position;
                        ++validCount;
                    }
                }
            }
        }
        System.Array.Resize(ref sortableItems, validCount);
        return GetClosestDest(sortableItems);
    }
    /// <summary>
    /// Returns every sampled hit in ring order without choosing one. The array keeps the ring's
    /// full length, so slots after the last hit stay Vector3.zero.
    /// </summary>
    public virtual Vector3[] EncircleTargetForNavGetAll(Vector3 target, int rad)
    {
        Vector3[] arr = PhysicsUtility.EncircleVector3(target, rad);
        Vector3[] sortableItems = new Vector3[arr.Length];
        NavMeshHit hit = new NavMeshHit();
        int validCount = 0;
        if (arr.Length > 0)
        {
            for (int index = 0; index < arr.Length; ++index)
            {
                if (!RuntimeServices.EqualityOperator(arr[index], null))
                {
                    Vector3 trueDest = arr[index] + target;
                    trueDest.y = target.y;
                    if (NavMesh.SamplePosition(trueDest, out hit, this.navAgent.height * 2f, (1 << (NavMesh.GetAreaFromName("Walkable")))))
                    {
                        sortableItems[validCount] = hit.position;
                        ++validCount;
                    }
                }
            }
        }
        return sortableItems;
    }
    /// <summary>
    /// Scans for the entry nearest the critter. The &lt;= test lets a later entry win a tie. An
    /// empty array returns Vector3.zero, which matches the no-result value of the destination
    /// helpers above.
    /// </summary>
    public virtual Vector3 GetClosestDest(Vector3[] dest)
    {
        Vector3 closest = Vector3.zero;
        float challenger = float.PositiveInfinity;
        for (int index = 0; index < dest.Length; ++index)
        {
            if (!RuntimeServices.EqualityOperator(dest[index], null))
            {
                float distance = Vector3.Distance(dest[index], this._transform.position);
                if (distance <= challenger)
                {
                    closest = dest[index];
                    challenger = distance;
                }
            }
        }
        return closest;
    }
    public virtual Health GetHealth()
    {
        return health;
    }
    /// <summary>
    /// Returns the first food source whose PickablePlant is not yet picked, or null. A picked plant
    /// is noted during the loop and removed only after it ends. Only the last picked one found is
    /// removed per call, so several picked plants take several calls to clear.
    /// </summary>
    public virtual Transform GetPickablePlantTransfrom()
    {
        Transform pickPlantThatsNotBeingPicked = null;
        List<Transform> transformList = new List<Transform>();

        foreach (Transform transform in foodSources)
        {
            PickablePlant pickablePlant = (PickablePlant) transform.GetComponent(typeof(PickablePlant));
            if (pickablePlant != null)
            {
                if (pickablePlant.WasPicked())
                {
                    pickPlantThatsNotBeingPicked = transform;
                }
                else
                {
                    transformList.Add(transform);
                }
            }
        }
        if (pickPlantThatsNotBeingPicked != null)
            foodSources.Remove(pickPlantThatsNotBeingPicked);

        return transformList.Count > 0 ? transformList[0] : null;
    }
    
    /// <summary>
    /// Compares heights only: the critter counts as upside down when lowestPoint sits above the
    /// root transform.
    /// </summary>
    public virtual bool IsUpsideDown()
    {
        return this.lowestPoint.position.y > this._transform.position.y;
    }
    /// <summary>
    /// Only speed is changed, drawn from the default plus or minus 0.5. A default of 3 gives a
    /// speed between 2.5 and 3.5.
    /// </summary>
    public virtual void SetVariedNavAgentStoppingDistanceSpeed()
    {
        this.navAgent.speed = UnityEngine.Random.Range(this.defaultNavAgentSpeed - 0.5f, this.defaultNavAgentSpeed + 0.5f);
    }

    public virtual void HandleCombatAnimation()
    {
        
    }
    /// <summary>
    /// Writes the state to the animator's TransitionState integer and lets UpdateBodyAudioSound
    /// pick a clip for it. The state is recorded in currentEnemyTransitionState only afterwards, so
    /// the audio step runs before that field changes.
    /// </summary>
    public virtual void SetTransitionStateAnimationSpeed(EnemyTransitionState et, float s)
    {
        this._animator.SetInteger("TransitionState", (int)et);
        UpdateBodyAudioSound(et);
        currentEnemyTransitionState = et;
    }
}
