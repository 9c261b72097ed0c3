/*
 * Forwards every game settings change, key and value unchanged, to the referenced robot's
 * HandleGameSettings.
 */
using Boo.Lang;
using UnityEngine;

public class PlayerInteractiveRobotSettingsHandler : GameSettingsListener
{
	public PlayerInteractiveRobot playerInteractiveRobot;

	public virtual void HandleGameSettingsChange (string key, string val)
	{
		playerInteractiveRobot.HandleGameSettings (key, val);
	}
}
