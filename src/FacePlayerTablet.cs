/*
 * Only caches its own Transform in Awake; it has no other behavior.
 */
using System;
using UnityEngine;

[Serializable]
public class FacePlayerTablet : MonoBehaviour
{
    private Transform _transform;

    public virtual void Awake()
    {
        _transform = transform;
    }

    public FacePlayerTablet()
    {
    }
}
