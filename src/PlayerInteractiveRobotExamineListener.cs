/*
 * Holds a robot reference but ignores examine camera show and hide events; both handlers are
 * empty.
 */
using Boo.Lang;
using UnityEngine;

public class PlayerInteractiveRobotExamineListener : ExamineCameraListener
{
	public PlayerInteractiveRobot playerInteractiveRobot;

	public virtual void HandleShowExamineCamera (InventoryItem ii)
	{}

	public virtual void HandleHideExamineCamera (InventoryItem ii)
	{}
}
