/*
 * Serializable data holder for an environment event: the trigger string, two facility-audio flags,
 * arrays of doors, vents, lights and speakers to act on, and a completion flag.
 */
using UnityEngine;
using System;

[Serializable]
public class MQEnvironmentEvent {
		
	public string onTriggerPDK;
	
	public bool powerUpFacilityAudio;
	public bool powerDownFacilityAudio;

	public CullingDoorHandler[] openDoor;
	
	public CullingDoorHandler[] lockDoor;
	
	public Animate_door[] moveAnimateDoor;
	
	public StandardDoor[] openStandardDoor;
	
	public StandardDoor[] closeStandardDoor;
	
	public WallVent[] turnOnVentSmoke;
	
	public WallVent[] turnOffVentSmoke;
	
	public ShadowRenderCheck[] flickerLight;
	
	public ShadowRenderCheck[] turnOffLight;
	
	public ShadowRenderCheck[] turnOnLight;
	
	public SpeakerUnit[] playMorseCode;
	
	/// <summary>
	/// Starts false, and SetCompleted sets it true; nothing in this class clears it, so once set
	/// IsCompleted keeps returning true.
	/// </summary>
	private bool isCompleted = false;
	
	public virtual void SetCompleted() {
		isCompleted = true;
	}
	
	public virtual bool IsCompleted() {
		return isCompleted;
	}
	
}
