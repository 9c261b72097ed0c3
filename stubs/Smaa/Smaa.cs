// Stand-in for the SMAA anti-aliasing asset (namespace Smaa): the component holds its quality preset; nothing is rendered.
using UnityEngine;

namespace Smaa
{
    public enum QualityPreset
    {
        Low = 0,
        Medium = 1,
        High = 2,
        Ultra = 3,
        Custom
    }

    public class SMAA : MonoBehaviour
    {
        public QualityPreset Quality = QualityPreset.High;
    }
}
