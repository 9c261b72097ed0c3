/*
 * Runs a floating laser emitter that pairs with a second emitter of the same type and draws a
 * particle beam between them. When the player breaks the beam, it plays an alarm and latches a
 * flag that other code can poll and reset. Awake caches components and builds two audio sources,
 * and Start finds the player's components, marks the emitter active and launches two polling
 * coroutines. Each frame, Update turns the pair to face each other and eases this emitter back to
 * where it started. Touching the player plays a shock, shakes the view and damages three body
 * parts.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[RequireComponent(typeof (Activatable))]
public class CautionLaser : MonoBehaviour
{
	/// <summary>
	/// The partner emitter. The beam is drawn only while this has an active CautionLaser component.
	/// </summary>
	public Transform TargetCautionLaser;

	public ParticleSystem InnerLaser;

	public ParticleSystem OuterLaser;

	public AudioClip ShockSound;

	/// <summary>
	/// Scales the distance between the pair into both the particle lifetime and the beam raycast
	/// length. For example, emitters 10 units apart give a lifetime and ray length of 8.
	/// </summary>
	public float DistanceModifier;

	private AudioSource hoverAudio;

	private AudioSource alarmAudio;

	/// <summary>
	/// Becomes true only at the end of Start. Until then the emitter stays idle, and any partner
	/// that checks IsActive on it keeps its beam hidden.
	/// </summary>
	private bool isActive;

	public AudioClip HoverAudio;

	public AudioClip AlarmAudio;

	public AudioClip WarningAudio;

	private Transform _transform;

	private Rigidbody _rigidbody;

	private PlayerAttributesFeedback playerAttributesFeedback;

	private float groundDistance;

	private Headbob playerHeadbob;

	private int ignoreRaycastLayer;

	private CautionLaser targetCautionLaserObj;

	/// <summary>
	/// The anchor that Update eases the position back toward after physics pushes the emitter
	/// around.
	/// </summary>
	private Vector3 startPosition;

	/// <summary>
	/// Set true each time a beam alarm starts and stays true until ResetAlarmTriggered clears it.
	/// </summary>
	private bool alarmTriggered;

	public CautionLaser()
	{
		DistanceModifier = 0.8f;
	}

	public virtual void Awake()
	{
		_transform = transform;
		startPosition = _transform.position;
		// FixedUpdate uses this Rigidbody with no null check.
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		AudioManager instance = AudioManager.GetInstance();
		// Two separate sources let the looping hover sound run while alarm or shock clips play.
		hoverAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_hover");
		alarmAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_alarm");
		hoverAudio.priority = 90;
		alarmAudio.priority = 90;
		hoverAudio.clip = HoverAudio;
		alarmAudio.clip = AlarmAudio;
		alarmAudio.volume = 0.8f;
		hoverAudio.pitch = 1.2f;
		hoverAudio.volume = 0.8f;
		hoverAudio.minDistance = 0.7f;
		hoverAudio.loop = true;
		// Used in the beam raycast to leave this layer out.
		ignoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual IEnumerator Start()
	{
		// The player lookup waits until the end of the first frame, so the emitter stays inactive
		// for that frame.
		yield return new WaitForEndOfFrame();
		GameObject gameObject = GameObject.FindWithTag("Player");
		// If no object is tagged Player, the headbob and feedback references stay unassigned.
		if ((bool)gameObject)
		{
			Transform transform = (Transform)gameObject.GetComponent(typeof(Transform));
			playerHeadbob = (Headbob)transform.Find("Neck").GetComponent(typeof(Headbob));
			playerAttributesFeedback = (PlayerAttributesFeedback)transform.Find("PlayerAttributesFeedback").GetComponent(typeof(PlayerAttributesFeedback));
		}
		isActive = true;
		if ((bool)TargetCautionLaser)
		{
			targetCautionLaserObj = (CautionLaser)TargetCautionLaser.GetComponent(typeof(CautionLaser));
		}
		StartCoroutine(CheckGroundDistance());
		StartCoroutine(AdjustLaserDistance());
	}

	/// <summary>
	/// Re-pairs the emitter at runtime. Passing null clears the cached component, so the beam hides
	/// on the next 0.1 s tick.
	/// </summary>
	public virtual void SetTargetCautionLaser(Transform tcl)
	{
		TargetCautionLaser = tcl;
		if ((bool)TargetCautionLaser)
		{
			targetCautionLaserObj = (CautionLaser)TargetCautionLaser.GetComponent(typeof(CautionLaser));
		}
		else
		{
			targetCautionLaserObj = null;
		}
	}

	public virtual bool DidAlarmTrigger()
	{
		return alarmTriggered;
	}

	public virtual void ResetAlarmTriggered()
	{
		alarmTriggered = false;
	}

	/// <summary>
	/// Every 0.1 s, sizes the beam to the partner distance and raycasts along it to detect the
	/// player.
	/// </summary>
	public virtual IEnumerator AdjustLaserDistance()
	{
		float lastDist = default(float);
		Renderer outerLaserRenderer = null;
		Renderer innerLaserRenderer = null;
		if ((bool)OuterLaser)
		{
			outerLaserRenderer = (Renderer)OuterLaser.GetComponent(typeof(Renderer));
			OuterLaser.Play();
		}
		if ((bool)InnerLaser)
		{
			innerLaserRenderer = (Renderer)InnerLaser.GetComponent(typeof(Renderer));
			InnerLaser.Play();
		}
		int alarmCount = default(int);
		while (true)
		{
			// Coroutines keep running on a disabled behaviour, so each tick checks enabled
			// explicitly.
			if (((Behaviour)this).enabled && isActive)
			{
				if (!hoverAudio.isPlaying)
				{
					hoverAudio.Play();
				}
				if ((bool)TargetCautionLaser && (bool)targetCautionLaserObj && targetCautionLaserObj.IsActive())
				{
					float num = (TargetCautionLaser.position - _transform.position).magnitude * DistanceModifier;
					InnerLaser.startLifetime = num;
					OuterLaser.startLifetime = num;
					RaycastHit hitInfo = default(RaycastHit);
					// The mask ~(1 << layer) hits every layer except Ignore Raycast. The ray runs
					// along forward, which Update keeps aimed at the partner.
					if (Physics.Raycast(_transform.position, _transform.forward, out hitInfo, num, ~(1 << ignoreRaycastLayer)))
					{
						// The beam is hidden while the player stands in it.
						if (((Component)hitInfo.transform).CompareTag("Player"))
						{
							outerLaserRenderer.enabled = false;
							innerLaserRenderer.enabled = false;
							// A new clip starts only after the previous one ends. The count makes
							// an uninterrupted trip alternate between the alarm clip, the warning
							// clip on the second play, and back again.
							if (!alarmAudio.isPlaying)
							{
								alarmTriggered = true;
								alarmCount++;
								if (alarmCount == 2)
								{
									alarmAudio.clip = WarningAudio;
									alarmCount = 0;
								}
								else
								{
									alarmAudio.clip = AlarmAudio;
								}
								alarmAudio.Play();
							}
						}
						else
						{
							// Any other blocker, or no hit at all, shows the beam and clears the
							// count, so the next trip starts with the alarm clip.
							outerLaserRenderer.enabled = true;
							innerLaserRenderer.enabled = true;
							alarmCount = 0;
						}
					}
					else
					{
						outerLaserRenderer.enabled = true;
						innerLaserRenderer.enabled = true;
						alarmCount = 0;
					}
					lastDist = num;
				}
				else
				{
					// The lasers may be unassigned, so the renderers are checked before hiding.
					if ((bool)innerLaserRenderer)
					{
						innerLaserRenderer.enabled = false;
					}
					if ((bool)outerLaserRenderer)
					{
						outerLaserRenderer.enabled = false;
					}
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	public virtual void Update()
	{
		if (isActive && (bool)TargetCautionLaser && (bool)targetCautionLaserObj && targetCautionLaserObj.IsActive())
		{
			// Both emitters are turned so that each one's forward axis lies along the beam line.
			_transform.LookAt(TargetCautionLaser);
			TargetCautionLaser.LookAt(_transform);
		}
		// Closes a fraction deltaTime × 2 of the remaining gap each frame, which is about 3.3% per
		// frame at 60 fps.
		_transform.position = Vector3.Lerp(_transform.position, startPosition, Time.deltaTime * 2f);
	}

	public virtual bool IsActive()
	{
		return isActive;
	}

	public virtual void FixedUpdate()
	{
		if (((Behaviour)this).enabled && isActive)
		{
			// Adds an upward force equal in size to gravity, using the default Force mode.
			_rigidbody.AddForce(Vector3.up * Physics.gravity.magnitude);
		}
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		// This shares alarmAudio with the beam alarm, so a shock is skipped while any alarm clip
		// is still playing.
		if (col != null && col.contacts.Length > 0 && col.gameObject.CompareTag("Player") && !alarmAudio.isPlaying)
		{
			alarmAudio.clip = ShockSound;
			alarmAudio.Play();
			StartCoroutine(playerHeadbob.Shake(0.75f, 0.3f));
			playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
			playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, _transform.position);
			// Random.value lies in [0,1], so each arm is hit about half the time.
			if (UnityEngine.Random.value <= 0.5f)
			{
				playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm, _transform.position);
			}
			else
			{
				playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm, _transform.position);
			}
		}
	}

	/// <summary>
	/// Once per second, raycasts down up to 15 units from a point 0.8 below the emitter. The last
	/// distance is kept when nothing is hit.
	/// </summary>
	public virtual IEnumerator CheckGroundDistance()
	{
		float randomRate = UnityEngine.Random.Range(0.01f, 0.1f);
		while (true)
		{
			if (((Behaviour)this).enabled && isActive)
			{
				RaycastHit raycastHit = default(RaycastHit);
				if (Physics.Raycast(_transform.position + Vector3.down * 0.8f, Vector3.down, out raycastHit, 15f))
				{
					groundDistance = raycastHit.distance;
				}
			}
			yield return new WaitForSeconds(1f);
		}
	}

	public virtual void Main()
	{
	}
}
