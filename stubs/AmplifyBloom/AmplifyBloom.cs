// Stand-in for the Amplify Bloom asset (namespace AmplifyBloom): the bloom component and its glare and flare parts hold their settings; nothing is rendered.
using System;
using UnityEngine;

namespace AmplifyBloom
{
    public enum GlareLibType
    {
        CheapLens = 0,
        CrossScreen,
        CrossScreenRotated,
        CrossCinematic,
        CrossCinematicRotated,
        CrossStar,
        CrossStarRotated,
        Star_8,
        Star_8_Rotated,
        SnowCross,
        SnowCrossRotated,
        Custom
    }

    [Serializable]
    public class AmplifyGlare
    {
        public GlareLibType CurrentGlare = GlareLibType.CheapLens;
        public float Intensity = 0.17f;
        public float OverallStreakScale = 1f;
    }

    [Serializable]
    public class AmplifyLensFlare
    {
        public float LensFlareHaloIntensity = 0.1f;
    }

    public class AmplifyBloomBase : MonoBehaviour
    {
        public float OverallIntensity = 0.8f;
        public float LensDirtStrength = 2f;
        public float LensStarburstStrength = 2f;
        public AmplifyGlare LensGlareInstance = new AmplifyGlare();
        public AmplifyLensFlare LensFlareInstance = new AmplifyLensFlare();
    }
}
