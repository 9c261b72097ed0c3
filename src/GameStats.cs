/*
 * Maps the player's mined rock count, read from GameDataManager, to a rank title. Awake fills a
 * threshold list from highest to lowest, and the lookup returns the first rank whose minimum the
 * count reaches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using Random = UnityEngine.Random;
[Serializable]
public class GameStats: MonoBehaviour
{
	private GameDataManager gameDataManager = default(GameDataManager);
	/// <summary>
	/// The list must stay sorted by descending minimum, or a lower rank would match first.
	/// </summary>
	private List<PlayerProgressDescription> playerProgresDescriptions = default(List<PlayerProgressDescription>);

	public GameStats()
	{
		playerProgresDescriptions = new List<PlayerProgressDescription>();
	}

	public virtual PlayerProgressDescription GetPlayerProgressDescription(string desc, string[] pdks, int minedRocksCountReq)
	{
		PlayerProgressDescription ppd = new PlayerProgressDescription();
		ppd.description = desc;
		ppd.requirementPlayerDataKeys = pdks;
		ppd.minimumMinedRocksCount = minedRocksCountReq;
		return ppd;
	}

	public virtual void Awake()
	{
		// requirementPlayerDataKeys is null for every rank and is never read by the lookup.
		playerProgresDescriptions.Add(GetPlayerProgressDescription("Mining Engineer V", null, 15));
		playerProgresDescriptions.Add(GetPlayerProgressDescription("Mining Engineer IV", null, 12));
		playerProgresDescriptions.Add(GetPlayerProgressDescription("Mining Engineer III", null, 8));
		playerProgresDescriptions.Add(GetPlayerProgressDescription("Mining Engineer II", null, 4));
		playerProgresDescriptions.Add(GetPlayerProgressDescription("Mining Engineer I", null, 1));
		playerProgresDescriptions.Add(GetPlayerProgressDescription("Rookie", null, 0));
		gameDataManager = GameDataManager.GetInstance();
	}
	
	public virtual string GetCurrentPlayerLevelDescription()
	{
		int minedRocksCount = gameDataManager.GetPlayerData("mined_rocks_count", 0);
		foreach (PlayerProgressDescription playerProgressDescription in playerProgresDescriptions)
		{
			// For example, 10 mined rocks fails 15 and 12 but meets 8, so the result is Mining
			// Engineer III.
			if (minedRocksCount >= playerProgressDescription.minimumMinedRocksCount)
				return playerProgressDescription.description;
		}
		// Rookie's minimum is 0, so only a negative count reaches this null return.
		return null;
	}

	public virtual void Main()
	{
	}
}
