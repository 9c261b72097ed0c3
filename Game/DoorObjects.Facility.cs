using UnityEngine;

// The Cyririx facility, without gravity: a pull bar to the left above his head that draws the floating
// player to it and pushes him on up along its axis (CyririxPullBar), and half left the button of a bridge ahead that swings it between its
// two positions (BridgeStationControl).
public static partial class DoorObjects
{
	static void BuildFacility()
	{
		string level = WorldObjects.Facility;
		GameObject barGo = WorldObjects.Make("CyririxPullBar1", null, LevelScenes.NearSpawn(level, -90f, 2f) + Vector3.up * 1.5f, typeof(Activatable), typeof(CyririxPullBar));
		WorldObjects.Box(barGo, new Vector3(0.2f, 4f, 0.6f));
		CyririxPullBar bar = barGo.GetComponent<CyririxPullBar>();
		bar.Force = 40f;
		Scenes.Wake(Wire(barGo));
		Watch.Add("Pull bar", () => CreatureObjects.Own(bar, "barState").ToString());

		GameObject bridge = WorldObjects.Make("Bridge1", null, LevelScenes.NearSpawn(level, -20f, 20f), typeof(AudioSource));
		WorldObjects.Box(bridge, new Vector3(2f, 0.3f, 8f));
		bridge.GetComponent<AudioSource>().clip = SequenceScenes.Clip("BridgeMotor", 3f);
		Scenes.Wake(Wire(bridge));
		GameObject button = WorldObjects.Make("BridgeStation1", null, LevelScenes.NearSpawn(level, -45f, 2f), typeof(Activatable), typeof(GameDataSerializable), typeof(BridgeStationControl));
		WorldObjects.Box(button, new Vector3(0.3f, 4f, 0.3f));
		button.GetComponent<GameDataSerializable>().GUID = "facility-bridge-station-1";
		BridgeStationControl bsc = button.GetComponent<BridgeStationControl>();
		bsc.Bridge = bridge.transform;
		bsc.BridgeAudio = bridge.GetComponent<AudioSource>();
		bsc.StartTransform = WorldObjects.Make("BridgeStart", null, bridge.transform.position).transform;
		bsc.EndTransform = WorldObjects.Make("BridgeEnd", null, bridge.transform.position + new Vector3(0f, 0f, 2f)).transform;
		bsc.EndTransform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Scenes.Wake(Wire(button));
		Watch.Add("Bridge", () => (bool)CreatureObjects.Own(bsc, "rotating") ? "swinging" : "facing " + Mathf.RoundToInt(bridge.transform.eulerAngles.y));
	}
}
