using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class SpawnItem {
	//An spawn item is a runtime GameObject that has been created/removed/picked up/dropped
	//In my case for tracking gameplay the Synth Examine GameObject we spawned, as well as
	//the crossbow and crowbar the player picked up.
	[System.NonSerialized]
	private GameObject obj;
	//The key we'll save in playerprefs
	private string guid;
	//The name of the prefab (under Resources/RuntimeSpawn) we'll use to respawn this object.
	private string prefabName;
	//The level the object was originally spawned in.
	private string originalLevelName;
	//If we spawned the object once, go to a new level, then revisit the first one, if we're careful
	//we don't want to spawn the object again, so we'll need to track the current level the object is in.
	private string currentLevelName;
	//This is used to detect if the spawnItem was in the player's inventory and thus should be respawned there
	//if we went back to the level that originally spawned it.
	private bool isInPlayerInventory;
	//The instance ID of the gameObject.  Arbitrary but static.
	private int instanceID;

	public SpawnItem(string gid, string origLevelName, GameObject go)
	{
		// A Unity-destroyed object also fails this check because of Unity's overloaded bool
		// conversion.
		if (!go)
			throw new UnityException("Unable to create SpawnItem for GUID " + gid + " with NULL GameObject");

		guid = gid;
		originalLevelName = origLevelName;
		// The current level starts as the active scene, which may differ from origLevelName.
		currentLevelName = SceneManager.GetActiveScene().name;
		obj = go;
		instanceID = obj.GetInstanceID();
		// The prefab name is taken from the object name so the object can be found again under its
		// base prefab name.
		prefabName = TransformUtil.GetBaseName(obj.name);
	}

	public virtual string GetCurrentLevelName()
	{
		return currentLevelName;
	}

	public virtual string GetGUID()
	{
		return guid;
	}

	// Used in saving/loading serialized objects
	public override string ToString()
	{
		// Example: "Crate/abc/1234 from A at B - in player_inventory? False".
		string str1 = prefabName + "/" + guid + "/" + instanceID;
		string str2 = " from " + originalLevelName + " at " + GetCurrentLevelName();
		return str1 + str2 + " - in player_inventory? " + isInPlayerInventory;
	}

	public virtual void UpdateGameObject(GameObject o)
	{
		if (!o)
			throw new UnityException("Unable to update GameObject for SpawnItem " + guid + " with NULL GameObject");
		obj = o;
		// Instance IDs change when an object is respawned, so the ID is refreshed along with the
		// reference.
		instanceID = obj.GetInstanceID();
	}

	public virtual GameObject GetGameObject()
	{
		return obj;
	}

	public virtual string GetPrefabName()
	{
		return prefabName;
	}

	public virtual string GetOriginalLevelName()
	{
		return originalLevelName;
	}

	public virtual void SetInPlayerInventory(bool i)
	{
		isInPlayerInventory = i;
	}

	public virtual bool IsInPlayerInventory()
	{
		return isInPlayerInventory;
	}

	public virtual void UpdateCurrentLevelName()
	{
		// Call after moving the item to another scene so it is not spawned again in its old level.
		currentLevelName = SceneManager.GetActiveScene().name;
	}
}
