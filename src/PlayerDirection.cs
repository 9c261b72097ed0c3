/*
 * Tracks where a first-person player is trying to move and probes the body's surroundings to
 * decide walking, jumping, falling and stepping up over low obstacles. SetVelocity turns a local
 * input vector into a world direction. Update smooths it into currentVelocity and recomputes the
 * feet, knee and chest points. PerformRaycasts casts from those points along the direction to set
 * the grounded and blocked flags. Update reads the flags left by the previous PerformRaycasts, and
 * PerformRaycasts reads the points left by the previous Update, so each works from the other's
 * last results.
 */
using UnityEngine;
using System;
using System.Text;

[System.Serializable]
public partial class PlayerDirection
{ 
    /// <summary>
    /// Requires the transform to carry a CapsuleCollider and a Rigidbody, which are fetched once
    /// here. Body height is fixed at 4 rather than read from the collider, so the knee and chest
    /// probes sit 1.6 and 3 units above the feet for any capsule size.
    /// </summary>
    public PlayerDirection(Transform p, PhysicsFPSWalker pfw) {
        jumpForce = 7.4f;
        lastFeedBlockedTime = -1f;
        startJumpTime = 1f;
        // Ring buffer of recent positions; it stays all zero until Reset or Update writes samples
        // into it.
        positions = new Vector3[4];
        player = p;
        physicsFPSWalker = pfw;

        UpdateGravity(physicsFPSWalker.GetPlayerManager().InZeroG());
        
        _collider = (CapsuleCollider)player.GetComponent(typeof(CapsuleCollider));
        _rigidbody = (Rigidbody)player.GetComponent(typeof(Rigidbody));
        defaultMass = _rigidbody.mass;
        height = 4f;
    }

    public virtual float GetHeight() {
        return _collider.height;
    }

    public virtual Rigidbody GetRigidbody() {
        return _rigidbody;
    }

    public virtual void UpdateGravity(bool isInZeroG) {
        inZeroG = isInZeroG;
    }

	public virtual void SetMovementSpeed(float s) {
		movementSpeed = s;
	}

    public virtual Vector3 GetOriginalDirection() {
        return originalDirectionPosition;
    }

	/// <summary>
	/// The input v is in player-local space. originalDirectionPosition keeps the unscaled world
	/// vector, while originalDirection is its unit-length copy used as the raycast direction.
	/// </summary>
	public virtual void SetVelocity(Vector3 v) {

        Vector3 d = player.TransformDirection(v);
        originalDirectionPosition = d;
        originalDirection = d;
        originalDirection.Normalize();

        if(HasXZVelocity(originalDirection)) {
            // For any nonzero v the normalized magnitude is 1, so the target becomes straight up,
            // for example v=(0,0,3) gives (0,1,0). When the world vector has no horizontal part,
            // the target is zero, so purely vertical input produces no movement.
            if(IsSteppingOverObstacle()) targetVelocity = new Vector3(0, Mathf.Abs(v.normalized.magnitude), 0);
            else targetVelocity = d;
        } else {
             targetVelocity = Vector3.zero;
        }
	}

    public virtual Vector3 GetTargetVelocity() {
        return targetVelocity;
    }

	public virtual bool RigidbodyHasXZVelocity() {
        Vector3 v = _rigidbody.velocity;
        v.y = 0;
		// Compares squared horizontal speed, so 0.0001 corresponds to 0.01 units per second.
		return v.sqrMagnitude > 0.0001f;
	}

	public virtual bool RigidbodyHasYVelocity() {
		// Only upward motion counts; a falling body returns false.
		return _rigidbody.velocity.y > 0.0001f;
	}

    public virtual float GetJumpForce() {
        return jumpForce;
    }

    public virtual void PrepareJump() {
        // The 0.43 passed here matches the 0.43 second window that IsJumping allows after a jump
        // starts.
        jumpForce = PhysicsUtility.calculateSpringJumpVector(feetPosition, kneePosition, 0.43f).y;
    }

    public virtual bool IsChestBlocked() {
        return isChestBlocked;
    }

    public virtual bool IsFeetBlocked() {
        return isFeetBlocked;
    }

    public virtual bool IsKneeBlocked() {
        return isKneeBlocked;
    }

