// Stand-in for the FORGE3D effects asset's F3DPulsewave: the pulse-wave component holds its fade delay; nothing is rendered.
using UnityEngine;

namespace FORGE3D
{
    public class F3DPulsewave : MonoBehaviour
    {
        public float FadeOutDelay = 0.5f;
        // Called when the effect is (re)spawned: the wave starts over, which is not drawn here.
        public void OnSpawned()
        {
        }
    }
}
