/*
 * Keeps a count for every PlayerEvent value, loaded in Awake from GameDataManager player data with
 * a default of 0. Each logged event is then incremented in memory and written back under the key
 * "PlayerEvent_" plus the enum name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerHistory : MonoBehaviour
{
	private Transform _transform;

	private GameDataManager gameDataManager;

	private Dictionary<PlayerEvent, int> events;

	public PlayerHistory()
	{
		this.events = new Dictionary<PlayerEvent, int>();
	}

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		LoadPlayerEvents();
	}

	public virtual void LoadPlayerEvents()
	{
		PlayerEvent[] array = (PlayerEvent[])Enum.GetValues(typeof(PlayerEvent));
		foreach (PlayerEvent val in array)
		{
			// Existing entries are kept, so calling this again never resets counts already in
			// memory.
			if (!events.ContainsKey(val))
			{
				events.Add(val, gameDataManager.GetPlayerData("PlayerEvent_" + val.ToString(), 0));
			}
		}
	}

	public virtual void LogPlayerEvent(PlayerEvent @event)
	{
		// The dictionary indexer throws KeyNotFoundException until LoadPlayerEvents has run, so
		// Awake must come first.
		int num = events[@event];
		num++;
		events[@event] = num;
		gameDataManager.SetPlayerData("PlayerEvent_" + @event.ToString(), num);
	}

	public virtual void Main()
	{
	}
}
