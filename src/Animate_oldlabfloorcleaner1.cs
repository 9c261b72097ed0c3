/*
 * Drives a hovering floor cleaner through its rigidbody, with its on/off state stored in
 * GameDataManager. Start reads that state and, when on, starts DoClean to spin the brush and Hover
 * to steer. Hover polls once a second. It starts Turn when a forward raycast hits something or
 * after 30 polls, starts Accelerate otherwise, and refreshes travelDir. FixedUpdate pushes the
 * body along travelDir every physics step and adds an upright torque. Activate flips and saves the
 * state, while PickedUp and Released only pause and resume the active loops.
 */
using System;
using System.Collections;
using System.Linq.Expressions;
using UnityEngine;
using UnityScript.Lang;
using Object = UnityEngine.Object;
using Array = System.Array;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class Animate_oldlabfloorcleaner1 : MonoBehaviour
{
	private Transform _transform;
	
	private Rigidbody _rigidbody;
	
	private Transform spinner;
	
	public float SpinnerSpeed;
	
	public float MinHoverHeight;
	
	public float MaxHoverHeight;
	
	public LayerMask RaycastLayer;
	
	public float Speed;
	
	public AudioClip HoverSound;
	
	public float HoverForce;
	
	public Vector3 RotateDirection;
	
	private AudioSource hoverAudio;
	
	private float gravityMagnitudeModifier;
	
	private bool activated;
	
	private float height;
	
	private ParticleSystem particles;
	
	private int ignoreRaycastLayer;
	
	private Vector3 turnDir;
	
	private Light spotlight;
	
	private GameDataManager gameDataManager;
	
	private bool isTurning;
	
	private float groundDistance;
	
	private Vector3 travelDir;
	
	public float HoverCorrectionForce;
	
	private bool accelerating;
	
	private float uprightStability;
	
	private float uprightSpeed;
	
	private float predictedUpModifier;
	
	private Vector3 predictedUp;
	
	private Vector3 torqueVector;
	
	private Vector3 forceDirection;
	
	public Animate_oldlabfloorcleaner1()
	{
		this.SpinnerSpeed = 120f;
		this.MinHoverHeight = 1f;
		this.MaxHoverHeight = 2f;
		this.Speed = 2.5f;
		this.HoverForce = 10f;
		this.RotateDirection = Vector3.right;
		this.gravityMagnitudeModifier = 1f;
		this.activated = true;
		this.height = 1f;
		this.turnDir = Vector3.up;
		this.HoverCorrectionForce = 0.4f;
		this.uprightStability = 0.3f;
		this.uprightSpeed = 2f;
		this.forceDirection = Vector3.up;
	}
	
	public void Awake()
	{
		_transform = transform;
		// Cached once so the coroutines and FixedUpdate avoid repeated component lookups;
		// Activatable is required, but the Rigidbody is assumed present.
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		AudioManager instance = AudioManager.GetInstance();
		hoverAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_hover");
	}
	
	public void Start()
	{
		gameDataManager = (GameDataManager)GameObject.FindGameObjectWithTag("GameDataManager").GetComponent(typeof(GameDataManager));
		gameDataManager.Monitor(_transform);
		// Stored but read nowhere in this class.
		ignoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");
		hoverAudio.loop = true;
		hoverAudio.clip = HoverSound;
		spinner = _transform.Find("CleanerSpinner");
		spotlight = (Light)((Component)_transform.Find("Spotlight")).GetComponent(typeof(Light));
		particles = (ParticleSystem)((Component)_transform.Find("ParticleDirt")).GetComponent(typeof(ParticleSystem));
		// Converts angular speed in rad/s into the degrees the body turns in
		// uprightStability/uprightSpeed seconds, so 0.3/2 gives a 0.15 s look-ahead; 2 rad/s
		// predicts about 17.2 degrees ahead.
		predictedUpModifier = (57.29578f * uprightStability / uprightSpeed);
		// Saved state defaults to on; when off, no coroutines start until Activate is called.
		if( gameDataManager.GetActivated(_transform.gameObject,true) )
		{
			activated = true;
			spotlight.enabled = true;
			particles.enableEmission = true;
			hoverAudio.Play();
			StartCoroutine(DoClean());
			StartCoroutine(Hover());
		}
		else
		{
			activated = false;
			spotlight.enabled = false;
			particles.enableEmission = false;
		}
	}
	
	public void PickedUp()
	{
		activated = false;
	}
	
	public void Released()
	{
		// Restores the saved state rather than forcing true, so a cleaner switched off before
		// pickup stays off.
		activated = gameDataManager.GetActivated(_transform.gameObject,true);
	}
	
	public IEnumerator Activate()
	{
		activated = (!activated);
		spotlight.enabled = activated;
		particles.enableEmission = activated;
		gameDataManager.SetActivated(_transform.gameObject,activated);
		if( activated )
		{
			// The hover audio plays exactly while the loops run, so it doubles as a guard against
			// starting a second DoClean and Hover pair.
			if( !hoverAudio.isPlaying )
			{
				StartCoroutine(DoClean());
				StartCoroutine(Hover());
				hoverAudio.Play();
			}
		}
		else
		{
			// Stops Turn and Accelerate too, so isTurning and accelerating are cleared here.
			StopAllCoroutines();
			isTurning = false;
			accelerating = false;
			hoverAudio.Stop();
		}
		yield return null;
	}
	
	public IEnumerator Turn()
	{
		isTurning = true;
		float counter = 0f;
		// The counter only advances while enabled and active, so a pause lengthens the turn
		// instead of shortening it.
		while( counter < 4.5f )
		{
			if( enabled && activated )
			{
				_rigidbody.AddTorque((RotateDirection * Time.deltaTime * 65f));
				// Backs away at half Speed while rotating, easing the cleaner off the obstacle it
				// hit.
				_rigidbody.AddRelativeForce((Vector3.back * Speed * 0.5f));
				counter += Time.deltaTime;
			}
			yield return new WaitForFixedUpdate();
		}
		isTurning = false;
		yield break;
	}
	
	public IEnumerator Hover()
	{
		float hoverDistance = MaxHoverHeight;
		var raycastHit = default(RaycastHit);
		var hit = default(bool);
		var doTurnCounter = 0f;
		while( true )
		{
			if( enabled && activated )
			{
				hit = Physics.Raycast(_transform.position, _transform.TransformDirection(Vector3.forward), out raycastHit, 3f, (int)RaycastLayer);
				// The forced turn fires after 30 active polls, about 30 seconds at one poll per
				// second, even with no obstacle ahead.
				if( doTurnCounter >= 30f )
				{
					if( !isTurning )
					{
						StartCoroutine(Turn());
					}
					doTurnCounter = 0;
				}
				else if( hit )
				{
					if( !isTurning )
					{
						StartCoroutine(Turn());
					}
				}
				else
				{
					if( !accelerating )
					{
						StartCoroutine(Accelerate());
					}
					// Halving spin once per clear-path poll damps leftover rotation from a
					// finished turn.
					_rigidbody.angularVelocity = (_rigidbody.angularVelocity * 0.5f);
				}
				travelDir = PhysicsUtility.GetHoverDirection(_rigidbody, _transform.position, 1f, HoverCorrectionForce, RaycastLayer);
				// Dirt particles show while travelDir's upward part is below mass × |gravity.y| +
				// 1, e.g. 10.81 for mass 1 at gravity −9.81; this overrides the emission set on
				// activation.
				if( travelDir.y < (_rigidbody.mass * Physics.gravity.y * -1f + 1f) )
				{
					particles.enableEmission = true;
				}
				else
				{
					particles.enableEmission = false;
				}
				doTurnCounter++;
			}
			yield return new WaitForSeconds(1f);
		}
	}
	
	public IEnumerator Accelerate()
	{
		accelerating = true;
		float counter = 0f;
		while( counter < 2.5f )
		{
			if( enabled && activated )
			{
				_rigidbody.AddRelativeForce((Vector3.forward * Speed));
			}
			// Unlike Turn, this counter runs even while paused, so a burst ends after 2.5 s
			// regardless.
			counter += Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
		accelerating = false;
		yield break;
	}
	
	public IEnumerator DoClean()
	{
		float turnCounter = 0;
		while( true )
		{
			if( enabled && activated )
			{
				spinner.Rotate(Vector3.forward * SpinnerSpeed * Time.deltaTime);
			}
			yield return null;
		}
	}
	
	public void FixedUpdate()
	{
		if( enabled && activated )
		{
			// Tilts the current up vector ahead along the spin axis to where rotation will carry
			// it.
			predictedUp = (Quaternion.AngleAxis((_rigidbody.angularVelocity.magnitude * predictedUpModifier), _rigidbody.angularVelocity) * _transform.up);
			// The cross product gives the torque axis that swings that predicted up back toward
			// world up, scaled by uprightSpeed squared.
			torqueVector = Vector3.Cross(predictedUp, forceDirection);
			_rigidbody.AddTorque((torqueVector * uprightSpeed * uprightSpeed * gravityMagnitudeModifier));
			_rigidbody.AddRelativeForce(travelDir);
		}
	}
	
	public void Main()
	{
	}
}
