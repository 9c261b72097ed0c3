using System;
using UnityEngine;

/// <summary>
/// A level's music theme: the clip, the level it plays in, its volume and pitch (0 is read as 1),
/// and the GUID its play time is saved under. GameMusicManager plays it through CinematicTheme.
/// </summary>
[Serializable]
public class CinematicThemeSetting
{
	public AudioClip Theme;

	public string LevelName;

	public float Volume = 1f;

	public float Pitch = 1f;

	public string GUID;
}
