/*
 * Handles a nav-mesh critter settling back onto the mesh, its death sequence, and the
 * animation-event hooks for step, wing and attack effects. Death runs through _kill, which calls
 * HandleDeath to stop navigation, hand the body to gravity with an explosion push, silence effects
 * and switch to the dead animation. If a dead prefab is set, _kill spawns it, disables colliders,
 * swaps meshes through UpdateDeadMesh and hides the prefab later through WaitToDestroyGO.
 * HandleDeath sets killing and hasBeenKilled; the first blocks re-entry into _kill and the second
 * mutes later footstep and sound events. _kill ends by waiting for the body to slow and for
 * actionBusy/interruptBusy to clear, then disables the NavMeshAgent.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using System.Reflection;

public partial class EnemyCritterOnNavMesh:MonoBehaviour
{
    
    
    /// <summary>
    /// Coroutine that does nothing for sky droids. First it eases the world position toward the
    /// agent's position raised by startLocalPosition.y, then it eases the local position back to
    /// startLocalPosition. Each frame lerps from the current position with a SmoothStep factor, so
    /// the body closes in on the target rather than reaching it at a fixed time.
    /// </summary>
    public virtual IEnumerator LandOnNavMesh()
    {
        if (!IsSkyDroid)
        {
            // Stops the agent and suspends hovering height changes so neither moves the body while
            // it is positioned by hand; the hovering flag is restored at the end.
            NavigationMeshManager.StopReset(navAgent);
            doHoveringVertChange = false;

            Vector3 targetPos = navAgent.transform.position;
            targetPos.y += startLocalPosition.y;
            float timeToMove = .75f;

            float t = 0;
            // t grows by deltaTime/0.75 and stops at 0.75, so this phase lasts about 0.75 × 0.75 ≈
            // 0.56 s, not 0.75 s.
            while (t < timeToMove)
            {
                _transform.position = Vector3.Lerp(_transform.position, targetPos, Mathf.SmoothStep(0, 1, t));
                t += Time.deltaTime / .75f;
                // Past t ≈ 0.33 (about 0.25 s in), the squirm animation speed is set again on
                // every remaining frame.
                if(t > .33333f)
                    SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                yield return null;
            }

            timeToMove = .5f;
            t = 0;
            // Same pattern with 0.5: t stops at 0.5 after about 0.25 s.
            while (t < timeToMove)
            {
                _transform.localPosition = Vector3.Lerp(_transform.localPosition, startLocalPosition, Mathf.SmoothStep(0, 1, t));
                t += Time.deltaTime / .5f;
                yield return null;
            }
            _playFootstep();

            // Puts the agent's stopping distance and base offset back to their defaults before
            // navigation resumes.
            navAgent.stoppingDistance = defaultNavAgentStoppingDist;
            navAgent.baseOffset = defaultNavAgentOffset;
            // Only a living critter waits and snaps exactly to startLocalPosition, because the
            // lerps leave a small gap.
            if (!health.IsDead())
            {
                yield return new WaitForSeconds(.25f);
                SetTransitionStateAnimationSpeed(EnemyTransitionState.Squirm, 1f);
                _transform.localPosition = startLocalPosition;
            }

            // Cleared even when the critter died during the landing.
            isOffGround = false;

            doHoveringVertChange = true;
        }

    }

    public virtual void ForceEnablePhysics()
    {
        // The agent is stopped only when it is enabled and placed on the mesh; in either case the
        // rigidbody becomes dynamic and falls under gravity.
        if (navAgent.enabled && navAgent.isOnNavMesh)
            NavigationMeshManager.StopReset(navAgent);
        
        _rigidbody.isKinematic = false;
        _rigidbody.useGravity = true;
    }

    /// <summary>
    /// Fisher–Yates shuffle done in place; the returned array is the one passed in. With three
    /// items, i=2 swaps with a random index in 0..2, then i=1 swaps with 0..1. Empty and one-item
    /// arrays come back unchanged.
    /// </summary>
    public virtual Vector3[] RandomizeBuiltinArray(Vector3[] arr)
    {
        for (int i = arr.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);

            var temp = arr[i];
            arr[i] = arr[j];
            arr[j] = temp;
        }

        return arr;
    }

    public virtual void PruneNavDestList()
    {
        // Matches are gathered first and removed afterwards, because removing from the collection
        // inside its own foreach would throw.
        List<Vector3> removalList = new List<Vector3>();
        foreach(Vector3 dest in _currentValidNavDests)
        {
            if (Vector3.Distance(dest, _transform.position) > StalkDistance)
            {
                removalList.Add(dest);
            }
                
        }

        foreach (Vector3 dest in removalList)
            _currentValidNavDests.Remove(dest);
    }

    /// <summary>
    /// Puts the critter into its dead state, stopping tracking, AI state, navigation, damage
    /// colliders, effects and audio, and turns its rigidbodies into free physics bodies.
    /// </summary>
    public virtual void HandleDeath()
    {
        gameDataManager.Unmonitor(_transform);

        interruptState = InterruptState.IsDead;
        attackDistanceState = AttackDistanceState.Invalid;
        canSeePlayer = false;
        killing = true;
        hasBeenKilled = true;

        // Stores the killing flag in game data under the object's GUID plus "_killing".
        gameDataManager.SetData(gameDataSerializable.GUID + "_killing", killing);
                
        NavigationMeshManager.StopReset(navAgent);

        // Turns off the colliders that hurt the player, so the corpse cannot do damage.
        if (PlayerDamagingCollider != null &&PlayerDamagingCollider.Length > 0)
            foreach (Transform tr in PlayerDamagingCollider)
                tr.gameObject.SetActive(false);
        
        // Drag is zeroed so the explosion force from _addDeathForce carries the body fully.
        _rigidbody.drag = 0;
        _rigidbody.angularDrag = 0;
        _rigidbody.isKinematic = false;
        _rigidbody.useGravity = true;

        if (_childenRigidBodies != null && _childenRigidBodies.Count > 0)
        {
            foreach (Rigidbody childRigidBody in _childenRigidBodies)
            {
                childRigidBody.drag = 0;
                childRigidBody.angularDrag = 0;
                childRigidBody.isKinematic = false;
                // Child bodies start from rest, so only gravity and collisions move them from here
                // on.
                childRigidBody.angularVelocity = Vector3.zero;
                childRigidBody.velocity = Vector3.zero;
                childRigidBody.useGravity = true;
            }
        }
        
        StartCoroutine(_addDeathForce());

        if (dustFog != null)
            dustFog.Stop();
        UpdateBodyAudioSound(EnemyTransitionState.Dead);

        if (DeathSound)
            StartCoroutine(_playDeathSound());

        if (Turret)
        {
            Turret.enabled = false;
            Turret.SetIsOperational(false);
        }

        if (BottomImpactDistortionSystem)
        {
            ParticleSystem.EmissionModule em = BottomImpactDistortionSystem.emission;
            em.enabled = false;
        }

        if (FootStepsParticleSystems != null && FootStepsParticleSystems.Length > 0)
        {
            foreach (ParticleSystem ps in FootStepsParticleSystems)
            {
                ps.Stop();
                ParticleSystem.EmissionModule em = ps.emission;
                em.enabled = false;
                ps.gameObject.SetActive(false);
            }
        }

        SetTransitionStateAnimationSpeed(EnemyTransitionState.Dead, 1f);
    }

    public virtual IEnumerator _playDeathSound()
    {
        bodyAudio.enabled = true;
        // Plays only within 250 units of the player. Playback is stopped and a frame passes before
        // the clip and 3D settings are replaced.
        if (DeathSound && playerDistance < 250)
        {
            bodyAudio.Stop();
            yield return null;            
            bodyAudio.clip = DeathSound;
            bodyAudio.pitch = 1;
            bodyAudio.volume = 1f;
            bodyAudio.spatialBlend = 1.0f;
            bodyAudio.minDistance = 10;
            bodyAudio.priority = 100;
            bodyAudio.loop = false;
            bodyAudio.Play();
        }        
    }

    public virtual IEnumerator _kill()
    {
        // killing is set by HandleDeath, so a second call does nothing.
        if (!killing)
        {
            HandleDeath();
            if (DeadGO != null)
            {
                _deadGoInstance = GameObject.Instantiate(DeadGO, _transform.position, _transform.rotation);
                // With a dead prefab, the live body's colliders are turned off and the body is
                // frozen as kinematic, so the spawned prefab takes over visually.
                Collider[] cols = _transform.GetComponentsInChildren<Collider>();
                foreach (Collider col in cols)
                    col.enabled = false;
                _rigidbody.velocity = Vector3.zero;
                _rigidbody.angularVelocity = Vector3.zero;
                _rigidbody.isKinematic = true;

                UpdateDeadMesh();

                if (Turret != null)
                    Turret.gameObject.SetActive(false);
                
                var dgop = _deadGoInstance.GetComponent<DeadGOParticles>();
                if (dgop)
                    dgop.HandleDeath();
                
                StartCoroutine(WaitToDestroyGO());

            }
            else
            {
                // Without a dead prefab, the body tumbles freely for 8 s, then heavy drag and zero
                // spin bring it to rest.
                yield return new WaitForSeconds(8f);

                _rigidbody.drag = 5f;
                _rigidbody.angularDrag = DeathAngularDrag;
                _rigidbody.angularVelocity = Vector3.zero;
            }

            // Polls every 0.5 s until speed drops to 0.5 or below; in the prefab branch the
            // velocity is already zero, so this ends at once.
            while (_rigidbody.velocity.magnitude > 0.5f)
                yield return new WaitForSeconds(0.5f);

            _rigidbody.velocity = Vector3.zero;
            _rigidbody.Sleep();
            // The agent is disabled only after any running action or interrupt has finished.
            yield return StartCoroutine(_waitForActionsInterrupts());
            navAgent.enabled = false;
        }        
    }

    /// <summary>
    /// Polls every 0.2 s while either busy flag is set.
    /// </summary>
    public virtual IEnumerator _waitForActionsInterrupts()
    {
        while (actionBusy || interruptBusy)
            yield return new WaitForSeconds(0.2f);
    }

    public virtual IEnumerator _addDeathForce()
    {
        // Explosion of strength 15 and radius 15 centred on the critter itself, with upwards
        // modifier 7 so the push has a strong upward component.
        _rigidbody.AddExplosionForce(15f, _transform.position, 15f, 7f);

        yield return null;
    }
    
    private void UpdateDeadMesh()
    {
        // With a separate dead-mesh object, the live renderer is hidden and that object's renderer
        // and collider are enabled. Both components must exist on it.
        if (DeadMeshTransform)
        {
            if (meshedRenderer)
                meshedRenderer.enabled = false;
            else if (meshedFilter)
            {
                // The enabled property is looked up at runtime and set only if the filter's type
                // has one.
                PropertyInfo enabledProperty = meshedFilter.GetType().GetProperty("enabled");
                if (enabledProperty != null)
                    enabledProperty.SetValue(meshedFilter, false, null);
            }

            MeshRenderer mr = DeadMeshTransform.GetComponent<MeshRenderer>();
            mr.enabled = true;

            MeshCollider mc = DeadMeshTransform.GetComponent<MeshCollider>();
            mc.enabled = true;
        }
        else
        {
            MeshCollider mc = null;            
            // Turns off every child collider and deactivates every SymbioticJoint, with its scale
            // reset to one first.
            if (UpdateToDeadMeshCollider)
            {               
                Collider[] cols = _transform.GetComponentsInChildren<Collider>();
                foreach (Collider col in cols)
                    col.enabled = false;
                
                SymbioticJoint[] joints = _transform.GetComponentsInChildren<SymbioticJoint>();
                foreach (SymbioticJoint joint in joints)
                {
                    joint.transform.localScale = new Vector3(1,1,1);
                    joint.gameObject.SetActive(false);
                }                                
            }

            // Combines local scale with the parent's scale component by component; local (1,2,1)
            // under parent (2,2,2) gives (2,4,2). A parent transform is required here.
            Vector3 ogScale = _transform.localScale;
            ogScale.x *= _transform.parent.localScale.x;
            ogScale.y *= _transform.parent.localScale.y;
            ogScale.z *= _transform.parent.localScale.z;
            if (meshedRenderer && DeadMesh)
            {
                // The swap and the added MeshCollider happen only when the mesh is not already the
                // dead one, so a second call does not add another collider.
                if (meshedRenderer.sharedMesh != DeadMesh)
                {                    
                    meshedRenderer.sharedMesh = DeadMesh;
                    if (UpdateToDeadMeshCollider)
                    {
                        _transform.localScale = ogScale;
                        mc = _transform.gameObject.AddComponent(typeof(MeshCollider)) as MeshCollider;
                        // The added collider is convex and uses the dead mesh.
                        mc.convex = true;
                        mc.sharedMesh = DeadMesh;
                    }
                }
            }
            else if (meshedFilter && DeadMesh)
            {
                if (meshedFilter.sharedMesh != DeadMesh)
                {                    
                    meshedFilter.sharedMesh = DeadMesh;
                    if (UpdateToDeadMeshCollider)
                    {
                        _transform.localScale = ogScale;
                        mc = _transform.gameObject.AddComponent(typeof(MeshCollider)) as MeshCollider;
                        mc.convex = true;
                        mc.sharedMesh = DeadMesh;
                    }
                }
            }
        }        
    }

    public virtual IEnumerator WaitToDestroyGO()
    {
        int max = 0;
        // Checks once a second while the player is within DestroyDeadDist, for at most 31 checks
        // (about 31 s). After that comes a random 5–10 s wait, and then the dead prefab is
        // deactivated.
        while (Vector3.Distance(_transform.position, player.position) < DestroyDeadDist)
        {
            max++;
            yield return new WaitForSeconds(1f);

            if(max > 30)
                break;
            
        }

        yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 10f));
        _deadGoInstance.SetActive(false);
    }

    public virtual void _playFootstep()
    {
        // Reactivates and restarts the particle systems that HandleDeath turned off; does nothing
        // once the critter has been killed.
        if (!hasBeenKilled && FootStepsParticleSystems !=null && FootStepsParticleSystems.Length > 0)
        {
            foreach (ParticleSystem ps in FootStepsParticleSystems)
            {
                if (!ps.gameObject.activeSelf)
                    ps.gameObject.SetActive(true);

                ParticleSystem.EmissionModule em = ps.emission;
                em.enabled = true;
                
                if(!ps.isPlaying)
                    ps.Play();
            }                
        }
    }
    
    

    public virtual void AnimEventPlayStepSounds()
    {
        // Called from an animation event. Plays a random step clip at a pitch within 0.1 of
        // WalkingStepSoundPitch, for living, non-winged critters within 250 units of the player,
        // then fires the footstep particles.
        if (!hasBeenKilled && !IsWinged && WalkingStepSounds.Length>0 && playerDistance < 250f)
        {
            walkingStepAudio.pitch = UnityEngine.Random.Range(WalkingStepSoundPitch + 0.1f, WalkingStepSoundPitch - 0.1f);
            walkingStepAudio.clip = WalkingStepSounds[UnityEngine.Random.Range(0, WalkingStepSounds.Length)];
            walkingStepAudio.spatialBlend = 1.0f;
            walkingStepAudio.Play();            

            _playFootstep();
        }
    }

    public virtual void AnimEventPlayAttackSounds()
    {
        PlayAttackSound(true);
    }

    public virtual void AnimEventDoCombatParticles()
    {
        _doParticleAttackIfWarrented(true);
    }

    public virtual void AnimEventPlayWingSounds()
    {
        // Wing sounds use the walking-step audio source, so they replace any step sound that is
        // playing.
        if (!hasBeenKilled && FlappingWingSounds.Length > 0 && playerDistance < 250f)
        {
            walkingStepAudio.pitch = UnityEngine.Random.Range(FlappingWingSoundPitch + 0.1f, FlappingWingSoundPitch - 0.1f);
            walkingStepAudio.clip = FlappingWingSounds[UnityEngine.Random.Range(0, FlappingWingSounds.Length)];
            walkingStepAudio.spatialBlend = 1.0f;
            walkingStepAudio.Play();
        }
    }

    public virtual void AnimEventPlayFlappingSounds()
    {
        // Same selection as the wing-sound event, but played on the hood audio source so the two
        // do not cut each other off.
        if (!hasBeenKilled && FlappingWingSounds.Length > 0 && playerDistance < 250f)
        {
            flappingHoodAudio.pitch = UnityEngine.Random.Range(FlappingWingSoundPitch + 0.1f, FlappingWingSoundPitch - 0.1f);
            flappingHoodAudio.clip = FlappingWingSounds[UnityEngine.Random.Range(0, FlappingWingSounds.Length)];
            flappingHoodAudio.spatialBlend = 1.0f;
            flappingHoodAudio.Play();
        }
    }

    public new void Main ()
    {
        
    }
}
