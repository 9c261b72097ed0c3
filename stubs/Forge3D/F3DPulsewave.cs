// Stand-in for the FORGE3D effects asset's F3DPulsewave: the pulse-wave component holds its fade delay and counts its spawns; nothing is rendered.
using UnityEngine;

namespace FORGE3D
{
    public class F3DPulsewave : MonoBehaviour
    {
        public float FadeOutDelay = 0.5f;
        public float spawnedAt = -1f;

        // Called when the effect is (re)spawned: the wave starts over.
        public void OnSpawned()
        {
            spawnedAt = Time.time;
        }
    }
}
