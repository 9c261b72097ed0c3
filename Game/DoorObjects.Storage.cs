using UnityEngine;

// Quadrant 7's storage (Storage2): a sliding door ahead (Animate_door), a hatch behind to the right whose
// handle twists before it opens (DoorHandle on a StandardDoor's Handle), the decontamination chamber ahead to the left
// with its two swinging doors (RotateDoor), a damaged door beyond the bomb's panel rattling open and shut until the player
// steps towards it (DamagedDoor, DamageDoorTrigger), a crate behind to the left that a use puts on its shelf
// (PlaceObject), a cable sagging between two connectors behind (WireConnector), and a bridge far ahead that the
// button to the right swings (BridgeStationControl).
public static partial class DoorObjects
{
	public const string Store = "Storage2";

	static void BuildStoreDoors()
	{
		GameObject sliding = WorldObjects.Make("StorageSlidingDoor1", null, LevelScenes.NearSpawn(Store, 18f, 4.5f), typeof(Activatable), typeof(GameDataSerializable), typeof(Animate_door));
		WorldObjects.Box(sliding, new Vector3(1.2f, 4f, 0.2f));
		sliding.GetComponent<GameDataSerializable>().GUID = "storage2-sliding-door-1";
		Animate_door ad = sliding.GetComponent<Animate_door>();
		ad.Direction = new Vector3(0f, 3.5f, 0f);
		Scenes.Wake(Wire(sliding));
		Watch.Add("Sliding door", () => ad.IsBusy() ? "moving" : (ad.IsOpen() ? "open" : "shut") + ", at " + sliding.transform.position.y.ToString("0.0"));

		Transform handle = null;
		StandardDoor hatch = WorldObjects.Door("StorageHatch1", LevelScenes.NearSpawn(Store, 110f, 3f), "storage2-hatch-1", sd =>
		{
			handle = Scenes.Make("Handle", sd.transform, typeof(DoorHandle)).transform;
			handle.GetComponent<DoorHandle>().TwistSound = SequenceScenes.Clip("HandleTwist", 1f);
		});
		Watch.Add("Storage hatch", () => hatch.GetDoorState() + ", handle at " + Mathf.RoundToInt(handle.localEulerAngles.z / 5f) * 5);

		GameObject damagedGo = WorldObjects.Make("DamagedDoor1", null, LevelScenes.NearSpawn(Store, -15f, 5.5f), typeof(Health), typeof(GameDataSerializable), typeof(DamagedDoor));
		WorldObjects.Box(damagedGo, new Vector3(1.2f, 4f, 0.2f));
		damagedGo.GetComponent<GameDataSerializable>().GUID = "storage2-damaged-door-1";
		DamagedDoor damaged = damagedGo.GetComponent<DamagedDoor>();
		damaged.RandomOpenClose = true;
		damaged.PlayerDataKeyName = "noticed_storage2_damaged_door";
		damaged.DamagePositionTransform = WorldObjects.Make("DamagePosition", null, damagedGo.transform.position + new Vector3(0f, 1.5f, 0f)).transform;
		Scenes.Wake(Wire(damagedGo));
		GameObject stop = WorldObjects.Make("DamageDoorTrigger1", null, LevelScenes.NearSpawn(Store, -15f, 1.4f), typeof(DamageDoorTrigger));
		stop.transform.rotation = Quaternion.Euler(0f, -15f, 0f);
		WorldObjects.Box(stop, new Vector3(1.2f, 4f, 0.6f)).isTrigger = true;
		stop.GetComponent<DamageDoorTrigger>().DamagedDoors = new DamagedDoor[] { damaged };
		Scenes.Wake(Wire(stop));
		Watch.Add("Damaged door", () => (damaged.IsHandlingRandomClose() ? "rattling" : "still") + (damagedGo.transform.position.y > 2.1f ? ", ajar" : ", shut")
			+ (GameDataManager.GetInstance().HasPlayerDataValue(damaged.PlayerDataKeyName) ? ", noticed" : ""));

		GameObject crate = WorldObjects.Make("StorageCrate1", null, LevelScenes.NearSpawn(Store, -110f, 2f), typeof(Activatable), typeof(GameDataSerializable), typeof(PlaceObject));
		WorldObjects.Box(crate, new Vector3(0.5f, 4f, 0.5f));
		crate.GetComponent<GameDataSerializable>().GUID = "storage2-crate-1";
		PlaceObject place = crate.GetComponent<PlaceObject>();
		place.Target = WorldObjects.Make("CrateShelf", null, LevelScenes.NearSpawn(Store, -110f, 3f) + new Vector3(0f, 1f, 0f)).transform;
		place.SetPDKOnMove = "shelved_storage2_crate";
		Scenes.Wake(Wire(crate));
		Watch.Add("Crate", () => crate.transform.position == place.Target.position ? "on its shelf" : "on the floor");

		WireConnector[] ends = new WireConnector[2];
		for (int i = 0; i < 2; i++)
			ends[i] = WorldObjects.Make("WireConnector" + (i + 1), null, LevelScenes.NearSpawn(Store, 170f + 20f * i, 5f) + new Vector3(0f, 2f, 0f), typeof(WireConnector)).GetComponent<WireConnector>();
		ends[0].WireConnectorTo = ends[1];
		foreach (WireConnector end in ends)
			Scenes.Wake(Wire(end.gameObject));
		Watch.Add("Cable", () => ends[0].GetComponent<MeshFilter>() ? ends[0].GetComponent<MeshFilter>().mesh.vertices.Length + " vertices" : "no mesh");
	}

