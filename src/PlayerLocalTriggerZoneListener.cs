/*
 * GetColliderTagName always returns the tag Player; the zone enter and exit handlers do nothing
 * here.
 */
using Boo.Lang;
using UnityEngine;

public class PlayerLocalTriggerZoneListener : LocalTriggerZoneListener
{
	public PlayerInteractiveRobot playerInteractiveRobot;

	public virtual void HandleZoneEnter (LocalTriggerZone ltz)
	{}

	public virtual void HandleZoneExit (LocalTriggerZone ltz)
	{}

	public virtual string GetColliderTagName ()
	{
		return "Player";
	}
}
