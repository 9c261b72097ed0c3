// Stand-in for the EntroPi Cloud Shadows asset (EntroPi.CloudShadows): the component holds its settings; nothing is rendered.
using UnityEngine;

namespace EntroPi
{
    public class CloudShadows : MonoBehaviour
    {
        public float DirectionModifier;
    }
}
