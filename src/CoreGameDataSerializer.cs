using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class CoreGameDataSerializer : GameDataSerializer
{
	public virtual void SaveGame(String filePath, Dictionary<string, GameDataValue> playerValues)
	{
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create(filePath);
		bf.Serialize(file, playerValues);
		file.Close();
	}
	
	/// <summary>
	/// Checks the exact path given; no directory is prepended.
	/// </summary>
	public virtual bool FileExists(string filepath)
	{
		return File.Exists(filepath);
	}
	
	/// <summary>
	/// Returns null if the file is missing or its contents are not this dictionary type.
	/// </summary>
	public virtual Dictionary<string, GameDataValue> LoadGame(String filePath)
	{
		Dictionary<string, GameDataValue> playerValues = null;

		if (File.Exists(filePath) == true)
		{
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Open(filePath, FileMode.Open);
			playerValues = bf.Deserialize(file) as Dictionary<string, GameDataValue>;
			file.Close();
		}
		
		return playerValues;
	}
	
	/// <summary>
	/// File.Create overwrites any existing file at the path.
	/// </summary>
	public virtual void SaveSettings(String filePath, Dictionary<string, string> settings)
	{
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create(filePath);
		bf.Serialize(file, settings);
		file.Close();
	}
	
	/// <summary>
	/// Returns null if the file is missing or its contents are not this dictionary type.
	/// </summary>
	public virtual Dictionary<string, string> LoadSettings(String filePath)
	{
		Dictionary<string, string> settings = null;
		
		if (File.Exists(filePath) == true)
		{
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Open(filePath, FileMode.Open);
			settings = bf.Deserialize(file) as Dictionary<string, string>;
			file.Close();
		}
		
		return settings;
	}
	
	/// <summary>
	/// Scans persistentDataPath, not any path passed to the load or save methods.
	/// </summary>
	public virtual List<int> GetSaveIndexes()
	{
		List<int> list = new List<int>();
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);
		
		foreach (FileInfo file in dir.GetFiles())
		{
			if (file.Name.StartsWith("save_") && file.Extension == ".hvn")
			{
				try
				{
					// Takes the text between "save_" and the extension, so "save_12.hvn" yields
					// 12.
					list.Add(int.Parse(file.Name.Substring(5, file.Name.IndexOf(file.Extension) - 5)));
				}
				catch (Exception e)
				{
					// Names with a non-numeric middle are logged and skipped.
					DebugLogging.LogWarning("Filename save parse error: " + e);
				}
			}
		}
		return list;
	}
}
