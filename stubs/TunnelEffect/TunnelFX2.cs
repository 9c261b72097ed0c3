// Stand-in for the Tunnel FX 2 asset (TunnelEffect.TunnelFX2): the tunnel component holds its settings; nothing is rendered.
using UnityEngine;

namespace TunnelEffect
{
    public class TunnelFX2 : MonoBehaviour
    {
        public float layersSpeed = 1f;
    }
}
