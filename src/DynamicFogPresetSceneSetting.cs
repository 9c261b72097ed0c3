/*
 * Pairs a fog preset with a time of day and the scenes it applies to.
 */
using UnityEngine;
using System;

[Serializable]
public class DynamicFogPresetSceneSetting {
	public string[] sceneNames = null;
	public DynamicFogTimeOfDay timeOfDay = DynamicFogTimeOfDay.Day;
	public DynamicFogPresetSetting presetSetting = null;
}
