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