    /// <summary>
    /// Compares a squared distance, so the real reach is about 1.41 units, or about 1.82 with an
    /// equipped examined item (3.3 squared).
    /// </summary>
    public virtual bool IsMovingInDirection() {
        // Bounds size / by 2
        float feetHitDistance = 2;

        if(physicsFPSWalker.GetPlayerManager().HasExamineObject()) {
            if(physicsFPSWalker.GetPlayerManager().GetExamineObject().IsItemEquipped()) {
                feetHitDistance = 3.3f;
            }
        }

        return (
            isFeetBlocked 
            && HasDirectionVelocity() 
            && (feetPosition - feetHit.point).sqrMagnitude < feetHitDistance
            );
    }

    /// <summary>
    /// Steps over when the obstacle ahead is steep enough and the player is standing. While
    /// jumping, feet blocked with the chest clear is enough if there is horizontal input, whether
    /// or not the knee is blocked. Otherwise only the feet may be blocked. Independently of the
    /// slope, a feet hit on an object tagged Climb also counts.
    /// </summary>
    bool DoStepOverObstacle() {
        var movingInDirection = IsMovingInDirection();

        // If the angle is too big we are stepping over an obstacle
        if(bottomToFootAngle > physicsFPSWalker.DoStepOverObstacleMinSlope
            && !physicsFPSWalker.IsCrouching() 
            && !physicsFPSWalker.IsProne()) {
            if(IsJumping()) {
                if(isFeetBlocked && isKneeBlocked && !isChestBlocked 
                    || isFeetBlocked && !isKneeBlocked && !isChestBlocked) {
                    if(HasDirectionVelocity()) {
                        lastFeedBlockedTime = Time.time;
                        return true;
                    }
                }

                if(movingInDirection && isFeetBlocked && !isKneeBlocked && !isChestBlocked) {
                    return true;
                }
            }

            // If this is a ladder just step up on to the ladder.
            if(movingInDirection && isFeetBlocked && !isKneeBlocked && !isChestBlocked) return true;
        }

        // The tag check only runs when movingInDirection holds, which requires isFeetBlocked, so
        // feetHit refers to a real hit.
        return movingInDirection && feetHit.transform.gameObject.CompareTag("Climb");
    }

    public virtual bool IsJumpingUp() {
       return IsJumping();
    }

    public virtual float GetStartJumpTime() {
        return startJumpTime;
    }

    /// <summary>
    /// Consumes the force computed by PrepareJump and records the start time and feet position that
    /// IsJumping measures against. Leaving -1 behind means a second read without a new PrepareJump
    /// returns -1.
    /// </summary>
    public virtual float GetJumpVelocity() {
        startJumpTime = Time.time;
        startJumpPosition = feetPosition;

        float jf = jumpForce;

        lastFeedBlockedTime = -1;
        jumpForce = -1; // reset it to -1, so it can't be used anymore
        return jf;
    }

    public virtual void SetCurrentJumpVelocity(float vel) {
        // nothing to do here
    }

    public virtual Vector3 GetFeetPosition() {
        return feetPosition;
    }

    public virtual Vector3 GetKneePosition() {
        return kneePosition;
    }

    /// <summary>
    /// A jump started at t=5.0 counts until t=5.43, or until the feet drop below their starting
    /// height, whichever comes first.
    /// </summary>
    public virtual bool IsJumping() {
        return startJumpTime > 0
            && (Time.time - startJumpTime) < 0.43f
            && feetPosition.y >= startJumpPosition.y;
    }

    public virtual bool IsGrounded() {
        return isGrounded;
    }

    public virtual bool IsWalking() {
        return HasDirectionVelocity() && IsGrounded();
    }

    /// <summary>
    /// Filling every sample with the current position makes the average equal the position, so
    /// IsXZPositionUnchanged is true right away.
    /// </summary>
    public virtual void Reset() {
        isFalling = false;
        for(int i=0; i<positions.Length; i++) {
            positions[i] = player.position;
        }
    }

    public virtual bool IsFalling() {
        return isFalling;
    }

    /// <summary>
    /// Any nonzero x or z passes; a NaN component fails both comparisons.
    /// </summary>
    public virtual bool HasXZVelocity(Vector3 v) {
        return 
            v.x > 0 || v.x < 0 ||
            v.z > 0 || v.z < 0;
    }

    public virtual bool HasDirectionVelocity() {
        return HasXZVelocity(originalDirection);
    }

