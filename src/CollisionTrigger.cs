using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a random clip at the first contact point and notifies listeners on each collision.
/// </summary>
[System.Serializable]
public class CollisionTrigger : MonoBehaviour 
{
	public AudioClip[] AudioClips;
	public float MinDistance = 1.0f;
	public float Pitch = 1.0f;

	private AudioSource collisionAudio;
	private Transform collisionAudioTransform;
	private List<CollisionListener> collisionListeners = new List<CollisionListener>();

	private Transform _transform;

	public virtual void Awake()
	{
		_transform = transform;

		AudioManager audioManager = AudioManager.GetInstance();
		collisionAudio = audioManager.AddAudioSource(this.transform.gameObject, LowPassFilterLayer.Default, "_collision"); // load up audio source and define distance property
		collisionAudio.minDistance = MinDistance;
		collisionAudio.pitch = Pitch;

		collisionAudioTransform = (Transform)collisionAudio.GetComponent(typeof(Transform));
	}

	public virtual AudioSource GetCollisionAudioSource() 
	{
		return collisionAudio; 
	}
	
	public virtual void AddCollisionListener(CollisionListener cl)
	{
		// No duplicate check, so adding the same listener twice calls it twice.
		collisionListeners.Add(cl); // adding a listener allows for action to be pushed down through CollisionTrigger
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		// Collisions while a clip is still playing are dropped entirely, listeners included.
		if (!collisionAudio.isPlaying && col.contacts.Length > 0) 
		{
			// We are only going to use the first contact in the event there are multiple contact points
			ContactPoint hit = col.contacts[0];
			// Process all of the listeners
			foreach (CollisionListener l in collisionListeners)
			{
				l.handleCollision(col);
			}
			collisionAudioTransform.position = hit.point;

			// Triggering the audio helps to ensure we don't play twice
			if (collisionAudio.enabled == true)
			{
				// Random.Range with int bounds excludes the maximum, so every index is valid; an
				// empty AudioClips array throws here.
				collisionAudio.clip = AudioClips[(Random.Range(0, AudioClips.Length))]; // picking a clip from randomized clips up top
				// Pitch varies down to 90% of Pitch, e.g. 1.0 gives 0.9-1.0.
				collisionAudio.pitch = Pitch * Random.Range(0.9f, 1.0f);
				collisionAudio.Play();
			}
		}	
	}
}
