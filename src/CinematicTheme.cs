/*
 * Holds one scene's music theme settings for the music manager. VerifyConfiguration replaces zero
 * volume or pitch with 1 and throws if the clip or GUID is missing. Initialize stores the data
 * manager and caches the clip length.
 */
using System;
using UnityEngine;

[Serializable]
public class CinematicTheme
{
	[Tooltip("The musical theme settings")]
	public CinematicThemeSetting ThemeSetting;

	private GameDataManager gameDataManager;

	private float durationPlayed;

	private float currentThemeLength;

	/// <summary>
	/// A missing clip throws before the GUID is checked, so only the first missing value is
	/// reported.
	/// </summary>
	public virtual void VerifyConfiguration()
	{
		if (Mathf.Approximately(ThemeSetting.Volume, 0))
		{
			ThemeSetting.Volume = 1;
		}

		if (Mathf.Approximately(ThemeSetting.Pitch, 0))
		{
			ThemeSetting.Pitch = 1;
		}

		if (!ThemeSetting.Theme)
		{
			throw new UnityException("Missing Theme audioFile");
		}

		if (string.IsNullOrEmpty(ThemeSetting.GUID))
		{
			throw new UnityException("Missing GUID value");
		}
	}

	public virtual void Initialize(GameDataManager gdm)
	{
		gameDataManager = gdm;
		// Reads Theme.length, so the clip must already be assigned.
		currentThemeLength = ThemeSetting.Theme.length;
	}
}
