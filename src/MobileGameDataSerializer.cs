/*
 * Gives the game data serializer interface results with no storage behind them: save methods
 * return without writing, loads return new empty collections, and FileExists reports false for
 * every path.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class MobileGameDataSerializer : GameDataSerializer
{
	public virtual void SaveGame(string filePath, Dictionary<string, GameDataValue> playerValues)
	{
	}
	
	public virtual Dictionary<string, GameDataValue> LoadGame(string filePath)
	{
		return new Dictionary<string, GameDataValue>();
	}
	
	public virtual void SaveSettings(string filePath, Dictionary<string, string> settings)
	{
	}
	
	public virtual Dictionary<string, string> LoadSettings(string filePath)
	{
		return new Dictionary<string, string>();
	}
	
	/// <summary>
	/// No save slots are reported, since a new empty list is returned each call.
	/// </summary>
	public virtual List<int> GetSaveIndexes()
	{
		return new List<int>();
	}
	
	public virtual bool FileExists(string filePath)
	{
		return false;
	}
}
