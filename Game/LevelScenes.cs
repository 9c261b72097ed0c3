using System;
using TMPro;
using UnityEngine;

// What the start registers for the levels the main menu lists: each level holds its own script,
// the CullingManager that puts the player at a spawn point (objects tagged "SpawnPoint": one named
// SpawnPointIntroduction for a new game and one named SpawnPoint<Level> for each level the player
// may come from), and a LoadPlayerTest that makes the managers and the player when the level is
// started on its own.
public static class LevelScenes
{
	static readonly Type[] LevelScripts = { typeof(Hibernation), typeof(LandingSite), typeof(Bioreserve), typeof(Storage2),
		typeof(CaveSmall), typeof(Canyon), typeof(Storage1), typeof(CaveMain), typeof(Lab1), typeof(CyririxFacility) };

	public static void Register()
	{
		for (int i = 0; i < MenuScenes.LevelNames.Length; i++)
		{
			string level = MenuScenes.LevelNames[i];
			Type script = LevelScripts[i];
			int index = i;
			Scenes.Register(level, () => BuildLevel(level, index, script));
		}
	}

	// Where a level's spawn point named NAME stands: apart for each level and each spawn point.
	public static Vector3 SpawnPosition(string level, string spawnPointName)
	{
		int li = Array.IndexOf(MenuScenes.LevelNames, level);
		int si = spawnPointName == "SpawnPointIntroduction" ? 0
			: spawnPointName == "SpawnPointTerminalRecoveryUnit" ? MenuScenes.LevelNames.Length + 1
			: Array.IndexOf(MenuScenes.LevelNames, spawnPointName.Substring("SpawnPoint".Length)) + 1;
		return new Vector3(100f * (li + 1), 2f, 10f * si);
	}

	static void BuildLevel(string level, int index, Type script)
	{
		// The managers and the player come first: the level's scripts find them as they wake.
		GameObject loader = Scenes.Make("LoadPlayerTest", null, typeof(LoadPlayerTest));
		LoadPlayerTest lpt = loader.GetComponent<LoadPlayerTest>();
		lpt.GameDataMgr = MenuScenes.Prefab(MenuScenes.GameDataMgrPrefab);
		lpt.PlayerDataMgr = MenuScenes.Prefab(MenuScenes.PlayerDataMgrPrefab);
		lpt.RewiredInputMgr = MenuScenes.Prefab(MenuScenes.RewiredInputMgrPrefab);
		lpt.LastSceneNameSpawn = level;
		loader.SetActive(true);

		SpawnPoint(level, "SpawnPointIntroduction");
		foreach (string other in MenuScenes.LevelNames)
			if (other != level)
				SpawnPoint(level, "SpawnPoint" + other);
		if (level == "Hibernation")
			SpawnPoint(level, "SpawnPointTerminalRecoveryUnit");

		GameObject culling = Scenes.Make("CullingManager", null, typeof(CullingManager));
		culling.SetActive(true);

		GameObject levelGo = Scenes.Make(level, null, script);
		Component levelScript = levelGo.GetComponent(script);
		if (script == typeof(LandingSite) || script == typeof(Canyon))
		{
			GameObject storm = Scenes.Make("StormTimeOfDay", null, typeof(TimeOfDay));
			Scenes.Wire(storm.GetComponent<TimeOfDay>());
			storm.SetActive(true);
			if (script == typeof(LandingSite))
				((LandingSite)levelScript).StormTimeOfDay = storm.GetComponent<TimeOfDay>();
			else
				((Canyon)levelScript).StormTimeOfDay = storm.GetComponent<TimeOfDay>();
		}
		Scenes.Wire(levelScript);
		levelGo.SetActive(true);
	}

	static void SpawnPoint(string level, string name)
	{
		GameObject sp = new GameObject(name);
		sp.tag = "SpawnPoint";
		sp.transform.position = SpawnPosition(level, name);
	}
}
