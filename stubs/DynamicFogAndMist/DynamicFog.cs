// Stand-in for the Dynamic Fog & Mist asset (DynamicFogAndMist.DynamicFog): the fog component holds its settings; nothing is rendered.
using UnityEngine;

namespace DynamicFogAndMist
{
    public class DynamicFog : MonoBehaviour
    {
        public float alpha = 1f;
        public float noiseStrength = 0.5f;
        public float distance = 0.1f;
        public float distanceFallOff = 0.01f;
        public float maxDistance = 0.999f;
        public float maxDistanceFallOff;
        public float height = 1f;
        public float heightFallOff = 0.1f;
        public float baselineHeight;
        public float turbulence = 0.1f;
        public float speed = 0.1f;
        public Color color = new Color(0.89f, 0.89f, 0.89f, 1f);
        public Color color2 = Color.gray;
        public float skyHaze = 50f;
        public float skySpeed = 0.3f;
        public float skyNoiseStrength = 0.1f;
        public float skyAlpha = 1f;

        // Pushes the settings to the fog material, which is absent here.
        public void UpdateMaterialProperties()
        {
        }
    }
}
