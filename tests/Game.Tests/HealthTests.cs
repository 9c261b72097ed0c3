using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Job 6, the body and its health, in the cave level the start builds for it (Game/PlayerPrefab.cs): bad air,
// radiating rock, a fire patch to the right of the spawn point and the items around it.
public class HealthTests
{
	const string Level = PlayerPrefab.BodyLevel;

	static PlayerAttributes Body { get { return PlayerTests.Player.GetPlayerAttributes(); } }

	// Looks at the Nth item, takes it into the hands, uses it (its first slot action) and drops it.
	static void UseItem(string name)
	{
		// From where he stands (the fire's harm slowed his steps back): toward the item.
		Vector3 to = GameObject.Find(name).transform.position - PlayerTests.Player.transform.position;
		PlayerTests.Face(Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
		Assert.Equal(name, PlayerTests.Player.GetDisplayKeyOption().GetTransform().name);
		GameRun.Press("Interact");
		GameRun.Frames(40);
		GameRun.Press("SlotUp");
		GameRun.Frames(40);
		GameRun.Press("SlotDown");
		GameRun.Frames(40);
	}

	// Steps right into the fire patch and, unless STAY, back out of it after a second and a half.
	static void StepIntoTheFire(bool stay)
	{
		PlayerTests.Hold("MoveHorizontal", 1f, 25);
		GameRun.Frames(90);
		if (!stay)
		{
			PlayerTests.Hold("MoveHorizontal", -1f, 25);
			GameRun.Frames(90);
		}
	}

	[Fact]
	public void FireZoneBurnsThePlayerOnlyWhileInside()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		float health = Body.GetHealth();
		float head = Body.GetHeadHealth();

		StepIntoTheFire(false);
		float burnt = Body.GetHealth();
		Assert.True(burnt < health - 10f);
		Assert.True(Body.GetHeadHealth() < head);
		GameRun.Frames(180);
		Assert.Equal(burnt, Body.GetHealth());
	}

	[Fact]
	public void FoodWaterAndFirstAidHealTheBurntPlayer()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		StepIntoTheFire(false);

