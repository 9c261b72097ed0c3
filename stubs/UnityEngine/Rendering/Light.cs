// Stand-in for Unity's UnityEngine.Light, its enums and Flare: hold the values set on them; nothing is lit.
using System;

namespace UnityEngine
{
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

    public class Flare : Object
    {
        public Flare() { }
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float bounceIntensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public LightRenderMode renderMode { get; set; }
        public Flare flare { get; set; }
    }
}
