/*
 * Plays a slideshow standing in for a video on a screen object. Each segment shows a background
 * image, plays an audio clip, and reveals title and body text line by line while the image
 * scrolls. PlayMovie starts PlayAllSegments for one MockVideoPlaybackGroup, which enables the
 * screen, notifies an optional VideoPlaybackHandler, runs PlaySegment for each segment in order,
 * then hides the screen and stops the audio. The audio source's playing state serves as the busy
 * flag, and the doStop field, set by Stop, cuts playback short. After each segment the player's
 * vocal phrase plays and an optional player data key is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

[System.Serializable]
public class MockVideoPlaybackGroup : object {
	public MockVideoSegment[] mockVideoSegments;
}

//helper class
[System.Serializable]
public class MockVideoSegment {
	public AudioClip audioFile;
	public Texture backgroundImage;
	[TextArea(3,7)]
	public string titleText;
	[TextArea(3,7)]
	public string displayText;
	public float scrollBackgroundSpeedModifier = 1f;
	public string triggerPDKOnFinish;
	public string generatePINPDK;
	public Color slideshowLightColor = Color.yellow;
	public PlayerVocalAudioType playerVocalAudioPhrase;
	public bool showMemoryHint = false;
}

[System.Serializable]
public class SlideshowVideo : MonoBehaviour {
	public MockVideoPlaybackGroup[] MockVideoPlaybacks;
	
	[Tooltip("If the audio source for this needs to come from a particular transform/location")]
	public Transform ParentAudioSource;
	[Tooltip("Volume for the audio source")]
	public float Volume = 1.5f;
	[Tooltip("A light to act as the light from the screen while watching videos")]
	public Light SlideshowLight;
	
	Transform _transform;
	AudioSource mockAudioSource; 
	Renderer mockRenderer;
	TMPro.TextMeshPro screenText;
	PlayerHelmet playerHelmet;
	
	GameDataManager gameDataManager;
	PlayerVocalAudio playerVocalAudio;
	
	//video handling
	VideoPlaybackHandler videoPlaybackHandler;
	/// <summary>
	/// Set by Stop and cleared only when PlayAllSegments finishes; while set, the running segment's
	/// loop exits and later segments are skipped.
	/// </summary>
	bool doStop = false;
	
	public void Awake() {
		_transform = transform;		
		gameDataManager = GameDataManager.GetInstance();
				
		mockRenderer = _transform.GetComponent(typeof(Renderer)) as Renderer;
		screenText = _transform.GetComponentInChildren(typeof(TMPro.TextMeshPro)) as TMPro.TextMeshPro;
		
		// Requires an object tagged Player carrying a PlayerManager, which supplies the vocal
		// audio and helmet.
		Transform player = GameObject.FindWithTag("Player").GetComponent(typeof(Transform)) as Transform;
		PlayerManager playerManager = player.GetComponent(typeof(PlayerManager)) as PlayerManager;
		
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerHelmet = playerManager.GetPlayerHelmet();
		
		// Setup our howler speaker source
		AudioManager am = AudioManager.GetInstance();

		if (ParentAudioSource)
			mockAudioSource = am.AddAudioSource(ParentAudioSource.gameObject, LowPassFilterLayer.Default, "_mock");
		else
			mockAudioSource = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_mock");
			
		mockAudioSource.volume = Volume;
		
		//disable
		mockRenderer.enabled = false;
		screenText.enabled = false;
	}
	
	public IEnumerator Start() {
		
		yield return new WaitForSeconds(0.1f);
		
		//disable after all objects finish awake
		if (SlideshowLight)
			SlideshowLight.enabled = false;
	}
	
	public void OnEnable() {
        mockRenderer.enabled = false;
        screenText.enabled = false;
	}
		
	public bool IsBusy() { return mockAudioSource.isPlaying; }
	
	public bool IsPlaying() { return IsBusy(); }
	
	public void PlayMovie(int videoPlaybackIndex) {
		// Acts as a toggle: a call while audio is playing requests a stop instead of starting. An
		// index outside MockVideoPlaybacks throws.
		if (!IsBusy())
			//start the next 
			StartCoroutine(PlayAllSegments(MockVideoPlaybacks[videoPlaybackIndex]));
		else
			Stop();
		
	}
	
	public void SetVideoPlaybackHandler(VideoPlaybackHandler vph) {
		videoPlaybackHandler = vph;
	}
	
	IEnumerator PlayAllSegments(MockVideoPlaybackGroup mvp) {
		mockRenderer.enabled = true;
		screenText.enabled = true;
		
		//notify
		if (videoPlaybackHandler != null)
			videoPlaybackHandler.HandleVideoStart();
		
		//for each, show/play, when we're finished move on
		for (int i=0; i<mvp.mockVideoSegments.Length; i++) {
			if (!doStop){ 
				yield return StartCoroutine(PlaySegment(mvp.mockVideoSegments[i]));
			}
		}	
		
		//notify
		if (videoPlaybackHandler != null)
			videoPlaybackHandler.HandleVideoEnd();
		
		//disable renderers and text so they're not there to bg.
		mockRenderer.enabled = false;
		screenText.enabled = false;
		
		// After a stop request the clip may still be playing, so it is halted here.
		if (mockAudioSource.isPlaying)
			mockAudioSource.Stop();
		
		doStop = false;
		
	}
	
	public void Stop() {
		doStop = true;
		if (SlideshowLight)
			SlideshowLight.enabled = false;
	}
	
	//MockVideoPlaybackGroup plays all of these segments
	IEnumerator PlaySegment(MockVideoSegment mvs) {
		
		if (SlideshowLight) {
			SlideshowLight.color = mvs.slideshowLightColor;
			SlideshowLight.enabled = true;
		}
		// The same image goes into the main and emission slots so the screen looks lit.
		mockRenderer.sharedMaterial.SetTexture("_MainTex", mvs.backgroundImage);
		mockRenderer.sharedMaterial.SetTexture("_EmissionMap", mvs.backgroundImage);
		mockAudioSource.clip = mvs.audioFile;
		
		mockAudioSource.Play();
		
		yield return null;
		
		StringBuilder sb = new StringBuilder();
		sb.Append(mvs.titleText);
		sb.Append("\n\n");
		
		// The title is followed by a blank line, and any [PIN] placeholder is replaced with the
		// code from KeyCodeManager.GetPinCode.
		string finalText = sb.ToString();
		//set the title, appending a PIN if necessary
		if (finalText.Contains("[PIN]")) {
			string pin = KeyCodeManager.GetPinCode("sebastian_tablet", gameDataManager);
			screenText.text = finalText.Replace("[PIN]", pin);
		} else {
			screenText.text = finalText;
		}
		
		//divvy up our text broken into packets
		mvs.displayText = mvs.displayText.Replace("\\n", "\n");
		string[] lines = null;;
		if (mvs.displayText.Contains("\n"))
			lines = mvs.displayText.Split(new char[]{'\n'});
		else {
			lines = new string[]{mvs.displayText};
		}
	
		float timeCounter = 0;
		// Lines are spread over 45% of the clip: a 20 s clip with 3 lines reveals one line every 3
		// s, so all text is up by about 9 s. The first line appears only after the first interval.
		float maxSplitMaxDuration = (mvs.audioFile.length * 0.45f) / lines.Length;
		float splitCounter = 0;
		int splitIndex = 0;
		//show the texture and play the audio
		while(mockAudioSource.isPlaying && !doStop) {

			//update the split as necessary
			if (splitCounter > maxSplitMaxDuration && splitIndex <= lines.Length - 1) {
				splitCounter = 0;
				sb.Append(lines[splitIndex]);
				sb.Append("\n");
				string tmptext = sb.ToString();
				//handle pin gen
				if (tmptext.Contains("[PIN]"))
					screenText.text = tmptext.Replace("[PIN]", KeyCodeManager.GetPinCode("sebastian_tablet", gameDataManager));
				else {
					screenText.text = tmptext;
				}
				splitIndex++;
			}
			
			splitCounter += Time.deltaTime;
			
			// The horizontal offset grows with elapsed time times scrollBackgroundSpeedModifier,
			// scrolling the background; material gives this renderer its own material instance.
			mockRenderer.material.SetTextureOffset("_MainTex", new Vector2((timeCounter * mvs.scrollBackgroundSpeedModifier), 0));
			timeCounter += Time.deltaTime;
			yield return null;
		}
		
		//play the announcement sound after the video.
		playerVocalAudio.PlayVocalAudioType(mvs.playerVocalAudioPhrase);
		
		//custom logic for triggering PDK when video finishes.
		if (!string.IsNullOrEmpty(mvs.triggerPDKOnFinish) && mvs.triggerPDKOnFinish.Trim() != string.Empty && !gameDataManager.HasPlayerDataKey(mvs.triggerPDKOnFinish))
			gameDataManager.SetPlayerData(mvs.triggerPDKOnFinish, true);
		
	}
}
