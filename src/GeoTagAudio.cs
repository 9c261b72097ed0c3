/*
 * Serializable holder for a single asset name string.
 */
using System;
using UnityEngine;

[Serializable]
public class GeoTagAudio
{
    public string assetName;
}
