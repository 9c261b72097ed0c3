/*
 * Runs a two-door battery slot. A BatteryTriggerListener wired to the child
 * ObjectInteractionTrigger opens and closes the doors as the player puts or grabs objects.
 * CheckForCurrentObject, polled every 1.75 seconds, locks a held battery in place, sets hasPower
 * when it is charged and drives the status lights. Start records the closed door positions,
 * derives the open ones and, a frame later, opens the doors if an object is already seated. isOpen
 * changes only when a door move finishes, so it lags the half-second animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class BatteryInsert : MonoBehaviour
{
    [Tooltip("External status lights, in case you need to show the player something that relies on the state of this battery insert")]
	public DoorStatusLight[] StatusLights;
	public AudioClip DoorSound;
	private Transform _transform;
	private AudioSource insertAudio;
	private Transform leftDoor;
	private Transform rightDoor;
	private ObjectInteractionTrigger objectInteractionTrigger;
	private DoorStatusLight statusLight;
	private BatteryTriggerListener batteryTriggerListener = new BatteryTriggerListener();
	private Vector3 openRightDoorPosition;
	private Vector3 openLeftDoorPosition;
	private Vector3 closedRightDoorPosition;
	private Vector3 closedLeftDoorPosition;
	private bool isOpen;
	/// <summary>
	/// Caches the Battery component for each inserted transform, so repeated polls skip
	/// GetComponent.
	/// </summary>
	private Dictionary<Transform, Battery> batteryMap = new Dictionary<Transform, Battery>();
	private Battery battery;
	private bool hasPower;
	private float counter;


	public virtual void Awake()
	{
		_transform = transform;
		leftDoor = (Transform) _transform.Find("BatteryInsert1DoorLeft").GetComponent(typeof(Transform));
		rightDoor = (Transform) _transform.Find("BatteryInsert1DoorRight").GetComponent(typeof(Transform));
		objectInteractionTrigger = (ObjectInteractionTrigger)_transform.GetComponentInChildren(typeof(ObjectInteractionTrigger));
		statusLight = (DoorStatusLight)_transform.GetComponentInChildren(typeof(DoorStatusLight));
		
		AudioManager audioManager = AudioManager.GetInstance();
		insertAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_insert");
		insertAudio.clip = DoorSound;
	}
	
	public virtual IEnumerator Start()
	{
		batteryTriggerListener.batteryInsert = this;
		objectInteractionTrigger.SetObjectInteractionTriggerListener(batteryTriggerListener);
		
		closedRightDoorPosition = rightDoor.localPosition;
		closedLeftDoorPosition = leftDoor.localPosition;
		// The doors slide 0.1 units apart along local x, the right door positive and the left door
		// negative.
		openRightDoorPosition = closedRightDoorPosition + new Vector3(0.1f, 0, 0);
		openLeftDoorPosition = closedLeftDoorPosition + new Vector3(-0.1f, 0, 0);
		
		yield return null; // wait for other initialization before CheckForCurrentObject
		
		CheckForCurrentObject();
		
		if (objectInteractionTrigger.HasObject())
		{
			if (objectInteractionTrigger.GetCurrentObject())
			{
				OpenDoors();
			}
		}
	}
	
	public virtual bool IsOpen()
	{
		return isOpen;
	}
	
	public virtual IEnumerator MoveDoor(Transform door, Vector3 from, Vector3 to)
	{
		float duration = 0.5f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		Vector3 start = from;
		Vector3 end = to;
		
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Quintic smootherstep, which Mathf.SmoothStep then eases again; at a quarter of the
			// duration, 0.25 becomes about 0.104 and then about 0.030 of the way.
			amount = amount*amount*amount * (amount * (6f*amount - 15f) + 10f);
			// SmoothStep clamps its input to 0..1, so the last frame, where timeDiff passes 0.5,
			// lands exactly on the end position.
			door.localPosition = Vector3.Lerp(start, end, Mathf.SmoothStep(0, 1f, amount));
			yield return null;
		}
		// Only a target matching a right-door position changes isOpen, so the left door's
		// coroutine leaves it untouched.
		if (to == closedRightDoorPosition)
		{
			isOpen = false;
		}
		else if (to == openRightDoorPosition)
		{
			isOpen = true;
		}
	}
	
	public virtual bool HasPower()
	{
		return hasPower;
	}
	
	public virtual void OpenDoors()
	{
		// A call made while the door sound is playing is dropped entirely, door movement included.
		if (!insertAudio.isPlaying)
		{
			insertAudio.Play();
			StartCoroutine( MoveDoor(rightDoor, closedRightDoorPosition, openRightDoorPosition) );
			StartCoroutine( MoveDoor(leftDoor, closedLeftDoorPosition, openLeftDoorPosition) );
		}
	}
	
	public virtual void CloseDoors()
	{
		if (!insertAudio.isPlaying)
		{
			insertAudio.Play();
			StartCoroutine( MoveDoor(rightDoor, openRightDoorPosition, closedRightDoorPosition) );
			StartCoroutine( MoveDoor(leftDoor, openLeftDoorPosition, closedLeftDoorPosition) );
		}
	}
	
	public virtual void CheckForCurrentObject()
	{
		if (objectInteractionTrigger.HasObject())
		{
			if (objectInteractionTrigger.GetCurrentObject()) // battery not dropped, has gravity on
			{
				if (!batteryMap.ContainsKey(objectInteractionTrigger.GetCurrentObject()))
				{
					batteryMap.Add(objectInteractionTrigger.GetCurrentObject(), (Battery)objectInteractionTrigger.GetCurrentObject().GetComponent(typeof(Battery)));
				}
				battery = batteryMap[objectInteractionTrigger.GetCurrentObject()];
				// Making the rigidbody kinematic removes gravity and physics forces, holding the
				// battery in the slot.
				battery.GetRigidbody().isKinematic = true;	// prevent battery from being pulled out
				if (battery.GetBatteryState() == BatteryState.Charged)
				{
					// hasPower is cleared only in the branch where the trigger holds no object.
					hasPower = true;
				}
			}
			
			if (hasPower)
			{
				// Lights are reset only on a state change, so repeated polls don't re-trigger
				// them; external lights show waiting while this one is active.
				if (statusLight.GetStatusLightState() != StatusLightState.Active)
				{
					statusLight.SetActive();
					if (StatusLights != null && StatusLights.Length > 0)
					{
						foreach (DoorStatusLight aStatusLight in StatusLights)
						{
							if (aStatusLight)
							{	
								aStatusLight.SetWaiting();
							}
						}
					}
				}
			}
		}
		else
		{
			hasPower = false;
			if (statusLight.GetStatusLightState() != StatusLightState.Invalid)
			{
				statusLight.SetInvalid();
				if (StatusLights != null && StatusLights.Length > 0)
				{
					foreach (DoorStatusLight aStatusLight in StatusLights)
					{
						if (aStatusLight)
						{	
							aStatusLight.SetInvalid();
						}
					}
				}
			}
		}
	}
	
	public virtual void Update()
	{
		if (counter > 1.75f)
		{
			counter = 0;
			
			CheckForCurrentObject();
		}
		counter += Time.deltaTime;
	}
}
