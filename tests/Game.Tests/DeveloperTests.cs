using System;
using UnityEngine;
using Xunit;

// Job 17, the developer's tools, as the start builds them (Game/DeveloperObjects.cs): the test level EmptyTest, the
// trailer camera, the prototype critter cube, the debug key's test items and the main menu's screenshot key.
public class DeveloperTests
{
	static PlayerManager Player { get { return PlayerTests.Player; } }

	static void PutPlayer(Vector3 at, int frames)
	{
		Player.transform.position = at;
		GameRun.Frames(frames);
	}

	static void ShiftAnd(string key)
	{
		InputFeed.Add(Time.frameCount + 1, "LeftShift", 1f);
		InputFeed.Add(Time.frameCount + 2, key);
		InputFeed.Add(Time.frameCount + 3, "LeftShift", 0f);
		GameRun.Frames(4);
	}

	// Two seconds in, the level's power is cut (its power-down sound, no energy left); west of x 115 the air and the
	// radiation wear on him every 5 s. East of the line both stop, and the conditions read clear again.
	[Fact]
	public void EmptyTestCutsThePowerAndRadiatesThePlayerOnlyWestOfTheLine()
	{
		GameRun.Begin(DeveloperObjects.TestLevel);
		Assert.True(GameRun.Until(() => AmbienceObjects.Playing(GameObject.Find("FacilityPowerAudio").GetComponentInChildren<AudioSource>()) == "FacilityPowerDown", 200) < 200);
		Assert.True(GameDataManager.GetInstance().GetPlayerData("start_emptytest_music", false));
		PlayerAttributes body = Player.GetPlayerAttributes();
		float oxygen = body.GetOxygen();
		GameRun.Frames(320);
		Assert.True(body.GetRadiation() > 4f);
		Assert.True(body.GetOxygen() < oxygen);
		PlayerAttributesFeedback feedback = Player.GetComponentInChildren<PlayerAttributesFeedback>();
		Assert.Contains("Radiation - Medium", feedback.GetEnvironmentalConditionDescription());

		PutPlayer(new Vector3(120f, 2f, 0f), 320);
		float radiation = body.GetRadiation();
		GameRun.Frames(320);
		Assert.Equal(radiation, body.GetRadiation());
		Assert.Contains("Oxygen - OK", feedback.GetEnvironmentalConditionDescription());
		Assert.Contains("Radiation - None", feedback.GetEnvironmentalConditionDescription());
	}

	// Shift+0 hands the view to the trailer camera: the player's cameras off, the game camera in front, the player held
	// still and his status bar hidden; again, and all is as it was.
	[Fact]
	public void TrailerCameraTakesOverOnShiftZeroAndGivesTheViewBack()
	{
		GameRun.Begin(DeveloperObjects.TestLevel);
		GameRun.Frames(5);
		FreeCamera free = UnityEngine.Object.FindObjectOfType<FreeCamera>();
		Assert.NotNull(free.GetComponent<TrailerCameraHandler>());
		Camera game = Player.GetPlayerGameCamera();
		GameObject statusBar = Player.GetPlayerAttributes().GetHealthBarPanel().gameObject;
		Action<bool> trailer = on =>
		{
			Assert.Equal(on, (bool)CreatureObjects.Own(free, "isEnabled"));
			Assert.Equal(on ? 1000f : 0f, game.depth);
			Assert.Equal(!on, game.enabled);
			Assert.Equal(on, Player.GetComponent<Rigidbody>().isKinematic);
			Assert.Equal(!on, statusBar.activeSelf);
		};
		ShiftAnd("Alpha0");
		trailer(true);
		ShiftAnd("Alpha0");
		trailer(false);
	}

	// The cube takes the colour of what it means to do by the player's distance: stalking from 40 units, coming to
	// attack from 30, when it runs at him; its water collider goes with it. (It holds back for its first 8 s, as after a
	// hit: the time it was last hit starts at 0.)
	[Fact]
	public void EnempCubeHuntsThePlayerByHisDistanceWithItsWaterColliderAlong()
	{
		GameRun.Begin(DeveloperObjects.TestLevel);
		GameRun.Frames(400);
		Transform cube = GameObject.Find("EnempCube").transform;
		Renderer body = cube.GetComponent<Renderer>();
		Assert.Equal("Idle", body.sharedMaterial.name);
		PutPlayer(cube.position + new Vector3(35f, 0.5f, 0f), 90);
		Assert.Equal("Stalk", body.sharedMaterial.name);
		PutPlayer(cube.position + new Vector3(20f, 0.5f, 0f), 2);
		Assert.True(GameRun.Until(() => body.sharedMaterial.name == "MoveToAttack", 120) < 120);
		Assert.True(GameRun.Until(() => Vector3.Distance(cube.position, Player.transform.position) < 18f, 240) < 240);
		Transform water = GameObject.Find("WaterColliderAI(Clone)").transform;
		Assert.Equal(cube.position, water.position);
	}

	// In test mode Shift+7 brings every test item into the inventory (those it cannot take stay by him), and 300000 credits.
	[Fact]
	public void DebugKeyOfTestModeSpawnsTheTestItems()
	{
		GameRun.Begin(MenuScenes.LevelNames[0]);
		GameRun.Frames(5);
		float credits = Player.GetComponent<Person>().GetLocalCurrency();
		PlayerManager.IsEditor = true;
		try
		{
			ShiftAnd("Alpha7");
		}
		finally
		{
			PlayerManager.IsEditor = false;
		}
		Assert.Equal(credits + 300000f, Player.GetComponent<Person>().GetLocalCurrency());
		PlayerInventory inventory = Player.GetPlayerInventory();
		Assert.True(GameRun.Until(() => inventory.GetInventoryItems().Exists(i => i && i.name.StartsWith("ProcessedSoviten")), 900) < 900);
		foreach (string name in new[] { "FoldedSuit1", "Shoe1Left", "HackingDevice", "IonDrill", "FirstAid1", "ScrapShield" })
			Assert.Contains(inventory.GetInventoryItems(), i => i && i.name.StartsWith(name));
		// The grenades are no inventory items: they lie by him.
		Assert.True(Vector3.Distance(GameObject.Find("SmokeGrenade(Clone)").transform.position, Player.transform.position) < 4f);
	}

	// F10 in the main menu takes a screenshot.
	[Fact]
	public void ScreenshotKeyInTheMainMenuCapturesTheScreen()
	{
		using (RunOutput output = new RunOutput())
		{
			GameRun.Begin("Introduction");
			GameRun.Frames(10);
			GameRun.Press("F10");
			GameRun.Frames(3);
			Assert.Contains("CaptureScreenshot: ", output.Text);
			Assert.Contains("cyririx_screenshot_", output.Text);
		}
	}
}
