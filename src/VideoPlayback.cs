/*
 * Plays one of several MovieTextures on this object's renderer, with its audio on a positional
 * source from AudioManager, and keeps the object hidden and deactivated while idle. PlayMovie
 * shows the object, starts the movie and launches WaitToDisable. WaitToDisable polls until the
 * movie ends, sets any matching player data keys, hides the object and reports the end to the
 * optional handler. Stop can end playback early; busy stays true from PlayMovie until one of these
 * two paths reports the end.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Links a movie index to a player data key that WaitToDisable sets to true once that movie has
/// played for about nine seconds.
/// </summary>
[System.Serializable]
public class PlayerDataKeyMovieEvent
{
	public int index;
	public string playerDataKeyName;
}

[System.Serializable]
public class VideoPlayback : MonoBehaviour
{
	public MovieTexture[] movieTextures;
	public float Volume;
	public float MinDistance;
	public float MaxDistance;
	public PlayerDataKeyMovieEvent[] PlayerDataKeyMovieEvents;

	private Transform _transform;
	private AudioSource videoAudio;
	private Renderer _renderer;
	private GameDataManager gameDataManager;
	private VideoPlaybackHandler videoPlaybackHandler;
	private int playingIndex;
	private bool busy;

	public VideoPlayback () {
		Volume = 0.5f;

		MinDistance = 1.0f;
		MaxDistance = 10.0f;
	}

	public virtual void Awake () {
		_transform = transform;
		AudioManager audioMgr = AudioManager.GetInstance ();
		// Volume, priority and distances are copied to the source only here, so later changes to
		// the fields have no effect. A priority of 50 ranks above Unity's default of 128.
		videoAudio = audioMgr.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_video");

		videoAudio.priority = 50;
		videoAudio.volume = Volume;

		videoAudio.minDistance = MinDistance;
		videoAudio.maxDistance = MaxDistance;

		videoAudio.bypassReverbZones = true;
		gameDataManager = GameDataManager.GetInstance ();
		_renderer = (Renderer) _transform.GetComponent (typeof (Renderer));
	}

	public virtual void Start () {
		_renderer.enabled = false;
		_transform.gameObject.SetActive (false);
	}

	public virtual bool IsBusy () {
		return busy;
	}

	public virtual void SetVideoPlaybackHandler (VideoPlaybackHandler vph) {
		videoPlaybackHandler = vph;
	}

	public virtual bool IsPlaying () {
		foreach (MovieTexture mt in movieTextures)
			if (mt.isPlaying)
				return true;

		return false;
	}

	public virtual void Stop () {
		if (videoAudio.isPlaying)
			videoAudio.Stop ();

		foreach (MovieTexture mt in movieTextures)
			mt.Stop ();

		_renderer.enabled = false;
		_transform.gameObject.SetActive (false);

		// Deactivation ends WaitToDisable, so the end of playback is reported here instead.
		if (busy) {
			busy = false;
			if (videoPlaybackHandler != null)
				videoPlaybackHandler.HandleVideoEnd ();
		}
	}

	public virtual void PlayMovie (int index) {
		busy = true;
		// The object must be active before the StartCoroutine below, because Unity refuses to
		// start a coroutine on an inactive GameObject. index must lie inside movieTextures.
		_transform.gameObject.SetActive (true);
		_renderer.enabled = true;
		playingIndex = index;

		if (videoPlaybackHandler != null)
			videoPlaybackHandler.HandleVideoStart ();

		_renderer.material.mainTexture = movieTextures[index];
			
		if (movieTextures[index].audioClip) {
			videoAudio.clip = movieTextures[index].audioClip;
			videoAudio.Play ();
		}

		movieTextures [index].Play ();

		StartCoroutine (WaitToDisable (index));
	}

	public virtual IEnumerator WaitToDisable (int index) {
		yield return new WaitForSeconds (1.0f);

		int count = 0;

		while (movieTextures[index].isPlaying) {
			// count reaches 16 on the 17th poll, about 1 + 16 × 0.5 = 9 s after playback starts,
			// and does so only once. Each key is therefore set at most one time per play, and
			// movies that end sooner set none.
			if (count == 16) {
				foreach (PlayerDataKeyMovieEvent evt in PlayerDataKeyMovieEvents) {
					if (evt.index == index && !gameDataManager.HasPlayerDataKey (evt.playerDataKeyName)) {
						gameDataManager.SetPlayerData (evt.playerDataKeyName, true);
					}
				}
			}

			count++;

			yield return new WaitForSeconds (0.5f);
		}

		foreach (MovieTexture mt in movieTextures)
			if (mt.isPlaying)
				mt.Stop ();
		
		_transform.gameObject.SetActive (false);
		_renderer.enabled = false;

		if (videoPlaybackHandler != null)
			videoPlaybackHandler.HandleVideoEnd ();

		busy = false;
	}
}
