// Stand-in for Unity's UnityEngine.Rendering namespace: the enums the scripts set on renderers.
using System;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
