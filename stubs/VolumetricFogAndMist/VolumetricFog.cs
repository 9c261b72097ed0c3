// Stand-in for the Volumetric Fog & Mist asset (VolumetricFogAndMist.VolumetricFog): the fog component holds its settings; nothing is rendered.
using UnityEngine;

namespace VolumetricFogAndMist
{
    public class VolumetricFog : MonoBehaviour
    {
        /// <summary>
        /// Plain fields here; the asset's matching properties push each change to the fog material.
        /// </summary>
        public float density = 1f;
        public float noiseStrength = 0.8f;
        public float noiseScale = 1f;
        public float distance;
        public float distanceFallOff;
        public float maxFogLength = 1000f;
        public float maxFogLengthFallOff;
        public float height = 4f;
        public float baselineHeight;
        public bool baselineRelativeToCamera;
        public float baselineRelativeToCameraDelay;
        public float alpha = 1f;
        public Color color = new Color(0.89f, 0.89f, 0.89f, 1f);
        public Color specularColor = new Color(1f, 1f, 0.8f, 1f);
        public float specularThreshold = 0.6f;
        public float specularIntensity = 0.2f;
        public Color lightColor = Color.white;
        public float lightIntensity = 0.2f;
        public float speed = 0.01f;
        public float skyHaze = 50f;
        public Color skyColor = new Color(0.89f, 0.89f, 0.89f, 1f);
        public float skySpeed = 0.3f;
        public float skyNoiseStrength = 0.1f;
        public float skyAlpha = 1f;
        public float skyDepth = 0.999f;
        public float fogVoidRadius;
        public float fogVoidHeight;
        public float fogVoidDepth;
        public float fogVoidFallOff = 1f;
        public GameObject sun;
        public bool sunCopyColor = true;
        public GameObject character;
    }
}
