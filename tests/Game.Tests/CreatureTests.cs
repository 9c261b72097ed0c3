using System;
using UnityEngine;
using Xunit;

// Job 12, creatures and robots, as the start puts them into the levels (Game/CreatureObjects.cs).
// The engine stand-in raises collisions as bodies touch; an ion bolt's hit, whose flight the test does not play
// out, the test raises as the engine would, to the scripts of the object touched.
public partial class CreatureTests
{
	static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	// A collision of A with B as the engine reports it to A's scripts, touching at B's position.
	static void Collide(GameObject a, GameObject b)
	{
		Collision col = new Collision();
		col.collider = b.GetComponent<Collider>();
		ContactPoint cp = new ContactPoint();
		cp.point = b.transform.position;
		cp.thisCollider = a.GetComponent<Collider>();
		cp.otherCollider = col.collider;
		col.contacts = new ContactPoint[] { cp };
		a.SendMessage("OnCollisionEnter", col, SendMessageOptions.DontRequireReceiver);
	}

	// One of the player's ion bolts (the ion emulsifier's shot) striking WHAT: both sides hear of it.
	public static void IonBoltHits(GameObject what)
	{
		GameObject bolt = new GameObject("IonBolt", typeof(Rigidbody), typeof(SphereCollider), typeof(Projectile));
		bolt.transform.position = what.transform.position;
		bolt.GetComponent<Projectile>().Fire();
		Collide(what, bolt);
		Collide(bolt, what);
	}

	// The player's flames reaching WHAT: the particle collision its scripts hear of.
	static void FlamesReach(GameObject what)
	{
		GameObject flames = new GameObject("FlamethrowerParticles");
		flames.transform.position = Player.transform.position;
		what.SendMessage("OnParticleCollision", flames, SendMessageOptions.DontRequireReceiver);
	}

	[Fact]
	public void CritterReachedByThePlayersFlamesChargesAtHimBitesAndDiesOfHisShots()
	{
		GameRun.Begin("CaveMain");
		GameRun.Frames(240);
		EnemyCritterOnNavMesh critter = Find<EnemyCritterOnNavMesh>("Critter1");
		Health health = critter.GetHealth();
		Transform player = Player.transform;
		PlayerAttributes body = Player.GetPlayerAttributes();
		Assert.False(critter.navAgent.hasPath);

		// Far off it waits; the flames turn it on the player, and it charges at him (the ground under him).
		FlamesReach(critter.gameObject);
		GameRun.Frames(30);
		Assert.Equal(player.position + Vector3.down, critter.navAgent.destination);

		// It reaches him and bites (the engine tells it it has touched him).
		float before = body.GetHealth();
		Assert.True(MenuTests.Until(() => body.GetHealth() < before, 900));

		// His ion bolts wear its health down till one kills it.
		float left = health.Amount;
		IonBoltHits(critter.gameObject);
		Assert.True(health.Amount < left);
		for (int i = 0; i < 20 && !health.IsDead(); i++)
		{
			GameRun.Frames(30);
			IonBoltHits(critter.gameObject);
		}
		Assert.True(health.IsDead());
		Assert.Equal(1, GameDataManager.GetInstance().GetPlayerData("health_death_count", 0));

		// The body falls and comes to rest; its agent is switched off.
		GameRun.Frames(600);
		Assert.False(critter.navAgent.enabled);
	}

	// How far T faces away from the player, in degrees.
	static float OffPlayer(Transform t)
	{
		return Vector3.Angle(t.forward, Player.transform.position - t.position);
	}

