using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Lineman dummy: at the snap it drives forward along its facing for BlockDuration seconds at
/// BlockSpeed, then holds its ground. StopRoutes puts it back on its start pose; Reset does the
/// same and blocks again one second later, in step with the receivers.
/// </summary>
[Serializable]
public class VR_OL : MonoBehaviour
{
	public float BlockSpeed = 2f;

	public float BlockDuration = 1.5f;

	public Collider PlayerWall;

	private Transform _transform;

	private Rigidbody _rigidbody;

	private Collider _collider;

	private Vector3 startPosition;

	private Quaternion startRotation;

	private bool running;

	public virtual void Start()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		_collider = (Collider)_transform.GetComponent(typeof(Collider));
		startPosition = _transform.position;
		startRotation = _transform.rotation;
		if (_collider && PlayerWall)
			Physics.IgnoreCollision(_collider, PlayerWall);
	}

	public virtual void StartRoutes()
	{
		running = true;
		StartCoroutine(Block());
	}

	public virtual void StopRoutes()
	{
		running = false;
		StopAllCoroutines();
		ReturnToStart();
	}

	public virtual void Reset()
	{
		StopAllCoroutines();
		ReturnToStart();
		if (running)
			StartCoroutine(BlockAfter(1f));
	}

	private IEnumerator BlockAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		yield return StartCoroutine(Block());
	}

	private IEnumerator Block()
	{
		float startTime = Time.time;
		while (Time.time - startTime < BlockDuration)
		{
			Vector3 step = _transform.forward * BlockSpeed * Time.deltaTime;
			if (_rigidbody)
				_rigidbody.MovePosition(_rigidbody.position + step);
			else
				_transform.position += step;
			yield return null;
		}
	}

	private void ReturnToStart()
	{
		if (_rigidbody)
		{
			_rigidbody.velocity = Vector3.zero;
			_rigidbody.angularVelocity = Vector3.zero;
		}
		_transform.position = startPosition;
		_transform.rotation = startRotation;
	}
}
