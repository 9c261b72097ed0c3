/*
 * Serializable value types holding light settings and an audio source's playing state.
 */
using UnityEngine;

[System.Serializable]
public struct LightProperty
{
    public bool enabled;
    public float intensity;
    public bool enableFromLightProperty;

    /// <summary>
    /// Chaining to this() zeroes every field first, which leaves enableFromLightProperty false.
    /// </summary>
    public LightProperty(bool e, float i) : this()
    {
        enabled = e;
        intensity = i;
    }
}

[System.Serializable]
public struct AudioSourceProperty
{
    public bool wasPlaying;

    public AudioSourceProperty(bool wp)
    {
        wasPlaying = wp;
    }
}
