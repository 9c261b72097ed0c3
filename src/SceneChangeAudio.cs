using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// Used for maintaining music / volume changes accross one scene
// It should live in persistent scene and be fetched/duped if need be in a different one

[Serializable]
public class SceneChangeAudio : MonoBehaviour
{
	/// <summary>
	/// Volume is the level set in Awake and set again each time playback starts.
	/// </summary>
	public float LoopDuration;
    public float Volume;
    [Tooltip("Number of scenes the music should continue playing through, usually just one")]
    public int FadeOutSceneCount = 1;

	private Transform _transform;
	private AudioSource _audioSource;
    private int numScenesLoaded;
	private float startTime;
	private bool startedPlaying;
	private bool isHandlingFadeOutOnScene;
	private string sceneStarted;
	private float counter;

	public void Awake()
	{
        _transform = transform;
        _audioSource = (AudioSource)_transform.GetComponent(typeof(AudioSource));
		_audioSource.volume = Volume;

        // The handler is added but never removed, so it stays attached after this object is
        // destroyed.
        SceneManager.sceneLoaded += OnSceneLoaded;
	}

	// Called when a level is loaded.
	public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
        // The count includes every scene load after Awake, including additive loads.
        numScenesLoaded++; // Kind of arbitrary but if we need to do anything based on the scene loaded, then here is where we can
	}

	public void PlayAudio()
	{
		if (!_audioSource.isPlaying)
		{
			StartCoroutine(PlaySceneChangeAudio());
		}
	}

	public float GetVolume()
	{
		return _audioSource.volume;
	}

	public void SetVolume(float vol)
	{
		_audioSource.volume = vol;
	}

	public IEnumerator PlaySceneChangeAudio()
	{
		// The object lives past scene loads from here on, until it destroys itself once the active
		// scene has changed.
		DontDestroyOnLoad(_transform.gameObject);

        sceneStarted = SceneManager.GetActiveScene().name;

        startedPlaying = true;
        startTime = Time.time; // time the music started playing
		_audioSource.volume = Volume;
		_audioSource.Play();

		yield return null;
        // Looping is turned off one frame after Play, so the clip plays through once and then
        // stops.
        _audioSource.loop = false;
	}

	// Called once after however many scenes have been loaded
    public IEnumerator HandleFadeOutOnScene()
	{
        isHandlingFadeOutOnScene = true; // so we don't call this more than once on the last scene

		while (_audioSource.volume > 0)
		{
			// Volume drops by 0.025 per second, so a volume of 1 takes about 40 seconds to reach
			// 0.
			_audioSource.volume = Mathf.Clamp(_audioSource.volume - Time.deltaTime * 0.025f, 0f, _audioSource.volume);

			yield return null;
		}

        // Sanity check to avoid destroying this on a scene change

        if (SceneManager.GetActiveScene().name != sceneStarted)
        {
            Destroy(_transform.gameObject);
        }

        isHandlingFadeOutOnScene = false;
	}

	public void Update()
	{
		// Checks run about every 2.12 seconds rather than every frame.
		if (counter > 2.12f)
		{
            counter = 0;

			// The fade starts only after FadeOutSceneCount scene loads; the flag stops it from
			// starting twice.
			if (startedPlaying && numScenesLoaded >= FadeOutSceneCount && !isHandlingFadeOutOnScene)
			{
				StartCoroutine(HandleFadeOutOnScene());
			}

			// Cleanup if source is done playing

			if (startedPlaying)
			{
				// Approximately also counts a faded-out source as finished, even if it is still
				// playing.
				if (!_audioSource.isPlaying || Mathf.Approximately(_audioSource.volume, 0f))
				{
					// Sanity check to avoid destroying this on a scene change
					if (SceneManager.GetActiveScene().name != sceneStarted)
					{
						Destroy(_transform.gameObject);
					}
				}
			}
		}

		counter += Time.deltaTime;
	}

}
