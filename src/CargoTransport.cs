/*
 * Drives a hovering transport that the player switches on and steers with Rewired player 0's axes
 * 2 and 3. StartTransport makes the Rigidbody kinematic and starts the motor audio ramp and the
 * wobble of the inner model. Every 0.15 seconds, HandlePositionAndRotation sphere-casts around the
 * body and picks unit move and turn targets. Update smooths these and applies yaw, and FixedUpdate
 * moves the body. While off, the body is non-kinematic and FixedUpdate applies an upright torque
 * instead. StopTransport ramps the motor down and ends every coroutine. Position and angles are
 * restored from GameDataManager.
 */
using UnityEngine;
using System.Collections;
using Rewired;

[System.Serializable]
public class CargoTransport : MonoBehaviour
{
	// Mod Gravity
	float gravityMagnitudeModifier = 1.0f;
	public float Speed = 8.5f;
	public float RotationSpeed = 3f;
	public float RaycastDistance = 3f;
	public float AdjustmentModifier = 2.5f;
	[Tooltip("The size of the sphere raycast to check against rocks and stuff")]
	public float RaycastSize = 2.0f;
	public float MinHoverHeight = 1.5f;
	public float MaxHoverHeight = 2.3f;
	public LayerMask RaycastLayer;
	public AudioClip SwitchSound;
	public AudioClip MotorSound;
	public AudioClip TurnSound;
	public AudioClip[] CollisionSounds;
	public AudioClip PowerStartupSound;
	public AudioClip PowerShutdownSound;
	public AudioClip ErrorSound;
	public float HoverForce = 15f;
	public float MotorSoundPitch = 0.7f;
	public Transform InnerCargoTransport;
	public Transform Raycaster;
	public Transform RearRaycaster;
	private Collider _triggerCollider;
	private Player replayer;
	private AudioSource switchAudio;
	private AudioSource transportAudio;
	private Transform _transform;
	private Rigidbody _rigidbody;
	private bool inParking = false;
	private float activeMinHoverHeight = 4f;
	private float activeMaxHoverHeight = 5f;
	private float uprightStability = 0.3f;
	private float uprightSpeed = 3f;
	private bool activated = false;
	private GameDataManager gameDataManager;
	private PlayerAudio playerAudio;
	private PhysicsFPSWalker physicsFPSWalker;
	private Rigidbody playerRigidbody;
	private Transform player;
	private float startTransportTime;
	private Coroutine stopAudioRoutine;
	private int lastIndex = -1;
	private float horizontal;
	private float vertical;
	private Vector3 movementPosition;
	private Vector3 turnAngle;
	/// <summary>
	/// Seconds since the last sensing pass. A pass runs once this exceeds 0.15.
	/// </summary>
	private float posCounter = 0;
	private float lastCollisionTime;
	private Vector3 targetPosition;
	private Vector3 targetRotation;
	private Vector3 workingPosition;
	private Vector3 workingRotation;
	/// <summary>
	/// These feed the upright torque in FixedUpdate. Their ratio sets how far ahead the tilt is
	/// predicted, and the square of the speed scales the torque.
	/// </summary>
	private float predictedUpStability = 0.5f;
	private float predictedUpSpeed = 3.0f;
	public float UprightModifier = 1f;

	public virtual void Awake ()
	{
		_transform = transform;
		_rigidbody = _transform.GetComponent(typeof(Rigidbody)) as Rigidbody;
		_triggerCollider = _transform.GetComponent(typeof(Collider)) as Collider;
		replayer = ReInput.players.GetPlayer(0);

    	activeMinHoverHeight = MinHoverHeight;

		AudioManager audioManager = AudioManager.GetInstance();
		// Both sources live on the transport. The motor loops, and the switch source also carries
		// the collision sounds.
		transportAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_transport");
		transportAudio.loop = true;
		transportAudio.playOnAwake = false;
		transportAudio.minDistance = 2.0f;
		transportAudio.clip = MotorSound;
		transportAudio.priority = 50;
		transportAudio.volume = 0.45f;
		transportAudio.pitch = MotorSoundPitch;

		switchAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_switch");
		switchAudio.playOnAwake = false;
		switchAudio.clip = SwitchSound;
		switchAudio.priority = 50;
		gameDataManager = GameDataManager.GetInstance();
	}

	public virtual Rigidbody GetRigidbody(){
		return _rigidbody;
	}

