/*
 * Plays a clip once per saved game object. Awake builds and configures an audio source through
 * AudioManager. Start restores from GameDataManager whether the clip already played. Update then
 * starts it after DoPlay is called, or once WaitSecsToPlay seconds have passed.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class AudioPlayback : MonoBehaviour
{
	public AudioClip PlaybackSound;
	/// <summary>
	/// Zero or a negative value turns off the timed start, so DoPlay is then the only way to start
	/// the clip.
	/// </summary>
	public float WaitSecsToPlay;
	public float MinDistance = 1.5f;
	public float Pitch = 0.9f;
	public float Volume = 1.0f;
	private Transform _transform;
	private AudioSource playbackAudio;
	private GameDataManager gameDataManager;
	private bool playNow;
	private bool played;
	private float counter;
		
	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		
		AudioManager audioManager = AudioManager.GetInstance();
		playbackAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_playback");
		playbackAudio.clip = PlaybackSound;
		playbackAudio.minDistance = MinDistance;
		playbackAudio.pitch = Pitch;
		playbackAudio.volume = Volume;
	}
	
	public virtual void Start()
	{
		played = gameDataManager.GetData(_transform.gameObject, false);
	}
	
	public virtual void DoPlay()
	{
		playNow = true;
	}
	
	public virtual void Update ()
	{
		if (!played)
		{
			if (playNow || (counter > WaitSecsToPlay && WaitSecsToPlay > 0))
			{
				// If the source is busy, played stays false and the check repeats on the next
				// frame.
				if (!playbackAudio.isPlaying)
				{
					playbackAudio.Play();
					played = true;
					gameDataManager.SetData(_transform.gameObject, played);
				}
			}
			counter += Time.deltaTime;
		}
	}
}
