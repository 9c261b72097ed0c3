using UnityEngine;

// Power and controls. In the main quarters (Hibernation): the emergency beacon behind the battery insert, which
// signals (and calls for the ship) while a battery powers the insert; a lever to the right that, powered by the
// same insert, switches the flow of the quarters' energy handle; the elevator's call station half left; and the
// backup area half right behind, whose light blinks while the portable backup drive lies in it.
public static partial class DoorObjects
{
	static void BuildQuartersPower()
	{
		BatteryInsert insert = WorldObjects.Find<BatteryInsert>("BatteryInsert1");
		GameObject beacon = WorldObjects.Make("EmergencyBeacon1", null, LevelScenes.NearSpawn(Quarters, -90f, 2.6f), typeof(EmergencyBeaconBatteryTrigger));
		WorldObjects.Box(beacon, new Vector3(0.4f, 4f, 0.4f)).isTrigger = true;
		EmergencyBeaconBatteryTrigger ebt = beacon.GetComponent<EmergencyBeaconBatteryTrigger>();
		ebt.BatterySlot = insert;
		ebt.StatusLight = Scenes.Make("StatusLight", beacon.transform, typeof(DoorStatusLight), typeof(MeshRenderer)).GetComponent<DoorStatusLight>();
		Scenes.Wake(Wire(beacon));
		Watch.Add("Emergency beacon", () => ebt.IsSignaling() ? "signalling" : "silent");

		// The lever slides between its off and on positions, a unit apart, on the wall beside its status light.
		Vector3 at = LevelScenes.NearSpawn(Quarters, 100f, 2.5f);
		GameObject wall = WorldObjects.Make("EnergyLever1", null, at);
		GameObject leverGo = Scenes.Make("Lever", wall.transform, typeof(Activatable), typeof(GameDataSerializable), typeof(LeverHandler));
		WorldObjects.Box(leverGo, new Vector3(0.2f, 4f, 0.2f));
		leverGo.GetComponent<GameDataSerializable>().GUID = "hibernation-energy-lever";
		Scenes.Make("StatusLight", wall.transform, typeof(DoorStatusLight), typeof(MeshRenderer));
		LeverHandler lever = leverGo.GetComponent<LeverHandler>();
		lever.StartOff = true;
		lever.BatteryInsertObj = insert;
		lever.EnergyHandle = WorldObjects.Find<EnergyTransferHandle>("EnergyTransferHandle");
		lever.PlayerDataKeyName = "hibernation_energy_lever_on";
		lever.OffPosition = Scenes.Make("OffPosition", wall.transform).transform;
		lever.OnPosition = Scenes.Make("OnPosition", wall.transform).transform;
		lever.OnPosition.localPosition = Vector3.up;
		Scenes.Wake(Wire(wall));
		Watch.Add("Energy lever", () => (lever.IsOn() ? "on" : "off") + ", energy handle " + lever.EnergyHandle.FlowState);

		// The elevator's call station at its foot: used while the elevator is up, it brings it down.
		GameObject station = WorldObjects.Make("ElevatorStation1", null, LevelScenes.NearSpawn(Quarters, -30f, 2.5f), typeof(Activatable), typeof(ElevatorStationControl));
		WorldObjects.Box(station, new Vector3(0.3f, 4f, 0.3f));
		station.GetComponent<ElevatorStationControl>().Elevator = GameObject.Find("Elevator1Elevator").transform.Find("Controls").GetComponent<ElevatorControl>();
		Scenes.Wake(Wire(station));

		// The backup area: its light blinks while the drive lies in it.
		GameObject area = WorldObjects.Make("DataBackupArea1", null, LevelScenes.NearSpawn(Quarters, 116f, 2.5f), typeof(DataBackupArea));
		WorldObjects.Box(area, new Vector3(0.6f, 1f, 0.6f)).isTrigger = true;
		area.layer = LayerMask.NameToLayer("Ignore Raycast");
		DataBackupArea dba = area.GetComponent<DataBackupArea>();
		dba.PortableBackupName = "PortableBackupDrive1";
		dba.StatusLight = Scenes.Make("StatusLight", area.transform, typeof(DoorStatusLight), typeof(MeshRenderer)).GetComponent<DoorStatusLight>();
		Board("PortableBackupDrive1", area.transform.position);
		Scenes.Wake(Wire(area));
		Watch.Add("Backup area light", () => dba.StatusLight.GetStatusLightState() == StatusLightState.Invalid ? "invalid" : "blinking");
	}
}

// In the storage (Storage1), Quadrant 8's flooded store: the broken pipe valve behind to the left (broken loose, so
// it turns), which stops its water and drains the flooded floor; the energy and water transfer panels behind,
// whose datagraph pages list every level's reserves; and, behind to the right, a battery cell in a wall socket high up and
// another on a charger mount, which the master battery cell totals.
public static partial class DoorObjects
{
	public const string Storage = "Storage1";

