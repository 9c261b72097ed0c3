using System;
using UnityEngine;

// What the start registers for the doors, power and puzzles. In the canyon: a module's powered door (CullingDoorHandler
// with its two sliding leaves, clamps and power-up sound) to the right of the spawn point, the lock trigger a step
// towards it, and the level door behind. In the laboratory (Lab1): the detonator high on the wall to the right,
// which sets off the laboratory's explosion (under the lab's roof, where its dust falls), and the hand scanner high
// ahead to the right, with a glove on the way up to it to be scanned. Other parts are in DoorObjects.*.cs.
public static partial class DoorObjects
{
	public const string Lab = "Lab1";

	public static void Register()
	{
		Scenes.AddTo(Canyon, BuildPoweredDoors);
		Scenes.AddTo(Lab, BuildLabExplosion);
		Scenes.AddTo(Lab, BuildHandScanner);
		Scenes.AddTo(Quarters, BuildCommReboot);
		Scenes.AddTo(Quarters, BuildCommTowerDoor);
		Scenes.AddTo(Quarters, BuildLocker);
		Scenes.AddTo(Quarters, BuildQuartersPower);
		Scenes.AddTo(Storage, BuildStoragePower);
		Scenes.AddTo(Surface, BuildSurface);
		Scenes.AddTo(Store, BuildStoreDoors);
		Scenes.AddTo(Store, BuildChamber);
		Scenes.AddTo(Store, BuildBridge);
		Scenes.AddTo(Canyon, BuildCanyon);
		Scenes.AddTo(WorldObjects.Facility, BuildFacility);
	}

	// CreatureObjects.Wire (each blank sound a second long), then WorldObjects.Wire (no refusal lines).
	static GameObject Wire(GameObject go)
	{
		CreatureObjects.Wire(go);
		return WorldObjects.Wire(go);
	}

	// The canyon's module doors: the powered door to the right, the lock trigger a step towards it that locks it
	// once it has been opened, and the level door behind, which leads on to the small cave once the powered door has
	// been opened (its side clamps draw back then).
	static void BuildPoweredDoors()
	{
		CullingDoorHandler power = PoweredDoor("CanyonPowerDoor", LevelScenes.NearSpawn(Canyon, 95f, 4f), 95f);
		power.OnOpenPDK = "opened_canyon_power_door";
		WakeDoor(power);

		GameObject lockGo = WorldObjects.Make("DoorLockTrigger1", null, LevelScenes.NearSpawn(Canyon, 95f, 1.6f), typeof(GameDataSerializable), typeof(DoorLockTrigger));
		lockGo.transform.rotation = Quaternion.Euler(0f, 95f, 0f);
		WorldObjects.Box(lockGo, new Vector3(1.2f, 4f, 0.6f)).isTrigger = true;
		lockGo.GetComponent<GameDataSerializable>().GUID = "canyon-door-lock-trigger-1";
		DoorLockTrigger dlt = lockGo.GetComponent<DoorLockTrigger>();
		dlt.LockDoors = new CullingDoorHandler[] { power };
		dlt.LockPDK = power.OnOpenPDK;
		Scenes.Wake(Wire(lockGo));
		dlt.Tremor = null;

		CullingDoorHandler exit = PoweredDoor("CanyonLevelDoor", LevelScenes.NearSpawn(Canyon, 180f, 4f), 180f);
		exit.LoadScene = "CaveSmall";
		exit.CustomSceneSpawnPointName = "SpawnPointCanyon";
		exit.PDKChecks = new CullingDoorHandlerPDKCheck[] { new CullingDoorHandlerPDKCheck { PDKName = power.OnOpenPDK, UseAccessDeniedMessageOnError = true } };
		exit.LevelDoorSideClampUnlockPDK = power.OnOpenPDK;
		Transform clamps = Scenes.Make("DoorSideClamps1", exit.transform.parent).transform;
		Vector3 side = exit.transform.parent.right * 1.2f;
		foreach (string n in new[] { "DoorSideClamp1", "DoorSideClamp1Locks" })
		{
			Scenes.Make(n, clamps, typeof(AudioSource)).transform.position = exit.transform.position + side;
			Scenes.Make(n.Replace("1", "1Open").Replace("OpenLocks", "LocksOpen"), clamps).transform.position = exit.transform.position + side * 1.5f;
		}
		WakeDoor(exit);

		Watch.Add("Powered door", () => power.GetDoorState() + (power.LockDoor ? ", locked" : ""));
		Transform clamp = clamps.Find("DoorSideClamp1");
		Vector3 closed = clamp.position;
		Watch.Add("Level door", () => exit.GetDoorState() + ", side clamps " + (clamp.position == closed ? "locked" : "released"));
	}

