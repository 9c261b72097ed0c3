using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// What the start registers for mining and trade. In the main cave (CaveMain), the mine: the mining device on a stand
// behind the spawn point and the ion drill half right ahead; 14 units to the right, a rock face with soviten rocks in it,
// the rock lift below the first rock (its control panel half left) and the feeder below the second (half right), the
// requisition robot further right, where the miners spend their Cota, and the door up to the main quarters. Watch lines
// in the output tell how they go.
public static partial class MiningObjects
{
	public const string Mine = "CaveMain";

	public static void Register()
	{
		PlayerPrefab.Item("MiningDevice1", typeof(PowerConsumer), typeof(ItemShooter), typeof(MiningTool)).Parts = MiningDeviceParts;
		PlayerPrefab.Item("IonDrill", typeof(ItemTool), typeof(IonDrill)).Parts = IonDrillParts;
		Scenes.AddTo(Mine, BuildMine);
		RegisterDevices();
		RegisterShips();
		foreach (string key in new[] { "RequisitionRobot_h1", "RequisitionRobot_g1", "RequisitionRobot_MoreQuestions", "InsufficientFunds",
			"UpgradeAlreadyEquipped", "CollisionMessage1", "NoMoreQuestions", "requisition_welcome", "buy_cargo_insurance", "buy_tru_token",
			"buy_confusion_grenade" })
			StoryObjects.Clip("Audio/Dialogue/RequisitionRobot/" + key, 2f);
		Scenes.AddTo(Quarters, BuildTrade);
		Scenes.AddTo(Supplies, BuildSupplies);
		// What the dispensers hand out: a food pack and the two shots, loose items the culling manager keeps.
		PlayerPrefab.Item("Nuutrien1", typeof(FoodPack), typeof(Cullee));
		PlayerPrefab.Item("ShotNeedle1_Poxilin", typeof(Medicine), typeof(Cullee)).Type = ItemType.Medicine_Poxilin;
		PlayerPrefab.Item("ShotNeedle1_CZPentacid", typeof(Medicine), typeof(Cullee)).Type = ItemType.Medicine_CZPentacid;
	}

	// The main quarters: the cargo transport's call button ahead of the spawn point, left of the pin pad, and its stop
	// ahead of the transport.
	public const string Quarters = "Hibernation";

	static void BuildTrade()
	{
		CargoTransport transport = WorldObjects.Find<CargoTransport>("CargoTransport");
		GameObject stop = WorldObjects.Make("CargoTransportStop", null, transport.transform.position + new Vector3(0f, 0f, 4f), typeof(CargoTransportTarget));
		WorldObjects.Box(stop, new Vector3(3f, 40f, 2f)).isTrigger = true;
		stop.layer = LayerMask.NameToLayer("Ignore Raycast");
		stop.GetComponent<CargoTransportTarget>().TransportVehicle = transport;
		Scenes.Wake(stop);
		GameObject button = WorldObjects.Make("CargoTransportCallButton", null, LevelScenes.NearSpawn(Quarters, -22f, 5.3f), typeof(Activatable), typeof(MeshRenderer),
			typeof(CargoTransportActivator));
		WorldObjects.Box(button, new Vector3(0.4f, 4f, 0.4f));
		CargoTransportActivator call = button.GetComponent<CargoTransportActivator>();
		call.TransportVehicle = transport;
		call.CargoTransportTarget = stop.GetComponent<CargoTransportTarget>();
		call.BeaconLight = WorldObjects.Make("BeaconLight", button.transform, button.transform.position + Vector3.up, typeof(Light)).GetComponent<Light>();
		Scenes.Wake(WorldObjects.Wire(button));
		Light beacon = call.BeaconLight;
		beacon.enabled = false;
		Watch.Add("Player", PlayerPrefab.DescribePlayer);
		Watch.Add("Cargo transport call", () => "beacon " + (beacon.enabled ? "on" : "off"));
		// Whether the stop waits for the called transport, or has it halted there.
		CargoTransportTarget target = call.CargoTransportTarget;
		Collider zone = stop.GetComponent<Collider>(), body = transport.GetComponent<Collider>();
		Watch.Add("Cargo transport stop", () => target.NextStop ? "waiting for the transport" : zone.bounds.Intersects(body.bounds) ? "the transport halted at it" : "free");
		WatchCota();
		WatchPurchases();
	}

