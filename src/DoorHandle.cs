/*
 * Twists the door handle out by an angle and back again while a twist sound plays, and reports the
 * handle as rotating for as long as that sound plays.
 */
using System.Collections;
using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]
public class DoorHandle : MonoBehaviour
{
	public AudioClip TwistSound;

	private AudioSource handleAudio;

	private Transform _transform;

	public virtual void Awake()
	{
		_transform = transform;
		AudioManager instance = AudioManager.GetInstance();
		handleAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_handle");
		handleAudio.clip = TwistSound;
	}

	public virtual bool IsRotating()
	{
		return handleAudio.isPlaying;
	}

	public virtual IEnumerator Rotate(float angle)
	{
		// The playing sound also serves as a busy flag, so a call made mid-twist does nothing.
		if (!handleAudio.isPlaying)
		{
			handleAudio.Play();
			yield return StartCoroutine(RotateHandle(angle));
			yield return StartCoroutine(RotateHandle(-angle));
		}
	}

	private IEnumerator RotateHandle(float angle)
	{
		Quaternion start = _transform.localRotation;
		Quaternion end = start * Quaternion.Euler(new Vector3(0f, 0f, angle));
		// The outward turn and the return each take half the clip.
		float duration = TwistSound.length * 0.5f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep easing, 6t^5-15t^4+10t^3: t=0.5 gives 0.5, and speed is zero at both
			// ends.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			_transform.localRotation = Quaternion.Lerp(start, end, amount);
			yield return null;
		}
	}

	public virtual void Main()
	{
	}
}
