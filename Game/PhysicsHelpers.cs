using System;
using UnityEngine;

// What the start registers for the movement and physics helpers, each where the level's rooms or terrain fit it:
// in the bioreserve a step he climbs with the hammer held, and a sample tray whose contents ride with it; in the
// small cave's tunnel behind the spawn point hanging roots he passes through, a low passage and a rock he jumps
// at; in the storage a pipe holding up a shelf that a blast breaks; on the canyon's edge a loose rock that falls
// out of the world; in the zero-gravity facility its start (the player's drag and push) and drifting debris.
public static class PhysicsHelpers
{
	public const string Tunnel = PlayerPrefab.BodyLevel;

	public static void Register()
	{
		Scenes.AddTo(PlayerPrefab.Level, BuildStep);
		Scenes.AddTo(PlayerPrefab.Level, BuildSampleTray);
		Scenes.AddTo(Tunnel, BuildTunnel);
		Scenes.AddTo("Storage1", BuildShelf);
		Scenes.AddTo("Canyon", BuildLooseRock);
		Scenes.AddTo(WorldObjects.Facility, BuildFacilityStart);
	}

	// Where an object of LEVEL stands: X units to the right of the spawn point, Y up from it, Z ahead.
	public static Vector3 At(string level, float x, float y, float z)
	{
		return LevelScenes.SpawnPosition(level, "SpawnPointIntroduction") + new Vector3(x, y, z);
	}

	// A step 6 units off, 75 degrees right of straight ahead (beyond the hammer): an invisible box tagged Climb
	// (ClimbStepHelper hides its renderer), which the walker steps up onto. Over it and around it the climbing volume
	// (ClimbTrigger), where stepping over it with a tool held turns the tool's collider off till he leaves
	// (InventoryHeldExamineTrigger).
	static void BuildStep()
	{
		GameObject step = WorldObjects.Make("ClimbStep1", null, LevelScenes.NearSpawn(PlayerPrefab.Level, 75f, 6f) + new Vector3(0f, -0.8f, 0f),
			typeof(MeshFilter), typeof(MeshRenderer), typeof(ClimbStepHelper));
		WorldObjects.Box(step, new Vector3(2f, 0.4f, 2f));
		step.tag = "Climb";
		Scenes.Wake(Scenes.Wire(step));
		GameObject zone = WorldObjects.Make("ClimbTrigger1", null, step.transform.position + Vector3.up, typeof(ClimbTrigger), typeof(InventoryHeldExamineTrigger));
		WorldObjects.Box(zone, new Vector3(5f, 2.4f, 5f)).isTrigger = true;
		Scenes.Wake(zone);
		Watch.Add("Climb step", () => step.GetComponent<Renderer>().enabled ? "shown" : "hidden");
		Watch.Add("Hammer collider", () => WorldObjects.PlayerPart<PlayerManager>().hammerCollider.enabled ? "on" : "off");
	}

