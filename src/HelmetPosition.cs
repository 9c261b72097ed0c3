/*
 * Local position and rotation of a helmet in its open and closed states.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HelmetPosition
{
    public Vector3 openLocalPosition;
    public Quaternion openLocalRotation;
    public Vector3 closedLocalPosition;
    public Quaternion closedLocalRotation;
}
