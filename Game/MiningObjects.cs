using System;
using TMPro;
using UnityEngine;

// What the start registers for mining and trade. In the main cave (CaveMain), the mine: the mining device on
// a stand half right of the spawn point, a rock face ahead with soviten rocks in it, the rock lift below the
// first rock (its control panel to the left) and the feeder below the second (half right); the ion drill half
// left. Watch lines in the output tell how they go.
public static class MiningObjects
{
	public const string Mine = "CaveMain";

	static PlayerPrefab.ItemPrefab miningDevice;

	public static void Register()
	{
		miningDevice = PlayerPrefab.Item("MiningDevice1", typeof(PowerConsumer), typeof(ItemShooter), typeof(MiningTool));
		miningDevice.Parts = MiningDeviceParts;
		Scenes.AddTo(Mine, BuildMine);
		foreach (string key in new[] { "RequisitionRobot_h1", "RequisitionRobot_g1", "RequisitionRobot_MoreQuestions", "InsufficientFunds",
			"UpgradeAlreadyEquipped", "buy_cargo_insurance", "buy_tru_token", "buy_confusion_grenade" })
			StoryObjects.Clip("Audio/Dialogue/RequisitionRobot/" + key, 2f);
		Scenes.AddTo(Quarters, BuildTrade);
	}

	// The trade is in the main quarters. At the far end, where the way up from the mine comes out (SpawnPointCaveMain,
	// looking along +z): the requisition robot half right, the cargo transport's call button straight ahead and its stop
	// on the transport's way there, half left.
	public const string Quarters = "Hibernation";

	static Vector3 FarEnd(float x, float z)
	{
		return LevelScenes.SpawnPosition(Quarters, "SpawnPoint" + Mine) + new Vector3(x, 0f, z);
	}

	static void BuildTrade()
	{
		BuildRequisitionRobot(FarEnd(2f, 2f));
		CargoTransport transport = WorldObjects.Find<CargoTransport>("CargoTransport");
		GameObject stop = WorldObjects.Make("CargoTransportStop", null, new Vector3(transport.transform.position.x, 2f, FarEnd(0f, -3f).z), typeof(CargoTransportTarget));
		WorldObjects.Box(stop, new Vector3(3f, 4f, 2f)).isTrigger = true;
		stop.layer = LayerMask.NameToLayer("Ignore Raycast");
		stop.GetComponent<CargoTransportTarget>().TransportVehicle = transport;
		Scenes.Wake(stop);
		GameObject button = WorldObjects.Make("CargoTransportCallButton", null, FarEnd(0f, 1.5f), typeof(Activatable), typeof(MeshRenderer), typeof(CargoTransportActivator));
		WorldObjects.Box(button, new Vector3(0.4f, 4f, 0.4f));
		CargoTransportActivator call = button.GetComponent<CargoTransportActivator>();
		call.TransportVehicle = transport;
		call.CargoTransportTarget = stop.GetComponent<CargoTransportTarget>();
		call.BeaconLight = WorldObjects.Make("BeaconLight", button.transform, button.transform.position + Vector3.up, typeof(Light)).GetComponent<Light>();
		Scenes.Wake(WorldObjects.Wire(button));
		Light beacon = call.BeaconLight;
		Transform vehicle = transport.transform;
		Watch.Add("Cargo transport call", () => string.Format("beacon {0}, the transport {1:0} units off", beacon.enabled ? "on" : "off",
			Vector3.Distance(vehicle.position, button.transform.position)));
		WatchCota();
		Watch.Add("Purchases", () =>
		{
			GameDataManager data = GameDataManager.GetInstance();
			return string.Format("cargo insurance {0}, TRU token {1}, confusion grenade {2}", data.GetPlayerData("purchased_cargo_insurance", false),
				data.GetPlayerData("purchased_tru_token", false), data.GetPlayerData("buy_confusion_grenade", false));
		});
	}

	// The requisition robot: an interactive robot (its talk menu offers what it sells, kept open while the player
	// buys) whose handler charges the player's Cota; its head with the speech light and lens.
	static void BuildRequisitionRobot(Vector3 at)
	{
		GameObject robot = WorldObjects.Make("RequisitionRobot1", null, at, typeof(InteractiveRobot), typeof(Activatable), typeof(RequisitionRobotHandler));
		WorldObjects.Box(robot, new Vector3(0.8f, 4f, 0.8f));
		robot.GetComponent<InteractiveRobot>().JSONKeyName = "RequisitionRobot";
		GameObject head = WorldObjects.Make("Head", robot.transform, at + Vector3.up, typeof(Light), typeof(RobotSpeechLight));
		WorldObjects.Make("Lens", head.transform, head.transform.position, typeof(InteractiveRobotAperture));
		Scenes.Wake(WorldObjects.Wire(robot));
	}

