/*
 * Spins its object continuously at Rotation times RotationSpeed degrees per second and keeps a
 * non-looping insect clip replaying through an audio source created by AudioManager.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class InsectParticleSystem : MonoBehaviour
{
	public float RotationSpeed;
	public Vector3 Rotation;
	public AudioClip InsectSound;
	public float InsectSoundMinDistance;
	public float InsectSoundPitch;

	private Transform _transform;

	private AudioSource insectAudio;

	/// <summary>
	/// Defaults only; values set in the inspector replace them.
	/// </summary>
	public InsectParticleSystem()
	{
		RotationSpeed = 5f;
		InsectSoundMinDistance = 5f;
		InsectSoundPitch = 1f;
	}

	public virtual void Awake()
	{
		_transform = transform;

		AudioManager audioManager = AudioManager.GetInstance();
		insectAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_insect");
		insectAudio.loop = false;
		insectAudio.clip = InsectSound;
		insectAudio.minDistance = InsectSoundMinDistance;
		insectAudio.pitch = InsectSoundPitch;
		// In Unity, a lower priority number means higher priority, on a range of 0 to 256.
		insectAudio.priority = 50;
	}

	public virtual void Start()
	{
		StartCoroutine(DoRotate());
	}

	public virtual IEnumerator DoRotate()
	{
		while (true)
		{
			// While the component is disabled, the coroutine keeps running but skips rotation and
			// audio.
			if(enabled)
			{
				_transform.Rotate(Rotation * RotationSpeed * Time.deltaTime);

				// The clip does not loop, so it is restarted each time it finishes; disabling the
				// source stops the replays.
				if(insectAudio.enabled && !insectAudio.isPlaying) insectAudio.Play();
			}
		
			yield return null;
		}
	}
}