		float health = Body.GetHealth();
		UseItem("FoodPack1");
		Assert.True(Body.GetHealth() > health);
		health = Body.GetHealth();
		UseItem("WaterBottle1");
		Assert.True(Body.GetHealth() > health);
		health = Body.GetHealth();
		UseItem("FirstAid1");
		Assert.True(Body.GetHealth() >= health + 50f || Body.GetHealth() == 100f);
	}

	[Fact]
	public void BadAirTakesOxygenAndTheTankGivesItBack()
	{
		GameRun.Begin(Level);
		float oxygen = Body.GetOxygen();
		GameRun.Frames(700);
		float breathed = Body.GetOxygen();
		Assert.True(breathed < oxygen);
		UseItem("OxygenTank1");
		Assert.True(Body.GetOxygen() > breathed + 5f);
	}

	[Fact]
	public void RockRadiatesThePlayerAndCZPentacidCleansIt()
	{
		GameRun.Begin(Level);
		GameRun.Frames(1000);
		float radiation = Body.GetRadiation();
		Assert.True(radiation >= 30f);
		UseItem("CZPentacid1");
		Assert.True(Body.GetRadiation() < radiation - 15f);
	}

	// Running (Run held) costs him stamina till he is exhausted and slows to a walk; stopped, he gets it back.
	[Fact]
	public void RunningTiresThePlayerTillHeSlowsToAWalk()
	{
		GameRun.Begin(Level);
		GameRun.Frames(300);
		PhysicsFPSWalker walker = PlayerTests.Player.GetPhysicsFPSWalker();
		Transform player = PlayerTests.Player.transform;
		InputFeed.Add(Time.frameCount + 1, "Run", 1f);
		InputFeed.Add(Time.frameCount + 1, "MoveHorizontal", -1f);
		GameRun.Frames(60);
		Assert.True(walker.IsRunning());
		float x = player.position.x;
		GameRun.Frames(30);
		float running = x - player.position.x;
		Assert.True(Body.GetStamina() < 100f);

		Assert.True(MenuTests.Until(() => Body.IsExhausted(), 900));
		GameRun.Frames(60);
		Assert.False(walker.IsRunning());
		x = player.position.x;
		GameRun.Frames(30);
		Assert.True(x - player.position.x < running / 2f);

		InputFeed.Add(Time.frameCount + 1, "Run", 0f);
		InputFeed.Add(Time.frameCount + 1, "MoveHorizontal", 0f);
		Assert.True(MenuTests.Until(() => Body.GetStamina() == 100f, 600));
	}

	[Fact]
	public void InvestigatingTiresThePlayerWhoRecoversAfterwards()
	{
		GameRun.Begin(Level);
		GameRun.Frames(300);
		Assert.Equal(100f, Body.GetStamina());
		GameRun.Press("Investigate");
		GameRun.Frames(600);
		Assert.True(PlayerTests.Player.IsInvestigating());
		Assert.True(Body.GetStamina() < 95f);
		GameRun.Press("Investigate");
		GameRun.Frames(300);
		Assert.False(PlayerTests.Player.IsInvestigating());
		Assert.Equal(100f, Body.GetStamina());
	}

	[Fact]
	public void HealthMenuShowsTheBurntBody()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		StepIntoTheFire(false);
		HealthMenu menu = PlayerTests.Player.GetHealthMenu();

		GameRun.Press("HealthMenu");
		GameRun.Frames(30);
		Assert.True(menu.IsMenuOpen());
		Assert.True(menu.HealthPanel.gameObject.activeSelf);
		Assert.Equal(Body.GetHealth(), menu.HealthMeter.Value);
		Assert.Equal(Body.GetOxygen(), menu.OxygenMeter.Value);
		Assert.True(menu.HeadRed.color.a > 0f);
		Assert.True(menu.HeadRed.color.a > menu.LeftLegRed.color.a);
		Assert.Contains("Current Effects", PlayerTests.Text("EnvironmentalConditionsText"));

		GameRun.Press("HealthMenu");
		GameRun.Frames(30);
		Assert.False(menu.IsMenuOpen());
		Assert.False(menu.HealthPanel.gameObject.activeSelf);
	}

	// The menu closed while a first aid is being applied (its one-second wait): opened again, the next first aid
	// is applied too, and the kit is put away.
	[Fact]
	public void HealthMenuClosedDuringAFirstAidAppliesTheNextOne()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		StepIntoTheFire(false);
		FirstAid kit = GameObject.Find("FirstAid1").GetComponent<FirstAid>();
		PlayerTests.Player.StartCoroutine(PlayerTests.Player.AddInventoryItem(kit.GetComponent<InventoryItem>()));
		GameRun.Frames(60);
		int units = kit.GetUnitsLeft();

		GameRun.Press("HealthMenu");
		GameRun.Frames(30);
		GameRun.Press("Interact");
		GameRun.Frames(10);
		Assert.Equal(units - 1, kit.GetUnitsLeft());
		GameRun.Press("HealthMenu");
		GameRun.Frames(200);
		Assert.False(kit.gameObject.activeSelf);

		GameRun.Press("HealthMenu");
		GameRun.Frames(30);
		GameRun.Press("Interact");
		GameRun.Frames(10);
		Assert.Equal(units - 2, kit.GetUnitsLeft());
	}

	[Fact]
	public void DyingInTheFireLoadsTheDeathScene()
	{
		GameRun.Begin(Level);
		List<string> loaded = new List<string>();
		SceneManager.sceneLoaded += (s, m) => loaded.Add(s.name);
		GameRun.Frames(60);
		StepIntoTheFire(true);
		GameRun.Frames(900);
		Assert.Equal(0f, Body.GetHealth());
		Assert.True(Body.IsDying());
		GameRun.Frames(900);
		Assert.Contains("Death", loaded);
	}
}
