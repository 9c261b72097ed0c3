using System;
using UnityEngine;
using UnityEngine.AI;

// What the start registers for the developer's tools. The test level EmptyTest, which the scripts name but no menu
// lists (run it by name): its script cuts the power and lets radiation and bad air at the player west of x 115, so
// it stands him 5 units short of that line; there also the trailer camera (Shift+0), the debug settings, the culling
// overlay and the prototype critter cube. The screenshot key of the main menu (F10). The test items that the debug key
// of test mode (Shift+7) spawns by name.
public static class DeveloperObjects
{
	public const string TestLevel = "EmptyTest";

	public static readonly Vector3 TestSpawn = new Vector3(110f, 2f, 0f);

	// The items SpawnTestObjects asks for that no other part registers: blank items, suits and shoes of their kinds.
	static readonly string[] TestItems = { "OldLabSuit2", "FoldedSuit1", "Shoe1Left", "Shoe1Right", "HackingDevice", "SebastianBionicArmKey1",
		"IonEmulsifier4", "IonEmulsifier5", "InteractiveRobotMainQuartersHead", "PowerSledge3", "Defibrillator", "FireExtinguisher",
		"NXT3ExplosiveStick", "EMPDevice", "PlayerOxygenTank", "StickyBombExplosive", "ScrapShield" };

	public static void Register()
	{
		Scenes.Register(TestLevel, BuildEmptyTest);
		// The trailer camera that TrailerCameraUtility loads: a free camera whose own Shift+0 (its Enabled box) is left
		// off, so that the utility alone switches it.
		Resources.RegisterPrefab("PlayerCameraTrailer", () => new GameObject("PlayerCameraTrailer", typeof(FreeCamera), typeof(TrailerCameraHandler)));
		Scenes.AddTo("Introduction", () => Scenes.Make("CaptureScreenshot", null, typeof(CaptureScreenshot)).SetActive(true));
		// What the debug key gives in the first level of test mode's list: the items, and 300000 credits.
		Scenes.AddTo(MenuScenes.LevelNames[0], () =>
		{
			Watch.Add("Inventory", PlayerPrefab.DescribeInventory);
			Watch.Add("Credits", () => WorldObjects.PlayerPart<Person>().GetLocalCurrency().ToString("0"));
		});
	}

	// Called first of all parts, so that a part registering one of these items itself replaces the blank.
	public static void RegisterTestItems()
	{
		foreach (string name in TestItems)
			PlayerPrefab.TestItem(name, name == "OldLabSuit2" ? ItemType.Helmet : name == "FoldedSuit1" ? ItemType.Suit
				: name == "Shoe1Left" ? ItemType.LeftShoe : name == "Shoe1Right" ? ItemType.RightShoe
				: name == "SebastianBionicArmKey1" ? ItemType.BionicArm : ItemType.Item);
	}

	static void BuildEmptyTest()
	{
		LevelScenes.Loader(TestLevel);
		Bounds ground = new Bounds(new Vector3(TestSpawn.x, 0.5f, 0f), new Vector3(200f, 1f, 200f));
		LevelScenes.Ground("Ground", ground);
		NavMesh.AddWalkableArea(ground);
		Scenes.SpawnPoint("SpawnPointIntroduction", TestSpawn);
		GameObject culling = Scenes.Wake(Scenes.Wire(Scenes.Make("CullingManager", null, typeof(CullingManager), typeof(ShadowRenderManager))));
		LevelScenes.BuildResources(TestSpawn);
		MenuScenes.MainQuartersRemote(TestSpawn + new Vector3(-3f, 0f, -3f));
		Scenes.Wake(WorldObjects.Make("TimeUtility", null, Vector3.zero, typeof(TimeUtility)));
		WorldObjects.WatchHud("HUD");
		AmbienceObjects.BuildFacilityPowerAudio();

		// The developer's tools: the debug settings as the script has them, the culling overlay, the trailer camera.
		GameObject tools = Scenes.Make("DeveloperTools", null, typeof(DebugUtility), typeof(CullingInfoGUI), typeof(TrailerCameraUtility));
		tools.GetComponent<CullingInfoGUI>().CurrentCullingManager = culling.GetComponent<CullingManager>();
		tools.SetActive(true);
		Watch.Add("Debug logging", () => (DebugLogging.EnableLogging ? "on" : "off") + ", level " + DebugLogging.DebuggingLevel);
		Watch.Add("Culling overlay", () => "over " + ((Camera)CreatureObjects.Own(tools.GetComponent<CullingInfoGUI>(), "playerCamera"))?.name);
		BuildEnempCube(TestSpawn + new Vector3(-45f, -0.5f, 0f));

		GameObject level = Scenes.Make(TestLevel, null, typeof(EmptyTest));
		Scenes.Wire(level.GetComponent<EmptyTest>());
		level.SetActive(true);
		Watch.Add("Player", PlayerPrefab.DescribePlayer);
		Watch.Add("Body", PlayerPrefab.DescribeBody);
		Watch.Add("Conditions", () =>
		{
			string text = WorldObjects.PlayerPart<PlayerAttributesFeedback>().GetEnvironmentalConditionDescription();
			return WorldObjects.Plain(text.Substring(text.IndexOf("Oxygen")));
		});
		Watch.Add("Trailer camera", () =>
		{
			PlayerManager pm = WorldObjects.PlayerPart<PlayerManager>();
			FreeCamera free = UnityEngine.Object.FindObjectOfType<FreeCamera>();
			if (free == null)
				return "none";
			return string.Format("{0}, camera depth {1:0}, player {2}, status bar {3}", (bool)CreatureObjects.Own(free, "isEnabled") ? "on" : "off",
				pm.GetPlayerGameCamera().depth, pm.GetComponent<Rigidbody>().isKinematic ? "held still" : "free",
				pm.GetPlayerAttributes().GetHealthBarPanel().gameObject.activeSelf ? "shown" : "hidden");
		});
	}

