/*
 * Runs a one-time decontamination sequence when the player stands inside this object's collider.
 * Update polls the collider bounds at a random interval chosen in Awake. On the first hit it
 * starts DoDecontaminate and saves the triggered flag through GameDataManager, so a reload does
 * not replay it. DoDecontaminate drives the status lights, particles and sounds on timed waits.
 * PlayDecontaminationAudio runs alongside it and reads the shared isDecontaminating flag to know
 * when to leave its loop sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DecontaminationArea : MonoBehaviour
{
	[Tooltip("The audio to play before the decontamination process starts")]
	public AudioSource DecontaminationStartAudio;
	[Tooltip("The audio to play when the decontamination process ends")]
	public AudioSource DecontaminationEndAudio;
	[Tooltip("The particles to display during the decontamination process")]
	public ParticleSystem[] DecontaminationParticles;
	[Tooltip("The three sound effects to play during the decontamination process: wind up, loop, wind down")]
	public AudioSource[] DecontaminationAudio;
	[Tooltip("How long should the duration period last when the player is in it")]
	public float DecontaminationDuration = 5;
	[Tooltip("If there are lights, show some feedback to the player (i.e. red=stop, green=go)")]
	public DoorStatusLight[] StatusLights;
	[Tooltip("Are there are doors that should be locked during decontamination")]
	public CullingDoorHandler[] CullingDoorHandlers;
	[Tooltip("Seb can say something after the robot finishes")]
	public PlayerVocalAudioType SebVocalAudio;
	Transform _transform;
	Transform player;
	Collider _collider;
	PlayerVocalAudio playerVocalAudio;
	bool triggered;
	GameDataManager gameDataManager;
	PlayerAttributes playerAttributes;
	float maxCounter;
	float counter;
	bool isDecontaminating;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		_collider = (Collider) _transform.GetComponent(typeof(Collider));
		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		var w = (PlayerManager) player.GetComponent(typeof(PlayerManager));
		playerAttributes = w.GetPlayerAttributes();
		playerVocalAudio = w.GetPlayerVocalAudio();
		// The poll interval falls between 0.11 and 0.33 seconds, so the player check runs at most
		// once per interval rather than every frame.
		maxCounter = UnityEngine.Random.Range(0.11f,0.33f);
	}
	public virtual void Start()
	{
		// Restores whether this area already ran in a saved game; if it did, Update never starts
		// the sequence again.
		triggered = gameDataManager.GetData(_transform.gameObject, false);
		if (StatusLights != null && StatusLights.Length > 0)
		{
			int _i = 0;
			int _len = StatusLights.Length;
			for (; _i < _len; _i++)
				StatusLights[_i].SetInactive();
		}
		for (int _i = 0, _len = DecontaminationAudio.Length; _i < _len; _i++)
			DecontaminationAudio[_i].Stop();
		for (int _i = 0, _len = DecontaminationParticles.Length; _i < _len; _i++)
			DecontaminationParticles[_i].Stop();
	}

	public virtual void Update()
	{
		var self_ = this;
		// The counter resets only when a check happens. With maxCounter at 0.2, the zone test runs
		// roughly every 0.2 seconds until the player is found.
		if (!triggered && counter > maxCounter)
		{
			counter = 0;
			if (self_.IsPlayerInZone())
			{
				StartCoroutine(self_.DoDecontaminate());
				triggered = true;
				gameDataManager.SetData(_transform.gameObject, triggered);
			}
		}
		counter += Time.deltaTime;
	}

	/// <summary>
	/// Expects at least three entries: wind up, loop and wind down. Index 1 plays while
	/// isDecontaminating is true. Once the flag clears, looping is switched off so WaitUntilPlayed
	/// can finish the current pass before index 2 plays.
	/// </summary>
	IEnumerator PlayDecontaminationAudio()
	{
		DecontaminationAudio[0].Play();
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(DecontaminationAudio[0]));
		DecontaminationAudio[1].Play();
		while (isDecontaminating)
			yield return null;
		DecontaminationAudio[1].loop = false;
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(DecontaminationAudio[1]));
		DecontaminationAudio[1].Stop();
		DecontaminationAudio[2].Play();
	}

	public virtual IEnumerator HandlePlayerVocalAudioType(float wait)
	{
		yield return new WaitForSeconds(wait);
		playerVocalAudio.PlayVocalAudioType(SebVocalAudio);
	}

	IEnumerator DoDecontaminate()
	{
		if (StatusLights != null && StatusLights.Length > 0)
		{
			int _i_1 = 0;
			int _len_1 = StatusLights.Length;
			for (; _i_1 < _len_1; _i_1++)
				StatusLights[_i_1].SetInvalid();
		}
		DecontaminationStartAudio.Play();
		// Seb's line is scheduled 2.27 seconds after the start clip ends, so with a 4 second clip
		// it plays at 6.27 seconds.
		StartCoroutine(HandlePlayerVocalAudioType(DecontaminationStartAudio.clip.length + 2.27f));
		yield return new WaitForSeconds(DecontaminationStartAudio.clip.length * 0.5f);
		StartCoroutine(PlayDecontaminationAudio());
		// The flag is set before the audio coroutine reads it, because that coroutine first waits
		// for the wind-up clip to finish.
		isDecontaminating = true;
		// With a 4 second start clip, the audio coroutine starts at 2 seconds and the particles at
		// 2 + 3.8 = 5.8 seconds. Both then run for DecontaminationDuration.
		yield return new WaitForSeconds((DecontaminationStartAudio.clip.length * 0.95f));
		for (int _i = 0, _len = DecontaminationParticles.Length; _i < _len; _i++)
			DecontaminationParticles[_i].Play();
		for (int _i = 0, _len_1 = DecontaminationAudio.Length; _i < _len_1; _i++)
			DecontaminationAudio[_i].Play();
		yield return new WaitForSeconds(DecontaminationDuration);
		for (int _i = 0, _len = DecontaminationParticles.Length; _i < _len; _i++)
			DecontaminationParticles[_i].Stop();
		for (int _i = 0, _len_1 = DecontaminationAudio.Length; _i < _len_1; _i++)
			DecontaminationAudio[_i].Stop();
		if (StatusLights != null && StatusLights.Length > 0)
		{
			int _i_2 = 0;
			int _len_2 = StatusLights.Length;
			for (; _i_2 < _len_2; _i_2++)
				StatusLights[_i_2].SetActive();
		}
		// Clearing this lets PlayDecontaminationAudio leave its wait loop and move on to the
		// wind-down clip.
		isDecontaminating = false;
		DecontaminationEndAudio.Play();
	}

	/// <summary>
	/// Tests only the player's pivot point against the collider's axis-aligned bounds, not against
	/// the exact collider shape.
	/// </summary>
	bool IsPlayerInZone() => player && _collider && _collider.bounds.Contains(player.position);
	public virtual void Main()
	{ }
}