	// The storage annex's supplies (Storage2), behind the spawn point: the food dispenser, the vending machine and the
	// medicine dispenser, left to right as the player turns round.
	const string Supplies = "Storage2";

	static void BuildSupplies()
	{
		Dispenser("NutritionDispenser1", LevelScenes.NearSpawn(Supplies, 160f, 3f), typeof(NutritionDispenser));
		BuildVendingMachine(LevelScenes.NearSpawn(Supplies, 180f, 3f));
		Dispenser("MedicineDispenser1", LevelScenes.NearSpawn(Supplies, 200f, 3f), typeof(MedicineDispenser));
		WatchCota();
	}

	// A food or medicine dispenser: its LED screen tells what it sells, its stock and a purchase's state.
	static void Dispenser(string name, Vector3 at, Type script)
	{
		GameObject go = WorldObjects.Make(name, null, at, typeof(Activatable), typeof(GameDataSerializable), script);
		WorldObjects.Box(go, new Vector3(0.6f, 4f, 0.6f));
		go.GetComponent<GameDataSerializable>().GUID = "storage2-" + name.ToLowerInvariant();
		TextMeshPro led = WorldObjects.Make("LEDText", go.transform, at + Vector3.up, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
		script.GetField("LEDText").SetValue(go.GetComponent(script), led);
		Scenes.Wake(CreatureObjects.Wire(go));
		Watch.Shown(led, name);
	}

	// The vending machine: a slot (RequisitionItem) selling a first aid kit on its screen, the door the item comes out
	// behind and its status light.
	static void BuildVendingMachine(Vector3 at)
	{
		GameObject machine = WorldObjects.Make("RequisitionVendingMachine1", null, at, typeof(RequisitionVendingMachine));
		RequisitionVendingMachine vm = machine.GetComponent<RequisitionVendingMachine>();
		vm.SpawnPosition = WorldObjects.Make("SpawnPosition", machine.transform, at + new Vector3(0f, 0.5f, 0f)).transform;
		GameObject door = WorldObjects.Make("Door", machine.transform, at, typeof(Activatable), typeof(StandardDoor), typeof(Rigidbody), typeof(GameDataSerializable));
		door.GetComponent<Rigidbody>().isKinematic = true;
		door.GetComponent<GameDataSerializable>().GUID = "storage2-vending-door";
		vm.Door = door.GetComponent<StandardDoor>();
		vm.statusLight = WorldObjects.Make("StatusLight", machine.transform, at, typeof(DoorStatusLight), typeof(MeshRenderer)).GetComponent<DoorStatusLight>();
		GameObject screen = WorldObjects.Make("RequisitionItemImage", machine.transform, at + Vector3.up, typeof(RawImage));
		TextMeshProUGUI itemText = WorldObjects.Make("RequisitionItemText", screen.transform, at + Vector3.up, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		TextMeshProUGUI info = WorldObjects.Make("InstructionText", screen.transform, at + Vector3.up, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		GameObject slot = WorldObjects.Make("RequisitionItem1", screen.transform, at, typeof(Activatable), typeof(GameDataSerializable), typeof(RequisitionItem));
		WorldObjects.Box(slot, new Vector3(0.8f, 4f, 0.8f));
		slot.GetComponent<GameDataSerializable>().GUID = "storage2-requisition-item-1";
		RequisitionItem item = slot.GetComponent<RequisitionItem>();
		item.VendingMachine = vm;
		item.PrefabItem = (GameObject)Resources.Load("RuntimeSpawn/FirstAid1", typeof(GameObject));
		item.NumItems = 2;
		WorldObjects.Wire(machine);
		StandardDoor sd = door.GetComponent<StandardDoor>();
		sd.PrepareOpenPosition = null;
		sd.OpenSound.length = 1f;
		sd.CloseSound.length = 1f;
		Scenes.Wake(machine);
		Watch.Shown(itemText, "Vending machine");
		Watch.Shown(info, "Vending machine says");
	}

	static void WatchPurchases()
	{
		Watch.Add("Purchases", () =>
		{
			GameDataManager data = GameDataManager.GetInstance();
			return string.Format("cargo insurance {0}, TRU token {1}, confusion grenade {2}", data.GetPlayerData("purchased_cargo_insurance", false),
				data.GetPlayerData("purchased_tru_token", false), data.GetPlayerData("buy_confusion_grenade", false));
		});
	}

	// The requisition robot: an interactive robot whose handler charges the player's Cota; its head with the speech
	// light and lens. Walking into the zone round it opens its talk menu, kept open while the player buys: its first
	// question brings what it sells.
	static void BuildRequisitionRobot(Vector3 at)
	{
		LocalTriggerZone zone = StoryObjects.MQZone("LocalTriggerZoneRequisition", at, 3f, "requisition_welcome", "requisition_closed");
		zone.PlayerTalkMenuName = "Requisition Bot";
		GameObject robot = WorldObjects.Make("RequisitionRobot1", null, at, typeof(InteractiveRobot), typeof(Activatable), typeof(RequisitionRobotHandler));
		WorldObjects.Box(robot, new Vector3(0.8f, 4f, 0.8f));
		robot.GetComponent<InteractiveRobot>().JSONKeyName = "RequisitionRobot";
		GameObject head = WorldObjects.Make("Head", robot.transform, at + Vector3.up, typeof(Light), typeof(RobotSpeechLight));
		WorldObjects.Make("Lens", head.transform, head.transform.position, typeof(InteractiveRobotAperture));
		Scenes.Wake(WorldObjects.Wire(robot));
		zone.InteractiveBot = robot.GetComponent<InteractiveRobot>();
	}

	// A point of the mine: X units to the right of the mining spot (14 units right of the spawn point, out of the way
	// ahead, where the cave's creatures are), Z ahead, Y above the ground's top.
	public static Vector3 At(float x, float y, float z)
	{
		return LevelScenes.SpawnPosition(Mine, "SpawnPointIntroduction") + new Vector3(x + 14f, y - 1f, z);
	}

	static void BuildMine()
	{
		GameObject device = PlayerPrefab.PlaceItem(Mine, "MiningDevice1", LevelScenes.NearSpawn(Mine, 180f, 1.5f));

		GameObject face = WorldObjects.Make("RockFace", null, At(0f, 2f, 5f));
		WorldObjects.Box(face, new Vector3(10f, 4f, 1f));
		face.SetActive(true);
		MiningRock first = Rock("SovitenRock1", At(0f, 1f, 3.5f));
		MiningRock second = Rock("SovitenRock2", At(2.5f, 1f, 3.5f));
		MiningFeederLift lift = Lift(At(0f, 0f, 3.5f), At(-1.5f, 0f, 2f));
		MiningFeeder feeder = Feeder(At(2.5f, 0f, 3.5f));
		PlayerPrefab.PlaceItem(Mine, "IonDrill", LevelScenes.NearSpawn(Mine, 45f, 1.5f));
		// The door up to the main quarters, right of the requisition robot: opened, it takes the player to the main
		// quarters' spawn point.
		GameObject door = WorldObjects.Make("MineDoorUp", null, At(8f, 0f, 1f), typeof(Activatable), typeof(StandardDoor), typeof(Rigidbody), typeof(GameDataSerializable));
		WorldObjects.Box(door, new Vector3(0.2f, 4f, 1.2f));
		door.GetComponent<GameDataSerializable>().GUID = "cavemain-mine-door-up";
		door.GetComponent<Rigidbody>().isKinematic = true;
		StandardDoor sd = door.GetComponent<StandardDoor>();
		sd.LoadSceneOnOpen = Quarters;
		sd.CustomSceneSpawnPointName = "SpawnPointIntroduction";
		WorldObjects.Wire(door);
		sd.PrepareOpenPosition = null;
		sd.OpenSound.length = 1f;
		sd.CloseSound.length = 1f;
		Scenes.Wake(door);
		BuildRequisitionRobot(At(6f, 0f, 2f));
		WatchPurchases();
		WatchCota();
		Watch.Add("Player", PlayerPrefab.DescribePlayer);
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

	// The ion drill, a tool swung as the hammer is; its screen's camera and light, on while it is held.
	static void IonDrillParts(GameObject go)
	{
		WorldObjects.Make("ImpactDistortion", go.transform, Vector3.zero, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
		WorldObjects.Make("Camera", go.transform, Vector3.zero, typeof(Camera), typeof(AudioSource)).GetComponent<Camera>().enabled = false;
		WorldObjects.Make("CameraLight", go.transform, Vector3.zero, typeof(Light)).GetComponent<Light>().enabled = false;
		WorldObjects.Make("IonDrillScreen", go.transform, Vector3.zero);
		ItemTool tool = go.GetComponent<ItemTool>();
		tool.StartAnimationSpeed = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4f, 1f));
		tool.EndAnimationSpeed = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4f, 1f));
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
