/*
 * Serializable pair of transforms for landing on and taking off.
 */
using UnityEngine;

[System.Serializable]
public class LandingSpot
{
    public Transform landing;
    public Transform takeOff;
}
