/*
 * Serializable settings for one falling body: rigidbody, end pose, optional sounds and fall
 * seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class FallingObject
{
    public Rigidbody fallingObject;

    public Transform destinationTransform;

    public AudioSource breakSoundEffect;

    public AudioSource impactSoundEffect;

    public float fallDuration;

    public FallingObject()
    {
        fallDuration = 3f;
    }
}
