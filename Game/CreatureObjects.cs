using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;

// What the start registers for the creatures and robots (and the environment): the objects put into
// the levels, built as their scripts find their parts (children by name, components, tags).
public static partial class CreatureObjects
{
	public static void Register()
	{
		// Health reads its damage per hit from this asset when none is set on it.
		Resources.RegisterAsset("HealthValues/default_health_values", () => ScriptableObject.CreateInstance<HealthValues>());
		Scenes.AddTo("CaveMain", BuildCaveMain);
		Scenes.AddTo("Lab1", BuildLab);
		Scenes.AddTo("LandingSite", () => BuildStorm("LandingSite"));
		Scenes.AddTo("Canyon", () => BuildStorm("Canyon"));
		Scenes.AddTo("Storage1", BuildStorage);
		// The security bot's speech: clips of its own lines.
		foreach (string key in new[] { "SecurityBot_h1", "SecurityBot_g1", "WarningYouAreNotProperlyEquipped", "HelloNataliya", "HelloLeif", "CollisionMessage1" })
			StoryObjects.Clip("Audio/Dialogue/SecurityBot/" + key, 2f);
		RegisterProtector();
		RegisterCompanion();
		RegisterEmp();
		RegisterNavigation();
		RegisterNests();
		RegisterSmall();
		RegisterLab();
		RegisterSky();
		RegisterAliens();
	}

