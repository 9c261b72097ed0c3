/*
 * Serializable pair of a name and its subtitle text.
 */
using System;
using UnityEngine;

[Serializable]
public class PlaybackAudioSubtitle
{
    public string name;
    public string subtitle;
}
