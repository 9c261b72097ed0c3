/*
 * Writes player value dictionaries and settings dictionaries to files with BinaryFormatter, reads
 * them back, and lists the numeric indexes of save files in the persistent data folder. Each load
 * sets a binder that checks every type named in the stream against a list, SaveTypes for games and
 * SettingsTypes for settings. A refused type ends the read. A missing file also gives null, so
 * callers must handle null whether or not they check FileExists first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class CoreGameDataSerializer : GameDataSerializer
{
	// The comparer a Dictionary keyed by strings writes; the type is not public.
	private static readonly Type StringKeysComparer = Type.GetType("System.Collections.Generic.GenericEqualityComparer`1[System.String]");
	// The types SaveGame writes for GameDataManager's player values (see GameDataManager.Store and
	// RecordState), and those SaveSettings writes; a file holding any other type is refused and
	// loads as null.
	private static readonly Type[] SaveTypes = {
		typeof(Dictionary<string, GameDataValue>), typeof(KeyValuePair<string, GameDataValue>), StringKeysComparer,
		typeof(GameDataValue), typeof(GameDataManager.PlayerDataValue), typeof(List<string>), typeof(List<ItemUpgrade>), typeof(ItemUpgrade),
		typeof(InventoryItemUpgrade), typeof(Dictionary<string, LevelResource>), typeof(KeyValuePair<string, LevelResource>), typeof(LevelResource),
		typeof(Dictionary<string, SpawnItem>), typeof(KeyValuePair<string, SpawnItem>), typeof(SpawnItem), typeof(List<GeoTagAudio>), typeof(GeoTagAudio),
		typeof(Dictionary<string, PrunedStorylineKey>), typeof(KeyValuePair<string, PrunedStorylineKey>), typeof(PrunedStorylineKey),
		typeof(DialCode), typeof(RebootDialCode) };
	private static readonly Type[] SettingsTypes = {
		typeof(Dictionary<string, string>), typeof(KeyValuePair<string, string>), StringKeysComparer };

	/// <summary>
	/// This is the only exception the load methods catch, so other deserialization errors still
	/// reach the caller.
	/// </summary>
	private class RefusedTypeException : SerializationException
	{
		public RefusedTypeException(string typeName) : base("Refused type " + typeName) { }
	}

	private class SavedTypesBinder : SerializationBinder
	{
		private Type[] allowed;

		public SavedTypesBinder(Type[] allowed) { this.allowed = allowed; }

		public override Type BindToType(string assemblyName, string typeName)
		{
			// A name that doesn't resolve here gives null and is refused like an unlisted one.
			Type t = Type.GetType(typeName + ", " + assemblyName);
			// Matching is by exact Type, so a listed generic with other type arguments is still
			// refused.
			if (t == null || Array.IndexOf(allowed, t) < 0) throw new RefusedTypeException(typeName);
			return t;
		}
	}

	public virtual void SaveGame(String filePath, Dictionary<string, GameDataValue> playerValues)
	{
		BinaryFormatter bf = new BinaryFormatter();
		// File.Create truncates an existing file, so each save replaces the whole previous
		// content.
		FileStream file = File.Create(filePath);
		bf.Serialize(file, playerValues);
		file.Close();
	}
	
	public virtual bool FileExists(string filepath)
	{
		return File.Exists(filepath);
	}
	
	public virtual Dictionary<string, GameDataValue> LoadGame(String filePath)
	{
		Dictionary<string, GameDataValue> playerValues = null;

		if (File.Exists(filePath) == true)
		{
			BinaryFormatter bf = new BinaryFormatter();
			// The binder must be set before Deserialize so that every type in the stream, nested
			// ones included, goes through it.
			bf.Binder = new SavedTypesBinder(SaveTypes);
			FileStream file = File.Open(filePath, FileMode.Open);
			// A root object of another allowed type, such as a List<string>, passes the binder but
			// the as-cast turns it into null.
			try { playerValues = bf.Deserialize(file) as Dictionary<string, GameDataValue>; }
			catch (RefusedTypeException) { }
			file.Close();
		}
		
		return playerValues;
	}
	
	public virtual void SaveSettings(String filePath, Dictionary<string, string> settings)
	{
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create(filePath);
		bf.Serialize(file, settings);
		file.Close();
	}
	
	public virtual Dictionary<string, string> LoadSettings(String filePath)
	{
		Dictionary<string, string> settings = null;
		
		if (File.Exists(filePath) == true)
		{
			BinaryFormatter bf = new BinaryFormatter();
			// With only the three settings types allowed, a game save read as settings is refused
			// at its first GameDataValue type.
			bf.Binder = new SavedTypesBinder(SettingsTypes);
			FileStream file = File.Open(filePath, FileMode.Open);
			try { settings = bf.Deserialize(file) as Dictionary<string, string>; }
			catch (RefusedTypeException) { }
			file.Close();
		}
		
		return settings;
	}
	
	public virtual List<int> GetSaveIndexes()
	{
		List<int> list = new List<int>();
		// GetFiles without arguments scans only the top folder, not subfolders.
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);
		
		foreach (FileInfo file in dir.GetFiles())
		{
			if (file.Name.StartsWith("save_") && file.Extension == ".hvn")
			{
				try
				{
					// For "save_12.hvn", IndexOf(".hvn") is 7, so Substring(5, 2) gives "12".
					// "save_.hvn" gives an empty string and "save_ab.hvn" gives "ab"; int.Parse
					// throws on both, and the file is logged and skipped.
					list.Add(int.Parse(file.Name.Substring(5, file.Name.IndexOf(file.Extension) - 5)));
				}
				catch (Exception e)
				{
					DebugLogging.LogWarning("Filename save parse error: " + e);
				}
			}
		}
		return list;
	}
}
