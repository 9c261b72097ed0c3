using System;
using UnityEngine;

// The cargo ships over the landing site (LandingSite), away to the right of the spawn point (its watch rounds the ship's place to 5 units): the first flies its hull
// from its pad to a stop where the hull's door opens, then lifts off to the next; a second, the same, is crashing
// (its crash switched on in the scene): its hull's door breaks away; a third (CargoShip2), whose engines sound muffled
// to the player inside it; and a ship's clamps (CargoShipMotor) that slide open and drop the hull they hold.
public static partial class MiningObjects
{
	const string Site = "LandingSite";

	static void RegisterShips()
	{
		Scenes.AddTo(Site, BuildShips);
	}

	static Vector3 Sky(float x, float y, float z)
	{
		return LevelScenes.SpawnPosition(Site, "SpawnPointIntroduction") + new Vector3(x, y - 1f, z);
	}

	static void BuildShips()
	{
		CargoShip1 ship = CargoShip("CargoShip1", Sky(20f, 8f, 20f), false);
		TravelPoint stop = new TravelPoint { LocationTransform = WorldObjects.Make("CargoShip1Stop", null, Sky(20f, 3f, 40f)).transform, LandDuration = 4f, OpenDoor = true };
		TravelPoint next = new TravelPoint { LocationTransform = WorldObjects.Make("CargoShip1Next", null, Sky(40f, 20f, 80f)).transform, LandDuration = 1f, RequiresLiftOff = true };
		ship.HullLocationTravelPoints = new TravelPoint[] { stop, next };
		ship.DoWorkOnStartup = true;
		Scenes.Wake(ship.gameObject);
		Transform t = ship.transform;
		StandardDoor door = ship.AttachedHull.Door;
		Vector3 origin = Sky(0f, 1f, 0f);
		Watch.Add("CargoShip1", () =>
		{
			Vector3 p = (t.position - origin) / 5f;
			return string.Format("at ({0:0}, {1:0}, {2:0}), hull door {3}", Mathf.Round(p.x) * 5f, Mathf.Round(p.y) * 5f, Mathf.Round(p.z) * 5f, door.GetDoorState());
		});

		CargoShip1 crashing = CargoShip("CargoShip1Crashing", Sky(-30f, 6f, 30f), true);
		Scenes.Wake(crashing.gameObject);
		StandardDoor broken = crashing.AttachedHull.Door;
		Watch.Add("CargoShip1Crashing", () => "hull door " + (broken.GetComponent<Rigidbody>().isKinematic ? broken.GetDoorState().ToString() : "broken away"));

		BuildCargoShip2(Sky(-20f, 0f, 60f));
		BuildClamps(Sky(30f, 6f, -10f));
	}

