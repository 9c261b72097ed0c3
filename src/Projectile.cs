using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled shot (ion bolt, turret round). The shooter takes it from its queue, places it and calls
/// Fire; the shot then flies for at most LifeTime seconds, and after a hit or when its time is up it
/// is switched off and put back in the queue it was given. Its impact collider stays off until it is
/// EnableImpactColliderDist from where it was fired, so it does not hit its own shooter. With a
/// TurnSpeed it bends toward the target the shooter gave it.
/// </summary>
[Serializable]
public class Projectile : MonoBehaviour
{
	[Tooltip("Force put on the shot along its forward axis when fired; 0 when the shooter pushes it")]
	public float Speed;

	[Tooltip("How fast the shot turns toward its target (Slerp rate a second); 0 flies straight")]
	public float TurnSpeed;

	public float LifeTime = 5f;

	public float EnableImpactColliderDist = 2f;

	public bool ReturnOnImpact = true;

	private Transform _transform;

	private Rigidbody _rigidbody;

	private Collider impactCollider;

	private Queue<GameObject> projectileQueue;

	private Transform target;

	private Vector3 firedPosition;

	private float firedTime;

	private bool fired;

	public virtual void Awake()
	{
		GetTransform();
		GetRigidbody();
		impactCollider = (Collider)GetComponent(typeof(Collider));
	}

	public virtual Transform GetTransform()
	{
		if (!_transform)
			_transform = transform;
		return _transform;
	}

	public virtual Rigidbody GetRigidbody()
	{
		if (!_rigidbody)
			_rigidbody = (Rigidbody)GetComponent(typeof(Rigidbody));
		return _rigidbody;
	}

	public virtual void SetProjectileQueue(Queue<GameObject> queue)
	{
		projectileQueue = queue;
	}

	public virtual void SetTarget(Transform t)
	{
		target = t;
	}

	public virtual Vector3 GetFiredPosition()
	{
		return firedPosition;
	}

	public virtual void Fire()
	{
		fired = true;
		firedTime = Time.time;
		firedPosition = GetTransform().position;
		if (impactCollider)
			impactCollider.enabled = EnableImpactColliderDist <= 0;
		if (Speed > 0 && GetRigidbody())
			_rigidbody.AddForce(_transform.forward * Speed);
	}

	public virtual void Update()
	{
		if (!fired)
			return;
		if (impactCollider && !impactCollider.enabled && (_transform.position - firedPosition).sqrMagnitude >= EnableImpactColliderDist * EnableImpactColliderDist)
			impactCollider.enabled = true;
		if (target && TurnSpeed > 0)
		{
			Quaternion look = Quaternion.LookRotation(target.position - _transform.position);
			_transform.rotation = Quaternion.Slerp(_transform.rotation, look, TurnSpeed * Time.deltaTime);
			if (GetRigidbody())
				_rigidbody.velocity = _transform.forward * _rigidbody.velocity.magnitude;
		}
		if (Time.time - firedTime >= LifeTime)
			ReturnToQueue();
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		if (fired && ReturnOnImpact)
			ReturnToQueue();
	}

	private void ReturnToQueue()
	{
		fired = false;
		target = null;
		if (GetRigidbody())
		{
			_rigidbody.velocity = Vector3.zero;
			_rigidbody.angularVelocity = Vector3.zero;
		}
		gameObject.SetActive(false);
		if (projectileQueue != null && !projectileQueue.Contains(gameObject))
			projectileQueue.Enqueue(gameObject);
	}
}
