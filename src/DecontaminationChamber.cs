/*
 * Runs a timed spray cycle when the player enters the chamber trigger through the entrance door.
 * OnTriggerEnter closes that door and starts WaitToTurnOn, which sounds an alert and calls TurnOn
 * after one second. TurnOn plays the start sound and launches WaitToTurnOff and StartParticles.
 * triggerCount is the shared presence flag: leaving the trigger sets it to 0, which cancels
 * pending start steps and ends the cycle early. After TurnOff stops the sprays and sounds, the
 * player receives a stamina modification and the entrance door reopens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DecontaminationChamber : MonoBehaviour
{
	public ParticleSystem[] Sprays;
	public AudioClip StartSound;
	public AudioClip LoopSound;
	public AudioClip EndSound;
	public RotateDoor EntranceDoor;
	public RotateDoor ExitDoor;
	public AudioClip AlertSound;
	Transform _transform;
	AudioSource chamberAudioF;
	AudioSource chamberAudioB;
	AudioSource motorAudio;
	PlayerAttributes playerAttributes;
	int triggerCount;
	float lastTrigger;
	public bool busy;

	public virtual void Awake()
	{
		_transform = transform;
		var a_ = AudioManager.GetInstance();
		chamberAudioF = a_.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_chamberF");
		chamberAudioB = a_.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_chamberB");
		motorAudio = a_.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_motor");
		chamberAudioF.priority = 50;
		chamberAudioB.priority = 50;
		motorAudio.priority = 50;
		chamberAudioF.pitch = 0.8f;
		chamberAudioF.minDistance = 2;
		chamberAudioB.pitch = 0.825f;
		chamberAudioB.minDistance = 1.9f;
		// Sprays must hold at least two entries, because the two chamber sources are placed at the
		// first two spray emitters.
		chamberAudioF.transform.position = Sprays[0].transform.position;
		chamberAudioB.transform.position = Sprays[1].transform.position;
		motorAudio.transform.position = motorAudio.transform.position + Vector3.up * 2;
		Transform player = GameObject.FindWithTag("Player").transform;
		playerAttributes = (PlayerAttributes) player.GetComponent(typeof(PlayerAttributes));
	}

	public virtual bool IsValidTrigger(Collider col)
	{
		var _rigidbody = (Rigidbody) col.GetComponent(typeof(Rigidbody));
		// Only the Player tag decides the result; the Rigidbody lookup has no effect on it.
		return col.CompareTag("Player");
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (IsValidTrigger(col))
		{
			if (EntranceDoor.WasActivated())
			{
				StartCoroutine(EntranceDoor.CloseDoor());
				StartCoroutine(WaitToTurnOn());
				// Set to 1 rather than incremented, so repeated entries do not stack.
				triggerCount = 1;
			}
			else if (ExitDoor.WasActivated())
				ExitDoor.WasActivated();
		}
	}
	public virtual void OnTriggerExit(Collider col)
	{
		if (IsValidTrigger(col))
		{
			// Any player exit marks the chamber as empty, and the coroutines below read this to
			// stop starting or running the cycle.
			triggerCount = 0;
			if (EntranceDoor.WasActivated())
			{
				busy = false;
				StartCoroutine(EntranceDoor.AutoCloseDoor());
			}
			EntranceDoor.ResetActivated();
			if (ExitDoor.WasActivated())
			{
				busy = false;
				StartCoroutine(ExitDoor.AutoCloseDoor());
			}
			ExitDoor.ResetActivated();
		}
	}

	public virtual IEnumerator WaitToStopParticles()
	{
		yield return new WaitForSeconds(0.25f);
		motorAudio.clip = AlertSound;
		motorAudio.loop = false;
		motorAudio.Play();
		yield return new WaitForSeconds(0.5f);
		for (int _i_2 = 0, _len_2 = Sprays.Length; _i_2 < _len_2; _i_2++)
			Sprays[_i_2].Stop();
	}

	public virtual IEnumerator WaitToTurnOn()
	{
		busy = true;
		motorAudio.clip = AlertSound;
		motorAudio.loop = false;
		motorAudio.Play();
		yield return new WaitForSeconds(1);
		// If the player left during the one second alert, nothing turns on.
		if (triggerCount > 0)
			TurnOn();
	}
	public virtual bool IsBusy() => busy;

	public virtual IEnumerator WaitToTurnOff(float secs)
	{
		float counter = 0;

		// Runs for up to secs seconds (10 when called from TurnOn). It restarts the looped sound
		// whenever a chamber source is idle, for example after the start clip ends.
		while (counter < secs)
		{
			if (!chamberAudioF.isPlaying)
			{
				chamberAudioF.clip = LoopSound;
				chamberAudioF.loop = true;
				chamberAudioF.Play();
				chamberAudioB.clip = LoopSound;
				chamberAudioB.loop = true;
				chamberAudioB.Play();
			}
			// An early exit still falls through to TurnOff and to the door reopening below.
			if (triggerCount == 0)
				break;
			counter += Time.deltaTime;
			yield return null;
		}
		TurnOff();
		yield return new WaitForSeconds(0.5f);
		motorAudio.clip = AlertSound;
		motorAudio.loop = false;
		motorAudio.Play();
		// This is applied whether the cycle ran fully or ended early, with stamina set to 5.
		var hm = new HealthModification();
		hm.stamina = 5;
		playerAttributes.ApplyHealthModification(hm, true);
		StartCoroutine(EntranceDoor.OpenDoor());
	}

	public virtual void TurnOn()
	{
		chamberAudioF.clip = StartSound;
		chamberAudioF.loop = false;
		chamberAudioF.Play();
		chamberAudioB.clip = StartSound;
		chamberAudioB.loop = false;
		chamberAudioB.Play();
		StartCoroutine(WaitToTurnOff(10));
		StartCoroutine(StartParticles());
	}

	public virtual IEnumerator StartParticles()
	{
		yield return new WaitForSeconds(2);
		if (triggerCount == 0)
			yield break;
		for (int _i = 0, _len = Sprays.Length; _i < _len; _i++)
			Sprays[_i].Play();
	}

	public virtual void TurnOff()
	{
		chamberAudioF.clip = EndSound;
		chamberAudioF.loop = false;
		chamberAudioF.Play();
		chamberAudioB.clip = EndSound;
		chamberAudioB.loop = false;
		chamberAudioB.Play();
		for (int _i = 0, _len = Sprays.Length; _i < _len; _i++)
			Sprays[_i].Stop();
		motorAudio.Stop();
	}
	public virtual void Main()
	{ }
}
