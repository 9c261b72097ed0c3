// Stand-in for the GlitchEffect camera-effect asset: the component holds its intensities; nothing is rendered.
using UnityEngine;

public class GlitchEffect : MonoBehaviour
{
    public float intensity;
    public float flipIntensity;
    public float colorIntensity;
}
