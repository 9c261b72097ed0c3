using System;
using UnityEngine;

// What the start registers for the critter nest of the small cave, 48 units to the right of the spawn point: the
// spawner (EnemyCritterSpawnManager) that, with the player within 40 units (or the nest just hit), opens its two
// spawn points (NestSpawnPoint) and spawns critters (RuntimeSpawn/CaveCritter, which spray their toxin) up to four;
// its home nest (CritterHomeNest), which shakes as they come and dies once the fourth is out, leaving its dead mesh,
// its spores and its remains (DeadGOMeshHandler; the remains thud as they tumble and settle, DeadGoCollisionAudio);
// the tendrils twitching on it (SymbioticJoint); on the way there a rock perch (HighGround), and half right before
// the player an explosive charge with a 30 s fuse: its blast breaks the perch, whose fall kills the critters about
// it, each leaving its remains in a burst of particles (DeadGOParticles).
public static partial class CreatureObjects
{
	public const string NestLevel = "CaveSmall";

	static void RegisterNests()
	{
		Resources.RegisterPrefab("RuntimeSpawn/CaveCritter", BuildCaveCritter);
		Resources.RegisterPrefab("CritterRemains", () => Remains("CritterRemains", typeof(DeadGOParticles)));
		Resources.RegisterPrefab("NestRemains", () => Remains("NestRemains"));
		Scenes.AddTo(NestLevel, BuildNest);
	}

	// The critter a nest spawns (its agent, named as the prefab): a critter of the cave that leaves its remains, and
	// sprays its toxin (a spray 10 units long from its head, which tells what it reaches) at the player within 10 units.
	static GameObject BuildCaveCritter()
	{
		EnemyCritterOnNavMesh c = Critter("CaveCritter", null, Vector3.zero);
		c.DeadGO = (GameObject)Resources.Load("CritterRemains", typeof(GameObject));
		ParticleSystem spray = Child(c.transform, "ToxicSpray", typeof(ParticleSystem), typeof(CombatParticleSystem)).GetComponent<ParticleSystem>();
		spray.transform.localPosition = new Vector3(0f, 0.5f, 1.5f);
		spray.startSpeed = 10f;
		spray.startLifetime = 1f;
		ParticleSystem.CollisionModule collision = spray.collision;
		collision.enabled = true;
		collision.sendCollisionMessages = true;
		c.transform.parent.name = "CaveCritter";
		return c.transform.parent.gameObject;
	}

	// A dead thing's remains: a body that thuds (with a puff of dust) as it tumbles, then settles.
	static GameObject Remains(string name, params Type[] more)
	{
		GameObject go = Scenes.Make(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(DeadGoCollisionAudio));
		foreach (Type t in more)
			go.AddComponent(t);
		go.GetComponent<BoxCollider>().size = new Vector3(2f, 0.5f, 2f);
		go.GetComponent<DeadGoCollisionAudio>().CollisionParticlePrefab = Scenes.Make("RemainsDust", null, typeof(ParticleSystem));
		Wire(go);
		go.SetActive(true);
		return go;
	}

