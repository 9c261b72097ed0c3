using System;
using UnityEngine;

// What the start registers for the sky over the surface: at the landing site a distant ship flying its loop
// (AtmosphereShip), something streaking across the sky every 75 s (SkyProjectile), two birds wheeling over the
// terrain (LowPolyBird1), a sand beetle under the sand ahead (SandBeetle), and the meteor that strikes 30 s after
// the player has talked with MQ there, knocking him out into the dream (MeteorCrash); in the canyon Lucie, the
// mystery ship, which comes down once the comm tower is rebooted and lifts off with the player aboard to the
// Cyririx facility (MysteryShip). The start builds no hull for her: the player walks in to her hold.
public static partial class CreatureObjects
{
	public const string SkyLevel = "LandingSite";

	public const string LucieLevel = "Canyon";

	static void RegisterSky()
	{
		Scenes.AddTo(SkyLevel, BuildSky);
		Scenes.AddTo(SkyLevel, BuildMeteor);
		Scenes.AddTo(LucieLevel, BuildLucie);
	}

	// A point high over the level: X units right of the spawn point, Z ahead, Y up.
	static Transform SkyPoint(string name, string level, float x, float y, float z)
	{
		Transform t = new GameObject(name).transform;
		t.position = NearSpawnXZ(level, x, z) + Vector3.up * y;
		return t;
	}