    /// <summary>
    /// With a sample taken roughly every 0.25 seconds, this compares the mean of about the last
    /// second of positions to the current one, within float tolerance.
    /// </summary>
    public virtual bool IsXZPositionUnchanged() {
        Vector3 v = GetAverageDirection();
        return Mathf.Approximately(v.x, player.position.x)
        &&  Mathf.Approximately(v.z, player.position.z);
    }

    /// <summary>
    /// Returns the mean of the stored positions, not a direction vector.
    /// </summary>
    public virtual Vector3 GetAverageDirection() {
        Vector3 avg = new Vector3();
        for(int i=0; i<positions.Length; i++) avg += positions[i];
        return avg / positions.Length;
    }

    public virtual bool IsSteppingOverObstacle() {
        return isSteppingOverObstacle;
    }

    public virtual StepOverState GetStepOverState() {
        return stepOverState;
    }

    public virtual void Update(float deltaTime, float forceModifier, bool isRunning) {
        // The timer is checked before deltaTime is added, so the sample is taken on the frame
        // after it crosses 0.25 seconds. The index wraps before writing, so the oldest slot is
        // overwritten.
        if(positionCounter > 0.25f) {
            positionCounter = 0;
            if(positionIndex > positions.Length -1) positionIndex = 0;
            positions[positionIndex] = player.position;
            positionIndex++;
        }

        positionCounter += deltaTime;
        // movementSpeed is 0 until SetMovementSpeed is called, so the target stays zero before
        // that.
        Vector3 deltaTargetVelocity = targetVelocity * movementSpeed;

        isSteppingOverObstacle = DoStepOverObstacle();
		if(isSteppingOverObstacle) {
            // Replaces the vertical target with a fixed lift that is not scaled by movementSpeed.
            if(isRunning) deltaTargetVelocity.y = physicsFPSWalker.DoStepOverObstacleRunningModifier;
            else deltaTargetVelocity.y = physicsFPSWalker.DoStepOverObstacleWalkingModifier;

            stepOverState = StepOverState.SteppingOver;
            finishedSteppingOverCounter = 0; // Reset it while stepping over
		}
        else {
            // Check if it was stepping over
            if(stepOverState == StepOverState.SteppingOver) stepOverState = StepOverState.FinishedSteppingOver;

            // If we finished stepping out, count how many seconds we are out, before we turn off our flag of stepping over
            if(stepOverState == StepOverState.FinishedSteppingOver) finishedSteppingOverCounter += deltaTime;

            // After leaving a step-over, the counter grows each frame until it passes the post
            // duration. With a duration of 0.25 and frames of 0.1 seconds, it ends on the third
            // frame (0.3).
            if(finishedSteppingOverCounter > physicsFPSWalker.DoStepOverObstaclePostDuration) {
                // We completed stepping out
                if(isFeetBlocked && isKneeBlocked) physicsFPSWalker.GetPlayerVocalAudio().SetExercising();

                // Reset
                finishedSteppingOverCounter = 0;
                stepOverState = StepOverState.None;
            }

            // For the whole post duration the vertical target is held at zero. The counter is
            // reset on the frame it expires, so that frame is no longer limited.
            if(finishedSteppingOverCounter > 0) {
                if(physicsFPSWalker.ShowDebug) Debug.Log(Time.time + " PhysicsFPSWalker: limiting y velocity right after stepping over obstacle");

                // Prevent the y velocity from being applied the duration we are stepping over the obstacle
                deltaTargetVelocity.y = 0;
            }
		}

		// Doubles this frame's horizontal target velocity while super mode is on.
		if(physicsFPSWalker.IsSuperMode()) { deltaTargetVelocity.x *= 2.0f; deltaTargetVelocity.z *= 2.0f; }

        // currentVelocityDamp must persist between calls for SmoothDamp to ease smoothly, and
        // MovementModifierDuration is the smoothing time.
        currentVelocity = Vector3.SmoothDamp(currentVelocity, deltaTargetVelocity,
                                    ref currentVelocityDamp, physicsFPSWalker.MovementModifierDuration); 

        // Calculate the position at the bottom of the player
        feetPosition = new Vector3(player.position.x,
                                              player.position.y - _collider.bounds.extents.y + _collider.radius,
                                              player.position.z);
        // Feet sit at the center of the capsule's lower sphere. For position y 10, extents.y 2 and
        // radius 0.5, the feet are at 8.5, the knee at 10.1 and the chest at 11.5.
        kneePosition = feetPosition + Vector3.up * (height *.4f);
        chestPosition = feetPosition + Vector3.up * (height *.75f);
    }