	// A sample tray on a stand behind the player on his left, weighted low (CenterOfMass), with a sample in it: the
	// tray's open volume (OpenVolumeContainer, a trigger over it) puts what lies in it on the carried layer (22)
	// while he holds the tray.
	static void BuildSampleTray()
	{
		Vector3 at = LevelScenes.NearSpawn(PlayerPrefab.Level, -160f, 3f);
		GameObject tray = CreatureObjects.Throwable("SampleTray1", at, typeof(CenterOfMass));
		tray.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.1f, 0.4f);
		tray.GetComponent<CenterOfMass>().Center = new Vector3(0f, -0.05f, 0f);
		GameObject volume = Scenes.Make("OpenVolume", tray.transform, typeof(OpenVolumeContainer));
		volume.transform.localPosition = new Vector3(0f, 0.15f, 0f);
		WorldObjects.Box(volume, new Vector3(0.6f, 0.2f, 0.4f)).isTrigger = true;
		volume.layer = LayerMask.NameToLayer("Ignore Raycast");
		Scenes.Wake(CreatureObjects.Wire(tray));
		LevelScenes.Stand(tray);
		GameObject sample = WorldObjects.Make("BioSample1", null, at + new Vector3(0f, 0.1f, 0f), typeof(Rigidbody), typeof(InventoryItem), typeof(MeshRenderer));
		WorldObjects.Box(sample, new Vector3(0.1f, 0.1f, 0.1f));
		sample.layer = LayerMask.NameToLayer("Clues");
		sample.GetComponent<GameDataSerializable>().GUID = "bioreserve-bio-sample-1";
		Scenes.Wake(WorldObjects.Wire(sample));
		OpenVolumeContainer container = volume.GetComponent<OpenVolumeContainer>();
		Rigidbody body = tray.GetComponent<Rigidbody>();
		Watch.Add("Sample tray", () => string.Format("centre of mass {0:0.00} up, holding {1}; BioSample1 on layer {2}", body.centerOfMass.y,
			container.GetObjects().Count == 0 ? "nothing" : string.Join(", ", container.GetObjects().ConvertAll(t => t.name)), sample.layer));
	}

	// The small cave's tunnel, behind the spawn point past its reverb dead zone: hanging roots 10 units back that the
	// player passes through (PlayerCollisionManager), a low passage from 12 to 36 units back where he crouches
	// (AutoCrouchTrigger), and 43 units back a rock face, 3 high, which he can jump at: his jump collider
	// (PlayerCollisionMonitor, over his middle, clear of the ground) nudges him up as the face comes into it.
	static void BuildTunnel()
	{
		GameObject roots = WorldObjects.Make("CaveRoots1", null, At(Tunnel, 0f, 0.5f, -10f), typeof(MeshRenderer));
		WorldObjects.Box(roots, new Vector3(12f, 3f, 0.2f));
		roots.layer = LayerMask.NameToLayer("Ignore Raycast");
		GameObject manager = WorldObjects.Make("PlayerCollisionManager", null, At(Tunnel, 0f, 2f, -10f), typeof(PlayerCollisionManager));
		manager.GetComponent<PlayerCollisionManager>().IgnorePlayerCollision = new[] { roots.transform };
		Scenes.Wake(roots);
		Scenes.Wake(manager);
		GameObject passage = WorldObjects.Make("LowPassage1", null, At(Tunnel, 0f, 0.5f, -24f), typeof(AutoCrouchTrigger));
		WorldObjects.Box(passage, new Vector3(12f, 3f, 24f)).isTrigger = true;
		passage.layer = LayerMask.NameToLayer("Ignore Raycast");
		Scenes.Wake(passage);
		GameObject shelf = WorldObjects.Make("RockShelf1", null, At(Tunnel, 1.6f, 1.3f, 0f), typeof(MeshRenderer));
		WorldObjects.Box(shelf, new Vector3(2f, 0.4f, 1f));
		Scenes.Wake(shelf);
		GameObject monitor = WorldObjects.Make("PlayerCollisionMonitor", null, At(Tunnel, 0f, 0f, 0f), typeof(PlayerCollisionMonitor));
		BoxCollider box = WorldObjects.Box(monitor, new Vector3(1.4f, 1.2f, 1.4f));
		box.center = new Vector3(0f, 0.3f, 0f);
		box.isTrigger = true;
		monitor.AddComponent<Rigidbody>().isKinematic = true;
		monitor.layer = LayerMask.NameToLayer("Ignore Raycast");
		Scenes.Wake(monitor);
	}

	// The storage's shelf, 8 units behind the spawn point, hung from a pipe beside it: both kinematic and breakable
	// (RigidbodyHealth); the explosive charge's blast at the player's feet breaks the pipe, which falls and drags the
	// shelf down with it (its health drained), and the shelf's crash sounds as it lands (CollisionTrigger).
	static void BuildShelf()
	{
		GameObject shelf = Breakable("StorageShelf1", At("Storage1", 0f, 1f, -8f), new Vector3(3f, 0.2f, 1f));
		shelf.AddComponent<CollisionTrigger>().AudioClips = new[] { SequenceScenes.Clip("ShelfCrash", 1f) };
		GameObject pipe = Breakable("StoragePipe1", At("Storage1", 1.7f, 1.5f, -8f), new Vector3(0.2f, 2f, 0.2f));
		pipe.GetComponent<RigidbodyHealth>().ConnectedRigidbodyHealths = new[] { shelf.GetComponent<RigidbodyHealth>() };
		pipe.GetComponent<Health>().Amount = 10f;
		Scenes.Wake(CreatureObjects.Wire(shelf));
		Scenes.Wake(CreatureObjects.Wire(pipe));
		Watch.Add("Storage pipe", () => Describe(pipe));
		Watch.Add("Storage shelf", () => Describe(shelf));
		Watch.Add("Shelf crash", () => AmbienceObjects.Playing(shelf.GetComponent<CollisionTrigger>().GetCollisionAudioSource()));
	}

	static GameObject Breakable(string name, Vector3 at, Vector3 size)
	{
		GameObject go = WorldObjects.Make(name, null, at, typeof(Rigidbody), typeof(MeshRenderer), typeof(GameDataSerializable), typeof(Health),
			typeof(RigidbodyHealth), typeof(Cullee));
		WorldObjects.Box(go, size);
		go.GetComponent<Rigidbody>().isKinematic = true;
		go.GetComponent<GameDataSerializable>().GUID = "storage1-" + name.ToLowerInvariant();
		return go;
	}

	static string Describe(GameObject go)
	{
		Rigidbody body = go.GetComponent<Rigidbody>();
		return string.Format("health {0:0}, {1}", go.GetComponent<Health>().Amount, body.isKinematic ? "fixed"
			: body.IsSleeping() ? "down, at height " + go.transform.position.y.ToString("0.0") : "falling");
	}

	// A loose rock on the canyon's edge, just past the end of its ground (150 units to the right): it falls, and once
	// below the world's floor (y -100) it is gone from the game (PickUpCollision; <GUID>_removed saved).
	static void BuildLooseRock()
	{
		GameObject rock = CreatureObjects.Throwable("LooseRock1", At("Canyon", 151f, 0f, 0f), typeof(PickUpCollision));
		Scenes.Wake(CreatureObjects.Wire(rock));
		Watch.Add("Loose rock", () => rock == null ? "gone, looserock1_removed " + GameDataManager.GetInstance().GetPlayerData("looserock1_removed", false) : rock.transform.position.y > 1.9f ? "on the edge" : "falling, at height " + Mathf.RoundToInt(rock.transform.position.y / 25f) * 25);
	}

	// The zero-gravity facility's start (CyririxFacilityConfiguration: the player's drag and a push up and to the
	// right for 2.5 s), and debris 5 units ahead drifting up a unit a second till it is 20 units from where it
	// started (FloatingObject, its place saved).
	static void BuildFacilityStart()
	{
		Scenes.Make("CyririxFacilityConfiguration", null, typeof(CyririxFacilityConfiguration)).SetActive(true);
		GameObject debris = WorldObjects.Make("FloatingDebris1", null, At(WorldObjects.Facility, -3f, 1f, 5f), typeof(MeshRenderer), typeof(GameDataSerializable), typeof(FloatingObject));
		WorldObjects.Box(debris, new Vector3(0.5f, 0.5f, 0.5f));
		debris.GetComponent<GameDataSerializable>().GUID = "cyririx-floating-debris-1";
		debris.GetComponent<FloatingObject>().MaxDirection = 20f;
		Scenes.Wake(CreatureObjects.Wire(debris));
		FloatingObject floating = debris.GetComponent<FloatingObject>();
		Vector3 start = debris.transform.position;
		Watch.Add("Floating debris", () => string.Format("{0}, {1} units up", (bool)CreatureObjects.Own(floating, "_enabled") ? "drifting" : "stopped",
			Mathf.RoundToInt((debris.transform.position.y - start.y) / 5f) * 5));
	}
}