	public virtual void Start ()
	{	player = GameObject.FindWithTag("Player").transform;
		playerAudio = player.GetComponent(typeof(PlayerAudio)) as PlayerAudio;
		physicsFPSWalker = player.GetComponent(typeof(PhysicsFPSWalker)) as PhysicsFPSWalker;
		playerRigidbody = player.GetComponent(typeof(Rigidbody)) as Rigidbody;
		
		// After the saved pose is applied, the activation is stored as false, so the transport
		// always starts switched off.
		gameDataManager.Monitor(_transform);
		_transform.position = gameDataManager.GetPosition(_transform);
		_transform.eulerAngles = gameDataManager.GetEulerAngles(_transform);
		_rigidbody.isKinematic = false;

		activated = false;
		gameDataManager.SetData(gameObject, activated);
	}

	public virtual bool IsActivated(){
		return activated;
	}

	public virtual void StopTransport(){
		gameDataManager.SetData(gameObject, activated);
		// StartCoroutine runs StopTransportAudio up to its first yield right away. It therefore
		// reads activated before this method clears it, and the shutdown sound plays only when a
		// running transport is stopped.
		stopAudioRoutine = StartCoroutine(StopTransportAudio());

		activated = false;
		_rigidbody.isKinematic = false;
		_rigidbody.drag = 0f;
	}

	public virtual IEnumerator StopTransportAudio(){
		bool playSwitch = activated;
		if(transportAudio.isPlaying) transportAudio.Stop();
		if(switchAudio.isPlaying) switchAudio.Stop();
		yield return null;
		if(playSwitch){
			switchAudio.clip = PowerShutdownSound;
			switchAudio.Play();
		}
		// Pitch falls by 1 per second, so a motor at pitch 1.0 fades in about one second.
		while(transportAudio.pitch > 0){
			transportAudio.pitch = transportAudio.pitch - Time.deltaTime;
			yield return null;
		}
		transportAudio.Stop();
		yield return null;
		// This ends every coroutine on this component, including the wobble loop and this one.
		// StartTransport only calls StopAllCoroutines while stopAudioRoutine is set.
		StopAllCoroutines();
	}

	public virtual IEnumerator WobbleInnerCargoTransport(){
		while(true){
			if(activated){
				float duration = 2.2f;
				float startTime = Time.time;
				float timeDiff = Time.time - startTime;
				float amount = 0;
				Vector3 start = InnerCargoTransport.localEulerAngles;
				// Rolls the inner model +5 degrees about its local z over 2.2 seconds, then back
				// by 5 degrees over another 2.2 seconds.
				Vector3 end = InnerCargoTransport.localEulerAngles + new Vector3(0f, 0f, 5f);
				while(timeDiff < duration){
					timeDiff = Time.time - startTime;
					amount = timeDiff / duration;
					// The outward roll applies a quintic smootherstep and then SmoothStep, but the
					// return applies only SmoothStep. At 1.1 seconds both give 0.5.
					amount = amount * amount * amount * (amount * (6f*amount - 15f) + 10f);
				  	InnerCargoTransport.localEulerAngles = Vector3.Lerp(start,end,Mathf.SmoothStep(0f, 1f, amount));
					yield return null;
				}
				duration = 2.2f;
				startTime = Time.time;
				timeDiff = Time.time - startTime;
				amount = 0;
				start = InnerCargoTransport.localEulerAngles;
				end = InnerCargoTransport.localEulerAngles + new Vector3(0f, 0f, -5f);
				while(timeDiff < duration){
					timeDiff = Time.time - startTime;
					amount = timeDiff / duration;
				  	InnerCargoTransport.localEulerAngles = Vector3.Lerp(start,end,Mathf.SmoothStep(0f, 1f, amount));
					yield return null;
				}
			}
			// While switched off, the loop rechecks activation every quarter second.
			yield return new WaitForSeconds(0.25f);
		}
	}

	public virtual void StartTransport(){
		startTransportTime = Time.time;
		// Ends a pending shutdown ramp and the loops it would have stopped, so it cannot stop the
		// coroutines started below.
		if(stopAudioRoutine != null) StopAllCoroutines();
		stopAudioRoutine = null;
    	// While kinematic, FixedUpdate moves the body by position lerp rather than forces, and it
    	// skips the upright torque.
    	_rigidbody.isKinematic = true;
    	_rigidbody.drag = 5f;
    	activated = true;
		gameDataManager.SetData(gameObject, activated);
		StartCoroutine(StartTransportAudio());
		StartCoroutine(WobbleInnerCargoTransport());
	}

	public virtual IEnumerator StartTransportAudio(){
		if(transportAudio.isPlaying) transportAudio.Stop();
		if(switchAudio.isPlaying) switchAudio.Stop();
		yield return null;
    	switchAudio.clip = PowerStartupSound;
    	switchAudio.Play();
    	transportAudio.pitch = 0f;
    	transportAudio.Play();
		// Pitch climbs 1 per second from 0 and ends at about 1.0, not at the MotorSoundPitch set
		// in Awake.
		while(transportAudio.pitch < 1.0f){
			transportAudio.pitch = transportAudio.pitch + Time.deltaTime;
			yield return null;
		}
	}