	// A point of the mine: X units to the right of the spawn point, Z ahead, Y above the ground's top.
	static Vector3 At(float x, float y, float z)
	{
		return LevelScenes.SpawnPosition(Mine, "SpawnPointIntroduction") + new Vector3(x, y - 1f, z);
	}

	static void BuildMine()
	{
		GameObject device = PlayerPrefab.MakeItem(miningDevice);
		device.transform.position = LevelScenes.NearSpawn(Mine, 90f, 1.5f);
		device.GetComponent<GameDataSerializable>().GUID = "cavemain-miningdevice1";
		device.SetActive(true);
		LevelScenes.Stand(device);

		GameObject face = WorldObjects.Make("RockFace", null, At(0f, 2f, 5f));
		WorldObjects.Box(face, new Vector3(10f, 4f, 1f));
		face.SetActive(true);
		MiningRock first = Rock("SovitenRock1", At(0f, 1f, 3.5f));
		MiningRock second = Rock("SovitenRock2", At(2.5f, 1f, 3.5f));
		MiningFeederLift lift = Lift(At(0f, 0f, 3.5f), At(-1.5f, 0f, 2f));
		MiningFeeder feeder = Feeder(At(2.5f, 0f, 3.5f));
		// The way up to the main quarters, 2 units right of the feeder's rock: activated, then activated again within 4 s.
		GameObject up = WorldObjects.Make("SceneHandlerHibernation", null, At(4.5f, 0f, 1f), typeof(Activatable), typeof(SceneHandler));
		WorldObjects.Box(up, new Vector3(0.8f, 4f, 0.8f));
		up.GetComponent<SceneHandler>().SceneName = Quarters;
		up.GetComponent<SceneHandler>().RequireAccess = false;
		Scenes.Wake(Scenes.Wire(up));

		WatchCota();
		Watch.Add("Player", PlayerPrefab.DescribePlayer);
		Watch.Add("DBG", () => { Transform c = WorldObjects.PlayerPart<PlayerManager>().GetCameraTransform(); RaycastHit h; return Physics.SphereCast(new Ray(c.position, c.forward), 0.1f, out h, 5.5f, LayerMask.GetMask("Default", "Concrete", "Clues", "TerrainLayer", "Water", "InteractIgnorePickUp")) ? h.transform.name + " " + c.position : "none"; });
		ItemShooter shooter = device.GetComponent<ItemShooter>();
		MiningTool tool = device.GetComponent<MiningTool>();
		Watch.Add("Mining device", () => (shooter.IsFiring() ? "firing" : "at rest") + (tool.IsMining() ? ", mining" : ""));
		WatchRock(first);
		WatchRock(second);
		Transform bed = lift.transform;
		DoorStatusLight light = lift.ControlPanel.StatusLight;
		Watch.Add("Mining lift", () => string.Format("{0} above the ground, status light {1}", Mathf.Round(bed.position.y - 1f), light.GetStatusLightState()));
		Watch.Add("Mining feeder", () => ((bool)CreatureObjects.Own(feeder, "isOpen") ? "open" : "closed") + ", rocks processed "
			+ GameDataManager.GetInstance().GetPlayerData("mining_rocks_processed", 0) + ", feeder runs " + GameDataManager.GetInstance().GetPlayerData("mined_rocks_count", 0));
	}

	// The player's money (Cota), as his Person keeps it.
	static void WatchCota()
	{
		Watch.Add("Cota", () => WorldObjects.PlayerPart<Person>().GetLocalCurrency().ToString("0"));
	}

	static void WatchRock(MiningRock rock)
	{
		Watch.Add(rock.name, () => !rock ? "gone" : rock.IsReleased() ? "released" : "fixed, " + Mathf.Clamp(100f - rock.GetHealthTotal(), 0f, 100f).ToString("0") + "% mined");
	}

