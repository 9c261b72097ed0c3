using UnityEngine;

// The mine's machines and the soviten the player handles. In the main cave: two drill rigs and a crater pump to the
// left of the spawn point, switched by a lever half left (LeverHandler), and a canister of processed soviten behind
// to the right, which blooms into a floating radiation zone once broken. In the laboratory (Lab1): the soviten gauge
// back to the left of the spawn point, whose needle points at the old lab motherboard, and the hover cargo platform beyond it.
public static partial class MiningObjects
{
	const string Lab = "Lab1";

	static void RegisterDevices()
	{
		Resources.RegisterPrefab("SovitenBarrierZone", SovitenZonePrefab);
		soviten = PlayerPrefab.Item("ProcessedSoviten", typeof(Health), typeof(ProcessedSoviten));
		soviten.Parts = go =>
		{
			go.GetComponent<ProcessedSoviten>().SovitenBarrierZonePrefab = (GameObject)Resources.Load("SovitenBarrierZone", typeof(GameObject));
			go.GetComponent<Health>().Amount = 30f;
		};
		PlayerPrefab.Item("SovitenCounter1", typeof(SovitenCounter)).Parts = go => WorldObjects.Make("Needle", go.transform, Vector3.zero).SetActive(true);
		Scenes.AddTo(Mine, BuildMachines);
		Scenes.AddTo(Lab, BuildLabDevices);
	}

	static PlayerPrefab.ItemPrefab soviten;

	// The lever in its box (with the box's status light), its on and off positions; it starts off, and each pull
	// switches the drill rigs and the pump it is wired to.
	static void BuildMachines()
	{
		Drill[] drills = { DrillRig("DrillRig1", LevelScenes.NearSpawn(Mine, -70f, 6f)), DrillRig("DrillRig2", LevelScenes.NearSpawn(Mine, -70f, 8f)) };
		GameObject pumpGo = WorldObjects.Make("CraterDevicePump1", null, LevelScenes.NearSpawn(Mine, -100f, 7f) + Vector3.up, typeof(PowerConsumer),
			typeof(GameDataSerializable), typeof(CraterDevicePump));
		pumpGo.GetComponent<GameDataSerializable>().GUID = "cavemain-crater-device-pump-1";
		WorldObjects.Make("PumpParticles", pumpGo.transform, pumpGo.transform.position, typeof(ParticleSystem));
		CraterDevicePump pump = pumpGo.GetComponent<CraterDevicePump>();
		pump.particles = pumpGo.GetComponentInChildren<ParticleSystem>(true);
		Scenes.Wake(CreatureObjects.Wire(pumpGo));

		Vector3 at = LevelScenes.NearSpawn(Mine, -60f, 2.5f);
		GameObject box = WorldObjects.Make("LeverBox1", null, at);
		WorldObjects.Make("StatusLight", box.transform, at, typeof(DoorStatusLight), typeof(MeshRenderer));
		GameObject lever = WorldObjects.Make("Lever", box.transform, at + Vector3.up * 0.2f, typeof(Activatable), typeof(GameDataSerializable), typeof(LeverHandler));
		WorldObjects.Box(lever, new Vector3(0.4f, 4f, 0.4f));
		lever.GetComponent<GameDataSerializable>().GUID = "cavemain-lever-1";
		LeverHandler lh = lever.GetComponent<LeverHandler>();
		lh.StartOff = true;
		lh.OnPosition = WorldObjects.Make("OnPosition", box.transform, at + Vector3.up * 0.2f).transform;
		lh.OffPosition = WorldObjects.Make("OffPosition", box.transform, at - Vector3.up * 0.2f).transform;
		lh.Drills = drills;
		lh.Pumps = new CraterDevicePump[] { pump };
		CreatureObjects.Wire(box);
		lh.VentParticles = null;
		lh.EnergyHandle = null;
		lh.TextureOffsetUV = null;
		lh.BatteryInsertObj = null;
		Scenes.Wake(box);

		Watch.Add("Lever", () => lh.IsOn() ? "on" : "off");
		foreach (Drill d in drills)
		{
			Drill drill = d;
			float top = drill.transform.position.y;
			Watch.Add(drill.name, () => ((bool)CreatureObjects.Own(drill, "isOn") ? "on" : "off") + ", " + (top - drill.transform.position.y).ToString("0") + " below its top");
		}
		Watch.Add("Crater pump", () => ((bool)CreatureObjects.Own(pump, "isOn") ? "on" : "off") + ", " + (pump.particles.enableEmission ? "puffing" : "still"));
		BuildProcessedSoviten(LevelScenes.NearSpawn(Mine, 160f, 3f));
	}