	public virtual IEnumerator HandleKeyInput(){
		while(true){
			if(enabled && activated){
				vertical = replayer.GetAxis(2);
				horizontal = replayer.GetAxis(3);
			}
			yield return null;
		}
	}

	public virtual RaycastHit GetForwardHit(){
		RaycastHit forwardHit = default(RaycastHit);
		// Casts from the Raycaster centre and one unit to each side along its right axis, and
		// stops at the first hit. If nothing is hit, the result has a null collider, which the
		// callers test.
		foreach(Vector3 vector3 in new Vector3[]{Raycaster.position, Raycaster.position + Raycaster.right * -1f, Raycaster.position + Raycaster.right}){
			if(Physics.SphereCast(vector3, RaycastSize, Raycaster.forward, out forwardHit, RaycastDistance, RaycastLayer)){
				break;
			}
		}
		return forwardHit;
	}

	public virtual RaycastHit GetDownHit(){
		RaycastHit downHit = default(RaycastHit);
		foreach(Vector3 vector3 in new Vector3[]{Raycaster.position, Raycaster.position + Raycaster.right * -1f, Raycaster.position + Raycaster.right}){
			if(Physics.SphereCast(vector3, RaycastSize, Vector3.down, out downHit, RaycastDistance, RaycastLayer)){
				break;
			}
		}
		return downHit;
	}

	public virtual RaycastHit GetLeftHit(){
		RaycastHit leftHit = default(RaycastHit);
		// The left side is probed from Raycaster's left edge, from points 1.5 and 2.5 units behind
		// it, and from a point on RearRaycaster's right.
		foreach(Vector3 vector3 in new Vector3[]{Raycaster.position + Raycaster.right * -1f, Raycaster.position + Raycaster.right * -1f + Raycaster.forward * -1.5f, Raycaster.position + Raycaster.right * -1f + Raycaster.forward * -2.5f, RearRaycaster.position + RearRaycaster.right}){
			if(Physics.SphereCast(vector3, RaycastSize, Raycaster.right * -1f, out leftHit, RaycastDistance, RaycastLayer)){
				break;
			}
		}
		return leftHit;
	}

	public virtual RaycastHit GetRightHit(){
		RaycastHit rightHit = default(RaycastHit);
		foreach(Vector3 vector3 in new Vector3[]{Raycaster.position + Raycaster.right, Raycaster.position + Raycaster.right + Raycaster.forward * -1.5f, Raycaster.position + Raycaster.right + Raycaster.forward * -2.5f, RearRaycaster.position + RearRaycaster.right}){
			// The right and back probes reach only 0.75 of RaycastDistance.
			if(Physics.SphereCast(vector3, RaycastSize, Raycaster.right, out rightHit, RaycastDistance * 0.75f, RaycastLayer)){
				break;
			}
		}
		return rightHit;
	}

	public virtual RaycastHit GetBackHit(){
		RaycastHit backHit = default(RaycastHit);
		foreach(Vector3 vector3 in new Vector3[]{RearRaycaster.position + RearRaycaster.forward * -1f, RearRaycaster.position + RearRaycaster.forward * -1f + Raycaster.right * -1f, RearRaycaster.position + RearRaycaster.forward * -1f + Raycaster.right * 1f}){
			if(Physics.SphereCast(vector3, RaycastSize, Raycaster.forward * -1f, out backHit, RaycastDistance * 0.75f, RaycastLayer)){
				break;
			}
		}
		return backHit;
	}

