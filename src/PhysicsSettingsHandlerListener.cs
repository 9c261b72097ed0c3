/*
 * Forwards the frame rate setting to the walker: the value "30" applies the 30 frame adjustments,
 * while "60" or any other value applies the 60 ones, and all other keys are ignored.
 */
using UnityEngine;

[System.Serializable]
public class PhysicsSettingsHandlerListener : GameSettingsListener
{
	public PhysicsFPSWalker physicsFPSWalker;

	public virtual void HandleGameSettingsChange(string key, string val)
	{
		if (key == "settings_frame_rate")
		{
			switch (val)
			{
				case "60":
					physicsFPSWalker.ApplyFrameRateAdjustments(60);
					break;
				case "30":
					physicsFPSWalker.ApplyFrameRateAdjustments(30);
					break;
				default:
					physicsFPSWalker.ApplyFrameRateAdjustments(60);
					break;
			}
		}
	}
}
