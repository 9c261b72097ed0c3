using UnityEngine;

// What the engine's two messages reach: in the storage, a fire extinguisher before the fire (its spray puts the
// fire out) and a status display on the player's left whose readout runs only while he looks at it; in the cave,
// a fire extinguisher on the player's left where he stops short of the critter, whose spray hurts it.
public static class EngineObjects
{
	public static void Register()
	{
		Scenes.AddTo("Storage1", () =>
		{
			Extinguisher("Storage1", LevelScenes.NearSpawn("Storage1", 45f, 3f));
			StatusDisplay("StatusDisplay1", LevelScenes.NearSpawn("Storage1", -90f, 4f));
		});
		Scenes.AddTo("CaveMain", () => Extinguisher("CaveMain", LevelScenes.SpawnPosition("CaveMain", "SpawnPointIntroduction") + new Vector3(-2f, 0f, 57.5f)));
	}

	// The extinguisher on a stand, and whether it sprays.
	static void Extinguisher(string level, Vector3 at)
	{
		ItemShooter shooter = PlayerPrefab.PlaceItem(level, "FireExtinguisher1", at).GetComponent<ItemShooter>();
		Watch.Add("FireExtinguisher1", () => shooter.IsFiring() ? "spraying" : "still");
	}

	// A display (its renderer the one seen) whose readout, a costly child, is off until seen.
	static void StatusDisplay(string name, Vector3 at)
	{
		GameObject go = WorldObjects.Make(name, null, at, typeof(MeshFilter), typeof(MeshRenderer), typeof(EnableDisableOnVisibility));
		GameObject readout = WorldObjects.Make("Readout", go.transform, at, typeof(MeshRenderer));
		go.GetComponent<EnableDisableOnVisibility>().Targets = new[] { readout };
		go.SetActive(true);
		Watch.Add(name, () => "readout " + (readout.activeSelf ? "on" : "off"));
	}
}
