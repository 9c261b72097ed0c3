/*
 * Plays a random clip from DoorSound on open or close through one audio source added in Awake. A
 * new clip starts only after the last one finishes, and IsBusy reports whether one is still
 * playing.
 */
using UnityEngine;
using System;

[Serializable]
public class EntranceDoor : MonoBehaviour
{
	public AudioClip[] DoorSound;
	
	private Transform _transform;
	
	private AudioSource doorAudio;
	
	public virtual void Awake ()
	{
		_transform = transform;
		
		var audioManager = AudioManager.GetInstance();
		
		doorAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_door");
	}
	
	public virtual void Open ()
	{
		if (!doorAudio.isPlaying)
		{
			doorAudio.clip = DoorSound[UnityEngine.Random.Range(0, DoorSound.Length)];
			doorAudio.Play();
		}
	}
	
	public virtual void Close ()
	{
		Open();
	}
	
	public virtual bool IsBusy ()
	{
		return doorAudio.isPlaying;
	}
	
	public virtual void Main () {}
}