	static void BuildStoragePower()
	{
		GameObject valveGo = WorldObjects.Make("PipeValve1", null, LevelScenes.NearSpawn(Storage, -115f, 3f), typeof(Activatable), typeof(Health),
			typeof(GameDataSerializable), typeof(PipeValve));
		WorldObjects.Box(valveGo, new Vector3(0.4f, 4f, 0.4f));
		valveGo.GetComponent<GameDataSerializable>().GUID = "storage1-pipe-valve-1";
		valveGo.GetComponent<Health>().Amount = 0f;
		PipeValve valve = valveGo.GetComponent<PipeValve>();
		valve.PlayerDataKeyName = "turned_storage_pipe_valve";
		valve.WaterPlaneScenePDK = "drained_storage_water";
		valve.WaterPlane = WorldObjects.Make("WaterPlane", null, LevelScenes.NearSpawn(Storage, 0f, 0f) + new Vector3(0f, -0.5f, 0f)).transform;
		valve.WaterPlaneMurkyParticles = WorldObjects.Make("WaterPlaneMurkyParticles", valve.WaterPlane, valve.WaterPlane.position, typeof(ParticleSystem)).transform;
		GameObject meter = Scenes.Make("WaterPowerMeter", valveGo.transform, typeof(PowerMeter));
		new GameObject("Image", typeof(RectTransform), typeof(UnityEngine.UI.Image)).transform.SetParent(meter.transform, false);
		valve.WaterPowerMeter = meter.GetComponent<PowerMeter>();
		valve.WaterPlaneDrainSoundTransform = Scenes.Make("DrainSound", valve.WaterPlane, typeof(AudioSource)).transform;
		valve.AmbientWaterSoundTransform = Scenes.Make("AmbientWaterSound", valve.WaterPlane, typeof(AudioSource)).transform;
		Scenes.Wake(Scenes.Wire(valve.WaterPlane.gameObject));
		// The leak at the broken valve sprays while the valve is on.
		GameObject leak = Scenes.Make("WaterLeak", valveGo.transform, typeof(ParticleSystem), typeof(AudioSource), typeof(WaterLeak));
		leak.GetComponent<WaterLeak>().Valve = valve;
		Wire(valveGo);
		valve.ExternalWaterTransferHandle = null;
		Scenes.Wake(valveGo);
		Transform plane = valve.WaterPlane;
		Watch.Add("Pipe valve", () => valve.IsOn() ? "on" : "off");
		Watch.Add("Pipe leak", () => leak.GetComponent<ParticleSystem>().isPlaying ? "spraying" : "dry");
		Watch.Add("Flood water", () => "at " + plane.position.y.ToString("0.0"));

		foreach (string kind in new[] { "Energy", "Water" })
		{
			GameObject panelGo = WorldObjects.Make(kind + "TransferPanel1", null, LevelScenes.NearSpawn(Storage, kind == "Energy" ? -160f : -170f, 3f),
				kind == "Energy" ? typeof(EnergyTransferPanel) : typeof(WaterTransferPanel), typeof(DatagraphPage));
			WorldObjects.Box(panelGo, new Vector3(0.6f, 4f, 0.2f));
			Scenes.Wake(Wire(panelGo));
			DatagraphPage page = panelGo.GetComponent<DatagraphPage>();
			// Its page's line for this storage, to the whole unit.
			Watch.Add(kind + " transfer panel", () =>
			{
				string[] lines = page.GetDatagraphPageDescriptions();
				string mine = WorldObjects.Plain(System.Array.Find(lines, l => l.Contains("Quadrant 8 Storage")));
				return lines.Length - 1 + " levels listed; " + mine.Substring(0, mine.IndexOf('.'));
			});
		}

		Scenes.Wake(Wire(WorldObjects.Make("MasterBatteryCell", null, LevelScenes.NearSpawn(Storage, 135f, 6f), typeof(MasterBatteryCell))));
		Watch.Add("Battery power", () =>
		{
			GameDataManager data = GameDataManager.GetInstance();
			return data.GetData("battery_power_level", 0f).ToString("0.0") + ", " + data.GetData("battery_active_count", 0) + " of "
				+ data.GetData("battery_attachment_count", 0) + " mounts holding a cell";
		});
		BatteryMount("BatterySocket1", "BatteryCellA", LevelScenes.NearSpawn(Storage, 110f, 2f) + High, null);
		BatteryMount("BatteryCharger1", "BatteryCellB", LevelScenes.NearSpawn(Storage, 190f, 2f), "charging");
	}

	// A wall mount (tagged BatteryAttachment) holding a battery cell that shows its charge; a cell hung on a mount
	// whose message is "charging" charges, on any other it is in use and drains. The cell is a thing the player takes
	// up, as the other loose things; the mount is a box round the cell it holds, no more, so a cell taken down lies
	// on the floor in his sight.
	static void BatteryMount(string name, string cellName, Vector3 at, string message)
	{
		GameObject cell = CreatureObjects.Throwable(cellName, at, typeof(Activate_BatteryCell));
		cell.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.5f, 0.3f);
		cell.GetComponent<GameDataSerializable>().GUID = "storage1-" + cellName.ToLowerInvariant();
		Scenes.Make("BatteryText", cell.transform, typeof(TextMesh));
		GameObject mount = WorldObjects.Make(name, null, at, typeof(Activatable), typeof(GameDataSerializable), typeof(Activate_WallAttachment));
		mount.tag = "BatteryAttachment";
		WorldObjects.Box(mount, new Vector3(0.5f, 0.7f, 0.5f));
		mount.GetComponent<GameDataSerializable>().GUID = "storage1-" + name.ToLowerInvariant();
		Activate_WallAttachment wa = mount.GetComponent<Activate_WallAttachment>();
		wa.TransformName = "BatteryCell";
		wa.TransformNameStartsWith = true;
		wa.AttachmentTransform = cell.transform;
		wa.AttachedMessageValue = message;
		Scenes.Wake(Wire(cell));
		Wire(mount);
		wa.Clamp = null;
		Scenes.Wake(mount);
		TextMesh text = cell.GetComponentInChildren<TextMesh>();
		Watch.Add(cellName, () => WorldObjects.Plain(text.text));
	}
}