	// A bridge ahead, swung between its two positions by the button to the right (BridgeStationControl).
	static void BuildBridge()
	{
		GameObject bridge = WorldObjects.Make("Bridge1", null, LevelScenes.NearSpawn(Store, 20f, 20f), typeof(AudioSource));
		WorldObjects.Box(bridge, new Vector3(2f, 0.3f, 8f));
		bridge.GetComponent<AudioSource>().clip = SequenceScenes.Clip("BridgeMotor", 3f);
		Scenes.Wake(Wire(bridge));
		GameObject button = WorldObjects.Make("BridgeStation1", null, LevelScenes.NearSpawn(Store, 76f, 2.2f), typeof(Activatable), typeof(GameDataSerializable), typeof(BridgeStationControl));
		WorldObjects.Box(button, new Vector3(0.3f, 4f, 0.3f));
		button.GetComponent<GameDataSerializable>().GUID = "storage2-bridge-station-1";
		BridgeStationControl bsc = button.GetComponent<BridgeStationControl>();
		bsc.Bridge = bridge.transform;
		bsc.BridgeAudio = bridge.GetComponent<AudioSource>();
		bsc.StartTransform = WorldObjects.Make("BridgeStart", null, bridge.transform.position).transform;
		bsc.EndTransform = WorldObjects.Make("BridgeEnd", null, bridge.transform.position + new Vector3(0f, 0f, 2f)).transform;
		bsc.EndTransform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Scenes.Wake(Wire(button));
		Watch.Add("Bridge", () => (bool)CreatureObjects.Own(bsc, "rotating") ? "swinging" : "facing " + Mathf.RoundToInt(bridge.transform.eulerAngles.y));
	}

	// The decontamination chamber ahead to the left, its entrance towards the spawn point (between the bomb's left
	// dial and the monitor): its sprays and the two doors, each swinging on a pivot.
	static void BuildChamber()
	{
		GameObject chamberGo = WorldObjects.Make("DecontaminationChamber1", null, LevelScenes.NearSpawn(Store, -44f, 4f), typeof(DecontaminationChamber));
		chamberGo.transform.rotation = Quaternion.Euler(0f, -44f, 0f);
		WorldObjects.Box(chamberGo, new Vector3(2f, 4f, 2f)).isTrigger = true;
		chamberGo.layer = LayerMask.NameToLayer("Ignore Raycast");
		DecontaminationChamber chamber = chamberGo.GetComponent<DecontaminationChamber>();
		chamber.Sprays = new ParticleSystem[2];
		for (int i = 0; i < 2; i++)
			chamber.Sprays[i] = Scenes.Make("Spray" + i, chamberGo.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		RotateDoor[] doors = new RotateDoor[2];
		for (int i = 0; i < 2; i++)
		{
			Transform pivot = WorldObjects.Make((i == 0 ? "Entrance" : "Exit") + "Pivot", chamberGo.transform, chamberGo.transform.position).transform;
			pivot.localPosition = new Vector3(-0.6f, 0f, i == 0 ? -1f : 1f);
			GameObject door = Scenes.Make(i == 0 ? "EntranceDoor" : "ExitDoor", pivot, typeof(Activatable), typeof(RotateDoor));
			door.transform.localPosition = new Vector3(0.6f, 0f, 0f);
			WorldObjects.Box(door, new Vector3(1.2f, 4f, 0.2f));
			WorldObjects.Box(door, new Vector3(1.2f, 4f, 1.2f)).isTrigger = true;
			doors[i] = door.GetComponent<RotateDoor>();
		}
		PairChamberDoors(chamber, doors);
		Scenes.Wake(Wire(chamberGo));
		Transform entrance = doors[0].transform.parent;
		Watch.Add("Chamber entrance door", () => doors[0].IsBusy() ? "swinging" : Mathf.RoundToInt(entrance.localEulerAngles.y) + " degrees");
	}

	// A chamber's entrance and exit doors, each swinging a quarter turn, paired with each other and with it.
	public static void PairChamberDoors(DecontaminationChamber chamber, RotateDoor[] doors)
	{
		foreach (RotateDoor door in doors)
		{
			door.Rotation = new Vector3(0f, 90f, 0f);
			door.Chamber = chamber;
		}
		doors[0].OtherRotateDoor = doors[1];
		doors[1].OtherRotateDoor = doors[0];
		chamber.EntranceDoor = doors[0];
		chamber.ExitDoor = doors[1];
	}
}
