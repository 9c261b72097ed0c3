/*
 * Forwards game setting changes to the music manager assigned in its Start, which handles the
 * music volume setting.
 */
using System;
using UnityEngine;

[Serializable]
public class GameMusicSettingsListener : GameSettingsListener
{
	public GameMusicManager gameMusicManager;

	public virtual void HandleGameSettingsChange(string key, string val)
	{
		gameMusicManager.HandleGameSettings(key, val);
	}
}
