/*
 * Registered by the music manager's Start as its player data key listener; int and bool key
 * changes cause no action.
 */
using System;
using UnityEngine;

[Serializable]
public class GameMusicManagerListener : PlayerDataKeyListener
{
	public GameMusicManager gameMusicManager;

	public virtual void HandleKey(string key, int v)
	{
	}

	public virtual void HandleKey(string key, bool v)
	{
	}
}
