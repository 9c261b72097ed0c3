// Stand-in for the HBAO ambient-occlusion asset: the component remembers the preset applied to it; nothing is rendered.
using UnityEngine;

public class HBAO : MonoBehaviour
{
    public enum Preset
    {
        FastestPerformance,
        FastPerformance,
        Normal,
        HighQuality,
        HighestQuality,
        Custom
    }

    public Preset preset = Preset.Normal;

    public void ApplyPreset(Preset newPreset)
    {
        preset = newPreset;
    }
}
