/*
 * Swings this object back and forth around its local Z axis, and each swing lasts as long as a
 * lens sound played alongside it. Start launches HandleZooms, which calls DoZoom every five
 * seconds. DoZoom alternates between ZoomIn and ZoomOut according to isZoomedIn. The zooming flag
 * keeps a new swing from starting while one is still running.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class InteractiveRobotAperture : MonoBehaviour {
	public float ScaleX = .5f;
	public float ScaleY = .5f;
	public float RotateSpeedModifier = .5f;
	public float Volume = .4f;
	public AudioClip ZoomSound;
	public AudioClip[] AltZoomSounds;
	
	private AudioSource lensAudio;
	private Transform _transform;
	/// <summary>
	/// isZoomedIn picks the direction of the next swing, and zooming is true for as long as a swing
	/// coroutine runs.
	/// </summary>
	private bool isZoomedIn;
	private bool zooming;

	public void Awake () {
		_transform = transform;
		AudioManager audioManager = AudioManager.GetInstance();
		// The source is created in Awake so that it already exists when Start's loop first calls
		// DoZoom.
		lensAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_lens");
		lensAudio.priority = 7;
		lensAudio.clip = ZoomSound;
		lensAudio.volume = Volume;
	}
	
	public void Start () {
		StartCoroutine(HandleZooms());
	}
	
	public void Stop() {
		StopAllCoroutines();
	}
	
	public IEnumerator HandleZooms() {
		while(true) {
			DoZoom();
			// The wait is a fixed five seconds whatever the clip length. A clip longer than five
			// seconds makes the next tick find zooming still true, so that tick is skipped.
			yield return new WaitForSeconds(5f);
		}
	}

	public void DoZoom() {
		if(zooming == false && enabled == true) {
			if(isZoomedIn) StartCoroutine(ZoomOut());
			else StartCoroutine(ZoomIn());
		}
	}

	public IEnumerator ZoomIn() {
		zooming = true;
		// The code picks an alternate clip only when Random.value exceeds .5 and at least one
		// alternate exists, so with alternates present it is roughly a coin flip.
		if(Random.value > .5f && AltZoomSounds != null && AltZoomSounds.Length > 0)
			lensAudio.clip = AltZoomSounds[Random.Range(0,AltZoomSounds.Length)];
		else lensAudio.clip = ZoomSound;
	
		lensAudio.pitch = Random.Range(.9f,1f);
		lensAudio.Play();
		
		// The swing lasts exactly the clip's length in seconds. A pitch below 1 plays the sound
		// slightly slower, so the audio can outlast the rotation a little.
		float zoomTime = lensAudio.clip.length;
		float counter = 0f;
		
		while(counter < zoomTime) {
			// RotateSpeedModifier is in degrees per second here. For example, 0.5 over a 2-second
			// clip turns about 1 degree in the negative Z direction.
			_transform.Rotate(new Vector3(0,0,RotateSpeedModifier) * Time.deltaTime * -1);
			counter += Time.deltaTime;
			yield return null;
		}

		zooming = false;
		isZoomedIn = true;
	}
	
	public IEnumerator ZoomOut() {
		zooming = true;
		if(Random.value > .5f && AltZoomSounds != null && AltZoomSounds.Length > 0)
			lensAudio.clip = AltZoomSounds[Random.Range(0,AltZoomSounds.Length)];
		else lensAudio.clip = ZoomSound;
		float zoomTime = lensAudio.clip.length;
		lensAudio.pitch = Random.Range(.9f,1f);
		lensAudio.Play();
		
		float counter = 0f;
		
		while(counter < zoomTime) {
			// The sign is the opposite of ZoomIn's, so this roughly undoes the previous swing when
			// the two clips have similar lengths.
			_transform.Rotate(new Vector3(0,0,RotateSpeedModifier) * Time.deltaTime);
			counter += Time.deltaTime;
			yield return null;
		}

		zooming = false;
		isZoomedIn = false;
	}
}
