/*
 * Plays a randomly chosen dispenser sound each time the object is activated. It does not start a
 * new sound while the previous one is still playing.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Activatable))]
[Serializable]
public class SoapDispenser : MonoBehaviour
{
	public AudioClip[] DispenserSounds;

	private Transform _transform;

	private AudioSource dispenserAudio;

	private PlayerAttributes playerAttributes;

	public SoapDispenser()
	{
	}

	public virtual void Awake()
	{
		_transform = base.transform;
		AudioManager instance = AudioManager.GetInstance();
		dispenserAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_dispenser");
		dispenserAudio.priority = 100;
		playerAttributes = (PlayerAttributes)GameObject.FindWithTag("Player").GetComponent(typeof(PlayerAttributes));
	}

	public virtual IEnumerator Activate()
	{
		if (!dispenserAudio.isPlaying)
		{
			// Random.Range with ints excludes the upper bound, so any clip can be picked.
			// DispenserSounds needs at least one entry, or the index is out of range.
			dispenserAudio.clip = DispenserSounds[UnityEngine.Random.Range(0, DispenserSounds.Length)];
			dispenserAudio.Play();
		}
		yield return null;
	}

	public virtual void Main()
	{
	}
}
