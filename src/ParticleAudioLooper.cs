/*
 * Couples the ParticleSystem on this object with randomly chosen sound clips. Awake creates and
 * configures the audio source, Start decides whether emission begins enabled, and Update plays a
 * new clip and starts the particles once the timer exceeds DurationBetweenEvents and no clip is
 * playing. Play and Stop only toggle emission, which Update treats as the on switch. The first
 * time the particles start, the object is marked in GameDataManager, and Start re-enables emission
 * for marked objects.
 */
using UnityEngine;

[System.Serializable]
public class ParticleAudioLooper : MonoBehaviour
{
	private ParticleSystem _particleSystem;

	public AudioClip[] SoundFX;

	[Tooltip("If false, the ParticleSystem.emission module will be disabled, effectively disabling this script until it's enabled in another way")]
	public bool PlayParticlesOnStart = true;

	public float DurationBetweenEvents = 2.1f;

	[Tooltip("If true, the particle system and audio will loop indefinitely to simulate a constant event, like gas leaking from a pipe forever")]
	public bool LoopAudio;

	[Tooltip("The min distance to set for this audio source")]
	public float AudioMinDistance = 1f;

	[Tooltip("The pitch for the audio sound fx")]
	public float AudioPitch = 1f;

	private AudioSource _audio;

	private Transform _transform;

	private GameDataManager gameDataManager;

	private float counter;

	public virtual void Awake()
	{
		this._transform = transform;
		AudioManager audioManager = AudioManager.GetInstance();
		this._audio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_audioparticles");
		this._audio.loop = this.LoopAudio;
		this._audio.minDistance = this.AudioMinDistance;
		this._audio.pitch = this.AudioPitch;
		this.gameDataManager = GameDataManager.GetInstance();
		this._particleSystem = (ParticleSystem) _transform.GetComponent(typeof(ParticleSystem));
	}

	public virtual void Start()
	{
		if (!this.PlayParticlesOnStart)
		{
			var _emission = this._particleSystem.emission;
			_emission.enabled = false;
		}

		// This runs after the PlayParticlesOnStart check, so a stored mark turns emission back on
		// even when that flag is false.
		if (this.gameDataManager.HasData(_transform.gameObject, false))
		{
			var _emission = this._particleSystem.emission;
			_emission.enabled = true;
		}
	}

	public virtual void Play()
	{
		// Overrides the inspector interval, for example 2.1, with one second from now on.
		this.DurationBetweenEvents = 1f;
		var _emission = this._particleSystem.emission;
		_emission.enabled = true;
	}

	public virtual void Stop()
	{
		var _emission = this._particleSystem.emission;
		_emission.enabled = false;
	}

	public virtual void Update()
	{
		if (counter > DurationBetweenEvents && !_audio.isPlaying)
		{
			if (_particleSystem.emission.enabled)
			{
				counter = 0;
				_audio.clip = SoundFX[Random.Range(0, SoundFX.Length)];
				_audio.Play();

				if (!_particleSystem.isPlaying)
				{
					if (!this.PlayParticlesOnStart)
					{
						// Only when particles did not start on load is each particle's lifetime
						// matched to the clip length.
						_particleSystem.startLifetime = _audio.clip.length;
					}

					_particleSystem.Play();
					gameDataManager.SetData(_transform.gameObject, true);
				}
			}
		}

		// Without looping, the particles stop as soon as the clip ends, so each event lasts one
		// clip.
		if (!LoopAudio && !_audio.isPlaying)
		{
			this._particleSystem.Stop();
		}

		counter += Time.deltaTime;
	}
}
