/*
 * Forwards the player's entry to the linked InstructionalTalkZone through SetStepBoxed; the exit
 * and last-known-position handlers do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class InstructionalTalkZonePlayerTriggerEvent : PlayerTriggerEvent
{
	//Set in editor

	public InstructionalTalkZone instructionalTalkZone;

	public virtual void HandlePlayerEnter()
	{
		instructionalTalkZone.SetStepBoxed();
	}

	public virtual void HandlePlayerExit()
	{
	}

	public virtual void HandleLastKnownPlayerPosition(Vector3 pos)
	{
	}
}
