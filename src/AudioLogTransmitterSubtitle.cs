/*
 * Serializable pair of subtitle text and its duration.
 */
using UnityEngine;

[System.Serializable]
public class AudioLogTransmitterSubtitle {
	public string text;
	public float duration;
}
