using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[System.Serializable]
/************ Class: MaintenanceRadio *************
 * 
 *  Script to handle maintenance radio logic 
 *  This script should be placed on the Maintenance Radio GameObject
 * 
 **************************************************/

public class MaintenanceRadio : MonoBehaviour
{
	/** Vars for audio **/
	public AudioClip[] RadioClips;

	public string StopOnPDK; // When the radio transmission starts, it can be interrupted by a PDK

	public bool StartOn = true; // Whether this radio will be on at the beginning

	public float Volume = 1;

	/** Vars used to manage radio **/
	private Transform _transform;
	private AudioSource
		radioAudio;

	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;

	private bool startedOn;

	/** Vars to be used within functions **/
	private float
		currentPitch = 1f,
		targetPitch = 1f;
		
	private bool
		isOn,
		isStoppingByPDK;
		
	private float
		counter;


	/** FUNCTION: Init -- use void Awake()
	 *
	 * Runs once and awake, set variables
	 *
	**/
	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable) _transform.GetComponent(typeof(GameDataSerializable));

		AudioManager audioManager = AudioManager.GetInstance();
		// The source is created through AudioManager rather than taken from the GameObject; loop
		// is set so one clip repeats until Update replaces it.
		radioAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_battery");
		
		radioAudio.loop = true;
		radioAudio.pitch = currentPitch;
		radioAudio.volume = Volume;
	}

////// Functions for coroutines for psycho warping logic //////

	/** FUNCTION: Random pitch warping 
	 *
	 * 	Warps the pitch through random values over the given duration, then resets it
	 * 
	 **/
	public virtual IEnumerator RandomlyWarpPitch(float duration)
	{
		// Four quarter steps alternate low and high pitch; with 2.3 seconds each step lasts 0.575
		// seconds, then pitch returns to 1.
		currentPitch = UnityEngine.Random.Range(0.25f, 0.55f);

		yield return new WaitForSeconds(duration * 0.25f);

		currentPitch = UnityEngine.Random.Range(1.25f, 1.75f);

		yield return new WaitForSeconds(duration * 0.25f);

		currentPitch = UnityEngine.Random.Range(0.25f, 0.35f);

		yield return new WaitForSeconds(duration * 0.25f);

		currentPitch = UnityEngine.Random.Range(1.25f, 1.75f);

		yield return new WaitForSeconds(duration * 0.25f);

		currentPitch = 1;
	}

	/** FUNCTION: Turn On **/
	public virtual void TurnOn()
	{
		isOn = true;
		gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_radio", isOn);
	}


	/** FUNCTION: Turn Off **/
	public virtual void TurnOff()
	{
		isOn = false;
		gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_radio", isOn);
	}

	/** FUNCTION: Start
	 * 
	 * Handle any start logic - run once
	 *  
	 **/
	public virtual void Start()
	{
		// The saved on/off state wins over the field default; the current isOn is only the
		// fallback when nothing is stored.
		isOn = gameDataManager.GetPlayerData(gameDataSerializable.GUID + "_radio", isOn);

		// Start on if this radio is set to start on and hasn't yet been played
		if (StartOn && !gameDataManager.HasPlayerDataValue(gameDataSerializable.GUID + "_started_on"))
		{
			// This has been played
			gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_started_on", true);
			isOn = true;
			gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_radio", isOn);
		}
	}

	/** FUNCTION: Activate **/
	public virtual IEnumerator Activate()
	{
		// Toggles and persists immediately so the saved state always matches what Update plays.
		isOn = !isOn;
		gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_radio", isOn);
		yield return null;
	}

	/** FUNCTION: Stop by Pdk
	 *
	 * 	This function is triggered when the radio is playing and the PDK matches the radio's StopOnPDK
	 * 
	 **/
	public virtual IEnumerator StopByPDK()
	{
		isStoppingByPDK = true;

		// Start warping pitch
		yield return StartCoroutine(RandomlyWarpPitch(2.3f));

		// Turn off 
		TurnOff();

		isStoppingByPDK = false;
	}

	/** FUNCTION: Check Stop on PDK
	 *
	 * 	Check if we need to turn off from a PDK
	 * 
	 **/
	public virtual void CheckStopOnPDK(float deltaTime)
	{
		// Polls the PDK roughly once a second; the counter only advances while audio plays, so a
		// silent radio never checks.
		if (counter > 0.98f)
		{
			counter = 0;

			// There is a PDK to stop by and we aren't in the process of stopping by PDK
			if (!string.IsNullOrEmpty(StopOnPDK) &&
				gameDataManager.HasPlayerDataValue(StopOnPDK) && !isStoppingByPDK)
					StartCoroutine(StopByPDK());
		}
		counter += deltaTime;
	}

	/** FUNCTION: Update
	 * 	Runs every frame
	 **/
	public virtual void Update()
	{
////// Logic for music //////
		if (isOn)
		{
			// Each second, we want to check for a pdk match
			if (radioAudio.isPlaying )
			{
				// Eases the applied pitch toward the warp target at a rate of 2.23 per second, so
				// each warp step glides instead of jumping.
				targetPitch = Mathf.Lerp(targetPitch, currentPitch, Time.deltaTime * 2.23f);
				radioAudio.pitch = targetPitch;
				CheckStopOnPDK(Time.deltaTime);
			}

			// Play music if it's not already playing
			if (!radioAudio.isPlaying)
			{
				// Picks a new random clip whenever playback has ended; an empty RadioClips array
				// makes Random.Range return 0 and the index fails.
				radioAudio.clip = RadioClips[UnityEngine.Random.Range(0, RadioClips.Length)];
				radioAudio.Play();
			}
		}

		// The radio is off, stop audio if it's playing
		else
		{
			if (radioAudio.isPlaying)
				radioAudio.Stop();
		}
	}

	public virtual void Main()
	{
	}
}
