/*
 * Forwards player-data key changes to a GameTask as booleans and ignores any key starting with
 * master_clock.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using Random = UnityEngine.Random;
[Serializable]
public class TaskPlayerDataKeyListener: PlayerDataKeyListener
{
	public PlayerHelmet playerHelmet = default(PlayerHelmet);
	public GameTask gameTask = default(GameTask);
	public GameDataManager gameDataManager = default(GameDataManager);

	public TaskPlayerDataKeyListener()
	{
	}

	public virtual void Initialize()
	{
		gameDataManager = GameDataManager.GetInstance();
	}

	public virtual void HandleKey(string key, int v)
	{
		// An integer counts as true only when it is exactly 1, so 0, 2 and -1 all become false.
		HandleKey(key, v == 1);
	}

	public virtual void HandleKey(string key, bool v)
	{
		if (key.StartsWith("master_clock")) return;
    	gameTask.HandlePDK(key, v);
	}
}