    /// <summary>
    /// Marks a wall hit only when both knee and chest probes were blocked at contact;
    /// PerformRaycasts clears it once both are clear.
    /// </summary>
    public virtual void HandleOnCollisionEnter(Collision col) {
        if(isKneeBlocked) {
            if(isChestBlocked) {
                collidedIntoWall = true;
            }
        }
    }

    public virtual Vector3 GetCurrentVelocity() {
        return currentVelocity;
    }

    /// <summary>
    /// Allows horizontal correction only when not falling, not stepping over, and not airborne
    /// after a wall hit, and only if the smoothed velocity has a horizontal part.
    /// </summary>
    public virtual bool DoFixedUpdateXZVelocityChange() {
        // Don't auto-correct the x and z positions if we are still falling, or we aren't collidedIntoWall (unless we are grounded) or we are stepping over obstacles
        return !(IsFalling() || ((!IsGrounded() && collidedIntoWall) || IsSteppingOverObstacle())) && HasCurrentVelocity();
    }

    public virtual bool DoFixedUpdateYVelocityChange() {
        return IsSteppingOverObstacle() && HasDirectionVelocity();
    }

    public virtual bool HasOriginalDirection() {
        return 
            originalDirection.x > 0 || originalDirection.x < 0 ||
            originalDirection.z > 0 || originalDirection.z < 0;
    }

    public virtual bool HasCurrentVelocity() {
        return
            currentVelocity.x > 0 || currentVelocity.x < 0 ||
            currentVelocity.z > 0 || currentVelocity.z < 0;
    }

    public virtual bool IsStill() {
        return Mathf.Approximately(_rigidbody.velocity.x, 0) 
      && Mathf.Approximately(_rigidbody.velocity.y, 0)
      && Mathf.Approximately(_rigidbody.velocity.z, 0);
    }

    public virtual bool IsXDirectionBlocked() {
        return isXDirectionBlocked;
    }

    public virtual float GetBottomToFootAngle() {
        return bottomToFootAngle;
    }

    public virtual RaycastHit GetGroundHit() {
        return groundHit;
    }

    public virtual RaycastHit GetFeetHit() {
        return feetHit;
    }

