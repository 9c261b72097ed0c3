/*
 * Toggles a spotlight that sweeps back and forth along x between two points fixed in Start,
 * playing a looping scan sound and a separate light sound while on. Activate plays a switch sound,
 * waits a quarter second, then flips the state. The Process coroutine moves the light only while
 * the equipment is active.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class Activate_oldlabequipment3 : MonoBehaviour
{
	private Vector3 minPos;

	private Vector3 maxPos;

	private bool isActive;

	private Transform spotlightTransform;

	private Light spotlight;

	private Transform _transform;

	private AudioSource equipmentAudio;

	public AudioClip ScanSound;

	public AudioSource LightAudioSource;

	public AudioClip SwitchSound;

	private Vector3 dir;

	public virtual void Awake()
	{
		_transform = transform;
		spotlight = (Light)_transform.GetComponentInChildren(typeof(Light));
		spotlightTransform = spotlight.transform;
		AudioManager instance = AudioManager.GetInstance();
		equipmentAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_equipment");
		equipmentAudio.clip = ScanSound;
		LightAudioSource.playOnAwake = false;
	}

	public virtual bool IsActive()
	{
		return isActive;
	}

	public virtual void Start()
	{
		// The endpoints are 1.4 units to one side of the start position and 0.8 to the other, with
		// the same y and z as the start.
		minPos = spotlightTransform.position + new Vector3(1.4f, 0f, 0f);
		maxPos = spotlightTransform.position - new Vector3(0.8f, 0f, 0f);
		StartCoroutine(Process());
		spotlight.enabled = isActive;
	}

	public virtual IEnumerator Activate()
	{
		equipmentAudio.loop = false;
		equipmentAudio.clip = SwitchSound;
		equipmentAudio.Play();
		yield return new WaitForSeconds(0.25f);
		isActive = !isActive;
		spotlight.enabled = isActive;
		equipmentAudio.loop = true;
		equipmentAudio.clip = ScanSound;
		if (isActive)
		{
			equipmentAudio.Play();
			LightAudioSource.Play();
		}
		else
		{
			equipmentAudio.Stop();
			LightAudioSource.Stop();
		}
	}

	public virtual IEnumerator Process()
	{
		dir = minPos;
		// Both endpoints share the spotlight's y, so this compares 0 with twice that y and starts
		// toward maxPos only when the y is negative.
		if ((double)(maxPos.y - spotlightTransform.position.y) > (double)(minPos.y + spotlightTransform.position.y))
		{
			dir = maxPos;
		}
		while (true)
		{
			if (enabled && isActive)
			{
				// Lerp only approaches its target, so the direction flips once the rounded x
				// values match. This happens within about half a unit of the endpoint.
				spotlightTransform.position = Vector3.Lerp(spotlightTransform.position, dir, Time.deltaTime * 0.6f);
				if (Math.Round((double)spotlightTransform.position.x) == Math.Round((double)minPos.x))
				{
					dir = maxPos;
				}
				if (Math.Round((double)spotlightTransform.position.x) == Math.Round((double)maxPos.x))
				{
					dir = minPos;
				}
			}
			yield return null;
		}
	}

	public virtual void Main()
	{
	}
}