	// The prototype critter: a cube on the navigation mesh whose colour tells how it means to hunt the player (wary,
	// stalking, coming to attack ...), the four points its casts down to the ground start from at its corners.
	static void BuildEnempCube(Vector3 at)
	{
		GameObject go = WorldObjects.Make("EnempCube", null, at, typeof(NavMeshAgent), typeof(Rigidbody), typeof(BoxCollider), typeof(Animator),
			typeof(Health), typeof(MeshRenderer), typeof(GameDataSerializable), typeof(EnempCube));
		go.GetComponent<GameDataSerializable>().GUID = "emptytest-enempcube";
		new GameObject("Armature").transform.SetParent(go.transform, false);
		foreach (string corner in new[] { "LF", "RF", "RB", "LB" })
		{
			Transform t = new GameObject("TerrainRaycaster" + corner).transform;
			t.SetParent(go.transform, false);
			t.localPosition = new Vector3(corner[0] == 'L' ? -0.5f : 0.5f, -0.5f, corner[1] == 'F' ? 0.5f : -0.5f);
		}
		EnempCube cube = go.GetComponent<EnempCube>();
		cube.navAgent = go.GetComponent<NavMeshAgent>();
		cube.Materials = new Material[6];
		string[] looks = { "Idle", "Stalk", "MoveToAttack", "Attack", "TurningRight", "TurningLeft" };
		for (int i = 0; i < looks.Length; i++)
			cube.Materials[i] = new Material { name = looks[i] };
		// The asset-store AI's water collider that goes with it (ColliderHandler), so that it would not sink into water:
		// the handler copies it from a template kept asleep (under an inactive object), as a prefab is kept out of the scene.
		GameObject prefabs = new GameObject("EnempCubePrefabs");
		prefabs.SetActive(false);
		GameObject water = WorldObjects.Make("WaterColliderAI", prefabs.transform, at, typeof(WaterCollider));
		water.layer = LayerMask.NameToLayer("Water");
		WorldObjects.Box(water, Vector3.one).isTrigger = true;
		water.GetComponent<WaterCollider>().WaterSplashParticleSystemPrefab = Scenes.Make("WaterSplash", water.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		CreatureObjects.Wire(water).SetActive(true);
		ColliderHandler handler = go.AddComponent<ColliderHandler>();
		handler.WaterColliderPrefab = water.transform;
		CreatureObjects.Wire(go);
		go.SetActive(true);
		Renderer body = go.GetComponent<Renderer>();
		Watch.Add("EnempCube", () => body.sharedMaterial == null ? "" : string.Format("{0}, {1} units from the player", body.sharedMaterial.name,
			Mathf.RoundToInt((float)CreatureObjects.Own(cube, "playerDistance") / 5f) * 5));
		Watch.Add("EnempCube water collider", () =>
		{
			Transform follower = (Transform)CreatureObjects.Own(handler, "waterColliderTransform");
			return string.Format("at ({0}, {1})", Mathf.RoundToInt(follower.position.x / 5f) * 5, Mathf.RoundToInt(follower.position.z / 5f) * 5);
		});
	}
}
