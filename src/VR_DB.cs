/*
 * Moves a physics body toward a target transform each frame while a torque keeps it upright.
 * StartRoutes runs Cover, where ModSpeed aims first at VisitorEndZonePoint at 90% of MaxSpeed and
 * after one second chases WR at full speed; Intercept redirects it to HomeEndZonePoint. Touching a
 * "VRBall"-tagged object flashes CatchColor, fades back and bleeds off velocity. StopRoutes and
 * Reset cancel every coroutine and restore the pose saved in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class VR_DB : MonoBehaviour
{

	public Color CatchColor;

	public Transform WR;

	public Collider PlayerWall;

	private Color normalColor;

	public float MaxSpeed;

	public Transform HomeEndZonePoint;

	public Transform VisitorEndZonePoint;

	private Transform _transform;

	private Rigidbody _rigidbody;

	private Vector3 startPosition;

	private Quaternion startRotation;

	private Collider _collider;

	private Renderer _renderer;

	private bool running;

	private bool intercepted;

	private Transform point;

	public float uprightSpeed;

	private float predictedUpModifier;

	private float currentSpeed;

	private bool stabalizing;

	public VR_DB()
	{
		uprightSpeed = 2f;
	}

	public virtual void Start()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)GetComponent(typeof(Rigidbody));
		_collider = (Collider)GetComponent(typeof(Collider));
		_renderer = (Renderer)GetComponent(typeof(Renderer));
		startPosition = _transform.position;
		startRotation = _transform.rotation;
		normalColor = _renderer.material.GetColor("_EmissionColor");
		point = VisitorEndZonePoint;
		Physics.IgnoreCollision(_collider, PlayerWall);
	}

	public virtual void StartRoutes()
	{
		running = true;
		StartCoroutine(Cover());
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
		currentSpeed = 0;
		yield return new WaitForSeconds(1f);
		StartCoroutine(Cover());
	}

	public virtual void Intercept(Vector3 dir)
	{
		// ModSpeed still assigns WR when its one-second wait ends, so an Intercept inside that
		// first second is overridden.
		point = HomeEndZonePoint;
		intercepted = true;
	}

	public virtual IEnumerator Cover()
	{
		// ModSpeed runs at once up to its first wait, so point and currentSpeed are set before the
		// loop first reads them.
		StartCoroutine(ModSpeed());
		var fwd = default(Quaternion);
		while (true)
		{
			fwd = Quaternion.LookRotation(point.position - _transform.position);
			// Turns a fraction of the remaining angle each frame: at 60 fps that is 5/60 ≈ 0.083,
			// about 8% per frame.
			_transform.rotation = Quaternion.Slerp(_transform.rotation, fwd, Time.deltaTime * 5f);
			_rigidbody.MovePosition(_rigidbody.position + _transform.forward * currentSpeed * Time.deltaTime);
			yield return null;
		}
	}

	public virtual IEnumerator ModSpeed()
	{
		point = VisitorEndZonePoint;
		currentSpeed = MaxSpeed * 0.9f;
		yield return new WaitForSeconds(1f);
		point = WR;
		currentSpeed = MaxSpeed;
	}

	public virtual void FixedUpdate()
	{
		var upVector = Vector3.up;
		// Turns up ahead along the angular velocity; crossing it with world up gives an axis that
		// rights the body, length the sine of the tilt (1 at 90°), scaled by uprightSpeed squared
		// (4× at the default 2).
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
		// MoveTowards removes deltaTime of speed per physics step and returns exactly zero once
		// within that step, so the loop ends; 3 units/s takes about 3 seconds if nothing else
		// pushes.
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
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(FadeToColor(normalColor));
	}

	public virtual IEnumerator FadeToColor(Color col)
	{
		var t = default(float);
		while (t < 1.5f)
		{
			// Lerps from the already-blended color, so the fade compounds; Color.Lerp clamps t at
			// 1, so after about one second the color equals col.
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
