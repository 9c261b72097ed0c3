using System;
using UnityEngine;

/// <summary>
/// Drives a Rigidbody from the input InputController writes each frame: the horizontal velocity is
/// inputMoveDirection (world space, length up to 1) times MaxSpeed, and a jump press while standing
/// on something sets the upward speed to JumpSpeed; gravity and collisions are the physics'. It
/// counts as standing when, since the last FixedUpdate, a collision touched it from below.
/// </summary>
[Serializable]
[RequireComponent(typeof(Rigidbody))]
public class PlayerMotor : MonoBehaviour
{
	public float MaxSpeed = 6f;

	public float JumpSpeed = 5f;

	[NonSerialized]
	public Vector3 inputMoveDirection = Vector3.zero;

	[NonSerialized]
	public bool inputJump;

	private Rigidbody _rigidbody;

	private bool grounded;

	private bool jumpHeld;

	public virtual void Awake()
	{
		_rigidbody = (Rigidbody)GetComponent(typeof(Rigidbody));
	}

	public virtual void FixedUpdate()
	{
		Vector3 velocity = _rigidbody.velocity;
		velocity.x = inputMoveDirection.x * MaxSpeed;
		velocity.z = inputMoveDirection.z * MaxSpeed;
		// A held button jumps once; it has to be let go before the next jump.
		if (inputJump && !jumpHeld && grounded)
			velocity.y = JumpSpeed;
		jumpHeld = inputJump;
		_rigidbody.velocity = velocity;
		grounded = false;
	}

	public virtual void OnCollisionStay(Collision col)
	{
		foreach (ContactPoint contact in col.contacts)
			if (contact.normal.y > 0.7f)
				grounded = true;
	}
}
