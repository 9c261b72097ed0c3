/*
 * Plays PlaybackClip on an audio source added through the audio manager. It plays either when
 * Activate runs or, if PlaybackByTrigger is set, when the player's own collider enters this
 * trigger. A clip that is already playing is never restarted.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PlaybackAudio : MonoBehaviour {
	[Header("Play Audio by Activate")]
	public AudioClip PlaybackClip;

	[Header("Play Audio by Trigger")]
	[Tooltip("If true, when the player enters the random there's a random chance for the audio playback to play")]
	public bool PlaybackByTrigger;
	[Tooltip("The chance this object should play the clip each time the player enters the trigger")]
	[Range(0.1f, 1.0f)]
	public float PlaybackByTriggerOdds = 0.5f;
	
	private Transform _transform;
	private AudioSource playbackAudio;
	private Collider playerCollider;
	private int count;
	
	public virtual void Awake () {
		_transform = transform;

		AudioManager audioManager = AudioManager.GetInstance ();
		playbackAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_playback");
		playbackAudio.clip = PlaybackClip;

		GameObject player = GameObject.FindWithTag("Player");
		// OnTriggerEnter accepts only this exact collider as the player, on top of the tag check.
		playerCollider = (Collider)player.GetComponent(typeof(Collider));
	}
	
	public virtual IEnumerator Activate () { 
		if (!playbackAudio.isPlaying) playbackAudio.Play();
		yield return null;
	}
	
	public virtual void OnTriggerEnter (Collider col) {
		if (PlaybackByTrigger && col.CompareTag("Player") && col == playerCollider) {
			// The first entry always plays. Later entries play when Random.value is at or below
			// the odds, so 0.5 plays on about half of them. The count grows on every entry,
			// whether or not the clip plays.
			if (count == 0 || Random.value <= PlaybackByTriggerOdds) if (!playbackAudio.isPlaying) playbackAudio.Play();
			count++;
		}
	}
	
	public virtual void Main () {}
}
