/*
 * Plain serializable data holders: one pairs a material with its HSL color, the other bundles
 * light intensity, range, that material pairing and a dim flag into a single configuration.
 */
using UnityEngine;
using System;

[Serializable]
public class SelfIllumMaterial
{
    public HSLColor hslColor; //Indicates original color
    public Material parentMaterial;

    public SelfIllumMaterial(HSLColor hc, Material pm)
    {
        hslColor = hc;
        parentMaterial = pm;
    }
}

[Serializable]
public class LightConfiguration
{
    public float lightIntensity;
    public float lightRange;
    public SelfIllumMaterial selfIllumMaterial;
    /// <summary>
    /// The dim flag is stored as passed in; nothing here derives it from the intensity or range.
    /// </summary>
    public bool isDim;

    public LightConfiguration(float intensity, float range, SelfIllumMaterial selfIllumMaterial, bool isDim)
    {
        this.lightIntensity = intensity;
        this.lightRange = range;
        this.selfIllumMaterial = selfIllumMaterial;
        this.isDim = isDim;
    }
}
