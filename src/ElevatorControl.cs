/*
 * Moves an elevator platform between two marker transforms and plays its button, travel, stop and
 * error sounds. Callers use Recall or Activate, and a trip starts only when isBusy is false. The
 * MoveToPosition coroutine sets isBusy and asks the linked ElevatorPlayerMonitor to secure the
 * player. It then eases the platform over MaxTravelDuration and records in GameDataManager whether
 * it ended at the bottom. Start reads that record back, so a saved elevator reappears at the same
 * end.
 */
using UnityEngine;
using System;
using System.Collections;
[System.Serializable]
public class ElevatorControl : MonoBehaviour
{
	public Transform TopPosition;
	public Transform BottomPosition;
	public AudioClip MoveSound;
	public AudioClip ButtonSound;
	public AudioClip StopSound;
	public AudioClip ErrorSound;
	public bool StartAtBottom;
	/// <summary>
	/// Every trip takes this many seconds, whatever the distance between the two markers.
	/// </summary>
	public float MaxTravelDuration = 6f;
	
	private Transform _transform;
	private AudioSource elevatorAudio;
	private GameDataManager gameDataManager;
	private ElevatorPlayerMonitor elevatorPlayerMonitor;
	private bool isBusy = false;
	
	virtual public void  Awake ()
	{
		// The parent is what moves, so every position read or written here belongs to the parent,
		// not to this component's own transform.
		_transform = transform.parent;
		gameDataManager = GameDataManager.GetInstance();
		AudioManager audioManager = AudioManager.GetInstance();
   		elevatorAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_elevator");
	}
	
	
	virtual public void  Start ()
	{
		if(!gameDataManager.HasData(_transform.gameObject, false)) {
			if(StartAtBottom) {
				_transform.position = BottomPosition.position;
			} else {
				_transform.position = TopPosition.position;
			}
		} else {
			// A stored true means the last finished trip ended at the bottom, which matches what
			// MoveToPosition saves.
			if(gameDataManager.GetData(_transform.gameObject, false)) {
				_transform.position = BottomPosition.position;
			} else {
				_transform.position = TopPosition.position;
			}
		}
	}
	
	virtual public bool IsNearTop(Vector3 controlPosition) {
		float topDist = Vector3.Distance(TopPosition.position, controlPosition);
		float botDist = Vector3.Distance(BottomPosition.position, controlPosition);
		
		return topDist < botDist;
	}

	public bool IsBusy() {
		return isBusy;
	}
	
	virtual public void  Recall (Vector3 controlPosition)
	{
		if(!isBusy) {
			float topDist = Vector3.Distance(TopPosition.position, controlPosition);
			float botDist = Vector3.Distance(BottomPosition.position, controlPosition);
			
			// Picks whichever end the caller is nearer to, and a tie goes to the bottom. No trip
			// starts if the platform is already at that end.
			if(topDist < botDist) {
				if(!AtTop())
					StartCoroutine(MoveToPosition(TopPosition));
			} else {
				if(!AtBottom())
					StartCoroutine(MoveToPosition(BottomPosition));
			}
		}
	}
	
	virtual public IEnumerator Activate() {
		// Presses are ignored while any clip is playing on the elevator source, and that includes
		// the looping travel sound.
		if(!elevatorAudio.isPlaying) {
			if(!isBusy) {
				if(AtBottom()) {
					StartCoroutine(MoveToPosition(TopPosition));
				} else {
					StartCoroutine(MoveToPosition(BottomPosition));	
				}
			} else {
				elevatorAudio.clip = ErrorSound;
				elevatorAudio.volume = 1;
				elevatorAudio.loop = false;
				elevatorAudio.Play();
			}
		}
		yield return null;
	}
	
	virtual public bool AtTop() {
		return IsCloseEnough(_transform.position, TopPosition.position); 
	}
	
	virtual public bool AtBottom() {
		return IsCloseEnough(_transform.position, BottomPosition.position); 
	}
	
	private bool IsCloseEnough(Vector3 v1, Vector3 v2) {
		// Only heights are compared: first at one decimal, then as whole numbers. So 2.44 and 2.2
		// fail the first test (2.4 against 2.2) but pass the second (2 against 2).
		bool result = Math.Round(v1.y,1) == Math.Round(v2.y,1);
		if(!result) {
			result = Math.Round(v1.y) == Math.Round(v2.y);	
		}
		return result;
	}

	public void SetElevatorPlayerMonditor(ElevatorPlayerMonitor epm) {
		elevatorPlayerMonitor = epm;
	}
	
	public IEnumerator MoveToPosition(Transform pos) {
		isBusy = true;
    	elevatorAudio.clip = ButtonSound;
		elevatorAudio.loop = false;
		elevatorAudio.volume = 1;
		elevatorAudio.Play();
		
		// Runs alongside the button sound for the same length, so the player is moved into place
		// before the platform starts. SetElevatorPlayerMonditor must have been called first.
		StartCoroutine(elevatorPlayerMonitor.PreparePlayer(ButtonSound.length));
		
		yield return new WaitForSeconds(ButtonSound.length);
		
		yield return null;
		
		elevatorAudio.clip = MoveSound;
		elevatorAudio.volume = 1;
		elevatorAudio.loop = true;
		elevatorAudio.Play();
		
		//max travel length
		float duration = MaxTravelDuration;
		
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		
		//just to initialize amount
		float amount = 0;
		Vector3 startPos = _transform.position;
		while(timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Applies a quintic ease, then SmoothStep, which clamps to 0..1 so a last frame that
			// overshoots lands exactly on the target. At half the duration amount is 0.5, both
			// eases give 0.5, and the platform is midway.
			amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);
			
			_transform.position = Vector3.Lerp(startPos, pos.position, Mathf.SmoothStep(0,1,amount));
			yield return new WaitForFixedUpdate();
		}
		
		elevatorAudio.Stop();
		
		yield return null;
		
		elevatorAudio.clip = StopSound;
		elevatorAudio.volume = 0.75f;
		elevatorAudio.loop = false;
		elevatorAudio.Play();
		
		// True is stored only at the bottom, and Start uses it to restore the position.
		if(AtBottom())
			gameDataManager.SetData(_transform.gameObject, true);
		else
			gameDataManager.SetData(_transform.gameObject, false);
		
		isBusy = false;
	}
}
