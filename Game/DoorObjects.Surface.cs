using UnityEngine;

// The landing site (Quadrant 7's surface): the solar panel array far ahead, feeding the main quarters' energy and,
// once fixed, turning to the sun (ElectricDamage on each panel sparks once a tremor has broken it); the ground's
// tremors (Earthquake) with the trigger a step behind the spawn point that sets one off; and the array's surface
// hatch half right, held by a mag-lock: the mag-lock key on a stand half left, put in its socket before the hatch,
// unlocks and opens it, and that fixes the array.
public static partial class DoorObjects
{
	public const string Surface = "LandingSite";

	static void BuildSurface()
	{
		Scenes.Wake(WorldObjects.Make("Sun Transform", null, LevelScenes.NearSpawn(Surface, 90f, 100f) + new Vector3(0f, 50f, 0f)));
		GameObject array = WorldObjects.Make("SolarPanelArray1", null, LevelScenes.NearSpawn(Surface, 0f, 12f), typeof(PowerConsumer), typeof(GameDataSerializable));
		array.GetComponent<GameDataSerializable>().GUID = "landingsite-solar-panel-array-1";
		GameObject panel = Scenes.Make("SolarPanel1", array.transform, typeof(ElectricDamage), typeof(SolarPanel));
		WorldObjects.Box(panel, new Vector3(2f, 0.2f, 1f));
		Scenes.Make("BrokenSparks", panel.transform, typeof(ParticleSystem));
		panel.GetComponent<ElectricDamage>().BrokenSparks = panel.GetComponentInChildren<ParticleSystem>(true);
		panel.GetComponent<ElectricDamage>().SparkLight = Scenes.Make("SparkLight", panel.transform, typeof(Light)).GetComponent<Light>();
		Scenes.Wake(Wire(array));
		ElectricDamage damage = panel.GetComponent<ElectricDamage>();
		Watch.Add("Solar panel", () => (damage.IsWorking() ? "working" : "broken") + (damage.SparkLight.enabled ? ", sparking" : "") + ", facing "
			+ Mathf.RoundToInt(panel.transform.eulerAngles.y / 15f) * 15);

		GameObject quakeGo = Scenes.Make("Earthquake", null, typeof(Earthquake));
		quakeGo.tag = "Earthquake";
		Scenes.Wake(Wire(quakeGo));
		GameObject trigger = WorldObjects.Make("EarthquakeTrigger1", null, LevelScenes.NearSpawn(Surface, 180f, 1.2f), typeof(GameDataSerializable), typeof(EarthquakeTrigger));
		WorldObjects.Box(trigger, new Vector3(2f, 4f, 0.6f)).isTrigger = true;
		trigger.GetComponent<GameDataSerializable>().GUID = "landingsite-earthquake-trigger-1";
		trigger.GetComponent<EarthquakeTrigger>().OnlyOnce = true;
		trigger.GetComponent<EarthquakeTrigger>().ReduceEnergyPlayerVocal = PlayerVocalAudioType.None;
		Scenes.Wake(Wire(trigger));
		Earthquake quake = quakeGo.GetComponent<Earthquake>();
		Watch.Add("Earthquake", () => quake.IsShaking() ? "the ground shakes" : "still");

		StandardDoor hatch = WorldObjects.Door("SolarPanelSurfaceHatch", LevelScenes.NearSpawn(Surface, 30f, 4f), "landingsite-solar-panel-surface-hatch", sd => sd.UsesMagLock = true);
		GameObject socketGo = WorldObjects.Make("MagLockSocket1", null, LevelScenes.NearSpawn(Surface, 30f, 2f), typeof(MagLockSocket));
		WorldObjects.Box(socketGo, new Vector3(0.4f, 1f, 0.4f)).isTrigger = true;
		socketGo.layer = LayerMask.NameToLayer("Ignore Raycast");
		Slot("ObjectInteractionTriggerMagLock", socketGo.transform, "landingsite-maglock-socket-trigger", "MagLockKey");
		Scenes.Make("StatusLight", socketGo.transform, typeof(DoorStatusLight), typeof(MeshRenderer));
		MagLockSocket socket = socketGo.GetComponent<MagLockSocket>();
		socket.Door = hatch;
		socket.PlayerDataKeyName = "q7_solar_panels_fixed";
		Wire(socketGo);
		socket.InteractiveBot = null;
		Scenes.Wake(socketGo);

		GameObject key = Item("MagLockKey1", LevelScenes.NearSpawn(Surface, -30f, 2f));
		Scenes.Make("MagLockBase", key.transform);
		Scenes.Make("MagLockTop", key.transform);
		Scenes.Wake(Wire(key));
		LevelScenes.Stand(key);
		Watch.Add("Surface hatch", () => hatch.GetDoorState().ToString());
	}
}