	public virtual void HandlePositionAndRotation(float deltaTime){
		// Sensing runs about every 0.15 seconds. The targets are unit local directions, which
		// Update smooths and FixedUpdate scales by Speed.
		if(posCounter > 0.15f){
			posCounter = 0;
			RaycastHit forwardHit;
			RaycastHit backHit;
			RaycastHit leftHit;
			RaycastHit rightHit;
			RaycastHit usHit;
			if(activated){
				// Footstep audio is suppressed while driving and enabled otherwise, on every pass.
				playerAudio.PlayFootstepAudio(false);
				if(vertical > 0.5f){
					forwardHit = GetForwardHit();
					if(forwardHit.collider){
						targetPosition = Vector3.zero;
					} else {
						targetPosition = Vector3.forward;
					}
				} else if(vertical < -0.5f){
					backHit = GetBackHit();
					if(backHit.collider){
						targetPosition = Vector3.zero;
					} else {
						targetPosition = Vector3.back;
					}
				} else {
					targetPosition = Vector3.zero;
				}
				// For 2 seconds after start, the transport always rises. After that, ground nearer
				// than 0.75 of RaycastDistance lifts it, ground further away but still hit holds
				// it level, and no hit lowers it. With RaycastDistance 3, the thresholds are 2.25
				// and 3.
				if(Time.time - startTransportTime < 2f){
					targetPosition = targetPosition + Vector3.up;
				} else {
					usHit = GetDownHit();
					if(usHit.collider){
						if(Raycaster.position.y - usHit.point.y < RaycastDistance * 0.75f) {
							targetPosition = targetPosition + Vector3.up;
						}
					} else {
						targetPosition = targetPosition + Vector3.down;
					}
				}
				if(horizontal < -0.5f){
					leftHit = GetLeftHit();
					if(leftHit.collider){
						targetRotation = Vector3.zero;
					} else {
						// A turn target is a yaw direction: down turns left and up turns right,
						// applied in Update after 3 seconds.
						targetRotation = Vector3.down;
					}
				} else if(horizontal > 0.5f){
					rightHit = GetRightHit();
					if(rightHit.collider){
						targetRotation = Vector3.zero;
					} else {
						targetRotation = Vector3.up;
					}
				} else {
					targetRotation = Vector3.zero;
				}
			} else {
				playerAudio.PlayFootstepAudio(true);
			}
		}
		posCounter += deltaTime;

		}

	public virtual void OnCollisionEnter(Collision col){
		if(!col.gameObject.CompareTag("Player")){
			// A collision while switched off raises drag to 5 to damp sliding. StopTransport
			// resets it to 0.
			if(!activated)
				_rigidbody.drag = 5f;
			lastCollisionTime = Time.time;
			if(!switchAudio.isPlaying && switchAudio.enabled){
				// Needs at least one collision clip. The sound plays only if the switch source is
				// idle, so it does not cut off a startup or shutdown sound.
				switchAudio.clip = CollisionSounds[Random.Range(0, CollisionSounds.Length)];
				switchAudio.Play();
			}
		}
	}

	public virtual void FixedUpdate(){
		if(_rigidbody.isKinematic){
			// Moving by Speed × deltaTime along the smoothed direction gives about Speed units per
			// second. For example, 8.5 × 0.02 moves about 0.17 units per fixed step.
			_rigidbody.position = Vector3.Lerp(_rigidbody.position, _rigidbody.position + _transform.TransformDirection(workingPosition * Speed), Time.deltaTime);
		} else { // maintain rotation
			// Predicts where the up axis will point after the current spin, then crosses it with
			// world up to get the corrective torque axis.
			Vector3 unstableAxis = Quaternion.AngleAxis (_rigidbody.angularVelocity.magnitude * Mathf.Rad2Deg * predictedUpStability / predictedUpSpeed, _rigidbody.angularVelocity) * _transform.up;
			Vector3 torqueVector = Vector3.Cross (unstableAxis, Vector3.up);
			_rigidbody.AddTorque(torqueVector * predictedUpSpeed * predictedUpSpeed * UprightModifier);
		}
	}

	public virtual void Update(){
		if(activated){
			vertical = replayer.GetAxis(2);
			horizontal = replayer.GetAxis(3);
		}
		HandlePositionAndRotation(Time.deltaTime);
		// Exponential easing at AdjustmentModifier per second. At 2.5 and 60 frames per second,
		// each frame closes about 4% of the gap.
		workingPosition = Vector3.Lerp(workingPosition, targetPosition, Time.deltaTime * AdjustmentModifier);
		workingRotation = Vector3.Lerp(workingRotation, targetRotation, Time.deltaTime * AdjustmentModifier);
		// The nested branches run only while kinematic. Before 0.5 seconds nothing happens,
		// between 0.5 and 3 seconds pitch and roll level out while yaw is kept, and after 3
		// seconds steering yaw applies.
		if(_rigidbody.isKinematic)
		if((Time.time - startTransportTime) > 3f){
			// Lerping by deltaTime toward an offset of workingRotation × RotationSpeed turns about
			// RotationSpeed degrees per second, for example 3.
			_transform.localEulerAngles = Vector3.Lerp(_transform.localEulerAngles, _transform.localEulerAngles + workingRotation * RotationSpeed, Time.deltaTime);
		} else if((Time.time - startTransportTime) > 0.5f){
			_transform.localRotation = Quaternion.Lerp(_transform.localRotation, Quaternion.Euler(new Vector3(0, _transform.localEulerAngles.y, 0)), Time.deltaTime);
		}
	}

	public virtual void Main(){}
}
