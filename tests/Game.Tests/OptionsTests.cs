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

	// The tablet's languages in its list's order, with what the central AI's "AccessDenied" says in each.
	static readonly string[,] Languages = {
		{ "en", "Access denied." }, { "ja", "アクセスが拒否されました。" }, { "it", "Accesso negato." },
		{ "de", "Zugriff verweigert." }, { "fr", "Accès refusé." }, { "ca", "Accés denegat." },
		{ "es", "Acceso denegado." }, { "zh-CN", "拒绝访问。" }, { "ru", "Доступ запрещён." },
		{ "ko", "접근이 거부되었습니다." }
	};

	[Fact]
	public void TheLanguageChosenLoadsItsTextsNowAndInTheNextRun()
	{
		string dir = GameRun.Begin("Introduction");
		OpenOptions();
		RoboticVoice voice = GameObject.FindWithTag("PlayerDataManager").GetComponent<RoboticVoice>();
		JSONManager json = UnityEngine.Object.FindObjectOfType<JSONManager>();
		Assert.Equal("Access denied.", voice.GetText("AccessDenied"));
		Assert.Contains("> Language", TabletText);
		Choose(0);
		// Down the list, choosing each language in turn: all of its files load, and its texts are used.
		for (int i = 1; i < Languages.GetLength(0); i++)
		{
			Choose(1);
			Assert.Equal(Languages[i, 0], JSONManager.language);
			Assert.True(json.IsInitialized());
			Assert.Equal(Languages[i, 1], voice.GetText("AccessDenied"));
		}
		// Back on the tablet's menu (the list's Exit is one down from ko), its entries are Korean.
		Choose(1);
		Assert.Contains("언어", TabletText);
		Assert.Contains("나가기", TabletText);

		MenuTests.Again(dir, "Introduction");
		GameRun.Frames(30);
		Assert.Equal("ko", JSONManager.language);
		voice = GameObject.FindWithTag("PlayerDataManager").GetComponent<RoboticVoice>();
		Assert.Equal("접근이 거부되었습니다.", voice.GetText("AccessDenied"));
	}
}
