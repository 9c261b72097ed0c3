using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// What a run writes (Debug.Log goes to standard output), kept while it lives for a test to read.
public sealed class RunOutput : IDisposable
{
	readonly TextWriter saved = Console.Out;
	readonly StringWriter captured = new StringWriter();

	public RunOutput()
	{
		Console.SetOut(captured);
	}

	public string Text { get { return captured.ToString(); } }

	public void Dispose()
	{
		Console.SetOut(saved);
	}
}

// The main menu (job 1) as the start builds the Introduction scene (Game/MenuScenes.cs), driven by
// the keys a player presses.
public class MenuTests
{
	// The menu takes input once its 2.5 s fade-in is over.
	public const int FadeIn = 200;

	public static MainMenu Menu { get { return UnityEngine.Object.FindObjectOfType<MainMenu>(); } }

	public static string MenuText { get { return Menu.MenuText.text; } }

	public static GameObject Player { get { return GameObject.FindWithTag("Player"); } }

	public static void Press(string name)
	{
		GameRun.Press(name);
		GameRun.Frames(3);
	}

	// Runs frames until COND holds, at most MAX; says whether it came to hold.
	public static bool Until(Func<bool> cond, int max)
	{
		GameRun.Until(cond, max);
		return cond();
	}

	// A later run of the game on the save folder DIR (what was kept in files is all that is left, and the game's
	// once-a-run flag for loading the saved inventory is down again).
	public static void Again(string dir, string scene)
	{
		EngineLoop.Reset();
		GameDataManager.LoadedPlayerInventoryItems = false;
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
		Program.Start(scene, null);
	}

	[Fact]
	public void IntroductionRunsAndShowsItsOptions()
	{
		using (RunOutput output = new RunOutput())
		{
			GameRun.Begin("Introduction");
			GameRun.Frames(600);
			Assert.DoesNotContain("Exception:", output.Text);
		}
		Assert.Equal("Introduction", SceneManager.GetActiveScene().name);
		foreach (string option in new[] { "> Begin Journey", "Options", "Key Binding", "Exit Game" })
			Assert.Contains(option, MenuText);
		// No saves yet: neither Continue nor Previous; the level entries show only in test mode.
		Assert.DoesNotContain("Load Save", MenuText);
		Assert.DoesNotContain("Hibernation", MenuText);
		// The player waits, inactive, for a game to begin.
		Assert.Null(Player);
	}

	[Fact]
	public void UpAndDownMoveTheSelectionAndWrapAroundTheShownOptions()
	{
		GameRun.Begin("Introduction");
		GameRun.Frames(FadeIn);
		Press("MenuDown");
		Assert.Contains("> Options", MenuText);
		Press("MenuUp");
		Press("MenuUp");
		Assert.Contains("> Exit Game", MenuText);
		Press("MenuDown");
		Assert.Contains("> Begin Journey", MenuText);
	}

	[Fact]
	public void NoInputIsTakenDuringTheFadeIn()
	{
		GameRun.Begin("Introduction");
		GameRun.Frames(30);
		Press("MenuDown");
		GameRun.Frames(FadeIn);
		Assert.Contains("> Begin Journey", MenuText);
	}

	[Fact]
	public void ExitQuitsTheGame()
	{
		GameRun.Begin("Introduction");
		GameRun.Frames(FadeIn);
		Press("MenuUp");
		Assert.False(Application.QuitRequested);
		Press("Interact");
		Assert.True(Application.QuitRequested);
	}

	[Fact]
	public void BeginStartsANewGameInTheFirstLevelAtItsIntroductionSpawnPoint()
	{
		string dir = GameRun.Begin("Introduction");
		GameRun.Frames(FadeIn);
		Press("Interact");
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "Hibernation", 600));
		Assert.True(Until(() => Player != null && Player.transform.position == LevelScenes.SpawnPosition("Hibernation", "SpawnPointIntroduction"), 120));
		// The level's own script runs; the new game's saves will go to slot 1.
		Assert.True(Until(() => GameDataManager.GetInstance().GetPlayerData("start_hibernation_music", false), 120));
		GameDataManager data = GameDataManager.GetInstance();
		data.StartCoroutine(data.Save());
		GameRun.Frames(1);
		Assert.True(File.Exists(Path.Combine(dir, "save_1.hvn")));
	}

	[Fact]
	public void KeyBindingOpensTheControlMapperAndCancelClosesIt()
	{
		GameRun.Begin("Introduction");
		GameRun.Frames(FadeIn);
		Press("MenuDown");
		Press("MenuDown");
		Press("Interact");
		GameRun.Frames(10);
		Rewired.UI.ControlMapper.ControlMapper mapper = UnityEngine.Object.FindObjectOfType<Rewired.UI.ControlMapper.ControlMapper>();
		Assert.True(mapper.isOpen);
		// While it is open the menu takes no keys, the cursor shows; Cancel closes it.
		Press("MenuDown");
		Assert.Contains("> Key Binding", MenuText);
		Assert.True(Cursor.visible);
		Press("Cancel");
		Assert.False(mapper.isOpen);
	}

	[Fact]
	public void TestModeListsTheLevelsAndALevelEntryLoadsThatLevel()
	{
		GameRun.Begin("Introduction");
		GameRun.Frames(FadeIn);
		foreach (string key in new[] { "M", "I", "G", "O" })
			Press(key);
		try
		{
			Assert.True(PlayerManager.IsEditor);
			Assert.Contains("Cyririx Facility", MenuText);
			// Up from the first entry wraps to the last: Dream, Credits, Cyririx Facility, Lab1.
			for (int i = 0; i < 4; i++)
				Press("MenuUp");
			Assert.Contains("> Lab1", MenuText);
			Press("Interact");
			Assert.True(Until(() => SceneManager.GetActiveScene().name == "Lab1", 600));
			Assert.True(Until(() => GameDataManager.GetInstance().GetPlayerData("start_laboratory_music", false), 300));
		}
		finally
		{
			// Test mode sets the game's static editor flag: a new menu's test mode typed on and off again
			// clears it for the tests after.
			GameRun.Begin("Introduction");
			GameRun.Frames(FadeIn);
			foreach (string key in new[] { "M", "I", "G", "O", "M", "I", "G", "O" })
				Press(key);
		}
		Assert.False(PlayerManager.IsEditor);
	}
}
