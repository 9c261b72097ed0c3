// Stand-in for the Volumetric Light Beam asset (VLB.VolumetricLightBeam): a plain component; nothing is rendered.
using UnityEngine;

namespace VLB
{
    public class VolumetricLightBeam : MonoBehaviour
    {
    }
}
