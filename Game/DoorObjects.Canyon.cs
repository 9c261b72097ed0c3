using UnityEngine;

// The canyon: the ship Lucie's door half right (it slides out, then turns open; shut while Lucie lifts off);
// the tunnel behind to the left, whose entrance door slides down into the ground and whose lift door takes him on to
// the storage, and a hinged hatch behind to the right; the terminal to the left works the three (its ACTIVATE items send them
// Activate, which no Activatable handles).
public static partial class DoorObjects
{
	public const string Canyon = "Canyon";

	static void BuildCanyon()
	{
		GameObject ship = WorldObjects.Make("LucieShuttle1", null, LevelScenes.NearSpawn(Canyon, 45f, 4f));
		GameObject doorGo = Scenes.Make("LucieDoor", ship.transform, typeof(Activatable), typeof(LucieDoor));
		WorldObjects.Box(doorGo, new Vector3(1.2f, 4f, 0.2f));
		LucieDoor lucie = doorGo.GetComponent<LucieDoor>();
		lucie.UnlockPosition = Scenes.Make("LucieDoorUnlockPosition", ship.transform).transform;
		lucie.UnlockPosition.localPosition = new Vector3(0f, 0f, 0.3f);
		lucie.UnlockRotation = Scenes.Make("LucieDoorUnlockRotation", ship.transform).transform;
		lucie.UnlockRotation.localRotation = Quaternion.Euler(0f, 90f, 0f);
		Scenes.Wake(Wire(ship));
		Watch.Add("Lucie's door", () => lucie.GetDoorState().ToString());

		WorldObjects.BuildTerminal("TunnelTerminal1", "Tunnel Terminal", LevelScenes.NearSpawn(Canyon, -75f, 3f));
		Watch.Shown(WorldObjects.Find<ComputerInterface>("TunnelTerminal1").ScreenText, "TunnelTerminal1");
		GameObject tunnel = WorldObjects.Make("Tunnel1", null, LevelScenes.NearSpawn(Canyon, -150f, 10f));
		GameObject entrance = Scenes.Make("EntranceDoor", tunnel.transform, typeof(Rigidbody), typeof(EntranceDoor), typeof(GameDataSerializable), typeof(TunnelEntranceDoor));
		WorldObjects.Box(entrance, new Vector3(3f, 6f, 0.3f));
		entrance.GetComponent<Rigidbody>().isKinematic = true;
		entrance.GetComponent<GameDataSerializable>().GUID = "canyon-tunnel-entrance-door";
		TunnelEntranceDoor ted = entrance.GetComponent<TunnelEntranceDoor>();
		ted.EntranceDoorT = entrance.transform;
		GameObject area = Scenes.Make("TunnelCullingArea", tunnel.transform, typeof(CullingArea));
		area.transform.localPosition = new Vector3(0f, 0f, 5f);
		WorldObjects.Box(area, new Vector3(4f, 6f, 10f)).isTrigger = true;
		area.GetComponent<CullingArea>().Indoors = true;
		ted.InternalCullingArea = area.GetComponent<CullingArea>();
		GameObject mid = Scenes.Make("MidDoor", tunnel.transform, typeof(TunnelMidDoor));
		mid.transform.localPosition = new Vector3(0f, 0f, 8f);
		mid.GetComponent<TunnelMidDoor>().NextScene = "Storage1";
		Scenes.Wake(Wire(tunnel));
		Watch.Add("Tunnel entrance door", () => (bool)CreatureObjects.Own(ted, "isBusy") ? "moving" : (ted.IsOpen() ? "open" : "shut") + ", at "
			+ entrance.transform.position.y.ToString("0.0"));

		GameObject hatch = WorldObjects.Make("HingedHatch1", null, LevelScenes.NearSpawn(Canyon, 140f, 7f), typeof(Activatable), typeof(GameDataSerializable), typeof(Animate_hinged_door));
		WorldObjects.Box(hatch, new Vector3(1.2f, 0.2f, 1.2f));
		hatch.GetComponent<GameDataSerializable>().GUID = "canyon-hinged-hatch-1";
		Scenes.Wake(Wire(hatch));
		Animate_hinged_door hinged = hatch.GetComponent<Animate_hinged_door>();
		Watch.Add("Hinged hatch", () => (hinged.IsOpen() ? "open" : "shut") + ", tilted " + hatch.transform.eulerAngles.x.ToString("0"));
	}
}
