// Stand-in for the particle-effects pack's EffectSettings component: the game only holds a reference to it.
using UnityEngine;

public class EffectSettings : MonoBehaviour
{
}
