/*
 * Moves a lift from its starting position up to Top and back, with a sound clip for each phase.
 * Activate starts Rise or Return depending on atTop, and does nothing while isBusy is set. If
 * MiningLiftArea reports the player inside during the climb, Rise plays the error clip and sends
 * the lift back. Otherwise it has the area process its rocks and starts Return two seconds later.
 * Return eases down, spins the optional drum, and clears atTop and isBusy once its last clip ends.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MiningFeederLift : MonoBehaviour
{
	public MiningFeederLiftArea MiningLiftArea;

	public MiningFeederControlPanel ControlPanel;

	public Transform TumblerDrum;

	public float DrumSpeed;

	public float DrumRotationDuration;

	public AudioClip RisingAudio;

	public AudioClip ProcessingAudio;

	public AudioClip ReturningAudio;

	public AudioClip ReturnAudio;

	public AudioClip ErrorAudio;

	private Transform _transform;

	private Rigidbody _rigidbody;

	private AudioSource liftAudio;

	public Transform Top;

	private Vector3 bottom;

	private bool isBusy;

	private bool atTop;

	public MiningFeederLift()
	{
		DrumSpeed = 2f;
		DrumRotationDuration = 2f;
	}

	public virtual void Awake()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		AudioManager instance = AudioManager.GetInstance();
		liftAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_lift");
		liftAudio.priority = 15;
		bottom = _transform.position;
	}

	public virtual bool IsBusy()
	{
		return isBusy;
	}

	public virtual IEnumerator Activate()
	{
		if (!isBusy)
		{
			if (atTop)
			{
				StartCoroutine(Return());
			}
			else
			{
				StartCoroutine(Rise());
			}
		}
		yield return null;
	}

	public virtual IEnumerator Rise()
	{
		isBusy = true;
		ControlPanel.SetRising();
		liftAudio.clip = RisingAudio;
		liftAudio.Play();
		float duration = RisingAudio.length;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		bool valid = true;
		while (timeDiff < duration)
		{
			float num = Time.time - startTime;
			timeDiff = num;
			float num2 = num / duration;
			amount = num2;
			// Eases t with 6t^5-15t^4+10t^3, and SmoothStep eases it again, so t = 0.25 becomes
			// about 0.10 and then about 0.03. Past t = 1 the polynomial exceeds 1, but SmoothStep
			// clamps it, so the lift never overshoots Top.
			float num3 = num2 * num2 * num2 * (num2 * (6f * num2 - 15f) + 10f);
			amount = num3;
			// The check runs on every physics step of the climb, so stepping onto the platform
			// mid-rise cancels it.
			if (MiningLiftArea.HasPlayer())
			{
				liftAudio.clip = ErrorAudio;
				liftAudio.Play();
				StartCoroutine(Return());
				ControlPanel.SetInvalid();
				valid = false;
				break;
			}
			_rigidbody.position = Vector3.Lerp(bottom, Top.position, Mathf.SmoothStep(0f, 1f, amount));
			yield return new WaitForFixedUpdate();
		}
		if (valid)
		{
			liftAudio.clip = ProcessingAudio;
			liftAudio.Play();
			StartCoroutine(MiningLiftArea.ProcessMiningRocks());
			yield return new WaitForSeconds(2f);
			StartCoroutine(Return());
		}
		// Return has already been started by this point, and when it finishes it sets atTop back
		// to false and clears isBusy.
		ControlPanel.SetRisen();
		atTop = true;
		isBusy = true;
	}

	public virtual IEnumerator Return()
	{
		isBusy = true;
		liftAudio.clip = ReturningAudio;
		liftAudio.Play();
		// The descent takes two seconds less than the rising clip. If that clip is two seconds or
		// shorter, the loop is skipped and the lift is not moved.
		float duration = RisingAudio.length - 2f;
		Vector3 from = _rigidbody.position;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		while (timeDiff < duration)
		{
			float num = Time.time - startTime;
			timeDiff = num;
			float num2 = num / duration;
			amount = num2;
			float num3 = num2 * num2 * num2 * (num2 * (6f * num2 - 15f) + 10f);
			amount = num3;
			// Lerps from wherever the lift was when Return started, so a cancelled rise goes
			// straight down from where it stopped.
			_rigidbody.position = Vector3.Lerp(from, bottom, Mathf.SmoothStep(0f, 1f, amount));
			yield return new WaitForFixedUpdate();
		}
		liftAudio.clip = ReturnAudio;
		liftAudio.Play();
		if ((bool)TumblerDrum)
		{
			StartCoroutine(RotateDrum());
		}
		// Waits for the return clip to end before reporting the lift as returned and letting
		// Activate accept the next press.
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(liftAudio));
		ControlPanel.SetReturned();
		atTop = false;
		isBusy = false;
	}

	public virtual IEnumerator RotateDrum()
	{
		// Starts one second after the return clip begins. The counter grows by one per frame, so
		// DrumRotationDuration counts frames, two by default.
		yield return new WaitForSeconds(1f);
		float counter = 0f;
		while (counter < DrumRotationDuration)
		{
			counter += 1f;
			TumblerDrum.Rotate(new Vector3(0f, DrumSpeed, 0f) * Time.deltaTime * 10f);
			yield return null;
		}
	}

	public virtual void Main()
	{
	}
}
