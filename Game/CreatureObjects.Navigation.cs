using UnityEngine;
using UnityEngine.AI;

// What the start registers for navigation: each level's ground as the walkable mesh its agents move on; the
// companion bots on the mesh where the level scripts name them (the lab's security bot, Lab1.SecurityBots, and MQ,
// the main quarters' bot that the CompanionBotManager makes follow the player once the main quarters have their
// power back); and lines for the output: how the critter and the security bot close in on the player, the player's
// health in the cave, the first aid kit's units and the level's music.
public static partial class CreatureObjects
{
	public const string MQBotLevel = "Hibernation";

	public const string MusicLevel = "Storage2";

	static void RegisterNavigation()
	{
		foreach (string level in MenuScenes.LevelNames)
			NavMesh.AddWalkableArea(LevelScenes.GroundBounds(level));
		Scenes.AddTo("CaveMain", WatchCritter);
		Scenes.AddTo("Lab1", BuildLabSecurityBot);
		Scenes.AddTo(MQBotLevel, BuildMQBot);
		Scenes.AddTo(PlayerPrefab.BodyLevel, WatchFirstAid);
		Scenes.AddTo(MusicLevel, WatchMusic);
	}

	// The units left in the body level's first aid kit, in the level or in the player's inventory.
	static void WatchFirstAid()
	{
		FirstAid kit = GameObject.Find("FirstAid1").GetComponent<FirstAid>();
		Watch.Add("FirstAid1", () => kit.GetUnitsLeft() + " units");
	}

	// The critter as its script measures its way to the player, its bites, and the player's health.
	static void WatchCritter()
	{
		EnemyCritterOnNavMesh critter = GameObject.Find("Critter1").GetComponent<EnemyCritterOnNavMesh>();
		Watch.Add("Critter1 to the player", () =>
		{
			float d = (float)Own(critter, "playerDistance");
			return d > 0f ? Mathf.RoundToInt(d / 5f) * 5 + " units" : "";
		});
		Watch.Add("Player's health", () => GameObject.FindWithTag("Player").GetComponent<PlayerManager>().GetPlayerAttributes().GetHealth().ToString("f0"));
		// Each bite, as the critter registers its hit on the player (the time of its last).
		Watch.Add("Critter1 bit the player", () =>
		{
			float t = (float)Own(critter, "lastTimeTargetAttackHit");
			return t > 0f ? "at " + t.ToString("f1") + " s" : "";
		});
	}

	// The lab: its security bot on the mesh, which the level lists, and how SecurityBot1 comes to the player.
	static void BuildLabSecurityBot()
	{
		CompanionBotOnNavMesh bot = CompanionBot("LabSecurityBot1", NearSpawnXZ("Lab1", -10f, 60f), "SecurityBot",
			NearSpawnXZ("Lab1", 10f, 60f), NearSpawnXZ("Lab1", -10f, 75f));
		bot.DoSecurity = true;
		bot.CheckForAccessToken = true;
		bot.RequestedAccessTokenPDK = "lab1_security_requested_access_token";
		bot.gameObject.SetActive(true);
		GameObject.Find("Lab1").GetComponent<Lab1>().SecurityBots = new[] { bot };
		Watch.Add("LabSecurityBot1", () => Describe(bot));

		SecurityBotOnNavMesh security = GameObject.Find("SecurityBot1").GetComponent<SecurityBotOnNavMesh>();
		Watch.Add("SecurityBot1 way", () =>
		{
			SecurityRobotState state = (SecurityRobotState)Own(security, "state");
			Vector3 to = security.GetComponent<NavMeshAgent>().destination - GameObject.FindWithTag("Player").transform.position;
			bool arrived = state == SecurityRobotState.MovingTowardsPlayer && new Vector2(to.x, to.z).magnitude < 2f && security.ReachedDestination();
			return state + (arrived ? ", arrived " + Mathf.RoundToInt((float)Own(security, "playerDistance")) + " units from the player" : "");
		});
	}