	// High on the wall, above the things standing round the spawn point: what the player looks up to use.
	static readonly Vector3 High = new Vector3(0f, 3.6f, 0f);

	// The laboratory explosion far ahead, waiting for the key the detonator sets; the roof over the spawn point
	// where its dust (tagged RoofDustParticles) falls; the detonator high on the wall half right behind.
	static void BuildLabExplosion()
	{
		GameObject roof = WorldObjects.Make("LabRoof", null, LevelScenes.NearSpawn(Lab, 0f, 0f) + new Vector3(0f, 8f, 0f));
		WorldObjects.Box(roof, new Vector3(20f, 1f, 20f));
		Scenes.Wake(roof);
		GameObject dust = WorldObjects.Make("RoofDust", null, roof.transform.position, typeof(ParticleSystem));
		dust.tag = "RoofDustParticles";
		Scenes.Wake(dust);

		GameObject blast = WorldObjects.Make("LaboratoryExplosion", null, LevelScenes.NearSpawn(Lab, 0f, 40f), typeof(GameDataSerializable), typeof(LaboratoryExplosion));
		blast.GetComponent<GameDataSerializable>().GUID = "lab1-laboratory-explosion";
		LaboratoryExplosion le = blast.GetComponent<LaboratoryExplosion>();
		le.WaitForPlayerDataKey = "triggered_explosion";
		le.OnTriggerGlobalPDK = "has_lab_exploded";
		le.NearbyAmbientDustLayer = 1 << roof.layer;
		le.ExplosionSmoke = Scenes.Make("ExplosionSmoke", blast.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		Scenes.Wake(Wire(blast));

		GameObject detonator = WorldObjects.Make("Detonator1", null, LevelScenes.NearSpawn(Lab, 112f, 2.6f) + High, typeof(Activatable), typeof(GameDataSerializable), typeof(Detonator));
		WorldObjects.Box(detonator, new Vector3(0.4f, 0.4f, 0.4f));
		detonator.GetComponent<GameDataSerializable>().GUID = "lab1-detonator-1";
		Scenes.Wake(Wire(detonator));

		Watch.Add("Laboratory explosion", () => (le.ExplosionSmoke.isPlaying ? "smoking" : "not smoking") + (GameDataManager.GetInstance().HasPlayerDataValue(le.GetPlayerDataKeyNameCheck()) ? ", exploded" : ""));
		Watch.Add("Roof dust", () => dust.GetComponent<ParticleSystem>().isPlaying ? "falling" : "still");
	}

	// The hand scanner: its slot (an object interaction trigger taking the glove), the status light that scans
	// down to its end position and back; the glove on a stand on the way up to it.
	static void BuildHandScanner()
	{
		Vector3 at = LevelScenes.NearSpawn(Lab, 75f, 2.6f) + High;
		GameObject scanner = WorldObjects.Make("LabHandScanner", null, at, typeof(HandScanner));
		WorldObjects.Box(scanner, new Vector3(0.6f, 1f, 0.6f)).isTrigger = true;
		scanner.layer = LayerMask.NameToLayer("Ignore Raycast");
		Slot("ObjectInteractionTriggerLabHandScanner", scanner.transform, "lab1-hand-scanner-trigger", "LabGlove");
		Scenes.Make("StatusLight", scanner.transform, typeof(DoorStatusLight), typeof(MeshRenderer)).transform.localPosition = new Vector3(0f, 0.4f, 0f);
		Scenes.Make("EndPos", scanner.transform).transform.localPosition = new Vector3(0f, -0.3f, 0f);
		Scenes.Wake(Wire(scanner));

		GameObject glove = Item("LabGlove1", LevelScenes.NearSpawn(Lab, 75f, 1.2f) + High * (1.2f / 2.6f));
		Scenes.Wake(Wire(glove));
		LevelScenes.Stand(glove);

		DoorStatusLight light = scanner.GetComponentInChildren<DoorStatusLight>();
		Watch.Add("Hand scanner", () => light.GetStatusLightState() + (light.transform.localPosition.y < 0.39f ? ", scanning" : ""));
	}

	// An object interaction trigger under PARENT, through which the items named PREFABS are put in: they come to
	// its preparation position above it, then to its final position at it.
	static ObjectInteractionTrigger Slot(string name, Transform parent, string guid, params string[] prefabs)
	{
		GameObject slot = Scenes.Make(name, parent, typeof(ObjectInteractionTrigger), typeof(Activatable), typeof(GameDataSerializable));
		WorldObjects.Box(slot, new Vector3(0.4f, 4f, 0.4f)).isTrigger = true;
		slot.GetComponent<GameDataSerializable>().GUID = guid;
		slot.GetComponent<ObjectInteractionTrigger>().ObjectPrefabNames = prefabs;
		Scenes.Make("PreparationPosition", slot.transform).transform.localPosition = new Vector3(0f, 0.3f, 0f);
		Scenes.Make("FinalPosition", slot.transform);
		return slot.GetComponent<ObjectInteractionTrigger>();
	}

	// An item the player can take, on the Clues layer as the things he examines.
	static GameObject Item(string name, Vector3 at)
	{
		GameObject item = WorldObjects.Make(name, null, at, typeof(InventoryItem), typeof(MeshRenderer));
		WorldObjects.Box(item, new Vector3(0.3f, 0.3f, 0.3f));
		item.layer = LayerMask.NameToLayer("Clues");
		item.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		return item;
	}

	// A powered door facing the spawn point (turned by DEGREES): its handler between two sliding leaves (each with
	// a handle that turns first), the clamps above and below, a status light and the power-up sound.
	static CullingDoorHandler PoweredDoor(string name, Vector3 at, float degrees)
	{
		GameObject root = WorldObjects.Make(name, null, at);
		root.transform.rotation = Quaternion.Euler(0f, degrees, 0f);
		GameObject handlerGo = Scenes.Make("DoorHandler", root.transform, typeof(Activatable), typeof(PowerConsumer), typeof(GameDataSerializable), typeof(CullingDoorHandler));
		WorldObjects.Box(handlerGo, new Vector3(2.4f, 4f, 1.5f)).isTrigger = true;
		handlerGo.layer = LayerMask.NameToLayer("Ignore Raycast");
		handlerGo.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant() + "-handler";
		foreach (string leaf in new[] { "Left", "Right" })
		{
			GameObject door = Scenes.Make("Door" + leaf, root.transform, typeof(Activatable), typeof(CullingDoor));
			door.transform.localPosition = new Vector3(leaf == "Left" ? -0.6f : 0.6f, 0f, 0f);
			WorldObjects.Box(door, new Vector3(1.2f, 4f, 0.2f));
			CullingDoor cd = door.GetComponent<CullingDoor>();
			cd.Direction = root.transform.right * (leaf == "Left" ? -1f : 1f);
			cd.DistanceModifier = 1.1f;
			cd.Handle = Scenes.Make("Handle", door.transform).transform;
			cd.HandleRotation = new Vector3(0f, 0f, 45f);
		}
		Scenes.Make("IntDoorClampTop", root.transform).transform.localPosition = new Vector3(0f, 2f, 0f);
		Scenes.Make("IntDoorClampBottom", root.transform).transform.localPosition = new Vector3(0f, -1f, 0f);
		Scenes.Make("StatusLight", root.transform, typeof(DoorStatusLight), typeof(MeshRenderer)).transform.localPosition = new Vector3(1.4f, 0.5f, 0f);
		CullingDoorHandler handler = handlerGo.GetComponent<CullingDoorHandler>();
		handler.PowerStartupAudio = Scenes.Make("PowerStartup", root.transform, typeof(PowerStartup)).GetComponent<PowerStartup>();
		return handler;
	}

	// Wires and wakes the door; it has no area where the player always has access (Wire's blank collider goes),
	// and it refuses in the Central AI's voice (its Start takes that clip when none is set).
	static void WakeDoor(CullingDoorHandler handler)
	{
		Wire(handler.transform.parent.gameObject);
		handler.AccessDeniedSound = null;
		UnityEngine.Object.Destroy(handler.DoorTriggerAutoAccess.gameObject);
		handler.DoorTriggerAutoAccess = null;
		Scenes.Wake(handler.transform.parent.gameObject);
	}
}