	static void BuildSky()
	{
		GameObject ship = Scenes.Make("AtmosphereShip1", null, typeof(MeshRenderer), typeof(AtmosphereShip));
		ship.transform.position = NearSpawnXZ(SkyLevel, -400f, 600f) + Vector3.up * 300f;
		AtmosphereShip a = ship.GetComponent<AtmosphereShip>();
		a.SmokeTrail = Child(ship.transform, "SmokeTrail", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		a.TravelPoints = new[] { SkyPoint("ShipTravelPoint1", SkyLevel, 400f, 300f, 600f), SkyPoint("ShipTravelPoint2", SkyLevel, -400f, 300f, 600f) };
		Scenes.Wake(Wire(ship));
		Renderer shown = ship.GetComponent<Renderer>();
		Watch.Add("AtmosphereShip1", () => (shown.enabled ? "flying" : "hidden") + (a.SmokeTrail.isPlaying ? ", trailing smoke" : "") + ", " +
			Mathf.RoundToInt((ship.transform.position - a.TravelPoints[0].position).magnitude / 100f) * 100 + " units from its first travel point");

		GameObject streak = Scenes.Make("SkyProjectile1", null, typeof(AudioSource), typeof(ParticleSystem), typeof(SkyProjectile));
		SkyProjectile p = streak.GetComponent<SkyProjectile>();
		p.TargetCoordinates = new[] { new SkyCoordinate { FromPosition = NearSpawnXZ(SkyLevel, -800f, 500f) + Vector3.up * 400f,
			ToPosition = NearSpawnXZ(SkyLevel, 800f, 500f) + Vector3.up * 350f } };
		streak.transform.position = p.TargetCoordinates[0].FromPosition;
		Scenes.Wake(Wire(streak));
		ParticleSystem trail = streak.GetComponent<ParticleSystem>();
		Watch.Add("SkyProjectile1", () => trail.isPlaying ? "streaking across the sky, " + Mathf.RoundToInt((streak.transform.position -
			p.TargetCoordinates[0].FromPosition).magnitude / 400f) * 400 + " units along" : "out of sight");

		// The terrain the birds fly over: its size spans the level's ground; they fly 4 units over its top.
		GameObject terrain = Scenes.Make("Terrain", null, typeof(Terrain));
		terrain.GetComponent<Terrain>().terrainData.size = new Vector3(400f, 40f, 250f);
		terrain.SetActive(true);
		for (int i = 1; i <= 2; i++)
		{
			GameObject bird = Scenes.Make("LowPolyBird" + i, null, typeof(Animator), typeof(LowPolyBird1));
			bird.transform.position = NearSpawnXZ(SkyLevel, 30f * i, 40f);
			bird.SetActive(true);
			LowPolyBird1 b = bird.GetComponent<LowPolyBird1>();
			Watch.Add(bird.name, () => string.Format("at ({0:0}, {1:0}, {2:0}){3}", Mathf.Round(bird.transform.position.x / 50f) * 50f,
				Mathf.Round(bird.transform.position.y / 20f) * 20f, Mathf.Round(bird.transform.position.z / 50f) * 50f, (bool)Own(b, "isTilting") ? ", banking" : ""));
		}

		GameObject beetle = Scenes.Make("SandBeetle1", null, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(GameDataSerializable),
			typeof(Health), typeof(SandBeetle));
		beetle.transform.position = NearSpawnXZ(SkyLevel, 3f, 15f) + Vector3.down * 1.5f;
		beetle.GetComponent<Rigidbody>().isKinematic = true;
		beetle.GetComponent<GameDataSerializable>().GUID = "landingsite-sand-beetle-1";
		Child(beetle.transform, "GroundParticles", typeof(ParticleSystem));
		Scenes.Wake(Wire(beetle));
		Renderer seen = beetle.GetComponent<Renderer>();
		Watch.Add("SandBeetle1", () => seen.enabled ? "on the surface" : "under the sand");
	}

	// The meteor: it falls from high over the crater onto the ground ahead of the player, its light flares and
	// dies, and the blast throws him and knocks him out; the dream is the next scene (once only, by its key).
	static void BuildMeteor()
	{
		GameObject go = Scenes.Make("MeteorCrash1", null, typeof(ParticleSystem), typeof(MeteorCrash));
		MeteorCrash m = go.GetComponent<MeteorCrash>();
		m.OnTriggerPDK = "talked_to_mq_at_landing";
		m.StartPosition = SkyPoint("MeteorStart", SkyLevel, -300f, 400f, 600f);
		m.EndPosition = SkyPoint("MeteorEnd", SkyLevel, 0f, 0f, 40f);
		go.transform.position = m.StartPosition.position;
		m.ExplosionLight = Child(go.transform, "ExplosionLight", typeof(Light)).GetComponent<Light>();
		m.ExplosionLight.enabled = false;
		m.ExplosionLight.intensity = 8f;
		m.CraterImpactParticles = Child(m.EndPosition, "CraterImpactParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		m.SolarArrayExplosion = Child(m.EndPosition, "SolarArrayExplosion", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		m.PlayerExplosionPosition = m.EndPosition;
		m.LoadSceneOnImpact = "Dream";
		m.LoadSceneOnImpactPDK = "meteor_knocked_out_seb";
		m.DreamSceneChangeAudio = Scenes.Wake(Scenes.Wire(Scenes.Make("DreamSceneChangeAudio", null, typeof(AudioSource),
			typeof(SceneChangeAudio)))).GetComponent<SceneChangeAudio>();
		m.ExplosionBlastSoundFX = Child(go.transform, "ExplosionBlastSoundFX", typeof(AudioSource)).GetComponent<AudioSource>();
		Scenes.Wake(Wire(go));
		ParticleSystem smoke = go.GetComponent<ParticleSystem>();
		Watch.Add("MeteorCrash1", () => !(bool)Own(m, "triggered") ? "waiting" : smoke.isPlaying ? "falling, " +
			Mathf.RoundToInt(Vector3.Distance(go.transform.position, m.EndPosition.position) / 100f) * 100 + " units off" :
			m.ExplosionLight.enabled ? "struck, its light " + m.ExplosionLight.intensity.ToString("f0") : (bool)Own(m, "busy") ? "on its way" : "struck");
	}

	// Lucie: her door, the engines' damage zone and heat, her hold (a trigger that knows when the player is
	// aboard), and the points she comes down by; first she hangs far off over the canyon, drifting toward the
	// facility. The terrain she flies over sets her ceiling.
	static void BuildLucie()
	{
		GameObject terrain = Scenes.Make("WorldCreatorTerrain", null, typeof(Terrain));
		terrain.GetComponent<Terrain>().terrainData.size = new Vector3(600f, 120f, 600f);
		terrain.SetActive(true);
		GameObject go = Scenes.Make("Lucie", null, typeof(Rigidbody), typeof(CollisionTrigger), typeof(MysteryShip));
		go.transform.position = NearSpawnXZ(LucieLevel, -300f, 400f) + Vector3.up * 150f;
		go.GetComponent<Rigidbody>().isKinematic = true;
		GameObject door = Scenes.Make("LucieDoor", go.transform, typeof(BoxCollider), typeof(Rigidbody), typeof(Activatable),
			typeof(GameDataSerializable), typeof(StandardDoor));
		door.transform.localPosition = new Vector3(3f, 0f, -4f);
		door.GetComponent<BoxCollider>().size = new Vector3(0.2f, 4f, 2f);
		door.GetComponent<Rigidbody>().isKinematic = true;
		door.GetComponent<GameDataSerializable>().GUID = "canyon-lucie-door";
		Scenes.Make("EngineTriggerDamageZone", go.transform, typeof(BoxCollider), typeof(TriggerDamageZone)).GetComponent<BoxCollider>().isTrigger = true;
		Child(Child(go.transform, "Lucie"), "HeatEffect", typeof(ParticleSystem));
		GameObject hold = Scenes.Make("LucieHold", go.transform, typeof(BoxCollider), typeof(MonitorPlayerTrigger));
		hold.GetComponent<BoxCollider>().isTrigger = true;
		hold.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 6f);
		MysteryShip ship = go.GetComponent<MysteryShip>();
		ship.LucieMonitorPlayerTrigger = hold.GetComponent<MonitorPlayerTrigger>();
		ship.CyririxFacility = SkyPoint("CyririxFacility", LucieLevel, 2000f, 150f, 3000f);
		ship.MysteryShipEmergencyPrepareLandingPosition = SkyPoint("LuciePrepareLanding", LucieLevel, -14f, 30f, 0f);
		ship.MysteryShipEmergencyPosition = SkyPoint("LucieLanding", LucieLevel, -14f, 0f, 0f);
		ship.EngineParticleSystems = new[] { Child(go.transform, "Engine", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
		Child(ship.EngineParticleSystems[0].transform, "EngineLight", typeof(Light));
		Wire(go);
		ship.PowerCouplerObjectInteractionTrigger = null;
		ship.InternalCullingArea = null;
		Scenes.Wake(go);
		Watch.Add("Lucie", () =>
		{
			float off = Vector3.Distance(go.transform.position, ship.MysteryShipEmergencyPosition.position);
			return ((bool)Own(ship, "leaveLevel") ? "lifting off" : (bool)Own(ship, "landed") ? "landed" : (bool)Own(ship, "readyToLand") ?
				"coming down" : (bool)Own(ship, "startedLanding") ? "coming in to land" : "far off") + ", " + Mathf.RoundToInt(off / 100f) * 100 +
				" units from her landing place" + ((bool)Own(ship, "isPlayerInside") ? ", the player aboard" : "");
		});
	}
}
