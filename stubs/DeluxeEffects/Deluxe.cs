// Stand-in for the Deluxe tonemapping asset (DeluxeTonemapper, DeluxeEyeAdaptation): components holding their settings; nothing is rendered.
using System;
using UnityEngine;

public class DeluxeTonemapper : MonoBehaviour
{
    public Color m_Tint = Color.white;
}

[Serializable]
public class DeluxeEyeAdaptationLogic
{
    public float m_MaximumExposure = 8.0f;
}

public class DeluxeEyeAdaptation : MonoBehaviour
{
    public DeluxeEyeAdaptationLogic m_Logic = new DeluxeEyeAdaptationLogic();
}
