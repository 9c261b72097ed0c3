/*
 * Serializable audio clip plus two string keys; character data and text are runtime-only.
 */
using System;
using UnityEngine;

[Serializable]
public class GeoTag
{
    public AudioClip geoTagAudio;
    public string geoTagPDK;
    public string geoTagAudioGUID;
    [NonSerialized]
    public InteractiveCharacterData interactiveCharacterData;
    [NonSerialized]
    public string text;
}
