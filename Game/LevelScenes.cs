using System;
using TMPro;
using UnityEngine;

// What the start registers for the levels the main menu lists: each level holds its own script,
// the CullingManager that puts the player at a spawn point (objects tagged "SpawnPoint": one named
// SpawnPointIntroduction for a new game and one named SpawnPoint<Level> for each level the player
// may come from), a LoadPlayerTest that makes the managers and the player when the level is
// started on its own, a save console (SaveGameConsole) and a way out to the next level of the menu's
// list (SceneHandler), both near SpawnPointIntroduction (looking along +z: the console half right
// behind, the way out half left behind).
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
		Loader(level);
		Ground("Ground", GroundBounds(level));

		SpawnPoint(level, "SpawnPointIntroduction");
		foreach (string other in MenuScenes.LevelNames)
			if (other != level)
				SpawnPoint(level, "SpawnPoint" + other);
		if (level == "Hibernation")
			SpawnPoint(level, "SpawnPointTerminalRecoveryUnit");

		GameObject culling = Scenes.Make("CullingManager", null, typeof(CullingManager), typeof(ShadowRenderManager));
		Scenes.Wake(Scenes.Wire(culling));
		Watch.Add("Lights", () => culling.GetComponent<ShadowRenderManager>().GetLightState().ToString());

		BuildResources(SpawnPosition(level, "SpawnPointIntroduction"));
		BuildSaveConsole(level);
		BuildWayOut(level, MenuScenes.LevelNames[(index + 1) % MenuScenes.LevelNames.Length]);

		GameObject levelGo = Scenes.Make(level, null, script);
		Component levelScript = levelGo.GetComponent(script);
		if (script == typeof(LandingSite) || script == typeof(Canyon))
		{
			GameObject storm = Scenes.Make("TimeOfDay", null, typeof(TimeOfDay));
			Scenes.Wire(storm.GetComponent<TimeOfDay>());
			storm.SetActive(true);
			if (script == typeof(LandingSite))
				((LandingSite)levelScript).StormTimeOfDay = storm.GetComponent<TimeOfDay>();
			else
				((Canyon)levelScript).StormTimeOfDay = storm.GetComponent<TimeOfDay>();
		}
		if (script == typeof(Lab1))
			BuildEdnaDialogue(level, (Lab1)levelScript);
		Scenes.Wire(levelScript);
		levelGo.SetActive(true);
	}

	// Edna's dialogue zone half right ahead of the spawn point, whose answers the level fills with the data packets'
	// keys: Interact brings the player's view to it as to a terminal and opens it; Move steps through the letters
	// of the data packets' codes, Interact chooses one (the last, Exit, closes it).
	static void BuildEdnaDialogue(string level, Lab1 lab)
	{
		GameObject edna = Usable("EdnaPlayerDialogueZone", NearSpawn(level, 60f, 2.5f), typeof(PlayerDialogueZone));
		edna.transform.rotation = Quaternion.Euler(0f, 60f, 0f);
		PlayerDialogueZone zone = edna.GetComponent<PlayerDialogueZone>();
		zone.Answer = new string[8];
		zone.AnswerOptions = new string[] { "O", "A", "I", "U", "K", "M", "T", "G", "Exit" };
		zone.Question = "[<color=orange>Edna</color>] Sebastian, what is the code of the data packets?";
		zone.AnswerTextOptions = new TextMeshProUGUI[zone.AnswerOptions.Length];
		zone.AnswerOptionVocals = new AudioClip[zone.AnswerOptions.Length];
		for (int i = 0; i < zone.AnswerOptions.Length; i++)
		{
			zone.AnswerTextOptions[i] = Scenes.Make("Option" + i, edna.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			zone.AnswerOptionVocals[i] = SequenceScenes.Clip("Letter_" + zone.AnswerOptions[i], 0.5f);
		}
		GameObject fov = Scenes.Make("FOVCameraPositions", edna.transform);
		foreach (string f in new[] { "75", "85", "95", "105" })
			Scenes.Make(f + "FOV", fov.transform).transform.localPosition = new Vector3(0f, 0f, -0.8f);
		lab.PlayerEdnaDialogue = zone;
		Scenes.Wake(Scenes.Wire(edna));
		Watch.Add("Edna", () =>
		{
			if (!zone.Background.enabled)
				return "";
			string options = "";
			foreach (TextMeshProUGUI o in zone.AnswerTextOptions)
				options += o.text.StartsWith("<u>") ? " [" + WorldObjects.Plain(o.text) + "]" : " " + o.text;
			return WorldObjects.Plain(zone.QuestionText.text) + " |" + options + " | " + zone.SelectAnswersText.text;
		});
	}

	// The level's ground (its terrain or floor): under every spawn point and what stands around them; its top at y 1,
	// where the player (standing at y 2) has his feet.
	public static Bounds GroundBounds(string level)
	{
		Vector3 spawn = SpawnPosition(level, "SpawnPointIntroduction");
		return new Bounds(new Vector3(spawn.x, 0.5f, 45f), new Vector3(300f, 1f, 400f));
	}

	// A floor (a terrain, on the layer the player's feet and the tools' rays take for the ground) filling AREA.
	public static GameObject Ground(string name, Bounds area)
	{
		GameObject ground = new GameObject(name);
		ground.layer = LayerMask.NameToLayer("TerrainLayer");
		ground.transform.position = area.center;
		ground.AddComponent<BoxCollider>().size = area.size;
		return ground;
	}

	// A stand under ITEM, from the floor below it up to the item's box, as a shelf would hold it; on Ignore
	// Raycast, so that the player's sight and feet pass it by.
	public static void Stand(GameObject item)
	{
		Bounds b = item.GetComponent<Collider>().bounds;
		RaycastHit floor;
		Physics.Raycast(b.center, Vector3.down, out floor);
		GameObject stand = new GameObject(item.name + "Stand");
		stand.layer = LayerMask.NameToLayer("Ignore Raycast");
		stand.transform.position = new Vector3(b.center.x, (floor.point.y + b.min.y) / 2f, b.center.z);
		stand.AddComponent<BoxCollider>().size = new Vector3(b.size.x, b.min.y - floor.point.y, b.size.z);
	}

	// Where an object stands: DISTANCE away from SpawnPointIntroduction, DEGREES clockwise from +z.
	public static Vector3 NearSpawn(string level, float degrees, float distance)
	{
		return Around(SpawnPosition(level, "SpawnPointIntroduction"), degrees, distance);
	}

	// DISTANCE from CENTRE, DEGREES clockwise from +z.
	public static Vector3 Around(Vector3 centre, float degrees, float distance)
	{
		float r = degrees * Mathf.Deg2Rad;
		return centre + new Vector3(Mathf.Sin(r), 0f, Mathf.Cos(r)) * distance;
	}

	static GameObject Usable(string name, Vector3 at, params Type[] components)
	{
		GameObject go = Scenes.Make(name, null, components);
		go.transform.position = at;
		go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 4f, 0.8f);
		go.AddComponent<Activatable>();
		return go;
	}

	// The level's resources, which ResourceManager finds by name: its water tower and battery pack, and
	// the handles (with their dials) that move water and energy between levels; away behind the spawn point.
	// What every playable scene holds: its water and energy, which ResourceManager finds by name, in a row
	// behind the spawn point.
	public static void BuildResources(Vector3 spawn)
	{
		GameObject water = Scenes.Make("WaterTower1", null, typeof(WaterResource));
		water.transform.position = spawn + new Vector3(0f, 0f, -20f);
		Scenes.Wake(Scenes.Wire(water));
		GameObject battery = Scenes.Make("BatteryPack1", null, typeof(BatteryCells));
		battery.transform.position = spawn + new Vector3(0f, 0f, -21f);
		Scenes.Wake(Scenes.Wire(battery));

		GameObject waterDial = Usable("WaterTransferDial", spawn + new Vector3(0f, 0f, -22f), typeof(WaterTransferDial));
		GameObject waterHandle = Usable("WaterTransferHandle", spawn + new Vector3(0f, 0f, -23f), typeof(WaterTransferHandle));
		waterHandle.GetComponent<WaterTransferHandle>().WaterDial = waterDial.GetComponent<WaterTransferDial>();
		Scenes.Wake(Scenes.Wire(waterDial));
		Scenes.Wake(Scenes.Wire(waterHandle));
		GameObject energyDial = Usable("EnergyTransferDial", spawn + new Vector3(0f, 0f, -24f), typeof(EnergyTransferDial));
		GameObject energyHandle = Usable("EnergyTransferHandle", spawn + new Vector3(0f, 0f, -25f), typeof(EnergyTransferHandle));
		energyHandle.GetComponent<EnergyTransferHandle>().EnergyDial = energyDial.GetComponent<EnergyTransferDial>();
		Scenes.Wake(Scenes.Wire(energyDial));
		Scenes.Wake(Scenes.Wire(energyHandle));
	}

	// The managers and the player (when the scene is started on its own) that LoadPlayerTest makes;
	// LAST is the scene the player is taken to have come from.
	public static void Loader(string last)
	{
		GameObject loader = Scenes.Make("LoadPlayerTest", null, typeof(LoadPlayerTest));
		LoadPlayerTest lpt = loader.GetComponent<LoadPlayerTest>();
		lpt.GameDataMgr = MenuScenes.Prefab(MenuScenes.GameDataMgrPrefab);
		lpt.PlayerDataMgr = MenuScenes.Prefab(MenuScenes.PlayerDataMgrPrefab);
		lpt.RewiredInputMgr = MenuScenes.Prefab(MenuScenes.RewiredInputMgrPrefab);
		lpt.LastSceneNameSpawn = last;
		loader.SetActive(true);
	}

	// The save console: Save Game, Load Game, Exit on its screen.
	static void BuildSaveConsole(string level)
	{
		GameObject console = Usable("SaveGameConsole", NearSpawn(level, 135f, 2f), typeof(SaveGameConsole), typeof(GameDataSerializable));
		console.GetComponent<GameDataSerializable>().GUID = level + "-save-game-console";
		GameObject screen = Scenes.Make("Screen", console.transform, typeof(TextMeshProUGUI));
		screen.SetActive(true);
		// Its screen faces the spawn point.
		CameraPositions(console.transform, SpawnPosition(level, "SpawnPointIntroduction"));
		Scenes.Wake(Scenes.Wire(console));
		Watch.Shown(screen.GetComponent<TextMeshProUGUI>(), "SaveConsole");
	}

	// The way out: activated, then activated again within 4 s, it loads the next level.
	static void BuildWayOut(string level, string next)
	{
		GameObject exit = Usable("SceneHandler" + next, NearSpawn(level, -135f, 2f), typeof(SceneHandler));
		SceneHandler handler = exit.GetComponent<SceneHandler>();
		handler.SceneName = next;
		handler.RequireAccess = false;
		Scenes.Wake(Scenes.Wire(exit));
	}

	// Where the player's camera goes as he uses a screen on T, for each field of view setting: 0.8 before it, toward VIEWER.
	public static void CameraPositions(Transform t, Vector3 viewer)
	{
		Vector3 front = (viewer - t.position).normalized;
		Transform fov = new GameObject("FOVCameraPositions").transform;
		fov.SetParent(t, false);
		foreach (string f in new[] { "75", "85", "95", "105" })
		{
			Transform p = new GameObject(f + "FOV").transform;
			p.SetParent(fov, false);
			p.position = t.position + front * 0.8f;
			p.rotation = Quaternion.LookRotation(-front);
		}
	}

	static void SpawnPoint(string level, string name)
	{
		Scenes.SpawnPoint(name, SpawnPosition(level, name));
	}
}