	// A drill rig hanging over the cave floor: it sinks, spinning, and rises again in 18-second cycles while on and
	// powered (its local z points up).
	static Drill DrillRig(string name, Vector3 at)
	{
		GameObject go = WorldObjects.Make(name, null, at + Vector3.up * 4f, typeof(Cullee), typeof(PowerConsumer), typeof(GameDataSerializable), typeof(Drill));
		go.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
		go.GetComponent<GameDataSerializable>().GUID = "cavemain-" + name.ToLowerInvariant();
		Drill drill = go.GetComponent<Drill>();
		drill.DrillSmoke = WorldObjects.Make("DrillSmoke", go.transform, at, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		Scenes.Wake(CreatureObjects.Wire(go));
		return drill;
	}

	// The canister of processed soviten on a stand (static: it stays put); its zone waits, hidden, until it breaks.
	static void BuildProcessedSoviten(Vector3 at)
	{
		GameObject go = PlayerPrefab.MakeItem(soviten);
		go.name = "ProcessedSovitenStatic1";
		go.transform.position = at;
		go.GetComponent<GameDataSerializable>().GUID = "cavemain-processed-soviten-1";
		go.GetComponent<Rigidbody>().isKinematic = true;
		go.SetActive(true);
		LevelScenes.Stand(go);
		Health health = go.GetComponent<Health>();
		Watch.Add("Processed soviten", () => health.IsDead() ? "broken" : "whole");
		Watch.Add("Soviten zone", () =>
		{
			SovitenZone zone = Object.FindObjectOfType<SovitenZone>();
			PlayerAttributes body = WorldObjects.PlayerPart<PlayerAttributes>();
			return !zone ? "none" : zone.GetComponent<Collider>().bounds.Contains(body.transform.position) ? "the player inside, radiation " + body.GetRadiation().ToString("0") : "open";
		});
		WorldObjects.WatchHudText("Left HUD", "LeftHUDText1");
	}

	// The zone processed soviten blooms into: a trigger 6 units across and 20 high, with its light and sound.
	static GameObject SovitenZonePrefab()
	{
		GameObject go = Scenes.Make("SovitenBarrierZone", null, typeof(GameDataSerializable), typeof(SovitenZone));
		go.GetComponent<GameDataSerializable>().GUID = "soviten-barrier-zone";
		WorldObjects.Box(go, new Vector3(6f, 20f, 6f)).isTrigger = true;
		go.layer = LayerMask.NameToLayer("Ignore Raycast");
		WorldObjects.Make("Light", go.transform, Vector3.zero, typeof(Light));
		CreatureObjects.Wire(go);
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			t.gameObject.SetActive(true);
		return go;
	}

	// The laboratory: the gauge on a stand back to the left of the spawn point and the motherboard it points at, 6 units to the
	// right; the hover cargo platform beyond the gauge.
	static void BuildLabDevices()
	{
		GameObject board = WorldObjects.Make("OldLabMotherboard1", null, LevelScenes.NearSpawn(Lab, 90f, 6f));
		board.SetActive(true);
		Transform needle = PlayerPrefab.PlaceItem(Lab, "SovitenCounter1", LevelScenes.NearSpawn(Lab, -113f, 2.5f)).transform.Find("Needle");
		Watch.Add("Player", PlayerPrefab.DescribePlayer);
		Watch.Add("Soviten gauge", () => "needle at " + Mathf.Round(needle.eulerAngles.z / 5f) * 5f % 360f + " degrees");

		Vector3 at = LevelScenes.NearSpawn(Lab, -110f, 4f);
		GameObject platform = WorldObjects.Make("LabCargoTransport1", null, at, typeof(Rigidbody), typeof(Activatable), typeof(GameDataSerializable),
			typeof(PowerConsumer), typeof(Activate_LabCargoTransport));
		platform.GetComponent<GameDataSerializable>().GUID = "lab1-cargo-transport-1";
		WorldObjects.Box(platform, new Vector3(1.5f, 1.5f, 1.5f));
		GameObject hold = WorldObjects.Make("CargoArea", platform.transform, at + Vector3.up * 1.2f);
		WorldObjects.Box(hold, new Vector3(1.5f, 0.6f, 1.5f)).isTrigger = true;
		hold.layer = LayerMask.NameToLayer("Ignore Raycast");
		platform.GetComponent<Rigidbody>().mass = 20f;
		Activate_LabCargoTransport hover = platform.GetComponent<Activate_LabCargoTransport>();
		hover.RaycastLayer = LayerMask.GetMask("TerrainLayer");
		Scenes.Wake(CreatureObjects.Wire(platform));
		Transform p = platform.transform;
		Watch.Add("Lab cargo platform", () => ((bool)CreatureObjects.Own(hover, "activated") ? "hovering" : "off") + ", " + (platform.GetComponent<Collider>().bounds.min.y - 1f).ToString("0.0") + " above the floor");
	}
}
