using UnityEngine;
using Xunit;

// Job 12, the critter nest of the small cave as the start puts it there (Game/CreatureObjects.Nests.cs).
public partial class CreatureTests
{
	static int CaveCritters(bool dead)
	{
		int n = 0;
		foreach (EnemyCritterOnNavMesh c in Object.FindObjectsOfType<EnemyCritterOnNavMesh>())
			if (c.name.StartsWith("CaveCritter") && c.GetHealth().IsDead() == dead)
				n++;
		return n;
	}

	[Fact]
	public void NestSpawnsItsCrittersAsThePlayerComesNearAndDiesAfterItsLast()
	{
		GameRun.Begin(CreatureObjects.NestLevel);
		EnemyCritterSpawnManager nest = Find<EnemyCritterSpawnManager>("CritterNest1");
		Health home = nest.HomeNest.GetHealth();
		Transform tendril = nest.HomeNest.transform.Find("Tendril1");
		GameRun.Frames(300);
		Assert.Equal(0, CaveCritters(false));

		// He turns half right and steps right, to 38 units from it: its spawn points open and critters come out.
		PlayerTests.Hold("LookHorizontal", 5f, 34);
		PlayerTests.Hold("MoveHorizontal", 1f, 125);
		Assert.InRange(GameRun.Until(() => CaveCritters(false) == 1, 900), 120, 899);
		Assert.True(nest.SpawnPoints[0].GetComponent<Animator>().GetInteger("TransitionState") > 0 ||
			nest.SpawnPoints[1].GetComponent<Animator>().GetInteger("TransitionState") > 0);

		// The fourth is its last (a late spawn event may still be under way): the home nest dies, its dead mesh and its remains in its place, its tendrils wilting.
		Assert.True(GameRun.Until(() => home.IsDead(), 2400) < 2400);
		Assert.True(GameDataManager.GetInstance().GetData("cavesmall-critter-nest-1_enemycount", 0) >= 4);
		Assert.True(GameDataManager.GetInstance().GetData("cavesmall-critter-home-nest-1_killing", false));
		Assert.Equal("DeadMesh", nest.HomeNest.GetComponent<MeshFilter>().sharedMesh.name);
		GameRun.Frames(300);
		DeadGoCollisionAudio remains = Object.FindObjectOfType<DeadGoCollisionAudio>();
		Assert.Equal("NestRemains(Clone)", remains.name);
		Assert.True(remains.GetComponent<Rigidbody>().isKinematic);
		Assert.True(tendril.localScale.y < 0.9f);
		Assert.Equal(GameDataManager.GetInstance().GetData("cavesmall-critter-nest-1_enemycount", 0), CaveCritters(false) + CaveCritters(true));
	}

	[Fact]
	public void HitHomeNestSpawnsAtOnceWhereverThePlayerIs()
	{
		GameRun.Begin(CreatureObjects.NestLevel);
		GameRun.Frames(60);
		EnemyCritterSpawnManager nest = Find<EnemyCritterSpawnManager>("CritterNest1");
		Assert.True(Vector3.Distance(nest.transform.position, Player.transform.position) > nest.DistanceShouldSpawnFromPlayer);
		Collide(nest.HomeNest.gameObject, Player.gameObject);
		Assert.InRange(GameRun.Until(() => CaveCritters(false) == 1, 700), 1, 699);
	}

	[Fact]
	public void ChargeBreaksThePerchAndItsFallKillsTheCrittersAboutItEachLeavingItsRemains()
	{
		// As nest.txt has it: he turns to the charge half right of him, lights its 30 s fuse, throws it and steps
		// right to stand by the perch, where the nest's critters come at him.
		GameRun.Begin(CreatureObjects.NestLevel);
		int f = Time.frameCount;
		InputFeed.Add(f + 60, "LookHorizontal", 5f);
		InputFeed.Add(f + 94, "LookHorizontal", 0f);
		InputFeed.Add(f + 150, "Interact");
		InputFeed.Add(f + 190, "SlotLeft");
		InputFeed.Add(f + 230, "Fire", 1f);
		InputFeed.Add(f + 245, "Fire", 0f);
		InputFeed.Add(f + 330, "MoveHorizontal", 1f);
		InputFeed.Add(f + 455, "MoveHorizontal", 0f);
		HighGround perch = Find<HighGround>("HighGround1");
		Assert.True(GameRun.Until(() => perch.health.Amount < 1f, 2200) < 2200);
		GameRun.Frames(5);
		// The critters within 12 units of it are dead (the fall reaches their bodies within 12 units, so one a little
		// farther off may die too), each dead one with its remains where it fell, bursting with particles.
		int dead = 0;
		foreach (EnemyCritterOnNavMesh c in Object.FindObjectsOfType<EnemyCritterOnNavMesh>())
			if (c.name.StartsWith("CaveCritter") && Vector3.Distance(c.transform.position, perch.transform.position) < 12f)
			{
				Assert.True(c.GetHealth().IsDead());
				dead++;
			}
		Assert.True(dead > 0);
		DeadGOParticles[] remains = Object.FindObjectsOfType<DeadGOParticles>();
		Assert.Equal(CaveCritters(true), remains.Length);
		Assert.True(remains[0].CollisionParticleSystem.isPlaying);
	}
}