	// MQ in the main quarters: on its rounds between two points ahead of the spawn point, left and right; the
	// CompanionBotManager makes it follow the player once restored_hibernation_power is set.
	static void BuildMQBot()
	{
		Navigation();
		CompanionBotOnNavMesh bot = CompanionBot("CompanionBotMainQuarters", NearSpawnXZ(MQBotLevel, -10f, 20f), "MainQuartersRobot",
			NearSpawnXZ(MQBotLevel, 10f, 20f), NearSpawnXZ(MQBotLevel, -10f, 30f));
		bot.gameObject.SetActive(true);
		GameObject go = Scenes.Make("CompanionBotManager", null, typeof(CompanionBotManager));
		CompanionBotManager manager = go.GetComponent<CompanionBotManager>();
		manager.MQBot = bot;
		manager.MQBotFollowPlayerOnPDK = "restored_hibernation_power";
		go.SetActive(true);
		Watch.Add("CompanionBotMainQuarters", () => Describe(bot));
	}

	// A wheeled bot on the mesh (inactive, to be set up and woken): its head with the lens it sees through, its
	// wheels, the voice it speaks with (its JSON key), and the points of its rounds. Its agent holds it a unit above
	// the ground, where it is placed; its body is kinematic while the agent moves it (the bot lets it fall when it dies).
	public static CompanionBotOnNavMesh CompanionBot(string name, Vector3 home, string voice, params Vector3[] rounds)
	{
		GameObject go = Scenes.Make(name, null, typeof(Rigidbody), typeof(NavMeshAgent), typeof(GameDataSerializable),
			typeof(InteractiveRobot), typeof(CompanionBotOnNavMesh));
		go.tag = "SentryRobot";
		go.transform.position = home;
		go.GetComponent<Rigidbody>().isKinematic = true;
		go.GetComponent<NavMeshAgent>().baseOffset = 1f;
		go.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		go.GetComponent<InteractiveRobot>().JSONKeyName = voice;
		Transform head = Child(go.transform, "Head", typeof(Light), typeof(RobotSpeechLight));
		head.localPosition = Vector3.up;
		Child(head, "Lens", typeof(InteractiveRobotAperture));
		Child(go.transform, "LeftWheel");
		Child(go.transform, "RightWheel");
		CompanionBotOnNavMesh bot = go.GetComponent<CompanionBotOnNavMesh>();
		bot.PatrolPoints = new GameObject[rounds.Length];
		for (int i = 0; i < rounds.Length; i++)
		{
			bot.PatrolPoints[i] = new GameObject(name + "Round" + (i + 1));
			bot.PatrolPoints[i].transform.position = rounds[i];
		}
		Wire(go);
		return bot;
	}

	// What a bot is doing (its state, which it keeps to itself), and while it comes to the player how far from
	// him it measures itself (its squared distance).
	static string Describe(CompanionBotOnNavMesh bot)
	{
		switch ((CompanionRobotState)Own(bot, "state"))
		{
			case CompanionRobotState.AtHome: return "at home";
			case CompanionRobotState.MovingTowardsPatrolPoint: return "on its rounds";
			case CompanionRobotState.MovingTowardsPlayer:
				float off = Mathf.Sqrt((float)Own(bot, "playerDistance"));
				return (bot.FollowPlayer ? "following the player" : "coming to the player") + (off > 0f ? ", " + Mathf.RoundToInt(off) + " units off" : "");
			case CompanionRobotState.ConversingWithPlayer: return "talking with the player";
			case CompanionRobotState.MovingTowardsHome: return "going home";
			default: return "investigating";
		}
	}

	// The clip the level's music plays: the level's theme or one of the alternate themes.
	static void WatchMusic()
	{
		Watch.Add("Music", () =>
		{
			GameMusicManager music = Object.FindObjectOfType<GameMusicManager>();
			AudioClip clip = ((AudioSource)Own(music, "musicAudioSource")).clip;
			int alternate = System.Array.IndexOf(music.AlternateThemes, clip);
			return clip == null ? "none" : alternate >= 0 ? "alternate theme " + (alternate + 1) : clip.name;
		});
	}
}