    /// <summary>
    /// Grounded uses nine downward rays: one from the feet center and eight from offsets around it.
    /// The side offsets are 0.5 long and the diagonals about 0.71. The loop stops at the first hit,
    /// so groundHit holds that ray's result.
    /// </summary>
    public virtual void PerformRaycasts(LayerMask groundedLayerMask, float directionalBlockDistance) {
        // isGrounded checking
        float groundedRayDistance = 0.75f;
        Vector3[] directions = {
            Vector3.zero, 
            player.forward * 0.5f,
            player.forward * -0.5f,
            player.right * 0.5f,
            player.right * -0.5f,
            ( player.forward + player.right) * 0.5f,
            ( player.forward + -player.right) * 0.5f,
            ( -player.forward + player.right) * 0.5f,
            ( -player.forward + -player.right) * 0.5f
        };
        foreach(Vector3 d in directions) {
            if(physicsFPSWalker.ShowDebug) Debug.DrawRay(feetPosition + d, Vector3.down * groundedRayDistance, Color.green, 0.25f, false);
            isGrounded = Physics.Raycast(feetPosition + d, Vector3.down, out groundHit, groundedRayDistance, groundedLayerMask);
            if(isGrounded) {
                if(physicsFPSWalker.ShowDebug) Debug.Log(Time.time + " PhysicsFPSWalker: grounded hit " + groundHit.transform);
                break;
            }
        }

        // Feet raycast
        float scaledColliderRadius = _collider.radius * 0.5f;
        // A box with half-extents of half the collider radius is cast first; if it misses, a thin
        // ray 0.15 higher is tried as a fallback.
        isFeetBlocked = Physics.BoxCast(feetPosition,
                                        new Vector3(scaledColliderRadius, scaledColliderRadius, scaledColliderRadius),
                                        originalDirection,
                                        out feetHit,
                                        Quaternion.identity,
                                        directionalBlockDistance,
                                        groundedLayerMask);
        if(!isFeetBlocked) isFeetBlocked = Physics.Raycast(feetPosition + Vector3.up * 0.15f, originalDirection, out feetHit, directionalBlockDistance, groundedLayerMask);
        
        // Measures how far the hit surface tilts toward the player. Flat ground gives 0 and a
        // facing wall gives 90. A ramp rising 30 degrees toward the player has a normal at 120
        // degrees to the direction, giving 30.
        if(isFeetBlocked) bottomToFootAngle = Vector3.Angle(feetHit.normal, originalDirection) - 90;
        else bottomToFootAngle = 0;

        // Knee raycast
        isKneeBlocked = Physics.Raycast(kneePosition, originalDirection, out kneeHit, directionalBlockDistance, groundedLayerMask);
        // Chest raycast
        isChestBlocked = Physics.Raycast(chestPosition, originalDirection, out chestHit, directionalBlockDistance, groundedLayerMask);

        if(isFeetBlocked) Debug.DrawRay(feetPosition, originalDirection * directionalBlockDistance, Color.green, 0.01f, true);
        else Debug.DrawRay(feetPosition, originalDirection * directionalBlockDistance, Color.white, 0.01f, true);

        if(isKneeBlocked) Debug.DrawRay(kneePosition, originalDirection * directionalBlockDistance, Color.green, 0.01f, true);
        else Debug.DrawRay(kneePosition, originalDirection * directionalBlockDistance, Color.white, 0.01f, true);

        if(isChestBlocked) Debug.DrawRay(chestPosition, originalDirection * directionalBlockDistance, Color.green, 0.01f, true);
        else Debug.DrawRay(chestPosition, originalDirection * directionalBlockDistance, Color.white, 0.01f, true);

        // Casts along world negative x from the chest for 3 units, independent of where the player
        // faces.
        isXDirectionBlocked = Physics.Raycast(chestPosition, -Vector3.right, out xHit, 3f, groundedLayerMask);

        // Is falling
        isFalling = _rigidbody.velocity.y < 0 && !IsGrounded() && !IsSteppingOverObstacle(); 

        // If we hit a wall before, make sure we are no longer colliding
        if(collidedIntoWall && !isChestBlocked && !isKneeBlocked) collidedIntoWall = false;
    }

    /// <summary>
    /// The color tags are rich text for the Unity console. Building the string runs the live
    /// queries, including raycast-derived states and the walker's CanStandUp.
    /// </summary>
    public override string ToString() {
        return new StringBuilder()
            .Append("PlayerDirection: <color=grey>states</color>")
            .Append(" DoFixedUpdateXZVelocityChange=")
            .Append(DoFixedUpdateXZVelocityChange())
            .Append(", DoFixedUpdateYVelocityChange=")
            .Append(DoFixedUpdateYVelocityChange())
            .Append("\n")
            .Append("<color=orange>*</color> IsGrounded=")
            .Append(IsGrounded())
            .Append(", isFeetBlocked=")
            .Append(isFeetBlocked)
            .Append(", isKneeBlocked=")
            .Append(isKneeBlocked)
            .Append(", isChestBlocked=")
            .Append(isChestBlocked)
            .Append("\n")
            .Append("<color=orange>*</color> originalDirection=")
            .Append(originalDirection)
            .Append(", IsSteppingOverObstacle=")
            .Append(IsSteppingOverObstacle())
            .Append(", collidedIntoWall=")
            .Append(collidedIntoWall)
            .Append(", RigidbodyHasXZVelocity=")
            .Append(RigidbodyHasXZVelocity())
            .Append(", RigidbodyHasYVelocity=")
            .Append(RigidbodyHasYVelocity())
            .Append(", HasDirectionVelocity=")
            .Append(HasDirectionVelocity())
            .Append(", HasCurrentVelocity=")
            .Append(HasCurrentVelocity())
            .Append("\n")
            .Append("<color=orange>*</color> IsStill=")
            .Append(IsStill())
            .Append(", IsJumpingUp=")
            .Append(IsJumpingUp())
            .Append(", isFalling=")
            .Append(isFalling)
            .Append(", CanStandUp=")
            .Append(physicsFPSWalker.CanStandUp())
            .Append(", targetVelocity=")
            .Append(targetVelocity)
            .Append("\n")
            .Append(", IsXZPositionUnchanged=")
            .Append(IsXZPositionUnchanged())
            .ToString();
    }
}
