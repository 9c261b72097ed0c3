using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the game's data: player data keys (typed GameDataValues keyed by string; data kept for a
/// saved object lives in the same store under its GUID), the game settings, and the save files
/// save_N.hvn, previous_N.hvn, autosave_N.hvn and settings.hvn under Application.persistentDataPath.
/// </summary>
[Serializable]
public class GameDataManager : MonoBehaviour
{
	// Set by CullingManager once the saved spawn items were loaded this session; RestartManager clears it.
	public static bool LoadedPlayerInventoryItems = false;
	// Anything below this height has fallen out of the world (the same -100 the props use).
	public static float Player_Too_Low_Off_Map = -100f;

	private const string SpawnItemsKey = "spawn_items";
	private const string PrunedStorylineKeysKey = "pruned_storyline_keys";

	private static GameDataManager instance;
	private static string complexitySceneName;
	private static LevelComplexityRating complexityRating;

	private GameDataSerializer serializer;
	private Dictionary<string, GameDataValue> playerValues = new Dictionary<string, GameDataValue>();
	private Dictionary<string, string> gameSettings = new Dictionary<string, string>();
	private Dictionary<string, SpawnItem> spawnItems = new Dictionary<string, SpawnItem>();
	private Dictionary<string, PrunedStorylineKey> prunedStorylineKeys = new Dictionary<string, PrunedStorylineKey>();
	private Dictionary<string, GameObject> serializables = new Dictionary<string, GameObject>();
	private List<Transform> monitored = new List<Transform>();
	private List<PlayerDataKeyListener> playerDataKeyListeners = new List<PlayerDataKeyListener>();
	private List<GameSettingsListener> gameSettingsListeners = new List<GameSettingsListener>();
	private PlayerAttributes playerAttributes;
	private int filenameIndex = 0;
	private float playTimeMark = 0f;
	private bool levelEntrySavePending = false;
	private bool madeByGetInstance = false;
	private Transform _transform;

