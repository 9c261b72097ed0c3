/*
 * Stores a transform name, a threat count, and a threat counter that is not serialized and can be
 * reset.
 */
using UnityEngine;

[System.Serializable]
public class Predator
{
    public string TransformName;
    public int ThreatCount;

    [System.NonSerialized]
    public int threatCounter;

    public virtual void ResetThreatCounter()
    {
        threatCounter = 0;
    }
}
