// Stand-in for the Amplify Motion asset (AmplifyMotionEffectBase, AmplifyMotionEffect): a motion-blur component holding its settings; nothing is rendered.
using UnityEngine;

public class AmplifyMotionEffectBase : MonoBehaviour
{
    public float MotionScale = 3.0f;
    public float MaxVelocity = 10.0f;
}

public class AmplifyMotionEffect : AmplifyMotionEffectBase
{
}
