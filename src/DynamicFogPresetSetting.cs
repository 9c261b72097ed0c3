using System;
using UnityEngine;

/// <summary>
/// One fog look for a scene and time of day: the values DynamicFogPresets eases the volumetric fog
/// and the dynamic fog toward (from one setting to another as the day turns, or at once on load).
/// </summary>
[Serializable]
public class DynamicFogPresetSetting
{
	[Header("Volumetric fog")]
	public bool volumetricFogEnabled = true;
	public float density = 1f;
	public float noiseStrength = 0.8f;
	public float noiseScale = 1f;
	public Color albedo = Color.white;
	public Color lightColor = Color.white;
	public float lightIntensity = 1f;
	public float distance;
	public float distanceFallOff;
	public float maxDistance = 1000f;
	public float maxDistanceFallOff;
	public bool relativeToCamera;
	public float delay;
	public float height = 4f;
	public float baselineHeight;
	public float alpha = 1f;
	public Color specularColor = Color.white;
	public float specularThreshold = 0.6f;
	public float specularIntensity;
	public float windSpeed;
	public float skyHaze;
	public Color skyColor = Color.white;
	public float skySpeed;
	public float skyNoiseStrength;
	public float skyAlpha = 1f;
	public float skyDepth;
	public float fogVoidRadius;
	public float fogVoidHeight;
	public float fogVoidDepth;
	public float fogVoidFallOff;

	[Header("Dynamic fog")]
	public bool dynamicFogEnabled = true;
	public float dynamicFogAlpha = 1f;
	public float dynamicFogNoiseStrength;
	public float dynamicFogDistance;
	public float dynamicFogDistanceFallOff;
	public float dynamicFogMaxDistance = 1000f;
	public float dynamicFogMaxDistanceFallOff;
	public float dynamicFogHeight = 4f;
	public float dynamicFogHeightFallOff;
	public float dynamicFogBaselineHeight;
	public float dynamicFogTurbulence;
	public float dynamicFogSpeed;
	public Color dynamicFogColor1 = Color.white;
	public Color dynamicFogColor2 = Color.white;
	public float dynamicFogSkyHaze;
	public float dynamicFogSkyHazeSpeed;
	public float dynamicFogSkyHazeNoiseStrength;
	public float dynamicFogSkyHazeAlpha = 1f;
}