	// The mining device: its bit (the spark collider at its tip, the collider it mines with), the exhaust and the
	// shooter's particles; its sight finds what the player's does.
	static void MiningDeviceParts(GameObject go)
	{
		GameObject bit = WorldObjects.Make("MiningToolBit", go.transform, Vector3.zero);
		bit.transform.localPosition = new Vector3(0f, 0f, 0.3f);
		WorldObjects.Box(WorldObjects.Make("Spark", bit.transform, bit.transform.position), new Vector3(0.05f, 0.05f, 0.05f)).isTrigger = true;
		WorldObjects.Box(WorldObjects.Make("Collider", bit.transform, bit.transform.position), new Vector3(0.05f, 0.05f, 0.05f)).isTrigger = true;
		WorldObjects.Make("Exhaust", go.transform, Vector3.zero, typeof(ParticleSystem));
		WorldObjects.Make("Particle System", go.transform, Vector3.zero, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
		GameObject dust = WorldObjects.Make("MiningDust", go.transform, Vector3.zero, typeof(ParticleSystem));
		GameObject sparks = WorldObjects.Make("Sparks", go.transform, Vector3.zero, typeof(ParticleSystem));
		go.GetComponent<MiningTool>().MiningParticles = new ParticleSystem[] { dust.GetComponent<ParticleSystem>(), sparks.GetComponent<ParticleSystem>() };
		go.GetComponent<ItemShooter>().ForceLayerMask = LayerMask.GetMask("Default", "Concrete", "Clues", "TerrainLayer");
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			t.gameObject.SetActive(true);
		go.SetActive(false);
	}

	// A soviten rock set in the rock face (kinematic until it is mined loose), on the layer the tools' sight finds.
	static MiningRock Rock(string name, Vector3 at)
	{
		GameObject go = WorldObjects.Make(name, null, at, typeof(Rigidbody), typeof(GameDataSerializable), typeof(MiningRock));
		WorldObjects.Box(go, new Vector3(0.6f, 0.6f, 0.6f));
		go.GetComponent<Rigidbody>().isKinematic = true;
		go.GetComponent<GameDataSerializable>().GUID = "cavemain-" + name.ToLowerInvariant();
		Scenes.Wake(WorldObjects.Wire(go));
		return go.GetComponent<MiningRock>();
	}

	// The rock lift: a bed on the ground (its area notes the rocks and the player on it) that rises 4 units to
	// processing and back, and its control panel.
	static MiningFeederLift Lift(Vector3 at, Vector3 panelAt)
	{
		GameObject top = WorldObjects.Make("MiningLiftTop", null, at + new Vector3(0f, 4f, 0f));
		top.SetActive(true);
		GameObject bed = WorldObjects.Make("MiningLift1", null, at + new Vector3(0f, 0.1f, 0f), typeof(Rigidbody), typeof(MiningFeederLift));
		WorldObjects.Box(bed, new Vector3(2f, 0.2f, 2f));
		bed.GetComponent<Rigidbody>().isKinematic = true;
		GameObject area = WorldObjects.Make("MiningLiftArea", bed.transform, at + new Vector3(0f, 0.4f, 0f), typeof(MiningFeederLiftArea));
		WorldObjects.Box(area, new Vector3(2f, 0.4f, 2f)).isTrigger = true;
		area.layer = LayerMask.NameToLayer("Ignore Raycast");
		GameObject panel = WorldObjects.Make("MiningLiftControlPanel", null, panelAt, typeof(Activatable), typeof(MiningFeederControlPanel));
		WorldObjects.Box(panel, new Vector3(0.4f, 4f, 0.4f));
		MiningFeederLift lift = bed.GetComponent<MiningFeederLift>();
		lift.MiningLiftArea = area.GetComponent<MiningFeederLiftArea>();
		lift.ControlPanel = panel.GetComponent<MiningFeederControlPanel>();
		lift.Top = top.transform;
		lift.TumblerDrum = null;
		MiningFeederControlPanel cp = panel.GetComponent<MiningFeederControlPanel>();
		cp.MiningLift = lift;
		cp.StatusLight = WorldObjects.Make("StatusLight", panel.transform, panelAt, typeof(DoorStatusLight), typeof(MeshRenderer)).GetComponent<DoorStatusLight>();
		CreatureObjects.Wire(bed);
		lift.RisingAudio.length = 4f;
		Scenes.Wake(bed);
		Scenes.Wake(CreatureObjects.Wire(panel));
		return lift;
	}

	// The feeder: its door and drum, and its bin (MiningFeederContainer), a trigger the rocks fall into.
	static MiningFeeder Feeder(Vector3 at)
	{
		GameObject go = WorldObjects.Make("MiningFeeder1", null, at, typeof(Activatable), typeof(PowerConsumer), typeof(GameDataSerializable), typeof(MiningFeeder));
		// Its front, low enough that the player's sight passes over it to the rock above the bin.
		WorldObjects.Box(go, new Vector3(1.6f, 0.8f, 0.2f)).center = new Vector3(0f, 0.4f, -0.8f);
		go.GetComponent<GameDataSerializable>().GUID = "cavemain-miningfeeder1";
		GameObject bin = WorldObjects.Make("MiningFeederContainer", go.transform, at + new Vector3(0f, 0.3f, 0f), typeof(MiningFeederContainer));
		WorldObjects.Box(bin, new Vector3(1.4f, 0.6f, 1.4f)).isTrigger = true;
		bin.layer = LayerMask.NameToLayer("Ignore Raycast");
		MiningFeeder feeder = go.GetComponent<MiningFeeder>();
		feeder.DoorDirection = Vector3.right;
		CreatureObjects.Wire(go);
		return Scenes.Wake(go).GetComponent<MiningFeeder>();
	}
}