	public virtual void Awake()
	{
		_transform = transform;
		serializer = Application.isMobilePlatform ? (GameDataSerializer)new MobileGameDataSerializer() : new CoreGameDataSerializer();
		if (serializer.FileExists(SettingsPath()))
			gameSettings = serializer.LoadSettings(SettingsPath()) ?? new Dictionary<string, string>();
		playTimeMark = Time.time;
		if (instance == null || instance.madeByGetInstance)
		{
			// A manager made by GetInstance before the real one (e.g. MainMenu's prefab) existed hands
			// over what it was given.
			if (instance != null && instance != this) TakeOver(instance);
			instance = this;
			DontDestroyOnLoad(_transform.root.gameObject);
		}
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void TakeOver(GameDataManager other)
	{
		foreach (KeyValuePair<string, GameDataValue> kv in other.playerValues) playerValues[kv.Key] = kv.Value;
		foreach (KeyValuePair<string, string> kv in other.gameSettings) gameSettings[kv.Key] = kv.Value;
		foreach (KeyValuePair<string, SpawnItem> kv in other.spawnItems) spawnItems[kv.Key] = kv.Value;
		foreach (KeyValuePair<string, PrunedStorylineKey> kv in other.prunedStorylineKeys) prunedStorylineKeys[kv.Key] = kv.Value;
		foreach (KeyValuePair<string, GameObject> kv in other.serializables) serializables[kv.Key] = kv.Value;
		monitored.AddRange(other.monitored);
		playerDataKeyListeners.AddRange(other.playerDataKeyListeners);
		gameSettingsListeners.AddRange(other.gameSettingsListeners);
		if (filenameIndex == 0) filenameIndex = other.filenameIndex;
		if (playerAttributes == null) playerAttributes = other.playerAttributes;
		Destroy(other.gameObject);
	}

	// STATIC

	public static GameDataManager GetInstance()
	{
		if (instance == null)
		{
			GameDataManager found = (GameDataManager)FindObjectOfType(typeof(GameDataManager));
			if (found == null)
			{
				found = new GameObject("GameDataManager").AddComponent<GameDataManager>();
				found.madeByGetInstance = true;
			}
			instance = found;
			DontDestroyOnLoad(found.transform.root.gameObject);
		}
		return instance;
	}

	/// <summary>
	/// True in a level the player plays; false in the menu, the end and reload scenes, and the dream.
	/// </summary>
	public static bool IsLevelPlayable()
	{
		string name = SceneManager.GetActiveScene().name;
		if (string.IsNullOrEmpty(name)) return false;
		if (name == "Introduction" || name == "Death" || name == "ExitGame" || name == "EscapeLoadGame") return false;
		return !name.StartsWith("Dream");
	}

	/// <summary>
	/// Rates the active scene by the navigation agents it holds, worked out once per scene.
	/// </summary>
	public static LevelComplexityRating GetLevelComplexityRating()
	{
		string name = SceneManager.GetActiveScene().name;
		if (complexitySceneName != name)
		{
			int agents = FindObjectsOfType(typeof(NavMeshAgent)).Length;
			complexityRating = agents >= 20 ? LevelComplexityRating.VeryComplex
				: agents >= 8 ? LevelComplexityRating.SomewhatComplex : LevelComplexityRating.NotComplex;
			complexitySceneName = name;
		}
		return complexityRating;
	}

	public static string GenerateRandomVowels(int count)
	{
		return RandomLetters("AEIOU", count);
	}

	public static string GenerateRandomConsonants(int count)
	{
		return RandomLetters("BCDFGHJKLMNPQRSTVWXZ", count);
	}

	private static string RandomLetters(string letters, int count)
	{
		char[] result = new char[Math.Max(0, count)];
		for (int i = 0; i < result.Length; i++) result[i] = letters[UnityEngine.Random.Range(0, letters.Length)];
		return new string(result);
	}

	/// <summary>
	/// The analytics server is not to be had: the event is logged and the coroutine ends.
	/// </summary>
	public static IEnumerator PostAnalytics(EventCategory category, string action, string label)
	{
		Debug.Log("GameDataManager analytics: " + category + " / " + action + " / " + label);
		yield break;
	}

	// PLAYER DATA

	/// <summary>
	/// notifyListeners false sets the value without telling the PlayerDataKeyListeners.
	/// </summary>
	public virtual void SetPlayerData<T>(string key, T v, bool notifyListeners = true)
	{
		Store(key, v, typeof(T), notifyListeners);
	}

	public virtual T GetPlayerData<T>(string key, T defaultValue)
	{
		GameDataValue gdv;
		if (string.IsNullOrEmpty(key) || !playerValues.TryGetValue(key, out gdv) || gdv == null) return defaultValue;
		return (T)Read(gdv, typeof(T), defaultValue);
	}

	public virtual bool GetPlayerData(string key)
	{
		return GetPlayerData(key, false);
	}

	public virtual bool HasPlayerDataValue(string key)
	{
		return !string.IsNullOrEmpty(key) && playerValues.ContainsKey(key);
	}

	public virtual bool HasPlayerDataKey(string key)
	{
		return HasPlayerDataValue(key);
	}

	public virtual void AddPlayerDataKeyListener(PlayerDataKeyListener listener)
	{
		if (listener != null && !playerDataKeyListeners.Contains(listener)) playerDataKeyListeners.Add(listener);
	}

	public virtual void AddPrunedStorylineKey(string key)
	{
		prunedStorylineKeys[key] = new PrunedStorylineKey(key);
	}

	public virtual bool HasPrunedStorylineKey(string key)
	{
		return !string.IsNullOrEmpty(key) && prunedStorylineKeys.ContainsKey(key);
	}

	public virtual void SetPlayerAttributes(PlayerAttributes pa)
	{
		playerAttributes = pa;
	}

	// The value types a key can hold; a PlayerDataValue marks which of them were set.
	private static readonly Type[] ValueTypes = {
		typeof(bool), typeof(int), typeof(float), typeof(string), typeof(Vector3), typeof(Quaternion), typeof(Color),
		typeof(float[]), typeof(List<string>), typeof(List<ItemUpgrade>), typeof(Dictionary<string, LevelResource>),
		typeof(List<GeoTagAudio>), typeof(DialCode), typeof(RebootDialCode) };
	// Vector3, Quaternion, Color and float[] share GameDataValue._nums: setting one drops the others.
	private const int NumsKinds = (1 << 4) | (1 << 5) | (1 << 6) | (1 << 7);

	/// <summary>
	/// A GameDataValue that knows which of its typed fields were set, so a read of a type the key
	/// never held gives the default (e.g. an int read of a key set only to true, see Conversations).
	/// </summary>
	[Serializable]
	internal class PlayerDataValue : GameDataValue
	{
		public int kinds;
	}

	private static int KindOf(Type t)
	{
		int i = Array.IndexOf(ValueTypes, t.IsEnum ? typeof(int) : t);
		return i < 0 ? 0 : 1 << i;
	}

	private void Store(string key, object v, Type t, bool notify)
	{
		if (t == typeof(object) && v != null) t = v.GetType();
		int kind = KindOf(t);
		if (kind == 0) throw new ArgumentException("GameDataManager: no player data of type " + t + " for key " + key);
		GameDataValue gdv;
		if (!playerValues.TryGetValue(key, out gdv) || gdv == null) gdv = new PlayerDataValue();
		if (t == typeof(bool)) gdv.SetBoolean((bool)v);
		else if (t == typeof(int)) gdv.SetInt((int)v);
		else if (t.IsEnum) gdv.SetInt(Convert.ToInt32(v));
		else if (t == typeof(float)) gdv.SetFloat((float)v);
		else if (t == typeof(string)) gdv.SetString((string)v);
		else if (t == typeof(Vector3)) gdv.SetVector3((Vector3)v);
		else if (t == typeof(Quaternion)) gdv.SetQuaternion((Quaternion)v);
		else if (t == typeof(Color)) gdv.SetColor((Color)v);
		else if (t == typeof(float[])) gdv.SetFloats((float[])v);
		else if (t == typeof(List<string>)) gdv.SetStrings((List<string>)v);
		else if (t == typeof(List<ItemUpgrade>)) gdv.SetItemUpgrades((List<ItemUpgrade>)v);
		else if (t == typeof(Dictionary<string, LevelResource>)) gdv.SetLevelResources((Dictionary<string, LevelResource>)v);
		else if (t == typeof(List<GeoTagAudio>)) gdv.SetGeoTags((List<GeoTagAudio>)v);
		else if (t == typeof(DialCode)) gdv.SetDialCode((DialCode)v);
		else gdv.SetRebootDialCode((RebootDialCode)v);
		PlayerDataValue pdv = gdv as PlayerDataValue;
		if (pdv != null) pdv.kinds = ((kind & NumsKinds) != 0 ? pdv.kinds & ~NumsKinds : pdv.kinds) | kind;
		playerValues[key] = gdv;
		// Listeners hear every int and bool that is set.
		if (!notify) return;
		if (t == typeof(bool)) foreach (PlayerDataKeyListener l in playerDataKeyListeners.ToArray()) l.HandleKey(key, (bool)v);
		else if (t == typeof(int) || t.IsEnum) foreach (PlayerDataKeyListener l in playerDataKeyListeners.ToArray()) l.HandleKey(key, gdv.GetInt());
	}

	private object Read(GameDataValue gdv, Type t, object def)
	{
		if (t == typeof(object) && def != null) t = def.GetType();
		int kind = KindOf(t);
		if (kind == 0) throw new ArgumentException("GameDataManager: no player data of type " + t);
		// A key that never held this type gives the default (a plain GameDataValue has no marks).
		PlayerDataValue pdv = gdv as PlayerDataValue;
		if (pdv != null && (pdv.kinds & kind) == 0) return def;
		if (t == typeof(bool)) return gdv.GetBoolean();
		if (t == typeof(int)) return gdv.GetInt();
		if (t.IsEnum) return Enum.ToObject(t, gdv.GetInt());
		if (t == typeof(float)) return gdv.GetFloat();
		float[] nums = gdv.GetFloats();
		if (t == typeof(Vector3)) return nums != null && nums.Length >= 3 ? gdv.GetVector3() : def;
		if (t == typeof(Quaternion)) return nums != null && nums.Length >= 4 ? gdv.GetQuaternion() : def;
		if (t == typeof(Color)) return nums != null && nums.Length >= 4 ? gdv.GetColor() : def;
		object r;
		if (t == typeof(string)) r = gdv.GetString();
		else if (t == typeof(float[])) r = nums;
		else if (t == typeof(List<string>)) r = gdv.GetStrings();
		else if (t == typeof(List<ItemUpgrade>)) r = gdv.GetItemUpgrades();
		else if (t == typeof(Dictionary<string, LevelResource>)) r = gdv.GetLevelResources();
		else if (t == typeof(List<GeoTagAudio>)) r = gdv.GetGeoTags();
		else if (t == typeof(DialCode)) r = gdv.GetDialCode();
		else r = gdv.GetRebootDialCode();
		return r ?? def;
	}

	// SAVED OBJECTS (their data shares the player data store, keyed by GUID)

	/// <summary>
	/// The GUID of the object's GameDataSerializable; an object without one is keyed by its scene
	/// and hierarchy path.
	/// </summary>
	public virtual string GetGUID(GameObject go)
	{
		GameDataSerializable gds = go.GetComponent<GameDataSerializable>();
		if (gds != null && !string.IsNullOrEmpty(gds.GUID)) return gds.GUID;
		string path = go.name;
		for (Transform p = go.transform.parent; p != null; p = p.parent) path = p.name + "/" + path;
		return SceneManager.GetActiveScene().name + ":" + path;
	}

	public virtual void SetData<T>(string key, T v) { SetPlayerData(key, v); }
	public virtual void SetData<T>(GameObject go, T v) { SetPlayerData(GetGUID(go), v); }
	public virtual T GetData<T>(string key, T defaultValue) { return GetPlayerData(key, defaultValue); }
	public virtual T GetData<T>(GameObject go, T defaultValue) { return GetPlayerData(GetGUID(go), defaultValue); }
	public virtual bool GetData(string key) { return GetPlayerData(key, false); }
	public virtual bool GetData(GameObject go) { return GetPlayerData(GetGUID(go), false); }
	public virtual bool HasData(string key) { return HasPlayerDataValue(key); }
	// The value passed only names the type the caller keeps; presence of the key decides.
	public virtual bool HasData<T>(string key, T v) { return HasPlayerDataValue(key); }
	public virtual bool HasData<T>(GameObject go, T v) { return HasPlayerDataValue(GetGUID(go)); }

	public virtual void Monitor(Transform t)
	{
		if (!monitored.Contains(t)) monitored.Add(t);
		serializables[GetGUID(t.gameObject)] = t.gameObject;
	}

	public virtual void Unmonitor(Transform t)
	{
		monitored.Remove(t);
	}

	public virtual void AddToSerializables(string guid, GameObject go)
	{
		serializables[guid] = go;
	}

	public virtual void SetPositionAndEulerAngles(Transform t, bool local)
	{
		StorePosition(GetGUID(t.gameObject), t, local);
	}

	public virtual void SetPositionAndEulerAnglesForLevel(Transform t, string levelName)
	{
		StorePosition(GetGUID(t.gameObject) + levelName, t, false);
	}

	private void StorePosition(string guid, Transform t, bool local)
	{
		SetPlayerData(guid + "_position", local ? t.localPosition : t.position);
		SetPlayerData(guid + "_euler_angles", local ? t.localEulerAngles : t.eulerAngles);
	}

	public virtual bool HasPosition(string guid)
	{
		return HasPlayerDataValue(guid + "_position");
	}

	public virtual Vector3 GetPositionByGUID(string guid)
	{
		return GetPlayerData(guid + "_position", Vector3.zero);
	}

	public virtual Vector3 GetEulerAnglesByGUID(string guid)
	{
		return GetPlayerData(guid + "_euler_angles", Vector3.zero);
	}

	/// <summary>
	/// The saved position, or where the object is now when none was saved.
	/// </summary>
	public virtual Vector3 GetPosition(Transform t)
	{
		return GetPlayerData(GetGUID(t.gameObject) + "_position", t.position);
	}

	public virtual Vector3 GetEulerAngles(Transform t)
	{
		return GetPlayerData(GetGUID(t.gameObject) + "_euler_angles", t.eulerAngles);
	}

	public virtual void SetDead(GameObject go) { SetPlayerData(GetGUID(go) + "_dead", true); }
	public virtual bool IsDead(GameObject go) { return GetPlayerData(GetGUID(go) + "_dead", false); }
	public virtual void SetBroken(GameObject go) { SetPlayerData(GetGUID(go) + "_broken", true); }
	public virtual bool IsBroken(GameObject go) { return GetPlayerData(GetGUID(go) + "_broken", false); }
	public virtual void SetActivated(GameObject go, bool activated) { SetPlayerData(GetGUID(go) + "_activated", activated); }
	public virtual bool GetActivated(GameObject go, bool defaultValue) { return GetPlayerData(GetGUID(go) + "_activated", defaultValue); }

	/// <summary>
	/// Marks the object removed for good (it is destroyed again whenever its scene loads) and destroys it.
	/// </summary>
	public virtual void RemoveFromGame(GameObject go)
	{
		string guid = GetGUID(go);
		SetPlayerData(guid + "_removed", true);
		RemoveSpawnItem(go);
		monitored.Remove(go.transform);
		serializables.Remove(guid);
		Destroy(go);
	}

	public virtual Transform GetTransform()
	{
		return _transform;
	}

	/// <summary>
	/// Instantiates Resources/RuntimeSpawn/NAME with a new GUID and tracks it as a spawn item.
	/// </summary>
	public virtual GameObject CreateObjectFromResources(string prefabName)
	{
		GameObject go = Spawn(prefabName, Guid.NewGuid().ToString());
		string guid = GetGUID(go);
		spawnItems[guid] = new SpawnItem(guid, SceneManager.GetActiveScene().name, go);
		return go;
	}

	private GameObject Spawn(string prefabName, string guid)
	{
		GameObject prefab = (GameObject)Resources.Load("RuntimeSpawn/" + prefabName, typeof(GameObject));
		if (prefab == null) throw new UnityException("GameDataManager: no prefab RuntimeSpawn/" + prefabName + " in Resources");
		GameObject go = (GameObject)Instantiate(prefab);
		if (go.GetComponent<GameDataSerializable>() == null) go.AddComponent<GameDataSerializable>();
		// The spawned thing is one saved object: its parts that keep data (a creature's body under its agent) take its GUID.
		foreach (GameDataSerializable gds in go.GetComponentsInChildren<GameDataSerializable>(true))
		{
			gds.GUID = guid;
			gds.LockGUID = true;
		}
		serializables[guid] = go;
		return go;
	}

	/// <summary>
	/// Respawns the saved spawn items that are in the player's inventory or in the active scene.
	/// </summary>
	public virtual void LoadSpawnItems()
	{
		string scene = SceneManager.GetActiveScene().name;
		foreach (SpawnItem si in new List<SpawnItem>(spawnItems.Values))
		{
			if (si.GetGameObject() != null) continue;
			if (!si.IsInPlayerInventory() && si.GetCurrentLevelName() != scene) continue;
			GameObject go = Spawn(si.GetPrefabName(), si.GetGUID());
			si.UpdateGameObject(go);
			if (HasPosition(si.GetGUID()))
			{
				go.transform.position = GetPositionByGUID(si.GetGUID());
				go.transform.eulerAngles = GetEulerAnglesByGUID(si.GetGUID());
			}
		}
	}

	public virtual void RemoveSpawnItem(GameObject go)
	{
		string guid = go != null ? GetGUID(go) : null;
		foreach (SpawnItem si in new List<SpawnItem>(spawnItems.Values))
		{
			if (ReferenceEquals(si.GetGameObject(), go) || si.GetGUID() == guid) spawnItems.Remove(si.GetGUID());
		}
	}

	public virtual SpawnItem[] GetPlayerInventorySpawnItems()
	{
		List<SpawnItem> items = new List<SpawnItem>();
		foreach (SpawnItem si in spawnItems.Values)
		{
			if (si.IsInPlayerInventory() && si.GetGameObject() != null) items.Add(si);
		}
		return items.ToArray();
	}

	// SAVES

	public virtual void SetFilenameIndex(int index)
	{
		filenameIndex = index;
	}

	public virtual List<int> GetSaveIndexes()
	{
		DataPath();
		return serializer.GetSaveIndexes();
	}

	public virtual bool HasPreviousSave(int index)
	{
		return serializer.FileExists(FilePath("previous_", index));
	}

	public virtual string GetSessionId()
	{
		if (!HasPlayerDataValue("session_id")) SetPlayerData("session_id", Guid.NewGuid().ToString("N").Substring(0, 12));
		return GetPlayerData("session_id", string.Empty);
	}

	/// <summary>
	/// Writes save_N.hvn; the file it replaces becomes previous_N.hvn. The first save after a
	/// playable level was entered (SceneManagerHelper's) is also written as the checkpoint autosave_N.hvn.
	/// </summary>
	public virtual IEnumerator Save()
	{
		if (filenameIndex <= 0)
		{
			List<int> indexes = GetSaveIndexes();
			indexes.Sort();
			filenameIndex = indexes.Count > 0 ? indexes[indexes.Count - 1] + 1 : 1;
		}
		RecordState();
		string path = FilePath("save_", filenameIndex);
		if (serializer.FileExists(path))
		{
			Dictionary<string, GameDataValue> old = serializer.LoadGame(path);
			if (old != null) serializer.SaveGame(FilePath("previous_", filenameIndex), old);
		}
		serializer.SaveGame(path, playerValues);
		if (levelEntrySavePending)
		{
			serializer.SaveGame(FilePath("autosave_", filenameIndex), playerValues);
			levelEntrySavePending = false;
		}
		Debug.Log("GameDataManager: saved " + path);
		yield break;
	}

	// What the save holds beside the data the scripts set.
	private void RecordState()
	{
		SetPlayerData("saved_scene_name", SceneManager.GetActiveScene().name);
		GameObject player = GameObject.FindWithTag("Player");
		if (player != null)
		{
			SetPlayerData("saved_position", player.transform.position);
			SetPlayerData("saved_rotation", player.transform.eulerAngles);
			SetPlayerData("saved_helmet_state", player.GetComponent<PlayerManager>().GetPlayerHelmet().GetHelmetState());
		}
		SetPlayerData("total_play_time", GetPlayerData("total_play_time", 0f) + (Time.time - playTimeMark));
		playTimeMark = Time.time;
		GetSessionId();
		RecordPositions();
		RecordSpawnItems(player);
		playerValues[SpawnItemsKey] = new GameDataValue();
		playerValues[SpawnItemsKey].SetSpawnItems(spawnItems);
		playerValues[PrunedStorylineKeysKey] = new GameDataValue();
		playerValues[PrunedStorylineKeysKey].SetPrunedStorylineKeys(prunedStorylineKeys);
	}

	private void RecordPositions()
	{
		monitored.RemoveAll(t => t == null);
		foreach (Transform t in monitored) SetPositionAndEulerAngles(t, false);
		foreach (KeyValuePair<string, GameObject> kv in new List<KeyValuePair<string, GameObject>>(serializables))
		{
			if (kv.Value == null) serializables.Remove(kv.Key);
			else StorePosition(kv.Key, kv.Value.transform, false);
		}
	}

	// Items in the player's inventory become spawn items kept there; the others stay in their level.
	private void RecordSpawnItems(GameObject player)
	{
		string scene = SceneManager.GetActiveScene().name;
		HashSet<string> inInventory = new HashSet<string>();
		PlayerManager playerManager = player != null ? player.GetComponent<PlayerManager>() : null;
		if (playerManager != null && playerManager.GetPlayerInventory() != null)
		{
			foreach (InventoryItem ii in playerManager.GetPlayerInventory().GetInventoryItems())
			{
				if (ii == null) continue;
				string guid = ii.GetGUID();
				inInventory.Add(guid);
				SpawnItem si;
				if (!spawnItems.TryGetValue(guid, out si) || si.GetGameObject() == null)
				{
					si = new SpawnItem(guid, scene, ii.gameObject);
					spawnItems[guid] = si;
				}
				si.SetInPlayerInventory(true);
			}
		}
		foreach (SpawnItem si in new List<SpawnItem>(spawnItems.Values))
		{
			if (inInventory.Contains(si.GetGUID())) continue;
			GameObject go = si.GetGameObject();
			if (go != null)
			{
				si.SetInPlayerInventory(false);
				si.UpdateCurrentLevelName();
			}
			// Made or respawned in this run, then gone from the inventory or from this level: used up.
			else if (!ReferenceEquals(go, null) && (si.IsInPlayerInventory() || si.GetCurrentLevelName() == scene)) spawnItems.Remove(si.GetGUID());
			// Never respawned in this run (still only in the file): left as saved.
		}
	}

	public virtual void Load()
	{
		LoadFile(FilePath("save_", filenameIndex));
	}

	public virtual void LoadPrevious()
	{
		LoadFile(FilePath("previous_", filenameIndex));
	}

	public virtual void LoadAutoSave()
	{
		string path = FilePath("autosave_", filenameIndex);
		// Without a checkpoint yet, the last save is the nearest one.
		LoadFile(serializer.FileExists(path) ? path : FilePath("save_", filenameIndex));
	}

	/// <summary>
	/// The saved values replace those of the same key; keys the file lacks keep their value.
	/// </summary>
	private void LoadFile(string path)
	{
		Dictionary<string, GameDataValue> loaded = serializer.FileExists(path) ? serializer.LoadGame(path) : null;
		if (loaded == null)
		{
			Debug.LogWarning("GameDataManager: no save to load at " + path);
			return;
		}
		foreach (KeyValuePair<string, GameDataValue> kv in loaded) playerValues[kv.Key] = kv.Value;
		GameDataValue gdv;
		spawnItems = playerValues.TryGetValue(SpawnItemsKey, out gdv) && gdv.GetSpawnItems() != null ? gdv.GetSpawnItems() : new Dictionary<string, SpawnItem>();
		prunedStorylineKeys = playerValues.TryGetValue(PrunedStorylineKeysKey, out gdv) && gdv.GetPrunedStorylineKeys() != null ? gdv.GetPrunedStorylineKeys() : new Dictionary<string, PrunedStorylineKey>();
		playTimeMark = Time.time;
		// Registered objects (e.g. the player, see LoadPlayerTest) take their saved place at once.
		foreach (KeyValuePair<string, GameObject> kv in serializables)
		{
			if (kv.Value == null || !HasPosition(kv.Key)) continue;
			kv.Value.transform.position = GetPositionByGUID(kv.Key);
			kv.Value.transform.eulerAngles = GetEulerAnglesByGUID(kv.Key);
		}
		Debug.Log("GameDataManager: loaded " + path);
	}

	/// <summary>
	/// Called before a level change: the places of the monitored objects are kept and the scene's
	/// objects are let go. Player data stays.
	/// </summary>
	public virtual void Reset()
	{
		RecordPositions();
		monitored.Clear();
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (instance != this) return;
		complexitySceneName = null;
		if (IsLevelPlayable()) levelEntrySavePending = true;
		foreach (GameDataSerializable gds in FindObjectsOfType(typeof(GameDataSerializable)))
		{
			if (!string.IsNullOrEmpty(gds.GUID) && GetPlayerData(gds.GUID + "_removed", false)) Destroy(gds.gameObject);
		}
	}

	private string DataPath()
	{
		string dir = Application.persistentDataPath;
		Directory.CreateDirectory(dir);
		return dir;
	}

	private string FilePath(string prefix, int index)
	{
		return Path.Combine(DataPath(), prefix + index + ".hvn");
	}

	private string SettingsPath()
	{
		return Path.Combine(DataPath(), "settings.hvn");
	}

	// SETTINGS (strings, kept in settings.hvn)

	public virtual void SetGameSettings(string key, string val)
	{
		gameSettings[key] = val;
		foreach (GameSettingsListener l in gameSettingsListeners.ToArray()) l.HandleGameSettingsChange(key, val);
	}

	/// <summary>
	/// logMissing writes a line when the key has no value and the default is given.
	/// </summary>
	public virtual string GetGameSettings(string key, string defaultValue, bool logMissing = false)
	{
		string val;
		if (key != null && gameSettings.TryGetValue(key, out val)) return val;
		if (logMissing) Debug.Log("GameDataManager: no game setting " + key + ", using " + defaultValue);
		return defaultValue;
	}

	// TextManager passes its strings typed as object.
	public virtual string GetGameSettings(object key, object defaultValue)
	{
		return GetGameSettings(key as string, defaultValue as string);
	}

	public virtual bool HasGameSettings(string key)
	{
		return key != null && gameSettings.ContainsKey(key);
	}

	public virtual void SaveGameSettings()
	{
		serializer.SaveSettings(SettingsPath(), gameSettings);
	}

	public virtual void AddGameSettingsListener(GameSettingsListener listener)
	{
		if (listener != null && !gameSettingsListeners.Contains(listener)) gameSettingsListeners.Add(listener);
	}

	/// <summary>
	/// One line per code KeyCodeManager keeps: its name and its value.
	/// </summary>
	public virtual List<string> GetKeyCodeManagerValues()
	{
		List<string> values = new List<string>();
		string prefix = KeyCodeManager.KeyCodeManagerIdentifier;
		foreach (KeyValuePair<string, GameDataValue> kv in playerValues)
		{
			if (!kv.Key.StartsWith(prefix)) continue;
			GameDataValue v = kv.Value;
			string val = v.GetString();
			if (v.GetDialCode() != null) val = v.GetDialCode().polarity + "/" + v.GetDialCode().strength + "/" + v.GetDialCode().position;
			else if (v.GetRebootDialCode() != null) val = v.GetRebootDialCode().position.ToString();
			values.Add(kv.Key.Substring(prefix.Length) + ": " + val);
		}
		return values;
	}
}