	[Fact]
	public void MiningTurretTargetsThePlayerWithinSightTurnsToHimAndShootsHimTillHeGoesOutOfRange()
	{
		GameRun.Begin("CaveMain");
		GameRun.Frames(60);
		MiningDroidTurret turret = Find<MiningDroidTurret>("MiningDroidTurret1");
		Assert.Contains(turret.GetTurretDetectionState(), new[] { TurretDetectionState.Targeting, TurretDetectionState.Firing });
		float off = OffPlayer(turret.transform);
		GameRun.Frames(300);
		Assert.True(OffPlayer(turret.transform) < off / 2f);

		// It sees him and fires a round at him; the round strikes him, hurts him and is spent.
		GameRun.Until(() => UnityEngine.Object.FindObjectOfType<PlayerCollisionDamage>() != null, 900);
		Assert.Equal(TurretDetectionState.Firing, turret.GetTurretDetectionState());
		GameObject round = UnityEngine.Object.FindObjectOfType<PlayerCollisionDamage>().gameObject;
		PlayerAttributes body = Player.GetPlayerAttributes();
		float before = body.GetHealth();
		GameRun.Until(() => !round.activeSelf, 120);
		Assert.True(body.GetHealth() < before);

		// He backs off to his left rear (straight back, the level's water and energy handles stand in his way)
		// beyond its 80 units of sight: it stands down.
		InputFeed.Add(Time.frameCount + 1, "MoveHorizontal", -1f);
		InputFeed.Add(Time.frameCount + 601, "MoveHorizontal", 0f);
		PlayerTests.Hold("MoveVertical", -1f, 600);
		GameRun.Frames(60);
		Assert.True(Vector3.Distance(turret.transform.position, Player.transform.position) > turret.SightDistance);
		Assert.Equal(TurretDetectionState.Inactive, turret.GetTurretDetectionState());
	}

	[Fact]
	public void SecurityBotHoversOnItsCurveAndComesToThePlayerInItsView()
	{
		GameRun.Begin("Lab1");
		SecurityBotOnNavMesh bot = Find<SecurityBotOnNavMesh>("SecurityBot1");
		UnityEngine.AI.NavMeshAgent agent = bot.GetComponent<UnityEngine.AI.NavMeshAgent>();
		Transform player = Player.transform;

		// It hovers: its height over where it is placed follows FlyingHoverAltitudeCurve (0, up 0.5 at 1 s, back
		// to 0 at 2 s), eased. (Over two of its 2 s rounds, once it has settled.)
		float placed = bot.transform.position.y;
		GameRun.Frames(240);
		float high = 0f, low = 1f;
		for (int f = 0; f < 240; f++)
		{
			GameRun.Frames(1);
			high = Mathf.Max(high, bot.transform.position.y - placed);
			low = Mathf.Min(low, bot.transform.position.y - placed);
		}
		Assert.InRange(high, 0.15f, 0.5f);
		Assert.InRange(low, 0f, high - 0.1f);

		// The player stands 20 units off, in its view: it heads for the spot just before him (on the ground).
		Vector3 before = player.position + player.forward + Vector3.down;
		GameRun.Until(() => agent.hasPath && (agent.destination - before).magnitude < 0.01f, 300);
		Assert.Equal(before, agent.destination);
	}

	[Fact]
	public void ArmedChargeDroppedByThePlayerGoesOffTwoSecondsAfterLandingAndHurtsHimNearby()
	{
		GameRun.Begin("Storage1");
		GameRun.Frames(120);
		Explosive charge = Find<Explosive>("nxt3explosive1");
		PlayerAttributes body = Player.GetPlayerAttributes();

		// He picks the charge up before him, arms it (its fuse lit) and drops it at his feet.
		GameRun.Press("Interact");
		GameRun.Frames(30);
		GameRun.Press("SlotLeft");
		GameRun.Frames(10);
		Assert.True(charge.IsPlayerActivated());
		GameRun.Press("SlotDown");
		GameRun.Frames(10);
		Assert.False(Player.HasExamineObject());
		float torso = body.GetTorsoHealth();

		// It falls to the ground a step before him (the engine tells it it has landed), and goes off 2 s later:
		// 85 off every part of him within 3.5 units.
		Rigidbody rb = charge.GetComponent<Rigidbody>();
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		charge.transform.position = Player.transform.position + Player.transform.forward + Vector3.down * 0.5f;
		GameRun.Frames(10);
		Assert.True(Vector3.Distance(charge.transform.position, Player.transform.position) < 3.5f);
		GameRun.Frames(100);
		Assert.False(GameDataManager.GetInstance().GetData(charge.GetComponent<GameDataSerializable>().GUID + "_exploded", false));
		GameRun.Frames(40);
		Assert.True(GameDataManager.GetInstance().GetData(charge.GetComponent<GameDataSerializable>().GUID + "_exploded", false));
		Assert.Equal(Mathf.Max(0f, torso - 85f), body.GetTorsoHealth(), 1);
	}
}
