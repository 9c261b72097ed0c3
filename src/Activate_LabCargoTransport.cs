/*
 * Makes a rigidbody hover, right itself and drift along a hover direction while it is toggled on
 * by Activate, with a looping hover sound. Update, running on a timer of roughly one second, draws
 * power and gets a new travel direction from PhysicsUtility. FixedUpdate applies that direction as
 * a relative force every physics step and adds an upright torque. Trigger callbacks track the
 * rigidbodies resting in the cargo area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class Activate_LabCargoTransport : MonoBehaviour
{
	private Transform _transform;

	private Rigidbody _rigidbody;

	public float MinHoverHeight;

	public float MaxHoverHeight;

	public AudioClip HoverClip;

	public float HoverForce;

	public LayerMask RaycastLayer;

	private float gravityMagnitudeModifier;

	private AudioSource hoverAudio;

	private bool activated;

	private int ignoreRaycastLayer;

	/// <summary>
	/// A body is added once per trigger enter, so a rigidbody with two colliders is listed twice.
	/// Each exit removes only one entry.
	/// </summary>
	private List<Rigidbody> cargoRigidbodies;

	private PowerConsumer powerConsumer;

	private int triggerRigidbodyCounter;

	private float counter;

	public float HoverCorrectionForce;

	private float groundDistance;

	private float uprightStability;

	private float uprightSpeed;

	private float predictedUpModifier;

	private Vector3 forceDirection;

	private Vector3 travelDir;

	private Vector3 torqueVector;

	private Vector3 predictedUp;

	public Activate_LabCargoTransport()
	{
		MinHoverHeight = 1f;
		MaxHoverHeight = 2f;
		HoverForce = 10f;
		gravityMagnitudeModifier = 1f;
		cargoRigidbodies = new List<Rigidbody>();
		HoverCorrectionForce = 0.4f;
		uprightStability = 0.3f;
		uprightSpeed = 3f;
		forceDirection = Vector3.up;
	}

	public virtual void Awake()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		powerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));
		AudioManager instance = AudioManager.GetInstance();
		hoverAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_hover");
		hoverAudio.loop = true;
		hoverAudio.clip = HoverClip;
	}

	public virtual IEnumerator Activate()
	{
		activated = !activated;
		if (activated)
		{
			hoverAudio.Play();
		}
		else
		{
			hoverAudio.Stop();
		}
		yield return null;
	}

	public virtual void Start()
	{
		// 57.29578 converts radians to degrees, because AngleAxis takes degrees and angular
		// velocity is in radians. With the defaults this gives 57.29578 × 0.3 / 3 ≈ 5.73.
		predictedUpModifier = 57.29578f * uprightStability / uprightSpeed;
		ignoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		// Only colliders without the IgnorePlayerTrigger tag that carry a Rigidbody on their own
		// transform are counted.
		if (!col.CompareTag("IgnorePlayerTrigger") && (bool)(UnityEngine.Object)(Rigidbody)col.transform.GetComponent(typeof(Rigidbody)))
		{
			triggerRigidbodyCounter++;
			cargoRigidbodies.Add((Rigidbody)col.transform.GetComponent(typeof(Rigidbody)));
		}
	}

	public virtual void OnTriggerExit(Collider col)
	{
		if (!col.CompareTag("IgnorePlayerTrigger") && (bool)(UnityEngine.Object)(Rigidbody)col.transform.GetComponent(typeof(Rigidbody)))
		{
			triggerRigidbodyCounter--;
			cargoRigidbodies.Remove((Rigidbody)col.transform.GetComponent(typeof(Rigidbody)));
			// With two bodies still inside, this gives 1 × (1 + 2) = 3.
			gravityMagnitudeModifier = 1f * (float)(1 + triggerRigidbodyCounter);
		}
	}

	public virtual void Update()
	{
		if (activated && enabled)
		{
			// The timer only advances while the transport is activated and enabled, so the first
			// power draw and direction update come just over one second after activation.
			if (!(counter <= 1f))
			{
				counter = 0;
				if ((bool)powerConsumer && powerConsumer.HasPower())
				{
					powerConsumer.UsePowerPerSecond();
				}
				travelDir = PhysicsUtility.GetHoverDirection(_rigidbody, _transform.position, 1.5f, HoverCorrectionForce, RaycastLayer);
			}
			counter += Time.deltaTime;
		}
	}

	public virtual void FixedUpdate()
	{
		if (enabled && activated)
		{
			// Rotates the current up vector by the spin expected over the next moment, so the
			// torque acts against where the body is heading rather than where it is now.
			predictedUp = Quaternion.AngleAxis(_rigidbody.angularVelocity.magnitude * predictedUpModifier, _rigidbody.angularVelocity) * _transform.up;
			torqueVector = Vector3.Cross(predictedUp, forceDirection);
			// The cross product of the predicted up and world up gives the correcting axis, and
			// with uprightSpeed 3 the gain is 3 × 3 × 2 = 18.
			_rigidbody.AddTorque(torqueVector * uprightSpeed * uprightSpeed * 2f);
			_rigidbody.AddRelativeForce(travelDir);
		}
	}

	public virtual void Main()
	{
	}
}
