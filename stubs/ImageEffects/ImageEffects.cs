// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): components that hold their settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
    }

    public class Bloom : PostEffectsBase
    {
    }

    public class BlurOptimized : PostEffectsBase
    {
        public float blurSize = 3.0f;
    }

    public class VignetteAndChromaticAberration : PostEffectsBase
    {
        public float intensity = 0.036f;
        public float chromaticAberration = 0.2f;
        public float blur = 0.0f;
        public float blurSpread = 0.75f;
    }

    public class NoiseAndGrain : PostEffectsBase
    {
        public float intensityMultiplier = 0.25f;
        public float generalIntensity = 0.5f;
        public float midGrey = 0.2f;
        public bool dx11Grain = false;
    }

    public class TiltShift : PostEffectsBase
    {
        public float blurArea = 1.0f;
        public float maxBlurSize = 5.0f;
    }

    public class Fisheye : PostEffectsBase
    {
        public float strengthX = 0.05f;
        public float strengthY = 0.05f;
    }

    public class DepthOfFieldDeprecated : PostEffectsBase
    {
        public float focalPoint = 1.0f;
    }

    public class ColorCorrectionLookup : PostEffectsBase
    {
        public string basedOnTempTex = "";

        // Records which 2D strip the 3D table was built from; no texture is built here.
        public void Convert(Texture2D temp2DTex, string path)
        {
            basedOnTempTex = temp2DTex != null ? path : "";
        }
    }
}
