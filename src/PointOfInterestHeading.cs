/*
 * Serializable record of a named point with its distance and its in-view and visited flags.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct PointOfInterestHeading
{
    public string name;
    public float distance;
    public bool inView;
    public bool visited;
}
