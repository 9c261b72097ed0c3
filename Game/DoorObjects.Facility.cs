using UnityEngine;

// The Cyririx facility, without gravity: a pull bar to the left above his head that draws the floating player to it
// and pushes him on up along its axis (CyririxPullBar).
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
	}
}
