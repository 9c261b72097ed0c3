using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Options (job 3) on the main menu's options tablet (ComputerInterface "IntroductionTablet"): a setting
// chosen there reaches its listeners (GameSettingsHandler on the menu's camera) and settings.hvn, and a
// later run starts with it; the language chosen makes JSONManager load that language's texts.
public class OptionsTests
{
	static ComputerInterface Tablet { get { return GameObject.Find("IntroductionTablet").GetComponent<ComputerInterface>(); } }

	// What the tablet's screen shows, rich-text tags taken out.
	static string TabletText { get { return Regex.Replace(Tablet.ScreenText.text, "<[^>]*>", ""); } }

	static Smaa.SMAA CameraAntiAliasing { get { return GameObject.Find("MainCamera").GetComponent<Smaa.SMAA>(); } }

	// Chooses Options on the main menu and waits for the tablet to wake with its menu.
	static void OpenOptions()
	{
		GameRun.Frames(MenuTests.FadeIn);
		MenuTests.Press("MenuDown");
		MenuTests.Press("Interact");
		Assert.True(MenuTests.Until(() => Tablet.GetMenuState() == ScreenState.Menu, 200));
		GameRun.Frames(40);
	}

	// On the tablet: DOWN presses, then Interact (the tablet takes a choice half a second after a move).
	static void Choose(int down)
	{
		for (int i = 0; i < down; i++)
			MenuTests.Press("MenuDown");
		GameRun.Frames(35);
		MenuTests.Press("Interact");
		GameRun.Frames(35);
	}

	// The start with no scene named begins with the game's first screen (InputDetection): the quote, then on
	// Interact the main menu.
	[Fact]
	public void TheStartBeginsWithTheQuoteAndGoesOnToTheMainMenu()
	{
		EngineLoop.Reset();
		System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N")));
		GameRun.Press("Interact", 200);
		using (RunOutput output = new RunOutput())
		{
			Assert.Equal(0, Program.Main(new[] { "--frames", "700" }));
			Assert.Contains("[Quote] \"Before humanity knew what to do with the stars", output.Text);
			Assert.Contains("[Menu] > Begin Journey", output.Text);
			Assert.Contains("Ran 700 frames; scene Introduction", output.Text);
		}
	}

	[Fact]
	public void ASettingChosenOnTheTabletIsAppliedAndKeptForTheNextRun()
	{
		string dir = GameRun.Begin("Introduction");
		OpenOptions();
		Choose(2);
		Assert.Contains("Currently anti-aliasing is", TabletText);
		// Normal, High, Off, Exit: High.
		Choose(1);
		Assert.Contains("Currently anti-aliasing is high", TabletText);
		Assert.True(CameraAntiAliasing.enabled);
		Assert.Equal(Smaa.QualityPreset.Ultra, CameraAntiAliasing.Quality);
		Assert.True(File.Exists(Path.Combine(dir, "settings.hvn")));
		// Then the list's Exit, back on the menu, and the tablet's own Exit: the main menu takes the keys again.
		Choose(2);
		Assert.Contains("> Anti-Aliasing", TabletText);
		Choose(2);
		Assert.True(MenuTests.Until(() => Tablet.GetMenuState() == ScreenState.Waiting, 60));
		Assert.True(MenuTests.Until(() => MenuTests.MenuText.Contains("> Options"), 400));

		MenuTests.Again(dir, "Introduction");
		GameRun.Frames(5);
		Assert.Equal("high", GameDataManager.GetInstance().GetGameSettings("settings_anti_alias", "none"));
		Assert.True(CameraAntiAliasing.enabled);
		Assert.Equal(Smaa.QualityPreset.Ultra, CameraAntiAliasing.Quality);
	}

	[Fact]
	public void TheLanguageChosenLoadsItsTextsNowAndInTheNextRun()
	{
		string dir = GameRun.Begin("Introduction");
		OpenOptions();
		RoboticVoice voice = GameObject.FindWithTag("PlayerDataManager").GetComponent<RoboticVoice>();
		Assert.Equal("Access denied.", voice.GetText("AccessDenied"));
		Assert.Contains("> Language", TabletText);
		Choose(0);
		// en, ja, it, de: de.
		Choose(3);
		Assert.Equal("de", JSONManager.language);
		Assert.Equal("Zugriff verweigert.", voice.GetText("AccessDenied"));
		// Back on the tablet's menu (the list's Exit is four up), its entries are German.
		for (int i = 0; i < 4; i++)
			MenuTests.Press("MenuUp");
		Choose(0);
		Assert.Contains("Sprache", TabletText);
		Assert.Contains("Beenden", TabletText);

		MenuTests.Again(dir, "Introduction");
		GameRun.Frames(30);
		Assert.Equal("de", JSONManager.language);
		voice = GameObject.FindWithTag("PlayerDataManager").GetComponent<RoboticVoice>();
		Assert.Equal("Zugriff verweigert.", voice.GetText("AccessDenied"));
	}
}
