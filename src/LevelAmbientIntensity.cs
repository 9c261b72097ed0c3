/*
 * Serializable data holder pairing a level name with its light state and intensity.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAmbientIntensity
{
    public string levelName;
    public LightState levelLightState;
    public float levelIntensity;

    public LevelAmbientIntensity()
    {
        // Each new instance starts Illuminated, while levelIntensity stays at the float default of
        // zero.
        this.levelLightState = LightState.Illuminated;
    }
}
