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
