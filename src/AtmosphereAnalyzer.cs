/*
 * Flies a powered drone around the horizontal bounds of an area collider, then brings it back to
 * its spawn pose. Start records that pose, parks the rigidbody as kinematic without gravity, and
 * starts four loops: target picking every 30 s, wing flapping, strobing that drains power, and
 * hover sampling each second. Launch or SetInFlight turns on physics and sets activated. Update
 * then steers toward the target, computes an upright torque and starts Accelerate bursts, and
 * FixedUpdate applies that torque and the hover force. Once DoLand is called, new targets are the
 * landing pad, and reaching it starts Dock, which clears isBusy. All motion depends on
 * PowerConsumer.HasPower.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;
using Console = System.Console;
using Math = System.Math;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[Serializable()]
public class AtmosphereAnalyzer : MonoBehaviour
{
	private Transform _transform;
	private Rigidbody _rigidbody;
	public AudioClip HoverSound;
	public AudioClip ExpandWingsSound;
	public AudioClip LandSound;
	public AudioClip BeepSound;
	public Transform LandingPad;
	public float CenterOfMassZ;
	public float Speed;
	public LayerMask RaycastLayer;
	public float HoverForce;
	public Collider AnalyzerArea;
	public bool DoDebug;
	private Transform wing;
	private AudioSource beepAudio;
	private AudioSource vehicleAudio;
	private bool activated;
	private Light strobeLight;
	private PowerConsumer powerConsumer;
	private Vector3 startWingPos;
	private Vector3 landingPadPosition;
	private bool doStrobe;
	private Vector3 target;
	public bool isLanding;
	private float uprightStability;
	private float uprightSpeed;
	private float predictedUpModifier;
	private bool reachedLandingPoint;
	private int collisionCounter;
	private bool isBusy;
	private float groundDistance;
	private Vector3 travelDir;
	public float HoverCorrectionForce;
	private float counter;
	private Quaternion initRotation;
	private Vector3 initPosition;
	private bool accelerating;
	private Vector3 torqueVector;
	private float dot;

	/// <summary>
	/// These are default values; values serialized in the inspector replace the public ones.
	/// </summary>
	public AtmosphereAnalyzer()
	{
		CenterOfMassZ = -1f;
		Speed = 5f;
		HoverForce = 15f;
		uprightStability = 0.3f;
		uprightSpeed = 1.5f;
		travelDir = new Vector3(0, 5f, 0);
		HoverCorrectionForce = 0.4f;
	}

	public virtual void Awake()
	{
		_transform = transform;
		_rigidbody = (Rigidbody) _transform.GetComponent(typeof(Rigidbody));
		var audioManager = AudioManager.GetInstance();
		beepAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default,"_beep");
		vehicleAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default,"_vehicle");
		beepAudio.priority = 100;
		vehicleAudio.priority = 100;
		strobeLight = (Light) _transform.Find("Point light").GetComponent(typeof(Light));
		powerConsumer = (PowerConsumer) _transform.GetComponent(typeof(PowerConsumer));
	}

	public virtual void Start()
	{
		wing = _transform.Find("RightWing");
		// Uses the pad's x and z but the area's centre height, so the point sits level with the
		// flight targets and IsNearTarget compares it horizontally.
		landingPadPosition = new Vector3(LandingPad.position.x,
			((Collider) AnalyzerArea.GetComponent(typeof(Collider))).bounds.center.y, LandingPad.position.z);
		initRotation = _transform.rotation;
		initPosition = _transform.position;
		beepAudio.clip = BeepSound;
		_rigidbody.centerOfMass = new Vector3(0, 0, CenterOfMassZ);
		// With stability 0.3 and speed 1.5 this is about 11.46 degrees per rad/s, which predicts
		// where the up axis will point 0.2 s ahead.
		predictedUpModifier = 180 / Mathf.PI * uprightStability / uprightSpeed;
		_rigidbody.useGravity = false;
		_rigidbody.isKinematic = true;
		startWingPos = wing.localEulerAngles;
		StartCoroutine(GenerateTargets());
		StartCoroutine(RotateWings());
		StartCoroutine(DoStrobe());
		StartCoroutine(HandleHoverDistances());
	}

	public virtual bool IsBusy()
	{
		return isBusy;
	}

	public virtual void DoLand()
	{
		isLanding = true;
	}

	public virtual Vector3 GetNextTargetPosition()
	{
		var position = AnalyzerArea.bounds.center;
		if (isLanding) return landingPadPosition;
		Vector3 ext = AnalyzerArea.bounds.extents;
		// Picks a random point inside the area's horizontal extents at the centre height.
		position += new Vector3(Random.Range(-ext.x, ext.x), 0, Random.Range(-ext.z, ext.z));
		return position;
	}

	public virtual IEnumerator Launch()
	{
		isBusy = true;
		isLanding = false;
		doStrobe = true;
		activated = true;
		// Gravity and dynamic physics come on only after a one-second delay.
		yield return new WaitForSeconds(1);
		_rigidbody.useGravity = true;
		_rigidbody.isKinematic = false;
		if (vehicleAudio.isPlaying) vehicleAudio.Stop();
		if (vehicleAudio.enabled)
		{
			vehicleAudio.clip = HoverSound;
			vehicleAudio.loop = true;
			vehicleAudio.Play();
		}
	}

	public virtual IEnumerator GenerateTargets()
	{
		while (true)
		{
			target = GetNextTargetPosition();
			yield return new WaitForSeconds(30);
		}
	}

	public virtual void SetInFlight()
	{
		// Coroutines cannot be started on an inactive GameObject, so the whole restart is skipped
		// in that case.
		if (_transform.gameObject.activeInHierarchy)
		{
			// Stopping all coroutines also ends HandleHoverDistances, so it is started again here
			// with the others.
			StopAllCoroutines();
			isBusy = true;
			doStrobe = true;
			StartCoroutine(GenerateTargets());
			StartCoroutine(RotateWings());
			StartCoroutine(DoStrobe());
			StartCoroutine(HandleHoverDistances());
			_rigidbody.useGravity = true;
			_rigidbody.isKinematic = false;
			activated = true;
		}
	}

	public virtual IEnumerator DoStrobe()
	{
		while (true)
		{
			if (enabled && activated && powerConsumer.HasPower() && doStrobe)
			{
				strobeLight.enabled = !strobeLight.enabled;
				// The beep only starts on the half-cycle where the light turns on.
				if (strobeLight.enabled && !beepAudio.isPlaying && beepAudio.enabled) beepAudio.Play();
			}

			// Power is drawn on every half-second tick, even when the strobe condition fails,
			// including while docked.
			powerConsumer.UsePowerPerSecond();
			yield return new WaitForSeconds(.5f);
		}
	}

	public virtual IEnumerator RotateWings()
	{
		if (vehicleAudio.isPlaying) vehicleAudio.Stop();
		vehicleAudio.clip = ExpandWingsSound;
		vehicleAudio.loop = false;
		vehicleAudio.Play();
		float counter = default(float);
		while (!isLanding)
		{
			if (powerConsumer.HasPower())
			{
				// One cycle rotates the wing up at 45°/s for 3 s, then down at 60°/s until 7 s,
				// then resets the counter. The counter only advances while powered, and the loop
				// ends once isLanding is set.
				if (counter <= 3f)
					wing.Rotate(Vector3.left * Time.deltaTime * 45);
				else if (counter <= 7f)
					wing.Rotate(Vector3.right * Time.deltaTime * 60);
				else if (counter <= 14) counter = 0;
				counter += Time.deltaTime;
			}

			yield return null;
		}
	}

	public virtual IEnumerator CloseWings()
	{
		if (vehicleAudio.isPlaying) vehicleAudio.Stop();
		vehicleAudio.clip = ExpandWingsSound;
		vehicleAudio.loop = false;
		vehicleAudio.Play();
		float counter = default(float);
		while (counter < 5f)
		{
			// The blend factor is large per frame (about 0.83 at 60 fps), so the wing snaps back
			// quickly, but the loop keeps running for 5 s.
			wing.localEulerAngles = Vector3.Lerp(wing.localEulerAngles, startWingPos, Time.deltaTime * 50);
			counter += Time.deltaTime;
			yield return null;
		}
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		// Counts contacts with the pad, and Dock resets the count to zero.
		if (col.gameObject.name == "LandingPadCollider") collisionCounter++;
	}

	public virtual IEnumerator Dock()
	{
		isBusy = true;
		_rigidbody.useGravity = false;
		_rigidbody.isKinematic = true;
		activated = false;
		isLanding = false;
		StartCoroutine(CloseWings());
		// The start height sets the halfway mark below which the descent slows down.
		var topPositionY = _transform.position.y;
		float landRate = 7f;
		float counter = 0;
		while (true)
		{
			if (enabled)
			{
				counter += Time.deltaTime;
				_transform.position = Vector3.MoveTowards(_transform.position, initPosition, Time.deltaTime * landRate);
				_transform.rotation = Quaternion.Lerp(_transform.rotation, initRotation, Time.deltaTime * 7);
				if (_transform.position.y < initPosition.y + (topPositionY - initPosition.y) / 2)
					landRate = Math.Max(landRate - Time.deltaTime * 2, 1.5f);
				// Reaching the exact pose is not guaranteed, so the 15 s cap always ends the loop,
				// and the snap below finishes the move.
				if (_transform.position == initPosition && _transform.rotation == initRotation)
					break;
				if (counter >= 15) break;
			}

			yield return null;
		}


		_transform.position = initPosition;
		_transform.rotation = initRotation;
		doStrobe = false;
		strobeLight.enabled = false;
		if (vehicleAudio.isPlaying) vehicleAudio.Stop();
		vehicleAudio.clip = LandSound;
		vehicleAudio.Play();
		yield return new WaitForSeconds(1);
		StartCoroutine(CloseWings());
		collisionCounter = 0;
		reachedLandingPoint = false;
		isBusy = false;
		StartCoroutine(Recharge());
		// isLanding was cleared above, so this picks a fresh random target for the next flight.
		target = GetNextTargetPosition();
	}
	

	public virtual IEnumerator HandleHoverDistances()
	{
		while (true)
		{
			
			if (enabled)
			{
				// Runs once per second. FixedUpdate applies the result as a relative force every
				// physics step, starting from the default (0, 5, 0).
				travelDir = PhysicsUtility.GetHoverDirection(_rigidbody, _transform.position, 20f, HoverCorrectionForce, RaycastLayer);
			}

			yield return new WaitForSeconds(1);
		}
	}


	public virtual bool IsNearTarget(Vector3 t1, Vector3 t2)
	{
		// Squared horizontal distance under 10, which is within about 3.16 units, ignoring height.
		return (new Vector3(t1.x, 0, t1.z) - new Vector3(t2.x, 0, t2.z)).sqrMagnitude < 10;
	}

	public virtual IEnumerator Recharge()
	{
		// This only waits and does nothing itself. It ends as soon as power returns or the drone
		// is activated.
		while (!powerConsumer.HasPower() && !activated)
			yield return new WaitForSeconds(1);
	}

	public virtual IEnumerator Accelerate()
	{
		accelerating = true;
		float counter = default(float);
		// Pushes forward every physics step for 2.5 s. The accelerating flag stops Update from
		// starting an overlapping burst.
		while (counter < 2.5f)
		{
			if (enabled && activated && powerConsumer.HasPower())
				_rigidbody.AddRelativeForce(Vector3.forward * Speed);
			counter += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}

		accelerating = false;
	}

	public virtual void FixedUpdate()
	{
		if (enabled && activated && powerConsumer.HasPower())
		{
			// The torque scale is uprightSpeed² × 2, which is 4.5 with the defaults.
			_rigidbody.AddTorque(torqueVector * uprightSpeed * uprightSpeed * 2);
			_rigidbody.AddRelativeForce(travelDir);
		}
	}

	public virtual void Update()
	{
		if (enabled && activated && powerConsumer.HasPower())
		{
			var relativePos = target - _transform.position;
			// With height zeroed, the drone only turns about the vertical axis.
			relativePos.y = 0;
			Quaternion targetRot = Quaternion.LookRotation(relativePos);

			_transform.rotation = Quaternion.Slerp(_transform.rotation, targetRot, Time.deltaTime * 2);

			if (!_rigidbody.isKinematic && _rigidbody.useGravity)
			{
				// Rotates the current up axis by the predicted spin angle (angular speed ×
				// predictedUpModifier); the cross product with world up then gives a torque back
				// toward upright.
				Vector3 futureUpVector = Quaternion.AngleAxis(_rigidbody.angularVelocity.magnitude * predictedUpModifier,
					                         _rigidbody.angularVelocity) * _transform.up;
				torqueVector = Vector3.Cross(futureUpVector, Vector3.up);
				if (!accelerating)
					StartCoroutine(Accelerate());
				else
					_rigidbody.angularVelocity *= 0.5f;
			}

			// The field counter limits this proximity check to about once per second.
			if (counter > 1)
			{
				counter = 0;
				if (IsNearTarget(target, _transform.position))
					if (target == landingPadPosition)
						StartCoroutine(Dock());
					else
						target = GetNextTargetPosition();
			}

			counter += Time.deltaTime;
		}
		else
		{
			// Without power while active, gravity and non-kinematic physics are switched back on so
			// the drone drops rather than hanging in the air. This does not apply while inactive:
			// Start and Dock set activated false and keep useGravity off, so this branch leaves it
			// parked or docking.
			if (activated && !_rigidbody.useGravity)
			{
				_rigidbody.useGravity = true;
				_rigidbody.isKinematic = false;
			}
		}
	}

	public virtual void Main()
	{
	}
}
