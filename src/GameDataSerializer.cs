/*
 * Persistence contract, with each call keyed by file path: game saves as string-keyed
 * GameDataValue maps, settings as string-to-string maps, plus listing save indexes and checking
 * whether a file exists.
 */
using System.Collections.Generic;

using UnityEngine;

public interface GameDataSerializer {
	void SaveGame(string filePath, Dictionary<string, GameDataValue> playerValues);
	Dictionary<string, GameDataValue> LoadGame(string filePath);
	void SaveSettings(string filePath, Dictionary<string, string> settings);
	Dictionary<string, string> LoadSettings(string filePath);
	List<int> GetSaveIndexes();
	bool FileExists(string filePath);
}
