/*
 * Serializable travel destination: target transform, landing duration, door and lift-off flags.
 */
using UnityEngine;

[System.Serializable]
public class TravelPoint
{
	public Transform LocationTransform;
	public float LandDuration;
	public bool OpenDoor;
	public bool RequiresLiftOff;
}