	// A cargo ship (CargoShip1): engines, thrusters, alarm, wind, and its hull (kinematic, carried), with the door
	// and the hold volume that knows what is aboard. CRASH switches its crash on as the scene starts.
	static CargoShip1 CargoShip(string name, Vector3 at, bool crash)
	{
		GameObject go = WorldObjects.Make(name, null, at, typeof(CargoShip1));
		CargoShip1 ship = go.GetComponent<CargoShip1>();
		ship.EngineAudio = new AudioSource[] { Part(go, "EngineLeft", typeof(AudioSource)).GetComponent<AudioSource>(), Part(go, "EngineRight", typeof(AudioSource)).GetComponent<AudioSource>() };
		ship.EngineThrust = new ParticleSystem[] { Part(go, "Thrust", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
		ship.MetalCrashingAudio = new AudioSource[] { Part(go, "MetalCrashing", typeof(AudioSource)).GetComponent<AudioSource>() };
		ship.WindAudio = new AudioSource[] { Part(go, "Wind", typeof(AudioSource)).GetComponent<AudioSource>() };
		ship.ToggleCrash = crash;
		GameObject hull = WorldObjects.Make(name + "Hull", go.transform, at + Vector3.down * 2f, typeof(Rigidbody), typeof(CargoShip1Hull));
		hull.GetComponent<Rigidbody>().isKinematic = true;
		hull.GetComponent<Rigidbody>().useGravity = false;
		GameObject hold = WorldObjects.Make("CargoBounds", hull.transform, hull.transform.position, typeof(CargoBoundsCollider));
		WorldObjects.Box(hold, new Vector3(3f, 2f, 4f)).isTrigger = true;
		hold.layer = LayerMask.NameToLayer("Ignore Raycast");
		CargoShip1Hull h = hull.GetComponent<CargoShip1Hull>();
		h.BoundsCollider = hold.GetComponent<CargoBoundsCollider>();
		h.Door = ShipDoor(name + "HullDoor", hull.transform, hull.transform.position + Vector3.back * 2f);
		ship.AttachedHull = h;
		CreatureObjects.Wire(go);
		h.HullLight = null;
		foreach (AudioSource a in ship.EngineAudio)
			a.pitch = 1f;
		return ship;
	}

	static GameObject Part(GameObject parent, string name, Type component)
	{
		return WorldObjects.Make(name, parent.transform, parent.transform.position, component);
	}

	// A ship's door: a standard door, kinematic until it breaks away.
	static StandardDoor ShipDoor(string name, Transform parent, Vector3 at)
	{
		GameObject door = WorldObjects.Make(name, parent, at, typeof(Activatable), typeof(Rigidbody), typeof(GameDataSerializable), typeof(StandardDoor));
		WorldObjects.Box(door, new Vector3(2f, 2f, 0.2f));
		door.GetComponent<Rigidbody>().isKinematic = true;
		door.GetComponent<GameDataSerializable>().GUID = "landingsite-" + name.ToLowerInvariant();
		StandardDoor sd = door.GetComponent<StandardDoor>();
		CreatureObjects.Wire(door);
		sd.PrepareOpenPosition = null;
		return sd;
	}

	// CargoShip2, parked: its engines run, muffled while the player is indoors with its doors shut.
	static void BuildCargoShip2(Vector3 at)
	{
		GameObject go = WorldObjects.Make("CargoShip2", null, at, typeof(CargoShip2));
		CargoShip2 ship = go.GetComponent<CargoShip2>();
		ship.EngineAudio = new AudioSource[] { Part(go, "Engine", typeof(AudioSource)).GetComponent<AudioSource>() };
		ship.EngineThrust = new ParticleSystem[] { Part(go, "Thrust", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
		ship.LeftDoor = ShipDoor("CargoShip2LeftDoor", go.transform, at + Vector3.left * 2f);
		ship.RightDoor = ShipDoor("CargoShip2RightDoor", go.transform, at + Vector3.right * 2f);
		Scenes.Wake(CreatureObjects.Wire(go));
		AudioSource engine = ship.EngineAudio[0];
		Watch.Add("CargoShip2", () => "engines at volume " + engine.volume.ToString("0.00"));
	}

	// A ship's clamps (CargoShipMotor, the right one; the left one beside it) holding a hull in their grip: they
	// slide open and, 5 s on, let the hull drop.
	static void BuildClamps(Vector3 at)
	{
		GameObject hull = WorldObjects.Make("DroppedHull1", null, at + Vector3.down, typeof(Rigidbody), typeof(CargoShipHull));
		WorldObjects.Box(hull, new Vector3(3f, 2f, 4f));
		hull.tag = "CargoShipHull";
		hull.GetComponent<Rigidbody>().isKinematic = true;
		hull.GetComponent<Rigidbody>().useGravity = false;
		Scenes.Wake(hull);
		GameObject left = WorldObjects.Make("CargoShipMotorLeft", null, at + Vector3.left * 1.5f);
		left.SetActive(true);
		GameObject right = WorldObjects.Make("CargoShipMotorRight", null, at + Vector3.right * 1.5f, typeof(CargoShipMotor));
		WorldObjects.Box(right, new Vector3(4f, 3f, 4f)).center = new Vector3(-1.5f, -1f, 0f);
		right.GetComponent<BoxCollider>().isTrigger = true;
		right.layer = LayerMask.NameToLayer("Ignore Raycast");
		right.GetComponent<CargoShipMotor>().LeftMotor = left.transform;
		Scenes.Wake(right);
		Transform h = hull.transform, r = right.transform;
		float x = r.position.x;
		Watch.Add("Cargo clamps", () => (r.position.x - x > 1.3f ? "open" : r.position.x > x ? "opening" : "shut") + ", the hull " +
			(h.GetComponent<Rigidbody>().isKinematic ? "held" : "dropped, " + (h.GetComponent<Collider>().bounds.min.y - 1f).ToString("0") + " above the ground"));
	}
}
