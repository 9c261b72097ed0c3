/*
 * Drives a beetle through a repeating flight circuit. Awake caches the beetle's child model,
 * animator and a looping audio source from AudioManager, and records the start point as home.
 * Start waits one second, then launches HandleFlight, which runs forever. Each cycle flies the
 * legs in LowPolyBeetlePositions in order with FlyTo and ends with a grounded flight back home.
 * Tilt pitches the child model while the legs run, and IsCloseEnough decides when each FlyTo has
 * arrived.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class LowPolyBeetlePosition
{
	public LowPolyBeetleDirection direction;

	public float distance;

	public bool grounded;

	public LowPolyBeetlePosition()
	{
	}
}

[Serializable]
public class LowPolyBeetle1 : MonoBehaviour
{
	public AudioClip FlyingSound;

	public float FlyingSoundPitch;

	public float FlyingSpeed;

	public float AnimationSpeed;

	/// <summary>
	/// Legs of one circuit, each offset from the position where the previous leg ended.
	/// </summary>
	public LowPolyBeetlePosition[] LowPolyBeetlePositions;

	private Transform _transform;

	private Animator _animator;

	/// <summary>
	/// Captured once in Awake; every circuit ends with a grounded flight back to this point.
	/// </summary>
	private Vector3 homePosition;

	private Transform beetleTransform;

	private AudioSource beetleAudio;

	private bool isBusy;

	public LowPolyBeetle1()
	{
		FlyingSoundPitch = 2.6f;
		FlyingSpeed = 25f;
		AnimationSpeed = 2.5f;
	}

	public virtual void Awake()
	{
		_transform = transform;
		// The child model is the part that Tilt pitches and that carries the Animator.
		beetleTransform = _transform.Find("lowpolybeetle1");
		_animator = (Animator)beetleTransform.GetComponent(typeof(Animator));
		AudioManager instance = AudioManager.GetInstance();
		beetleAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_beetle");
		beetleAudio.clip = FlyingSound;
		beetleAudio.loop = true;
		beetleAudio.pitch = FlyingSoundPitch;
		beetleAudio.priority = 50;
		homePosition = _transform.position;
	}

	public virtual IEnumerator Start()
	{
		yield return new WaitForSeconds(1f);
		StartCoroutine(HandleFlight());
	}

	public virtual IEnumerator HandleFlight()
	{
		// Offsets are measured from where the last leg actually stopped, which is within
		// IsCloseEnough tolerance of its target.
		Vector3 lastPos = _transform.position;
		while (true)
		{
			// When disabled, the loop keeps ticking once a second, so flight resumes on the next
			// check after re-enabling.
			if (enabled)
			{
				beetleAudio.Play();
				// Not awaited, so the nose-up tilt plays during the first leg.
				StartCoroutine(Tilt(45));
				LowPolyBeetlePosition[] array = LowPolyBeetlePositions;
				int i = 0;
				int length = array.Length;
				while (i < length)
				{
					if (array[i].direction == LowPolyBeetleDirection.Forward)
					{
						// The transform's axes are read when the leg starts, after earlier legs
						// have turned the beetle, so directions are relative to its current
						// heading.
						yield return StartCoroutine(FlyTo(lastPos + _transform.forward * array[i].distance, array[i].grounded));
					}
					else if (array[i].direction == LowPolyBeetleDirection.Left)
					{
						// Left negates the transform's right axis.
						yield return StartCoroutine(FlyTo(lastPos + _transform.right * array[i].distance * -1f, array[i].grounded));
					}
					else if (array[i].direction == LowPolyBeetleDirection.Right)
					{
						yield return StartCoroutine(FlyTo(lastPos + _transform.right * array[i].distance, array[i].grounded));
					}
					else if (array[i].direction == LowPolyBeetleDirection.Up)
					{
						yield return StartCoroutine(FlyTo(lastPos + _transform.up * array[i].distance, array[i].grounded));
					}
					else if (array[i].direction == LowPolyBeetleDirection.Down)
					{
						yield return StartCoroutine(FlyTo(lastPos + _transform.up * array[i].distance * -1f, array[i].grounded));
					}
					lastPos = _transform.position;
					yield return new WaitForSeconds(0.5f);
					i++;
				}
				StartCoroutine(Tilt(-45));
				yield return StartCoroutine(FlyTo(homePosition, true));
				lastPos = _transform.position;
				beetleAudio.Stop();
				yield return new WaitForSeconds(1f);
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Turns the child model one degree about its local x axis per frame until the count reaches
	/// degrees, so 45 takes 45 frames and -45 undoes it.
	/// </summary>
	public virtual IEnumerator Tilt(int degrees)
	{
		int count = default(int);
		if (degrees < 0)
		{
			while (count != degrees)
			{
				beetleTransform.Rotate(new Vector3(-1, 0, 0));
				count--;
				yield return null;
			}
		}
		else
		{
			while (count != degrees)
			{
				beetleTransform.Rotate(new Vector3(1, 0, 0));
				count++;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Each axis matches if the values are equal at one decimal or at whole numbers; for example
	/// 2.6 and 2.8 differ at one decimal but both round to 3, so they match.
	/// </summary>
	public virtual bool IsCloseEnough(Vector3 v1, Vector3 v2)
	{
		bool flag = Math.Round(v1.x, 1) == Math.Round(v2.x, 1);
		bool flag2 = Math.Round(v1.y, 1) == Math.Round(v2.y, 1);
		bool flag3 = Math.Round(v1.z, 1) == Math.Round(v2.z, 1);
		if (!flag)
		{
			flag = Math.Round(v1.x) == Math.Round(v2.x);
		}
		if (!flag2)
		{
			flag2 = Math.Round(v1.y) == Math.Round(v2.y);
		}
		if (!flag3)
		{
			flag3 = Math.Round(v1.z) == Math.Round(v2.z);
		}
		return flag && flag2 && flag3;
	}

	/// <summary>
	/// Eases toward destPosition each frame and ends once IsCloseEnough holds.
	/// </summary>
	public virtual IEnumerator FlyTo(Vector3 destPosition, bool isGrounded)
	{
		isBusy = true;
		if (!isGrounded)
		{
			// Airborne legs switch the animator to state 2; state 1 is set only on arrival at a
			// grounded leg.
			_animator.SetInteger("TransitionState", 2);
		}
		Vector3 lookPos = default(Vector3);
		Quaternion rotation = default(Quaternion);
		_animator.speed = AnimationSpeed;
		float speed = 1f;
		// A purely vertical move leaves a zero horizontal look vector, so turning is skipped for
		// that leg.
		bool skipLookRotate = Mathf.Approximately(destPosition.x, _transform.position.x) && Mathf.Approximately(destPosition.z, _transform.position.z);
		while (!IsCloseEnough(destPosition, _transform.position))
		{
			if (!skipLookRotate)
			{
				lookPos = destPosition - _transform.position;
				lookPos.y = 0;
				rotation = Quaternion.LookRotation(lookPos);
				_transform.rotation = Quaternion.Slerp(_transform.rotation, rotation, Time.deltaTime * 10f);
			}
			// Speed starts at 1 and grows by deltaTime each frame, capped at FlyingSpeed.
			speed = Mathf.Clamp(speed + Time.deltaTime, 0, FlyingSpeed);
			// The Lerp covers deltaTime*speed of the remaining gap, so the flight slows near the
			// end; at 60 fps the first frame covers about 1.7 percent.
			_transform.position = Vector3.Lerp(_transform.position, destPosition, Time.deltaTime * speed);
			yield return null;
		}
		if (isGrounded)
		{
			_animator.SetInteger("TransitionState", 1);
		}
		isBusy = false;
	}

	public virtual void Main()
	{
	}
}
