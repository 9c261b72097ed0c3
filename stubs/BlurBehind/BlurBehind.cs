// Stand-in for the Blur Behind UI-blur asset's BlurBehind camera component: switched on and off; nothing is rendered.
using UnityEngine;

public class BlurBehind : MonoBehaviour
{
}
