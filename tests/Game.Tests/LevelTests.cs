using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Levels (job 4) as the start builds them (Game/LevelScenes.cs): SceneManagerHelper.LoadLevel, the
// spawn points the CullingManager picks, the levels' own scripts, the way out (SceneHandler), and the
// Death and ExitGame scenes.
public class LevelTests
{
	// What each level's own script sets as it starts.
	static readonly Dictionary<string, string> StartKeys = new Dictionary<string, string>
	{
		{ "Hibernation", "start_hibernation_music" }, { "LandingSite", "start_landingsite_music" },
		{ "Bioreserve1", "start_bioreserve_music" }, { "Storage2", "start_storage2_music" },
		{ "CaveSmall", "start_cavesmall_music" }, { "Canyon", "start_canyon_music" },
		{ "Storage1", "start_storage1_music" }, { "CaveMain", "start_cavemain_music" },
		{ "Lab1", "start_laboratory_music" }, { "Cyririx Facility", "start_hevnfacility_music" },
	};

	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static string Scene { get { return SceneManager.GetActiveScene().name; } }

	static SceneManagerHelper Helper { get { return MenuTests.Player.GetComponent<SceneManagerHelper>(); } }

	static bool PlayerAt(string level, string spawnPoint)
	{
		// Within a hair of it: the facility's start pushes him off it at once.
		return MenuTests.Player != null && Vector3.Distance(MenuTests.Player.transform.position, LevelScenes.SpawnPosition(level, spawnPoint)) < 0.05f;
	}

	static void Activate(string name)
	{
		MenuTests.Player.GetComponent<PlayerManager>().StartCoroutine(GameObject.Find(name).GetComponent<Activatable>().HandleActivate());
	}

	// Arriving in a level, once he stands on its ground, the game is saved (7.5 s after the level loads) and
	// the location is marked found.
	[Fact]
	public void ArrivingInALevelSavesTheGameOnceHeStandsOnItsGround()
	{
		string dir = GameRun.Begin("LandingSite");
		GameRun.Frames(400);
		Assert.True(MenuTests.Player.GetComponent<PhysicsFPSWalker>().IsGrounded());
		Assert.False(File.Exists(Path.Combine(dir, "save_1.hvn")));
		Assert.True(MenuTests.Until(() => File.Exists(Path.Combine(dir, "save_1.hvn")), 120));
		Assert.True(File.Exists(Path.Combine(dir, "autosave_1.hvn")));
		Assert.True(Data.GetPlayerData("loaded_LandingSite", false));
	}

	[Fact]
	public void LoadLevelTakesThePlayerToEachLevelAtTheSpawnPointForTheLevelItCameFrom()
	{
		GameRun.Begin("Hibernation");
		Assert.True(MenuTests.Until(() => Data.GetPlayerData(StartKeys["Hibernation"], false), 120));
		// Started on its own, a level puts the player where a new game begins.
		Assert.True(PlayerAt("Hibernation", "SpawnPointIntroduction"));
		string from = "Hibernation";
		foreach (string level in MenuScenes.LevelNames)
		{
			if (level == from)
				continue;
			Helper.LoadLevel(level);
			Assert.True(MenuTests.Until(() => Scene == level, 30), level);
			Assert.True(MenuTests.Until(() => PlayerAt(level, "SpawnPoint" + from), 30), level);
			Assert.True(MenuTests.Until(() => Data.GetPlayerData(StartKeys[level], false), 200), level);
			from = level;
		}
		// The levels LoadLevel went to are listed once each; past five the player starts to wonder.
		Assert.Equal(9, Data.GetPlayerData("unique_levels", new List<string>()).Count);
		Assert.True(Data.HasPlayerDataKey("realizing_might_be_trapped"));
	}

	[Fact]
	public void TheWayOutLoadsTheNextLevelOnlyOnceTheActivationIsConfirmed()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(30);
		Activate("SceneHandlerLandingSite");
		GameRun.Frames(300);
		Assert.Equal("Hibernation", Scene);

		Activate("SceneHandlerLandingSite");
		GameRun.Frames(20);
		MenuTests.Press("Interact");
		Assert.True(MenuTests.Until(() => Scene == "LandingSite", 120));
		Assert.True(MenuTests.Until(() => PlayerAt("LandingSite", "SpawnPointHibernation"), 30));
	}

	// A way out that requires access (and no player data key) turns the confirmed activation down: no level loads.
	[Fact]
	public void AWayOutThatRequiresAccessLoadsNoLevel()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(30);
		GameObject.Find("SceneHandlerLandingSite").GetComponent<SceneHandler>().RequireAccess = true;
		Activate("SceneHandlerLandingSite");
		GameRun.Frames(20);
		MenuTests.Press("Interact");
		GameRun.Frames(300);
		Assert.Equal("Hibernation", Scene);
	}

	// Death (after the player's reset, as PlayerAttributesFeedback starts it) and ExitGame (the end of
	// the game, PlayerTimerEvent) both end in the main menu, with the saves kept and the rest let go.
	[Theory]
	[InlineData("Death")]
	[InlineData("ExitGame")]
	public void DeathAndExitGameReturnToTheMainMenuWithTheSavesKept(string scene)
	{
		string dir = GameRun.Begin("Hibernation");
		GameRun.Frames(30);
		Data.StartCoroutine(Data.Save());
		GameRun.Frames(2);
		Assert.True(File.Exists(Path.Combine(dir, "save_1.hvn")));
		Data.SetPlayerData("unsaved_key", true);
		if (scene == "Death")
			Helper.StartCoroutine(Helper.ResetPlayer());
		else
			Helper.LoadLevel("ExitGame");
		Assert.True(MenuTests.Until(() => Scene == scene, 400));
		Assert.True(MenuTests.Until(() => Scene == "Introduction", 400));
		Assert.Null(MenuTests.Player);
		GameRun.Frames(MenuTests.FadeIn);
		Assert.Contains("> Load Save", MenuTests.MenuText);
		Assert.False(Data.GetPlayerData("unsaved_key", false));
	}
}