	// A thing the player takes up, holds and throws (a charge, a flare, a bomb): a 0.4 box with the scripts
	// given, among the clues his sight finds; 10 kg, as the items: a drop (an impulse of 50) tosses it a step or a few.
	public static GameObject Throwable(string name, Vector3 position, params Type[] scripts)
	{
		GameObject go = Scenes.Make(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer),
			typeof(GameDataSerializable), typeof(RigidbodyAudio), typeof(Cullee), typeof(Activatable));
		foreach (Type t in scripts)
			go.AddComponent(t);
		go.transform.position = position;
		go.layer = LayerMask.NameToLayer("Clues");
		go.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
		go.GetComponent<Rigidbody>().mass = 10f;
		go.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		go.GetComponent<RigidbodyAudio>().Throwable = true;
		return go;
	}

	// An explosive charge (NXT3): armed by the player (its fuse lit), it goes off 2 s after it lands
	// from a throw or a drop; the blast hurts the player by his distance from it.
	public static Explosive ExplosiveCharge(string name, Vector3 position)
	{
		GameObject go = Throwable(name, position, typeof(Explosive));
		Child(go.transform, "Fuse", typeof(ParticleSystem));
		Child(go.transform, "FuseLight", typeof(Light));
		Child(go.transform, "HealthDamageTypeNXT3Explosion", typeof(ParticleSystem));
		Wire(go);
		Explosive e = go.GetComponent<Explosive>();
		e.DeadGO = null;
		go.SetActive(true);
		LevelScenes.Stand(go);
		return e;
	}

	// A lit emergency flare (its smoke going) that the player can take up, hold and throw; a critter it strikes
	// takes an ion burn (Health.OnCollisionEnter).
	public static GameObject Flare(string name, Vector3 position)
	{
		GameObject go = Throwable(name, position, typeof(EmergencyFlare));
		go.GetComponent<EmergencyFlare>().Smoke = Child(go.transform, "Smoke", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		Wire(go);
		go.SetActive(true);
		LevelScenes.Stand(go);
		return go;
	}

	// The storage: an explosive charge at the player's feet, and a fire burning ahead of him (its flames
	// hurt him, a fire extinguisher's cold spray puts it out, a flamethrower's flames light it again).
	static void BuildStorage()
	{
		Explosive charge = ExplosiveCharge("nxt3explosive1", NearSpawnXZ("Storage1", 0f, 2f));
		// Armed, its 2 s fuse running from its first touch once let go, gone off: as the charge keeps them.
		Watch.Add("nxt3explosive1", () => (bool)Own(charge, "exploded") ? "gone off" : !charge.IsPlayerActivated() ? "safe" :
			(bool)Own(charge, "isWaitingToExplode") ? "armed, its fuse running" : "armed");
		Watch.Add("Player's head and torso", HeadAndTorso);
		InteractiveFire burning = Fire("Fire1", NearSpawnXZ("Storage1", 0f, 8f), "storage1-fire-1");
		burning.StopBurningPDK = "put_out_storage_fire";
		Watch.Add("Fire1", () => (bool)Own(burning, "isBurning") ? "burning" : "out");

		// On the player's right, a terminal that brings back the level's power (its menu item activates the
		// level's power trigger): the level loses its power as it starts, and its lights go dark till then.
		// Turned to face him (where the player's camera goes when he focusses on it comes round with it).
		WorldObjects.BuildTerminal("StorageTerminal1", "Storage Terminal", NearSpawnXZ("Storage1", 2f, 0f)).transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		GameObject power = WorldObjects.Make("TriggerLevelPower1", null, NearSpawnXZ("Storage1", 0f, -30f), typeof(Activatable), typeof(TriggerLevelPower));
		power.GetComponent<TriggerLevelPower>().RestoredPowerPDK = "restored_storage1_power";
		Scenes.Wake(WorldObjects.Wire(power));
	}

	// The outdoor sand storm of the surface levels: its ground dust and the storm's own particles; it
	// follows the player, eases the fog toward its heavy or light look and takes his air when his helmet
	// is open. With it, the sky's time of day (the level's TimeOfDay) and the fog.
	static void BuildStorm(string level)
	{
		GameObject go = Scenes.Make("OutdoorStorm", null, typeof(ParticleSystem), typeof(OutdoorStorm));
		GameObject sand = Scenes.Make("Sandstorm_Particles_Efficient", go.transform, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
		sand.SetActive(true);
		OutdoorStorm storm = go.GetComponent<OutdoorStorm>();
		Wire(go);
		go.SetActive(true);
		Watch.Add("OutdoorStorm", () => Own(storm, "stormState").ToString().ToLowerInvariant());
		Watch.Add("TimeOfDay", () =>
		{
			TimeOfDay t = UnityEngine.Object.FindObjectOfType<TimeOfDay>();
			return t ? (t.InStorm() ? "ion storm" : "clear") + ", sky weather profile " + t.SkyController.GetWeatherNumber() : "";
		});
	}

	// Near where the level puts the player when it is started on its own: X units to the right, Z ahead
	// (LevelScenes.NearSpawn places by a bearing and a distance).
	static Vector3 NearSpawnXZ(string level, float x, float z)
	{
		return LevelScenes.SpawnPosition(level, "SpawnPointIntroduction") + new Vector3(x, 0f, z);
	}

	static void BuildCaveMain()
	{
		Navigation();
		Transform critters = new GameObject("Critters").transform;
		EnemyCritterOnNavMesh critter = Critter("Critter1", critters, NearSpawnXZ("CaveMain", 0f, 90f));
		Watch.Add("Critter1", () => Describe(critter));
		EnemyCritterOnNavMesh second = Critter("Critter2", critters, NearSpawnXZ("CaveMain", -30f, 95f));
		Flare("EmergencyFlare1", NearSpawnXZ("CaveMain", -12.5f, 70f));
		Watch.Add("Critter2", () => Describe(second));

		MiningDroidTurret turret = Turret("MiningDroidTurret1", NearSpawnXZ("CaveMain", 10f, 40f));
		Watch.Add("MiningDroidTurret1", () => turret.GetTurretDetectionState() + ", " + Bearing(turret.transform) + " degrees off the player");
		Watch.Add("MiningDroidTurret1 rounds", Rounds);
		Watch.Add("Player's head and torso", HeadAndTorso);
	}

	// A mining droid's turret standing alone, facing back along the level toward where the player comes
	// from, with its pool of rounds (each hurts the player it hits).
	public static MiningDroidTurret Turret(string name, Vector3 position)
	{
		GameObject go = Scenes.Make(name, null, typeof(MiningDroidTurret), typeof(BoxCollider));
		go.transform.position = position;
		go.transform.rotation = Quaternion.LookRotation(Vector3.back);
		Transform point = new GameObject("TurretPoint").transform;
		point.SetParent(new GameObject("Weapon").transform, false);
		point.parent.SetParent(go.transform, false);
		GameObject round = Scenes.Make("DroidRound", null, typeof(Rigidbody), typeof(SphereCollider), typeof(Projectile),
			typeof(PlayerCollisionDamage));
		MiningDroidTurret t = go.GetComponent<MiningDroidTurret>();
		t.ProjectilePrefab = round;
		// The turret does not push its rounds: each flies off with the turret's speed, for its time limit.
		round.GetComponent<Projectile>().Speed = t.ProjectileSpeed;
		round.GetComponent<Projectile>().LifeTime = t.ProjectileTimeLimit;
		// It flies straight: no gravity on it.
		round.GetComponent<Rigidbody>().useGravity = false;
		// Rounds in flight are no ground or wall to the player's walker.
		round.layer = LayerMask.NameToLayer("Ignore Raycast");
		Wire(go);
		t.TestPositionCube = null;
		go.SetActive(true);
		return t;
	}

	// How many turret rounds are in flight, and whether one is aimed at the player (its target, as the turret set it).
	static string Rounds()
	{
		int n = 0;
		bool at = false;
		GameObject p = GameObject.FindWithTag("Player");
		foreach (Projectile r in UnityEngine.Object.FindObjectsOfType<Projectile>())
			if (r.GetComponent<PlayerCollisionDamage>())
			{
				n++;
				at |= p && (Transform)Own(r, "target") == p.transform;
			}
		return n + " in flight" + (at ? ", one aimed at the player" : "");
	}

	// How far (in whole degrees, rounded to tens) T faces away from the player.
	public static int Bearing(Transform t)
	{
		GameObject p = GameObject.FindWithTag("Player");
		if (!p)
			return -1;
		float a = Vector3.Angle(t.forward, p.transform.position - t.position);
		return Mathf.RoundToInt(a / 10f) * 10;
	}

	// A critter's health and where it is heading, for the output.
	static string Describe(EnemyCritterOnNavMesh c)
	{
		Health h = c.GetHealth();
		if (h.IsDead())
			return "dead" + (c.navAgent.enabled ? "" : ", at rest");
		string s = "health " + h.Amount.ToString("f0");
		if (c.navAgent.hasPath)
		{
			Vector3 d = c.navAgent.destination;
			GameObject p = GameObject.FindWithTag("Player");
			s += (p && (d - p.transform.position).sqrMagnitude < 0.01f) ? ", heading for the player" : ", heading for " + d;
		}
		return s;
	}

	// The lab: the ground shakes now and then, and the first time the player comes through the trigger ahead of him.
	static void BuildLab()
	{
		Earthquake quake = Quake(NearSpawnXZ("Lab1", 0f, 10f), "lab1-earthquake-trigger-1", "felt_first_lab_tremor");
		Watch.Add("Earthquake", () => quake.IsShaking() ? "the ground shakes" : "still");

		Navigation();
		SecurityBotOnNavMesh bot = SecurityBot("SecurityBot1", NearSpawnXZ("Lab1", 5f, 20f));
		Watch.Add("SecurityBot1", () => bot.IsTargetingPlayer() ? "targeting the player" :
			(SecurityRobotState)Own(bot, "state") == SecurityRobotState.MovingTowardsPlayer ? "coming to the player" : "on its rounds");
	}

	// A fire (an InteractiveFire under NAME at POSITION, saved under GUID): its flames hurt the player, a fire
	// extinguisher's cold spray puts it out, a flamethrower's flames light it again.
	public static InteractiveFire Fire(string name, Vector3 position, string guid)
	{
		GameObject root = Scenes.Make(name, null, typeof(AudioSource), typeof(Cullee), typeof(BoxCollider));
		root.transform.position = position;
		// What burns: a heap on the floor, which a spray reaches (particles pass through the flames' trigger).
		root.GetComponent<BoxCollider>().size = Vector3.one;
		root.GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);
		GameObject core = Scenes.Make("Core", root.transform, typeof(ParticleSystem), typeof(BoxCollider), typeof(TriggerDamageZone));
		core.GetComponent<BoxCollider>().isTrigger = true;
		core.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
		core.GetComponent<ParticleSystem>().startSize = 2f;
		core.GetComponent<TriggerDamageZone>().PlayerDamageBodyParts = new[] { HealthBodyPart.LeftLeg, HealthBodyPart.RightLeg, HealthBodyPart.Torso };
		foreach (string n in new[] { "FlickerParticles", "Smoke", "Distortion" })
			Scenes.Make(n, root.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>().startSize = 1f;
		Scenes.Make("Light", root.transform, typeof(Light));
		for (int i = 1; i <= 3; i++)
			Scenes.Make("Plane" + i, root.transform, typeof(MeshRenderer));
		GameObject fire = Scenes.Make("InteractiveFire", root.transform, typeof(GameDataSerializable), typeof(InteractiveFire));
		fire.GetComponent<GameDataSerializable>().GUID = guid;
		Scenes.Wake(Wire(root));
		return fire.GetComponent<InteractiveFire>();
	}

	// A hovering security robot: its torso with the lens it looks through, its engine, lightning
	// emitter and laser; it speaks as an interactive robot, hovers by its altitude curve and patrols.
	public static SecurityBotOnNavMesh SecurityBot(string name, Vector3 position)
	{
		GameObject go = Scenes.Make(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(NavMeshAgent), typeof(Health),
			typeof(PowerConsumer), typeof(GameDataSerializable), typeof(InteractiveRobot), typeof(SecurityBotOnNavMesh));
		go.tag = "SentryRobot";
		go.transform.position = position;
		go.transform.rotation = Quaternion.LookRotation(Vector3.back);
		go.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		go.GetComponent<InteractiveRobot>().JSONKeyName = "SecurityBot";
		Transform torso = Child(go.transform, "Torso");
		Child(torso, "Lens", typeof(InteractiveRobotAperture));
		Child(torso, "Sparks", typeof(ParticleSystem));
		Child(torso, "scanplane1", typeof(MeshRenderer));
		Child(torso, "electrocoupler1");
		Child(go.transform, "Head", typeof(Light), typeof(RobotSpeechLight));
		Transform engine = Child(go.transform, "Engine");
		Child(engine, "Thrust", typeof(ParticleSystem));
		Child(engine, "SmokeTrail", typeof(ParticleSystem));
		Child(Child(go.transform, "LightningEmitter", typeof(ParticleSystem)), "LightningEmitterLight", typeof(Light));
		Child(Child(go.transform, "Laser Housing"), "Laser", typeof(ParticleSystem));
		// Its agent holds it a unit above the ground, where it is placed.
		go.GetComponent<NavMeshAgent>().baseOffset = 1f;
		SecurityBotOnNavMesh bot = go.GetComponent<SecurityBotOnNavMesh>();
		// It bobs half a unit up and down every two seconds.
		bot.FlyingHoverAltitudeCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0.5f), new Keyframe(2f, 0f));
		Wire(go);
		bot.ScanLight = torso.Find("Lens").gameObject.AddComponent<Light>();
		go.SetActive(true);
		return bot;
	}

	// The level's Earthquake (tagged, so triggers find it; its rumble 8 s) and a 6 by 2 trigger at AT that shakes the
	// ground the first time the player comes through it.
	public static Earthquake Quake(Vector3 at, string guid, string pdk)
	{
		GameObject quakeGo = Scenes.Make("Earthquake", null, typeof(Earthquake));
		quakeGo.tag = "Earthquake";
		Earthquake quake = quakeGo.GetComponent<Earthquake>();
		quake.EarthquakeSoundEnd = SequenceScenes.Clip("EarthquakeRumble", 8f);
		Wire(quakeGo);
		quakeGo.SetActive(true);

		GameObject trigger = Scenes.Make("EarthquakeTrigger1", null, typeof(BoxCollider), typeof(GameDataSerializable), typeof(EarthquakeTrigger));
		trigger.transform.position = at;
		trigger.GetComponent<BoxCollider>().isTrigger = true;
		trigger.GetComponent<BoxCollider>().size = new Vector3(6f, 4f, 2f);
		trigger.GetComponent<GameDataSerializable>().GUID = guid;
		EarthquakeTrigger et = trigger.GetComponent<EarthquakeTrigger>();
		et.OnlyOnce = true;
		et.OnTriggerPDK = pdk;
		et.ReduceEnergyPlayerVocal = PlayerVocalAudioType.None;
		Wire(trigger);
		trigger.SetActive(true);
		return quake;
	}

	// A field the game's object keeps to itself (its state, a flag), as its own code set it.
	public static object Own(object o, string field)
	{
		return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	}

	public static Transform Child(Transform parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		return go.transform;
	}

	// An enemy critter on the navigation mesh: its agent, which moves on the mesh, and as the agent's child half a unit
	// above it the body (health, the script and the child points it looks up), which leaps off it and lands back on it.
	public static EnemyCritterOnNavMesh Critter(string name, Transform parent, Vector3 position)
	{
		GameObject agent = Scenes.Make(name + "Agent", parent, typeof(NavMeshAgent));
		agent.transform.position = position + Vector3.down * 0.5f;
		GameObject go = Scenes.Make(name, agent.transform, typeof(Rigidbody), typeof(BoxCollider), typeof(Animator),
			typeof(GameDataSerializable), typeof(Health), typeof(EnemyCritterOnNavMesh));
		go.tag = "EnemyCritter";
		go.transform.localPosition = Vector3.up * 0.5f;
		go.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		foreach (string child in new[] { "LowestPoint", "HighestPoint", "Armature", "TerrainRaycasterLF", "TerrainRaycasterRF",
			"TerrainRaycasterRB", "TerrainRaycasterLB" })
			new GameObject(child).transform.SetParent(go.transform, false);
		go.transform.Find("HighestPoint").localPosition = Vector3.up;
		go.transform.Find("LowestPoint").localPosition = Vector3.down * 0.5f;
		// Its body, from its lowest point to its highest and 2.5 units across whichever way it faces: its leap lands a unit and
		// a half before the player's eyes, and it bites him from there.
		go.GetComponent<BoxCollider>().center = new Vector3(0f, 0.25f, 0f);
		go.GetComponent<BoxCollider>().size = new Vector3(2.5f, 1.5f, 2.5f);
		// Its feet at the corners of its body: the four casts down from them give the slope of the ground it turns by.
		go.transform.Find("TerrainRaycasterLF").localPosition = new Vector3(-1.25f, -0.5f, 1.25f);
		go.transform.Find("TerrainRaycasterRF").localPosition = new Vector3(1.25f, -0.5f, 1.25f);
		go.transform.Find("TerrainRaycasterRB").localPosition = new Vector3(1.25f, -0.5f, -1.25f);
		go.transform.Find("TerrainRaycasterLB").localPosition = new Vector3(-1.25f, -0.5f, -1.25f);
		EnemyCritterOnNavMesh c = go.GetComponent<EnemyCritterOnNavMesh>();
		c.navAgent = agent.GetComponent<NavMeshAgent>();
		// Its agent stands half a unit above the ground, the body at POSITION.
		c.navAgent.baseOffset = 0.5f;
		c.navAgentTransform = agent.transform;
		// It patrols only while the player is within 60 units; farther off it waits.
		c.IdlePatrolDistance = 60f;
		// A culled object, as the game's creatures are: a spray reaches its health through it.
		go.AddComponent<Cullee>();
		Wire(go);
		// What a critter may have but this one has not: a corpse, a dead mesh to swap in, test cubes.
		c.DeadGO = null;
		c.DeadMeshTransform = null;
		c.TestPositionCube = c.TestPositionCubeRed = null;
		go.SetActive(true);
		agent.SetActive(true);
		return c;
	}

	// Scenes.Wire, with a sound in each empty list of sounds the script picks from (Scenes.FillSounds), and
	// each blank sound one second long.
	public static GameObject Wire(GameObject go)
	{
		Scenes.Wire(go);
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
		{
			Scenes.FillSounds(mb);
			for (Type t = mb.GetType(); t != null && t.Assembly == typeof(Scenes).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType == typeof(AudioClip[]))
						foreach (AudioClip c in (AudioClip[])f.GetValue(mb))
							Sound(c, f.Name);
					else if (f.FieldType == typeof(AudioClip))
						Sound((AudioClip)f.GetValue(mb), f.Name);
				}
			}
		}
		return go;
	}

	static void Sound(AudioClip c, string name)
	{
		if (c != null && c.length == 0f)
		{
			c.length = 1f;
			c.name = name;
		}
	}

	// The navigation manager that hands each agent the destination its script queued.
	static void Navigation()
	{
		Scenes.Make("NavigationMeshManager", null, typeof(NavigationMeshManager)).SetActive(true);
	}
}
