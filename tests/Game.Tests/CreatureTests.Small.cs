using UnityEngine;
using Xunit;

// Job 12, the small creatures of the bioreserve as the start puts them there (Game/CreatureObjects.Small.cs).
public partial class CreatureTests
{
	[Fact]
	public void BugsWanderTheWeakerFearingTheStrongerUntilAHungrySpiderHuntsTheWeakest()
	{
		GameRun.Begin("Bioreserve1");
		GameRun.Frames(60);
		NPC spider = Find<NPC>("Spider1"), caterpillar = Find<NPC>("Caterpillar1");
		Assert.IsType<Normal>(spider);
		Assert.IsType<Weak>(caterpillar);
		// The caterpillar (strength 0.3) has the spider (4) within its reach: it is scared and walks.
		Assert.True(caterpillar.IsScared());
		Assert.True(caterpillar.GetComponent<Animation>().IsPlaying("Walk"));
		Vector3 from = caterpillar.transform.position;
		GameRun.Frames(60);
		Assert.True(Vector3.Distance(from, caterpillar.transform.position) > 0.1f);

		// Fed, the spider leaves the weaker alone; hungry (energy under 60), it goes for the one with the least
		// energy of those about it and bites it, taking its energy.
		Assert.False(spider.IsAttacking());
		spider.SetEnergyLevel(50f);
		NPC prey = null;
		Assert.InRange(GameRun.Until(() => (prey = Prey(spider)) != null, 1200), 1, 1199);
		Assert.True(prey.GetHealth() < 100f && spider.GetEnergyLevel() > 50f);
	}

	// The bug that SPIDER has bitten (lost health), if any, among the weaker ones.
	static NPC Prey(NPC spider)
	{
		foreach (string name in new[] { "Caterpillar1", "Snail1", "Spider2" })
		{
			NPC n = Find<NPC>(name);
			if (n.GetHealth() < 100f)
				return n;
		}
		return null;
	}

	[Fact]
	public void HurtHornedBeetlesWalkToTheFoodFeedTillTheyAreWellAndGoHome()
	{
		GameRun.Begin("Bioreserve1");
		Critter[] beetles = Object.FindObjectsOfType<Critter>();
		Assert.Equal(3, beetles.Length);
		Transform food = GameObject.FindWithTag("FoodSource").transform;
		Critter beetle = beetles[0];
		Health health = beetle.GetComponent<Health>();
		Assert.Equal(80f, health.Amount);
		Assert.True(Vector3.Distance(beetle.transform.position, food.position) > 9f);

		// Hungry, it walks to the food and feeds (idle beside it), its health coming back.
		Assert.InRange(GameRun.Until(() => Vector3.Distance(beetle.transform.position, food.position) < 3f, 900), 300, 899);
		float fed = health.Amount;
		GameRun.Frames(300);
		Assert.InRange(health.Amount - fed, 1f, 6f);
		// Nearly well (as some 40 s of feeding leave it), it eats its fill and turns for home.
		health.Amount = 98.5f;
		Assert.True(GameRun.Until(() => Vector3.Distance(beetle.transform.position, food.position) > 4f, 600) < 600);
	}

	[Fact]
	public void BeetleFliesItsRouteAndComesHome()
	{
		GameRun.Begin("Bioreserve1");
		LowPolyBeetle1 beetle = Find<LowPolyBeetle1>("LowPolyBeetle1");
		Vector3 home = beetle.transform.position;
		Animator wings = beetle.GetComponentInChildren<Animator>();
		// Up 2, ahead 6 and 4 aside, where it lands; then it flies back home.
		Assert.True(GameRun.Until(() => wings.GetInteger("TransitionState") == 1, 900) < 900);
		Assert.InRange(beetle.transform.position.y - home.y, 1.5f, 2.5f);
		Assert.True(Vector3.Distance(beetle.transform.position, home) > 6f);
		Assert.True(GameRun.Until(() => Vector3.Distance(beetle.transform.position, home) < 1f, 900) < 900);
	}

	// A step to the right takes the beetle along its own right.
	[Fact]
	public void BeetleToldRightFliesToItsRight()
	{
		GameRun.Begin("Bioreserve1");
		LowPolyBeetle1 beetle = Find<LowPolyBeetle1>("LowPolyBeetle1");
		Vector3 home = beetle.transform.position, right = beetle.transform.right;
		beetle.LowPolyBeetlePositions = new[] { new LowPolyBeetlePosition { direction = LowPolyBeetleDirection.Right, distance = 4f, grounded = true } };
		Animator wings = beetle.GetComponentInChildren<Animator>();
		Assert.True(GameRun.Until(() => wings.GetInteger("TransitionState") == 1, 900) < 900);
		Assert.InRange(Vector3.Dot(beetle.transform.position - home, right), 3f, 5f);
	}
}