	static void BuildNest()
	{
		Navigation();
		Vector3 at = NearSpawnXZ(NestLevel, 48f, 0f);
		GameObject root = Scenes.Make("CritterNest1", null, typeof(GameDataSerializable), typeof(EnemyCritterSpawnManager));
		root.transform.position = at;
		root.GetComponent<GameDataSerializable>().GUID = "cavesmall-critter-nest-1";
		EnemyCritterSpawnManager spawner = root.GetComponent<EnemyCritterSpawnManager>();
		spawner.RaycastLayer = LayerMask.GetMask("TerrainLayer");
		spawner.MaxNumEnemies = 4;
		spawner.MinDurationBetweenSpawnEvents = 5f;
		spawner.DistanceShouldSpawnFromPlayer = 40f;
		spawner.SpawnEnemies = new[] { (GameObject)Resources.Load("RuntimeSpawn/CaveCritter", typeof(GameObject)) };
		spawner.SpawnPoints = new Transform[2];
		for (int i = 0; i < 2; i++)
		{
			Transform p = Child(root.transform, "NestSpawnPoint" + (i + 1), typeof(Animator), typeof(GameDataSerializable), typeof(NestSpawnPoint));
			p.localPosition = new Vector3(i == 0 ? -5f : 5f, 1f, 0f);
			p.GetComponent<GameDataSerializable>().GUID = "cavesmall-nest-spawn-point-" + (i + 1);
			p.GetComponent<NestSpawnPoint>().OpenParticles = Child(p, "OpenParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			spawner.SpawnPoints[i] = p;
		}

		// The home nest: a kinematic mound the player can strike, its health ending as it has spawned its last.
		Transform nest = Child(root.transform, "CritterHomeNest1", typeof(Rigidbody), typeof(BoxCollider), typeof(MeshFilter),
			typeof(GameDataSerializable), typeof(Health), typeof(CritterHomeNest), typeof(DeadGOMeshHandler));
		nest.GetComponent<Rigidbody>().isKinematic = true;
		nest.GetComponent<BoxCollider>().size = new Vector3(3f, 2f, 3f);
		nest.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "NestMesh" };
		nest.GetComponent<GameDataSerializable>().GUID = "cavesmall-critter-home-nest-1";
		CritterHomeNest home = nest.GetComponent<CritterHomeNest>();
		home.SpawnEventParticles = Child(nest, "SpawnEventParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		DeadGOMeshHandler dead = nest.GetComponent<DeadGOMeshHandler>();
		dead.DeadGO = (GameObject)Resources.Load("NestRemains", typeof(GameObject));
		dead.PostDeathParticleSystem = Child(nest, "DeathSpores", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		spawner.HomeNest = home;
		// Its tendrils swell as the player comes near (and as it is hurt), and wilt when it dies.
		SymbioticJoint tendril = null;
		for (int i = 0; i < 3; i++)
		{
			tendril = Child(nest, "Tendril" + (i + 1), typeof(SymbioticJoint)).GetComponent<SymbioticJoint>();
			tendril.transform.localPosition = new Vector3(i - 1f, 1f, 0f);
			tendril.HealthMonitor = nest.GetComponent<Health>();
		}
		Wire(root);
		Scenes.Wake(root);

		HighGround perch = Perch("HighGround1", NearSpawnXZ(NestLevel, 13f, -14f));
		Explosive charge = ExplosiveCharge("nxt3explosive2", LevelScenes.NearSpawn(NestLevel, 45f, 4f));
		charge.WaitToExplodeTime = 30f;

		Health health = nest.GetComponent<Health>();
		Watch.Add("CritterNest1", () => (int)Own(spawner, "spawnEnemyCount") + " critters spawned; home nest " +
			(health.IsDead() ? "dead, " + nest.GetComponent<MeshFilter>().sharedMesh.name : "health " + health.Amount.ToString("f0")) +
			((bool)Own(home, "isShaking") ? ", shaking" : ""));
		foreach (Transform p in spawner.SpawnPoints)
		{
			Animator a = p.GetComponent<Animator>();
			ParticleSystem ps = p.GetComponent<NestSpawnPoint>().OpenParticles;
			Watch.Add(p.name, () => "TransitionState " + a.GetInteger("TransitionState") + (ps.isPlaying ? ", particles" : ""));
		}
		Watch.Add("Nest tendril", () => "height " + tendril.transform.localScale.y.ToString("f1"));
		Watch.Add("CaveCritters", CaveCritters);
		Watch.Add("Remains", DescribeRemains);
		Watch.Add("Toxic spray", DescribeSpray);
		Watch.Add("nxt3explosive2", () => (bool)Own(charge, "exploded") ? "gone off" : !charge.IsPlayerActivated() ? "safe" :
			(bool)Own(charge, "isWaitingToExplode") ? "armed, its fuse running" : "armed");
		Watch.Add("HighGround1", () => perch.health.Amount <= 0f ? "broken" : "health " + perch.health.Amount.ToString("f0"));
	}

	// A low rock perch that critters land on (tagged for them to find, with two landing sites on top); a blast
	// breaks it (its Cullee lets the blast find its health).
	static HighGround Perch(string name, Vector3 at)
	{
		GameObject go = Scenes.Make(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(GameDataSerializable), typeof(Health), typeof(HighGround));
		go.tag = "HighGround";
		go.transform.position = at + Vector3.down * 0.25f;
		go.GetComponent<Rigidbody>().isKinematic = true;
		go.GetComponent<BoxCollider>().size = new Vector3(3f, 1.5f, 3f);
		go.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		go.GetComponent<Health>().Amount = 40f;
		HighGround perch = go.GetComponent<HighGround>();
		perch.health = go.GetComponent<Health>();
		perch.LandingSites = new[] { Child(go.transform, "LandingSite1"), Child(go.transform, "LandingSite2") };
		perch.LandingSites[0].localPosition = new Vector3(-1f, 0.75f, 0f);
		perch.LandingSites[1].localPosition = new Vector3(1f, 0.75f, 0f);
		go.AddComponent<Cullee>();
		Wire(go);
		go.SetActive(true);
		return perch;
	}

	// The spawned critters: how many are about and how many dead.
	static string CaveCritters()
	{
		int alive = 0, dead = 0;
		foreach (EnemyCritterOnNavMesh c in UnityEngine.Object.FindObjectsOfType<EnemyCritterOnNavMesh>())
			if (c.name.StartsWith("CaveCritter"))
				if (c.GetHealth().IsDead())
					dead++;
				else
					alive++;
		return alive + " about, " + dead + " dead";
	}

	// Whether a toxic spray (CombatParticleSystem) reaches the player now (within the last second), or has.
	static string DescribeSpray()
	{
		float last = -1f;
		foreach (CombatParticleSystem c in UnityEngine.Object.FindObjectsOfType<CombatParticleSystem>())
			last = Mathf.Max(last, (float)Own(c, "lastHitTime"));
		return last < 0f ? "" : Time.time - last < 1f ? "reaching the player" : "has reached the player";
	}

	// Each dead thing's remains: its thuds (DeadGoCollisionAudio counts them), whether it still tumbles, and the
	// burst of particles a critter's remains give as they appear.
	static string DescribeRemains()
	{
		string s = "";
		foreach (DeadGoCollisionAudio r in UnityEngine.Object.FindObjectsOfType<DeadGoCollisionAudio>())
		{
			DeadGOParticles p = r.GetComponent<DeadGOParticles>();
			s += (s == "" ? "" : "; ") + r.name.Replace("(Clone)", "") + " " + (int)Own(r, "_played") + " thuds, " +
				(r.GetComponent<Rigidbody>().isKinematic ? "settled" : "tumbling") + (p && p.CollisionParticleSystem.isPlaying ? ", particles" : "");
		}
		return s;
	}
}
