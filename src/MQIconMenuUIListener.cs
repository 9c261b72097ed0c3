/*
 * When the menu opens, the robot's MQIcon text is cleared; closing does nothing.
 */
using Boo.Lang;
using UnityEngine;

public class MQIconMenuUIListener : MenuUIListener
{
	public PlayerInteractiveRobot playerInteractiveRobot;

	public virtual void HandleOpen ()
	{
		playerInteractiveRobot.MQIcon.text = string.Empty;
	}

	public virtual void HandleClose ()
	{}
}
