/*
 * Moves a door between the world pose captured in Awake and an open pose offset by Direction times
 * DistanceModifier and rotated by Rotation, animating over the length of a randomly picked sound
 * clip. OpenDoor and CloseDoor are coroutines that set busy while they run and set isOpen when
 * they finish, so callers can poll IsBusy and IsOpen. OpenDoor may first turn the Handle through
 * MoveHandle. Activate hands control to the CullingDoorHandler found in Awake, and the handle,
 * open and close sounds all share one AudioSource.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Activatable))]
[System.Serializable]
public class CullingDoor : MonoBehaviour
{
	// Settings
	public AudioClip[] OpenSound;
	public AudioClip[] OpenBrokenSound;
	/// <summary>
	/// Direction is scaled by DistanceModifier; with up and 1.5 the door opens 1.5 units up, and a
	/// broken opening stops at 0.75.
	/// </summary>
	public Vector3 Direction = Vector3.up;
	public Vector3 Rotation = Vector3.zero;
	public float DistanceModifier = 1.5f;
	public Transform Handle;
	public Vector3 HandleRotation = Vector3.zero;
	public AudioClip HandleSound;
	/// <summary>
	/// Pause OpenDoor makes before moving when there is no Handle; it is used only when greater
	/// than zero.
	/// </summary>
	private float handleSoundDuration;
	private bool isOpen = false;
	private bool busy = false;

	// Private stuff
	private Transform _transform;
	private AudioSource doorAudio;

	private AudioManager audioManager;
	private PlayerHelmet playerHelmet;
	private GameDataManager gameDataManager;
	private PlayerInteractiveRobot playerInteractiveRobot;

	private CullingDoorHandler cullingDoorHandler;
	private Collider[] _colliders;

	private Vector3 closedPosition;
	private Quaternion closedRotation;

	private Vector3 openPosition;
	private Quaternion openRotation;

	private Vector3 openPositionBroken;

	public virtual void Awake()
	{
		_transform = transform;

		// Gathered once, so colliders added to children later are not returned by GetColliders.
		_colliders = _transform.GetComponentsInChildren<Collider>();

		// Needs an object tagged Player carrying a PlayerManager; the helmet from it decides
		// whether door sounds are filtered.
		Transform player = GameObject.FindWithTag("Player").transform;
		PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerHelmet = playerManager.GetPlayerHelmet();
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		gameDataManager = GameDataManager.GetInstance();

		//add audiosource
		audioManager = AudioManager.GetInstance();
		doorAudio = audioManager.AddAudioSource(_transform.gameObject,LowPassFilterLayer.Default,"_door");
		// Pitch is picked once per door, between 0.9501 and 1.
		doorAudio.pitch = UnityEngine.Random.Range(0.9501f, 1f);
		doorAudio.priority = 6;

		// Looks in the door's own children first, then in its parent's children; Awake throws if
		// neither has one.
		cullingDoorHandler = (CullingDoorHandler)_transform.GetComponentInChildren(typeof(CullingDoorHandler));
		if (!cullingDoorHandler)
			cullingDoorHandler = (CullingDoorHandler)_transform.parent.GetComponentInChildren(typeof(CullingDoorHandler));
		if (!cullingDoorHandler)
			throw new UnityException("No CullingDoorHandler found");

		// Closed and open poses are fixed in world space at Awake, so moving the parent afterwards
		// is not followed.
		closedRotation = _transform.rotation;
		closedPosition = _transform.position;

		openPosition = _transform.position + Direction * DistanceModifier;
		openRotation = _transform.rotation * Quaternion.Euler(Rotation);

		openPositionBroken = _transform.position + Direction * DistanceModifier * 0.5f;
	}

	public virtual Collider[] GetColliders()
	{
		return _colliders;
	}

	public virtual CullingDoorHandler GetCullingDoorHandler()
	{
		return cullingDoorHandler;
	}

	/// <summary>
	/// Starts the handler's coroutine and returns after one frame without waiting for it to finish.
	/// </summary>
	public virtual IEnumerator Activate()
	{
		StartCoroutine(cullingDoorHandler.Activate());
		yield return null;
	}

	public virtual AudioSource GetAudioSource()
	{
		return doorAudio;
	}
	public virtual bool IsOpen()
	{
		return isOpen;
	}

	public virtual bool IsBusy()
	{
		return busy;
	}

	public virtual void PlayDoorSound()
	{
		doorAudio.clip = OpenSound[UnityEngine.Random.Range(0,OpenSound.Length)];
		doorAudio.loop = false;
		doorAudio.Play();
	}

	public virtual IEnumerator MoveHandle()
	{
		doorAudio.clip = HandleSound;
		doorAudio.loop = false;
		doorAudio.Play();

		// The handle turns over a quarter of the clip, then swings back over the same time.
		float duration = HandleSound.length * 0.25f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;

		Quaternion startRot = Handle.localRotation;
		Quaternion endRot = Handle.localRotation * Quaternion.Euler(HandleRotation);

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			// Quintic ease with zero speed at both ends; amount 0.25 gives about 0.10, and 0.5
			// gives 0.5.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

			Handle.localRotation = Quaternion.Lerp(startRot, endRot, amount);

			yield return null;
		}

		// Cuts the handle sound once the turn completes, before the handle swings back.
		if (doorAudio.isPlaying)
			doorAudio.Stop();

		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0f;

		Quaternion newStartRot = Handle.localRotation;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			// The return swing is linear, and amount can pass 1 on the last frame; Quaternion.Lerp
			// clamps it, so the handle ends at its rest rotation.
			Handle.localRotation = Quaternion.Lerp(newStartRot, startRot, amount);

			yield return 0f;
		}

		// A second later the clip is stopped only if it is still the handle sound, so an open
		// sound started meanwhile keeps playing.
		yield return new WaitForSeconds(1f);
		if (doorAudio.isPlaying && doorAudio.clip == HandleSound)
			doorAudio.Stop();
	}

	public virtual void SetHandleSoundDuration(float dur)
	{
		handleSoundDuration = dur;
	}

	public virtual IEnumerator CloseDoor()
	{
		busy = true;
		isOpen = true;

		// Closing uses an OpenSound clip, whose length sets the animation time.
		AudioClip openSound = OpenSound[UnityEngine.Random.Range(0,OpenSound.Length)];

		float duration = openSound.length;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;

		Vector3 doorStartPos = _transform.position;
		Vector3 endPos = closedPosition;

		Quaternion doorStartRot = _transform.rotation;
		Quaternion endRot = closedRotation;

		bool played = false;
		bool doRot = Rotation != Vector3.zero;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

			// Mathf.SmoothStep clamps its input, so even when the last frame overshoots duration
			// the door lands exactly on the end pose.
			_transform.position = Vector3.Lerp(doorStartPos, endPos, Mathf.SmoothStep(0f, 1f, amount));
			if (doRot)
				_transform.rotation = Quaternion.Lerp(doorStartRot, endRot, Mathf.SmoothStep(0f, 1f, amount));

			yield return null;

			// The sound starts after the first frame of motion, with the low-pass filter applied
			// only while the player wears a closed helmet.
			if (!played)
			{
				if (playerHelmet.HasHelmet() && !playerHelmet.IsOpen())
				{
					audioManager.FilterAudioSource(doorAudio);
				}
				else
				{
					audioManager.UnfilterAudioSource(doorAudio);
				}
				doorAudio.clip = openSound;
				doorAudio.loop = false;
				doorAudio.Play();
				played = true;
			}
		}

		isOpen = false;
		busy = false;
	}

	public virtual IEnumerator OpenDoor()
	{
		busy = true;
		isOpen = false;

		if (Handle)
		{
			StartCoroutine(MoveHandle());
			// Waits for 80 percent of the handle clip, so the door starts moving while the handle
			// is still swinging back.
			yield return new WaitForSeconds(HandleSound.length * 0.8f);
		}
		else if (handleSoundDuration > 0)
			yield return new WaitForSeconds(handleSoundDuration);

		AudioClip openSound = OpenSound[UnityEngine.Random.Range(0,OpenSound.Length)];

		// About one opening in five uses a broken sound and stops halfway, but only when
		// OpenBrokenSound has clips; otherwise the flag is cleared.
		bool doRandomBroken = UnityEngine.Random.value > 0.8f;
		if (OpenBrokenSound != null && OpenBrokenSound.Length > 0)
		{
			if (doRandomBroken)
			{
				openSound = OpenBrokenSound[UnityEngine.Random.Range(0,OpenBrokenSound.Length)];
				// Sets the broken-door value once, and only after the MainQuartersRebooted value
				// exists.
				if (!gameDataManager.HasPlayerDataValue("mq_mentioned_broken_door") && gameDataManager.HasPlayerDataValue("MainQuartersRebooted"))
					gameDataManager.SetPlayerData("mq_mentioned_broken_door",true);
			}
		}
		else
			doRandomBroken = false;

		float duration = openSound.length;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;

		Vector3 doorStartPos = _transform.position;
		Vector3 endPos = openPosition;

		Quaternion doorStartRot = _transform.rotation;
		Quaternion endRot = openRotation;

		if (doRandomBroken)
			endPos = openPositionBroken;

		bool played = false;
		bool doRot = Rotation != Vector3.zero;

		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);

			_transform.position = Vector3.Lerp(doorStartPos, endPos, Mathf.SmoothStep(0f, 1f, amount));
			if (doRot)
				_transform.rotation = Quaternion.Lerp(doorStartRot, endRot, Mathf.SmoothStep(0f, 1f, amount));

			yield return null;

			if (!played)
			{
				if (playerHelmet.HasHelmet() && !playerHelmet.IsOpen())
				{
					audioManager.FilterAudioSource(doorAudio);
				}
				else
				{
					audioManager.UnfilterAudioSource(doorAudio);
				}
				doorAudio.clip = openSound;
				doorAudio.loop = false;
				doorAudio.Play();
				played = true;
			}
		}

		isOpen = true;
		busy = false;
	}

	/// <summary>
	/// Snaps to the open pose with no animation or sound and leaves isOpen unchanged.
	/// </summary>
	public virtual void StartOpenDoor()
	{
		_transform.position = openPosition;
		if (Rotation != Vector3.zero)
			_transform.rotation = openRotation;
	}
}
