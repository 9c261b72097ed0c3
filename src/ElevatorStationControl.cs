/*
 * Acts as a call button at one landing. A press is ignored while its own sound plays, sounds an
 * error if the elevator is busy, and otherwise recalls the elevator to the end nearest this
 * station.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public class ElevatorStationControl : MonoBehaviour {
	public ElevatorControl Elevator;
	public AudioClip ButtonSound;
	public AudioClip ErrorSound;
	
	private Transform _transform;
	private AudioSource controlAudio;
	
	virtual public void  Awake ()
	{
		_transform = transform;
		AudioManager audioManager = AudioManager.GetInstance();
   		controlAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_control");
	}

	virtual public IEnumerator Activate() {
		if (!controlAudio.isPlaying) {
			if (Elevator.IsBusy()) {			
				controlAudio.clip = ErrorSound;
      			controlAudio.Play();
			} else {
				controlAudio.clip = ButtonSound;	
				controlAudio.Play();
				// Passing this station's position lets Recall choose the nearer end.
				Elevator.Recall(_transform.position);
			}
		}
		yield return null;
	}
}
