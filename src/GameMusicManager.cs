/*
 * Plays a cinematic music track and a narrative zone track on two 2D audio sources. A coroutine
 * picks each cinematic clip: a combat theme during combat, otherwise the scene's theme and a
 * random alternate theme in turn. Update polls combat and playback every half second and narrative
 * zones every three seconds. Each frame it moves both volumes toward target volumes scaled by the
 * settings modifier, with faster mute and duck paths. Scene loads reload zones and the player, and
 * the settings listener feeds the volume modifier.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class GameMusicManager : MonoBehaviour
{
	private Transform _transform;
	public CinematicTheme[] CinematicThemes;
	public AudioClip[] AlternateThemes;
	public AudioClip[] CombatThemes;
	[Tooltip("Set the base max volume for all cinematic and narrative music zones. The volume settings are based from this when changed.")]
	public float MaxVolume;
	private AudioSource musicAudioSource;
	private AudioSource narrativeAudioSource;
	private NarrativeMusicZone[] narrativeMusicZones;
	private bool hasNarrativeMusicZones;
	private GameDataManager gameDataManager;
	private PlayerVocalAudio playerVocalAudio;
	/// <summary>
	/// Multiplies every target volume: 1, 0.5 or 0 from the music volume setting.
	/// </summary>
	private float volumeModifier;
	private GameMusicManagerListener gameMusicManagerListener;
	private GameMusicSettingsListener gameMusicSettingsListener;
	private GameDataSerializable gameDataSerializable;
	private CinematicTheme currentCinematicTheme;
	private bool useAlternateTheme;
	/// <summary>
	/// True while an UpdateCurrentCinematicTheme coroutine is running, so Update and scene loads
	/// don't start a second one.
	/// </summary>
	private bool isUpdatingCurrentCinematicTheme;
	/// <summary>
	/// True only while a combat-triggered coroutine runs, so Update starts a single combat theme
	/// per engagement.
	/// </summary>
	private bool isUpdatingCurrentCinematicThemeForCombat;
	private Transform player;
	private PlayerManager playerManager;
	private float targetCinematicVolume;
	private float targetNarrativeVolume;
	private AudioClip nextAudioClip;
	/// <summary>
	/// Seconds since the last narrative zone check; LoadZones resets it so a fresh scene waits the
	/// full maxCounter.
	/// </summary>
	private float counter;
	private bool hasPlayerManager;
	/// <summary>
	/// Volume change per second; fading 0.2 to 0 takes about 0.2 / 0.33 ≈ 0.6 s, while muting uses
	/// 3.5 times this rate.
	/// </summary>
	private float volumeFadeRate;
	private NarrativeMusicZone narrativeMusicZone;
	private float maxCounter;
	private bool isActive;
	/// <summary>
	/// Seconds since the last combat/playback poll, compared with maxMusicCounter.
	/// </summary>
	private float musicCounter;
	private float maxMusicCounter;
	private bool doMute;
	private bool doDuck;
	private float duckTime;
	private float duckDuration;
	private Coroutine cinematicThemeCoroutine;
	public GameMusicManager()
	{
		MaxVolume = 0.2f;
		volumeModifier = 1f;
		gameMusicManagerListener = new GameMusicManagerListener();
		gameMusicSettingsListener = new GameMusicSettingsListener();
		targetCinematicVolume = 1f;
		targetNarrativeVolume = 1f;
		volumeFadeRate = 0.33f;
		maxCounter = 3f;
		isActive = true;
		maxMusicCounter = 0.5f;
	}

	public virtual void Awake()
	{
		_transform = ((Component)this).transform;
		gameDataSerializable = (GameDataSerializable)((Component)_transform).GetComponent(typeof(GameDataSerializable));
		gameDataManager = GameDataManager.GetInstance();
		AudioManager audioManager = AudioManager.GetInstance();
		// Both sources are non-looping, skip effects and reverb zones, and are fully 2D; only the
		// music source is assigned to the master mixer group.
		musicAudioSource = audioManager.AddAudioSource(((Component)_transform).gameObject, LowPassFilterLayer.Narration, "_cinematicaudio");
		musicAudioSource.loop = false;
		musicAudioSource.bypassEffects = true;
		musicAudioSource.bypassReverbZones = true;
		musicAudioSource.spatialBlend = 0;
		audioManager.AssignMasterMixerGroup(musicAudioSource);
		narrativeAudioSource = audioManager.AddAudioSource(((Component)_transform).gameObject, LowPassFilterLayer.Narration, "_narrativeaudio");
		narrativeAudioSource.loop = false;
		narrativeAudioSource.bypassEffects = true;
		narrativeAudioSource.bypassReverbZones = true;
		narrativeAudioSource.spatialBlend = 0;
		LoadZones();
		// Handlers are removed in OnSceneLoaded once a Death, ExitGame or EscapeLoadGame scene
		// loads.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual void Start()
	{
		// Each listener gets its back-reference before it is registered, so callbacks can reach
		// this manager.
		gameMusicManagerListener.gameMusicManager = this;
		gameDataManager.AddPlayerDataKeyListener(gameMusicManagerListener);
		gameMusicSettingsListener.gameMusicManager = this;
		gameDataManager.AddGameSettingsListener(gameMusicSettingsListener);
	}

	/// <summary>
	/// Finds the object tagged Player; hasPlayerManager gates the combat polling in Update.
	/// </summary>
	public virtual void Initialize()
	{
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)((Component)player).GetComponent(typeof(PlayerManager));
		if ((bool)playerManager)
		{
			hasPlayerManager = true;
		}
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
	}

	public virtual void LoadZones()
	{
		narrativeMusicZones = UnityEngine.Object.FindObjectsOfType(typeof(NarrativeMusicZone)) as NarrativeMusicZone[];
		hasNarrativeMusicZones = (narrativeMusicZones != null && narrativeMusicZones.Length > 0);
		counter = 0;
	}

	/// <summary>
	/// Introduction neither unsubscribes nor reloads. Any other scene besides the three end scenes
	/// reloads zones and the player.
	/// </summary>
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame")
		{
			LoadZones();
			Initialize();
			// Starts the theme loop only if none is running, so a scene change doesn't interrupt
			// the current track.
			if (!isUpdatingCurrentCinematicTheme)
			{
				cinematicThemeCoroutine = StartCoroutine(UpdateCurrentCinematicTheme(false, false));
			}
		}
	}

	/// <summary>
	/// Setting the target to 0 stops Update from raising the volume again while this lerps it to 0
	/// over 0.1 s and then stops the source.
	/// </summary>
	public virtual IEnumerator HandleCinematicFadeOut()
	{
		if (musicAudioSource.isPlaying)
		{
			targetCinematicVolume = 0;
			float duration = 0.1f;
			float startTime = Time.time;
			float timeDiff = Time.time - startTime;
			float amount = 0;
			float start = musicAudioSource.volume;
			float end = 0;

			while (timeDiff < duration)
			{
				timeDiff = Time.time - startTime;
				amount = timeDiff / duration;
				musicAudioSource.volume = Mathf.Lerp(start, end, amount);
				yield return null;
			}

			musicAudioSource.Stop();
		}
	}

	public virtual void DisableNarrativeMusicZones()
	{
		hasNarrativeMusicZones = false;
	}

	/// <summary>
	/// Any other value of the music volume setting resets the modifier to full volume.
	/// </summary>
	public virtual void HandleGameSettings(string key, string val)
	{
		if (key == "settings_music_volume")
		{
			string text = val;
			switch (text)
			{
			case "normal":
				volumeModifier = 1f;
				break;
			case "quiet":
				volumeModifier = 0.5f;
				break;
			case "off":
				volumeModifier = 0f;
				break;
			default:
				volumeModifier = 1f;
				break;
			}
		}
	}

	/// <summary>
	/// The quick path waits for the AudioManager fade-out and then 1.5 s. The normal path waits
	/// until the current clip has finished and then 5 s. After either wait it picks a clip and
	/// starts it at volume 0, and Update fades it up to the target.
	/// </summary>
	public virtual IEnumerator UpdateCurrentCinematicTheme(bool doQuickFadeOut, bool isInCombat)
	{
		isUpdatingCurrentCinematicTheme = true;

		if (doQuickFadeOut)
		{
			isUpdatingCurrentCinematicThemeForCombat = true;
			yield return StartCoroutine(AudioManager.WaitUntilFadedOut(musicAudioSource, 2.5f));
			yield return new WaitForSeconds(1.5f);
		}
		else
		{
			yield return StartCoroutine(AudioManager.WaitUntilPlayed(musicAudioSource));
			yield return new WaitForSeconds(5);
		}
		
		currentCinematicTheme = GetCurrentCinematicTheme();

		if (isInCombat)
		{
			musicAudioSource.clip = CombatThemes[UnityEngine.Random.Range(0, CombatThemes.Length)];
		}
		else if (useAlternateTheme)
		{
			musicAudioSource.clip = AlternateThemes[UnityEngine.Random.Range(0, AlternateThemes.Length)];
			useAlternateTheme = false;
		}
		else
		{
			Debug.Log("GameMusicManager: using cinematic theme for music...");
			musicAudioSource.clip = currentCinematicTheme.ThemeSetting.Theme;
			useAlternateTheme = true;
		}
		
		musicAudioSource.volume = 0;
		musicAudioSource.pitch = currentCinematicTheme.ThemeSetting.Pitch;

		// Combat music loops until combat ends. Other tracks play once, so Update can see the
		// source stop and queue the next track.
		if (isInCombat)
		{
			musicAudioSource.loop = true;
		}
		else
		{
			musicAudioSource.loop = false;
		}

		musicAudioSource.Play();
		// Clamped to between 0.1 and MaxVolume: a Volume of 0.05 gives 0.1, and 1 gives 0.2 with
		// the default MaxVolume.
		targetCinematicVolume = Mathf.Clamp(currentCinematicTheme.ThemeSetting.Volume, 0.1f, MaxVolume);
		
		if (isInCombat)
		{
			// Polls combat every 5 s, then fades and stops the track; Update then sees a silent
			// source and starts a normal track.
			while (playerManager.IsEngagedInCombat())
			{
				yield return new WaitForSeconds(5);
			}
	
			yield return StartCoroutine(AudioManager.WaitUntilFadedOut(musicAudioSource, 2.5f));
			musicAudioSource.Stop();
		}

		if (doQuickFadeOut)
		{
			isUpdatingCurrentCinematicThemeForCombat = false;
		}

		isUpdatingCurrentCinematicTheme = false;
	}

	/// <summary>
	/// Returns the first theme whose LevelName matches the active scene, otherwise the first entry,
	/// so CinematicThemes needs at least one element.
	/// </summary>
	public virtual CinematicTheme GetCurrentCinematicTheme()
	{
		foreach (CinematicTheme cinematicTheme in CinematicThemes)
		{
			if (cinematicTheme.ThemeSetting.LevelName == SceneManager.GetActiveScene().name)
			{
				Debug.Log("GameMusicManager: found CinematicTheme for " + SceneManager.GetActiveScene().name);
				return cinematicTheme;
			}
		}
		return CinematicThemes[0];
	}

	public virtual void SetActive(bool act)
	{
		isActive = act;
	}

	public virtual void Update()
	{
		if (isActive)
		{
			// Runs every 0.5 s of accumulated frame time.
			if (musicCounter > maxMusicCounter)
			{
				musicCounter = 0;
				if (hasPlayerManager && playerManager.IsEngagedInCombat())
				{
					if (!isUpdatingCurrentCinematicThemeForCombat)
					{
						// Stops a running normal-theme coroutine so the combat coroutine takes
						// over; the combat one isn't stored in cinematicThemeCoroutine.
						if (isUpdatingCurrentCinematicTheme && cinematicThemeCoroutine != null)
						{
							StopCoroutine(cinematicThemeCoroutine);
							cinematicThemeCoroutine = null;
						}
						StartCoroutine(UpdateCurrentCinematicTheme(true, true));
					}
				}
				else if (!musicAudioSource.isPlaying && !isUpdatingCurrentCinematicTheme)
				{
					// Restarts the theme loop when music has stopped and no coroutine is pending.
					cinematicThemeCoroutine = StartCoroutine(UpdateCurrentCinematicTheme(false, false));
				}
			}
			musicCounter += Time.deltaTime;
			// Narrative zones are checked every 3 s.
			if (counter > maxCounter)
			{
				counter = 0;
				if (hasNarrativeMusicZones)
				{
					if (!narrativeAudioSource.isPlaying)
					{
						narrativeMusicZone = null;
						if (!narrativeMusicZone)
						{
							narrativeMusicZone = GetNextNarrativeMusicZone();
							if (narrativeMusicZone && narrativeMusicZone.CanPlay())
							{
								narrativeAudioSource.clip = narrativeMusicZone.MusicClip;
								// Zones with stop-by PDKs loop until CanStopByPDKs reports true.
								narrativeAudioSource.loop = narrativeMusicZone.HasStopByPDKs();
								narrativeAudioSource.volume = 0;
								narrativeAudioSource.pitch = narrativeMusicZone.Pitch;
								narrativeAudioSource.Play();
								narrativeMusicZone.SetPlayed();
								targetNarrativeVolume = Mathf.Clamp(narrativeMusicZone.GetTargetVolume(player.position), 0, narrativeMusicZone.MaxVolume);
							}
						}
					}
					else if ((bool)narrativeMusicZone)
					{
						if (narrativeMusicZone.HasStopByPDKs() && narrativeMusicZone.CanStopByPDKs())
						{
							// -1 marks the track to fade out; the fade branch below stops it once
							// the volume reaches 0.
							targetNarrativeVolume = -1;
							narrativeMusicZone.SetFinishedPlaying();
						}
						else if (narrativeMusicZone.IsPositionInDistance(player.position))
						{
							targetNarrativeVolume = Mathf.Clamp(narrativeMusicZone.GetTargetVolume(player.position), 0, narrativeMusicZone.MaxVolume);
						}
						else
						{
							targetNarrativeVolume = -1;
						}
					}
				}
			}
			if (doMute)
			{
				// Muting fades at 3.5 times the normal rate and runs alongside the duck or normal
				// fade below.
				narrativeAudioSource.volume = Mathf.MoveTowards(narrativeAudioSource.volume, 0, Time.deltaTime * volumeFadeRate * 3.5f);
				musicAudioSource.volume = Mathf.MoveTowards(musicAudioSource.volume, 0, Time.deltaTime * volumeFadeRate * 3.5f);
			}
			if (doDuck)
			{
				// Ducking aims at 15% of the targets; a 0.2 cinematic target with modifier 1 ducks
				// toward 0.03 at twice the normal rate.
				narrativeAudioSource.volume = Mathf.MoveTowards(narrativeAudioSource.volume, targetNarrativeVolume * 0.15f * volumeModifier, Time.deltaTime * volumeFadeRate * 2f);
				musicAudioSource.volume = Mathf.MoveTowards(musicAudioSource.volume, targetCinematicVolume * 0.15f * volumeModifier, Time.deltaTime * volumeFadeRate * 2f);
				// Ducking ends once more than duckDuration seconds have passed since DuckMusic was
				// called.
				if (!(Time.time - duckTime <= duckDuration))
				{
					doDuck = false;
				}
			}
			else
			{
				if (targetNarrativeVolume < 0)
				{
					if (narrativeAudioSource.isPlaying)
					{
						narrativeAudioSource.volume = Mathf.MoveTowards(narrativeAudioSource.volume, 0, Time.deltaTime * volumeFadeRate);
						if (Mathf.Approximately(narrativeAudioSource.volume, 0))
						{
							narrativeAudioSource.Stop();
							// Resetting to 0 clears the fade-out mark, and clearing the zone lets
							// the next check pick a new one.
							targetNarrativeVolume = 0;
							narrativeMusicZone = null;
						}
					}
				}
				else
				{
					narrativeAudioSource.volume = Mathf.MoveTowards(narrativeAudioSource.volume, targetNarrativeVolume * volumeModifier, Time.deltaTime * volumeFadeRate);
				}
				musicAudioSource.volume = Mathf.MoveTowards(musicAudioSource.volume, targetCinematicVolume * volumeModifier, Time.deltaTime * volumeFadeRate);
			}
			counter += Time.deltaTime;
		}
	}

	/// <summary>
	/// Returns the first zone in array order that hasn't finished, is within distance of the player
	/// and can play; otherwise null.
	/// </summary>
	public virtual NarrativeMusicZone GetNextNarrativeMusicZone()
	{
		NarrativeMusicZone[] array = narrativeMusicZones;
		foreach (NarrativeMusicZone narrativeMusicZone in array)
		{
			if (!narrativeMusicZone.IsFinishedPlaying() && narrativeMusicZone.IsPositionInDistance(player.position) && narrativeMusicZone.CanPlay())
			{
				return narrativeMusicZone;
			}
		}
		return null;
	}

	public virtual void MuteMusic()
	{
		doMute = true;
	}

	public virtual void UnmuteMusic()
	{
		doMute = false;
	}

	/// <summary>
	/// Calling again while ducked restarts the duck window from now with the new duration.
	/// </summary>
	public virtual void DuckMusic(float duration)
	{
		duckTime = Time.time;
		duckDuration = duration;
		doDuck = true;
	}

	public virtual void Main()
	{
	}
}
