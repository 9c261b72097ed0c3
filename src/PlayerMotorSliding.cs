/*
 * Serializable sliding settings, with their defaults assigned in the constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerMotorSliding
{
	public bool enabled;

	public float slidingSpeed;

	public float sidewaysControl;

	public float speedControl;

	public PlayerMotorSliding()
	{
		enabled = true;
		slidingSpeed = 15;
		sidewaysControl = 1f;
		speedControl = 0.4f;
	}
}
