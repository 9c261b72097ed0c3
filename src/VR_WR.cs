/*
 * Runs a physics body along one of three routes, steering toward a target transform each frame
 * while a torque keeps it upright. ModSpeed sets phases: EndZonePoint at AccelerationSpeed for one
 * second, then the next route end at PlantFoodSpeed for half a second, then SprintSpeed. Touching
 * a "VRBall"-tagged object flashes CatchColor and retargets EndZonePoint; StopRoutes and Reset
 * restore the pose saved in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VR_WR : MonoBehaviour
{

	public Color CatchColor;

	public float AccelerationSpeed;

	public float PlantFoodSpeed;

	public float SprintSpeed;

	public Transform DeepRouteEndPoint;

	public Transform MediumRouteEndPoint;

	public Transform ShortRouteEndPoint;

	public Transform EndZonePoint;

	public Collider PlayerWall;

	private Color normalColor;

	private Transform _transform;

	private Rigidbody _rigidbody;

	private Vector3 startPosition;

	private Quaternion startRotation;

	private Collider _collider;

	private Renderer _renderer;

	private bool running;

	private Transform point;

	private float currentSpeed;

	/// <summary>
	/// Persists across StopRoutes and Reset, so each new run takes the next route.
	/// </summary>
	private int routeCounter;

	public float uprightSpeed;

	private float predictedUpModifier;

	private bool stabalizing;

	public VR_WR()
	{
		uprightSpeed = 2f;
	}

	public virtual void Start()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)transform.GetComponent(typeof(Rigidbody));
		_collider = (Collider)_transform.GetComponent(typeof(Collider));
		_renderer = (Renderer)_transform.GetComponent(typeof(Renderer));
		startPosition = _transform.position;
		startRotation = _transform.rotation;
		normalColor = _renderer.material.GetColor("_EmissionColor");
		Physics.IgnoreCollision(_collider, PlayerWall);
	}

	public virtual void StartRoutes()
	{
		running = true;
		StartCoroutine(RunRoute());
	}

	public virtual void StopRoutes()
	{
		running = false;
		_renderer.material.SetColor("_EmissionColor", normalColor);
		StopAllCoroutines();
		_rigidbody.velocity = Vector3.zero;
		_rigidbody.angularVelocity = Vector3.zero;
		_transform.position = startPosition;
		_transform.rotation = startRotation;
	}

	public virtual IEnumerator Reset()
	{
		_renderer.material.SetColor("_EmissionColor", normalColor);
		StopAllCoroutines();
		_rigidbody.velocity = Vector3.zero;
		_rigidbody.angularVelocity = Vector3.zero;
		_transform.position = startPosition;
		_transform.rotation = startRotation;
		yield return new WaitForSeconds(1f);
		StartCoroutine(RunRoute());
	}

	public virtual IEnumerator RunRoute()
	{
		// point is not set in Start; ModSpeed assigns it synchronously before its first wait,
		// which must happen before the loop reads point.position.
		StartCoroutine(ModSpeed());
		var fwd = default(Quaternion);
		while (true)
		{
			fwd = Quaternion.LookRotation(point.position - _transform.position);
			// Holds position and heading once within sqrt(15) ≈ 3.87 units of point; it keeps
			// looping and moves again if point changes or moves away.
			if (!((point.position - _transform.position).sqrMagnitude <= 15))
			{
				_transform.rotation = Quaternion.Slerp(_transform.rotation, fwd, Time.deltaTime * 5f);
				_rigidbody.MovePosition(_rigidbody.position + _transform.forward * currentSpeed * Time.deltaTime);
			}
			yield return null;
		}
	}

	public virtual IEnumerator ModSpeed()
	{
		point = EndZonePoint;
		currentSpeed = AccelerationSpeed;
		yield return new WaitForSeconds(1f);
		var routes = new Transform[] { ShortRouteEndPoint, MediumRouteEndPoint, DeepRouteEndPoint };
		// Wraps after the last route: counter 0, 1, 2 picks Short, Medium, Deep, then 3 resets to
		// 0 and Short repeats.
		if (routeCounter > routes.Length - 1)
			routeCounter = 0;
		point = routes[routeCounter];
		routeCounter++;
		currentSpeed = PlantFoodSpeed;
		yield return new WaitForSeconds(0.5f);
		currentSpeed = SprintSpeed;
	}

	public virtual void FixedUpdate()
	{
		var upVector = Vector3.up;
		// Turns up ahead along the angular velocity, then crosses it with world up for an axis
		// that rights the body; torque grows with uprightSpeed squared.
		var zeroUpPosition = Quaternion.AngleAxis(_rigidbody.angularVelocity.magnitude * predictedUpModifier, _rigidbody.angularVelocity) * _transform.up;
		var torqueVector = Vector3.Cross(zeroUpPosition, upVector);
		_rigidbody.AddTorque(torqueVector * uprightSpeed * uprightSpeed);
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		if (col.gameObject.CompareTag("VRBall"))
		{
			StartCoroutine(Catch());
			StartCoroutine(Stabalize());
		}
	}

	public virtual IEnumerator Stabalize()
	{
		yield return new WaitForSeconds(0.1f);
		stabalizing = true;
		// Sheds one unit/s of speed per second of physics time and stops once velocity is exactly
		// zero.
		while (_rigidbody.velocity != Vector3.zero)
		{
			_rigidbody.velocity = Vector3.MoveTowards(_rigidbody.velocity, Vector3.zero, Time.deltaTime);
			yield return new WaitForFixedUpdate();
		}
		stabalizing = false;
	}

	public virtual IEnumerator Catch()
	{
		_renderer.material.SetColor("_EmissionColor", CatchColor);
		// Sends the body back toward EndZonePoint; during ModSpeed's first second, its route
		// assignment later replaces this target.
		point = EndZonePoint;
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(FadeToColor(normalColor));
	}

	public virtual IEnumerator FadeToColor(Color col)
	{
		var t = default(float);
		while (t < 1.5f)
		{
			// Lerps from the current color, so the fade compounds and reaches col once t hits 1;
			// the final assignment sets it exactly.
			var lerpColor = Color.Lerp(_renderer.material.GetColor("_EmissionColor"), col, t);
			_renderer.material.SetColor("_EmissionColor", lerpColor);
			t += Time.deltaTime;
			yield return null;
		}
		_renderer.material.SetColor("_EmissionColor", col);
	}

	public virtual void Main()
	{
	}

}
