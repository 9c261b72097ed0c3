/*
 * Controls every AudioSource under this object with one of several modes. The modes are play and
 * stop gated on a player-data key, fading in and out by player distance for objects named as
 * certain vents, and periodic one-shot replays. Particle-emission syncing can run alongside them.
 * Start waits, collects the sources, snapshots each one's volume and loop into audioSourceProps,
 * mutes them and registers them with AudioManager, then restores volume and plays the looping ones
 * unless distance monitoring is active. Update picks the first matching mode in the order PDK,
 * distance, override, and particle sync runs in addition. Until Start finishes, audioSources is
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioLooper : MonoBehaviour {
	[Tooltip("Loop this audio clip with a specified duration (i.e. play a 2 second sound every 45 seconds)")]
	public float OverrideLoopWaitDuration;

	[Tooltip("How long to wait until this audio starts playing")]
	public float WaitToPlay;

	[Tooltip("Start playing at start up (after WaitToPlay)")]
	public bool PlayOnAwake = true;

	[Tooltip("If true, this will sync to a ParticleSystem on this same GameObject if it's playing or not")]
	public bool SyncToParticleSystem;

	[Tooltip("If provided, this audio source will only play if the PDK is set to true. Note that this toggles and overrides all other functionality.")]
	public string PlayOnPDK;

	[Tooltip("The amount of time between looping the audio for the PlayOnPDK - set it to a very long time to sort of handle a play once scenario")]
	public float PlayOnPDKCounterMax = 1.021f;

	public bool DoDebug;
	public bool RandomizePitchSlightly;

	Transform _transform;
	Transform player;

	// all audio sources under this GameObject root
	List<AudioSource> audioSources = new List<AudioSource>();

	// the temporal storage holder for all audio source data
	// it stores the volume and loop properties
	Dictionary<AudioSource, AudioSourceProp> audioSourceProps = new Dictionary<AudioSource, AudioSourceProp> ();

	GameDataManager gameDataManager;
	ParticleSystem _particles;
	bool hasParticles = false;
	/// <summary>
	/// Set in Awake when PlayOnPDK is non-empty; PDK mode then takes precedence over the other
	/// Update branches.
	/// </summary>
	bool doPlayOnPDK = false;
	float randomPitch = 1f;
	AudioManager audioManager;
	bool hasAudioSources = false;
	bool isAudioPlaying = false;
	float doMonitorCounter = 0;
	bool doMonitorPlayerDistance;
	/// <summary>
	/// Re-rolled per instance in Start to between 1.01 and 1.21 seconds.
	/// </summary>
	float doMonitorWaitTime = 1f;
	float particleCounter = 0;
	/// <summary>
	/// The first particle check comes after 0.35 seconds, and later checks after a random 0.35 to
	/// 0.45 seconds.
	/// </summary>
	float maxParticleCounter = 0.35f;
	float pdkCounter = 0;
	/// <summary>
	/// The first PDK check comes after 1 second. Once a source starts, the interval becomes
	/// PlayOnPDKCounterMax, which spaces out replays of a finished clip.
	/// </summary>
	float pdkCounterMax = 1f;
	float overrideCounter = 0;

	public virtual void Awake () {
		_transform = this.transform;
		gameDataManager = GameDataManager.GetInstance();
		if(!string.IsNullOrEmpty(PlayOnPDK))
			doPlayOnPDK = true;
		audioManager = AudioManager.GetInstance();
		// Decided from the object's name, and only these objects look up the player.
		doMonitorPlayerDistance = DoMonitorPlayerDistance();
		if(doMonitorPlayerDistance)
			player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		// Uses a ParticleSystem on this object, or else the first one found in its children.
		_particles = (ParticleSystem)_transform.GetComponent(typeof(ParticleSystem));
		if(!_particles)
			_particles = (ParticleSystem)_transform.GetComponentInChildren(typeof(ParticleSystem));
		if(_particles)
			hasParticles = true;
	}

	public virtual List<AudioSource> FindAudioSources() {
		List<AudioSource> _audioSources = new List<AudioSource>();
		// GetComponentsInChildren includes this object's own sources and, by default, only active
		// ones.
		AudioSource[] _sources = _transform.GetComponentsInChildren<AudioSource>();
		if(_sources != null && _sources.Length > 0) {
			foreach(AudioSource source in _sources)
				_audioSources.Add (source);
		}
		for(int i = 0; i < _audioSources.Count; i++) {
			AudioSource _audio = _audioSources[i];
			// Snapshot taken before muting, because the original volume is restored later from
			// this entry.
			AudioSourceProp _prop = new AudioSourceProp();
			_prop.volume = _audio.volume;
			_prop.loop = _audio.loop;
			if(RandomizePitchSlightly)
				_audio.pitch = _audio.pitch + Random.Range(-0.099f, 0.099f);
			_audio.volume = 0;
			// Caps dopplerLevel at 0.6 and leaves lower values unchanged.
			if(!(_audio.dopplerLevel <= 0.6f))
				_audio.dopplerLevel = 0.6f;

			if(!audioManager.GetDefaultAudioSources().Contains(_audio))
				audioManager.RegisterAudioSource(_audio);
			// The ContainsKey guard keeps the first snapshot, so a later call cannot overwrite it
			// with the muted volume of 0.
			if(!audioSourceProps.ContainsKey(_audio))
				audioSourceProps.Add (_audio, _prop);
		}
		return _audioSources;
	}

	public virtual IEnumerator Start() {
		doMonitorWaitTime = Random.Range(1.01f, 1.21f);
		if(WaitToPlay > 0)
			yield return new WaitForSeconds(WaitToPlay);
		// this needs to be here so the audio manager can initialize itself and set any default
		// audio sources
		yield return new WaitForSeconds(1f);
		audioSources = FindAudioSources();
		if(audioSources != null && audioSources.Count > 0)
			hasAudioSources = true;
		// With distance monitoring the sources stay muted here, and Update fades them in when the
		// player is near. Sources that do not loop get their volume back but are not started.
		if(!doMonitorPlayerDistance) {
			for(int i = 0, iMax = audioSources.Count; i < iMax; i++) {
				AudioSource aud = audioSources[i];
				aud.volume = audioSourceProps[aud].volume;
				if(aud.loop && aud.enabled && PlayOnAwake)
					aud.Play();
			}
		}
	}

	public virtual bool DoMonitorPlayerDistance() {
		string nme = _transform.name.ToLower();
		// For example, a name like "WallVenting1_A" lowercases to a match.
		if(nme.StartsWith("wallventing1") || nme.StartsWith("oldlabvent1"))
			return true;
		return false;
	}

	public virtual void OnDrawGizmos() {
		if(isAudioPlaying)
			Gizmos.color = Color.white;
		else
			Gizmos.color = Color.black;
		float alpha = 0.1f;
		Color _color = Gizmos.color;
		_color.a = alpha;
		Gizmos.color = _color;
		Gizmos.DrawWireCube(this.transform.position, new Vector3(1, 1, 1));
	}

	public virtual void HandleSyncToParticles(float deltaTime) {
		if(particleCounter > maxParticleCounter) {
			particleCounter = 0;
			maxParticleCounter = Random.Range(0.35f, 0.45f);
			if(this.enabled) {
				if(hasAudioSources) {
					// The first source stands in for the state of the whole group when deciding
					// whether to start or stop.
					if(_particles.enableEmission && _particles.isPlaying) {
						if(audioSources[0].isPlaying == false) {
							for(int i = 0; i < audioSources.Count; i++) {
								AudioSource _audio = audioSources[i];
								if(_audio.enabled && _audio.isPlaying == false)
									_audio.Play();
							}
						}
					} else {
						if(audioSources[0].isPlaying) {
							for(int i = 0; i < audioSources.Count; i++) {
								AudioSource _audio = audioSources[i];
								if(_audio.isPlaying)
									_audio.Stop();
							}
						}
					}
				}
			}
		}
		particleCounter += deltaTime;
	}

	public virtual bool GetDoPlayOnPDK() {
		return doPlayOnPDK && gameDataManager.HasPlayerDataValue(PlayOnPDK);
	}

	void HandlePlayVolume(List<AudioSource> audioSources, float deltaTime) {
		foreach(AudioSource _audio in audioSources) {
			if(_audio.enabled) {
				// Ends up holding the state of the last enabled source, and is read only for the
				// gizmo colour.
				isAudioPlaying = _audio.isPlaying;
				AudioSourceProp _prop = audioSourceProps[_audio];
				// This runs once per doMonitorWaitTime check, and each call moves the volume by
				// deltaTime*30. At 60 fps that is 0.5 per check, so fading from 0 to 0.8 takes two
				// checks.
				_audio.volume = Mathf.MoveTowards (_audio.volume, _prop.volume, Time.deltaTime * 30f);
				if(!_audio.isPlaying && !SyncToParticleSystem)
					_audio.Play();
			}
		}
	}

	void HandleStopVolume(List<AudioSource> audioSources, float deltaTime) {
		float vol = 0;
		// Fades down while the first source is not yet silent, and stops the sources on a later
		// check once it has reached about zero.
		if(!Mathf.Approximately(audioSources[0].volume, vol)) {
			foreach(AudioSource _audio in audioSources) {
				if(_audio.enabled) {
					isAudioPlaying = _audio.isPlaying;
					AudioSourceProp _prop = audioSourceProps[_audio];
					_audio.volume = Mathf.MoveTowards(_audio.volume, vol, Time.deltaTime * 30f);
				}
			}
		} else {
			foreach(AudioSource _audio in audioSources) {
				if(_audio.isPlaying && !SyncToParticleSystem)
					_audio.Stop();
			}
		}
	}

	public virtual void Update() {
		if(this.enabled) {
			if(doPlayOnPDK) {
				if(pdkCounter > pdkCounterMax) {
					pdkCounter = 0;
					foreach(AudioSource _audio in audioSources) {
						// The key is re-checked for each source; when it is absent, playing
						// sources are stopped.
						if(GetDoPlayOnPDK()) {
							if(_audio.isPlaying == false) {
								AudioSourceProp _prop = audioSourceProps[_audio];
								_audio.volume = _prop.volume;
								_audio.Play();
								pdkCounterMax = PlayOnPDKCounterMax;
							}
						} else {
							if(_audio.isPlaying)
								_audio.Stop();
						}
					}
				}
				pdkCounter += Time.deltaTime;
			} else if(doMonitorPlayerDistance && !SyncToParticleSystem) {
				// hasAudioSources stays false until Start has collected the sources.
				if(hasAudioSources && doMonitorCounter > doMonitorWaitTime) {
					doMonitorCounter = 0;
					if(IsPlayerNearby())
						HandlePlayVolume(audioSources, Time.deltaTime);
					else
						HandleStopVolume(audioSources, Time.deltaTime);
				}
				doMonitorCounter += Time.deltaTime;
			} else if(OverrideLoopWaitDuration > 0 && !SyncToParticleSystem) {
				if(overrideCounter > OverrideLoopWaitDuration) {
					overrideCounter = 0;
					// This count check also keeps audioSources[0] from being read before Start has
					// filled the list.
					if(audioSourceProps != null && audioSourceProps.Count > 0) {
						AudioSourceProp _prop = audioSourceProps[audioSources[0]];
						if(audioSources[0].enabled && !audioSources[0].isPlaying && _prop.loop) {
							audioSources[0].loop = false;
							audioSources[0].Play();
						}
					}
				}
				overrideCounter += Time.deltaTime;
			}

			// Runs regardless of which branch above was taken.
			if(SyncToParticleSystem && hasParticles)
				HandleSyncToParticles(Time.deltaTime);
		}
	}

	bool IsPlayerNearby() {
		float distSquared = (player.position - _transform.position).sqrMagnitude;
		// A squared distance of 170 means a radius of about 13.04 units.
		return distSquared < 170;
	}
}

/// <summary>
/// Snapshot of a source's original volume and loop flag, keyed by source in audioSourceProps.
/// </summary>
public class AudioSourceProp {
	public float volume;
	public bool loop;
}

public class AudioSourceDefault {
	public float volume;
	public float pitch;
}
