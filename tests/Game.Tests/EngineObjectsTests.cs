using UnityEngine;
using Xunit;

// What the engine stand-in's particle collisions and visibility messages carry, as the start puts it into the levels
// (Game/EngineObjects.cs): a fire extinguisher's spray, and a display switched on while the player looks at it.
public class EngineObjectsTests
{
	static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	// The player, where he stands, turns to the level's fire extinguisher, takes it and holds it ready (Interact, SlotLeft).
	public static ItemShooter HoldExtinguisher()
	{
		ItemShooter shooter = GameObject.Find("FireExtinguisher1").GetComponent<ItemShooter>();
		Vector3 to = shooter.transform.position - Player.transform.position;
		PlayerTests.Face(Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
		GameRun.Press("Interact");
		GameRun.Frames(40);
		GameRun.Press("SlotLeft");
		GameRun.Frames(150);
		Assert.True(Player.GetExamineObject().IsItemEquipped());
		return shooter;
	}

	// Fire held for FRAMES frames.
	public static void Spray(int frames)
	{
		InputFeed.Add(Time.frameCount + 1, "Fire", 1f);
		InputFeed.Add(Time.frameCount + frames, "Fire", 0f);
		GameRun.Frames(frames + 1);
	}

	[Fact]
	public void CritterCaughtInTheExtinguishersSprayIsHurtAndBreaksOff()
	{
		GameRun.Begin("CaveMain");
		GameRun.Frames(60);
		EnemyCritterOnNavMesh critter = GameObject.Find("Critter1").GetComponent<EnemyCritterOnNavMesh>();
		Vector3 at = GameObject.Find("FireExtinguisher1").transform.position;
		Player.transform.position = new Vector3(at.x + 2f, Player.transform.position.y, at.z);
		HoldExtinguisher();

		// Facing it 6 units off: the spray hurts it, and it breaks off its approach (its own reaction to the hit).
		Player.transform.position = critter.transform.position + new Vector3(0f, 0f, -6f);
		PlayerTests.Face(0f);
		Assert.Equal(100f, critter.GetHealth().Amount);
		Assert.Equal("NoInterrupt", CreatureObjects.Own(critter, "interruptState").ToString());
		InputFeed.Add(Time.frameCount + 1, "Fire", 1f);
		Assert.True(GameRun.Until(() => critter.GetHealth().Amount < 100f, 30) < 30);
		Assert.NotEqual("NoInterrupt", CreatureObjects.Own(critter, "interruptState").ToString());
	}

	[Fact]
	public void StatusDisplaysReadoutRunsOnlyWhileThePlayerLooksAtIt()
	{
		GameRun.Begin("Storage1");
		GameRun.Frames(30);
		GameObject readout = GameObject.Find("StatusDisplay1").GetComponent<EnableDisableOnVisibility>().Targets[0];
		Assert.False(readout.activeSelf);
		PlayerTests.Face(-90f);
		Assert.True(readout.activeSelf);
		PlayerTests.Face(0f);
		Assert.False(readout.activeSelf);
	}
}
