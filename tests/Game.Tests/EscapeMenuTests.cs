using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The escape menu (job 14) in a level: EscapeMenu and MenuUIHandler on the player's menu camera, opened
// and closed with Esc; Resume, Load Save (the newest save, through EscapeLoadGame) and Exit Game.
public class EscapeMenuTests
{
	static EscapeMenu Menu { get { return MenuTests.Player.GetComponentInChildren<EscapeMenu>(); } }

	// What the escape menu's four lines show, tags taken out.
	static string Shown
	{
		get
		{
			string all = "";
			foreach (TMPro.TextMeshProUGUI t in Menu.MenuOptions)
				all += Regex.Replace(t.text, "<[^>]*>", "") + "|";
			return all;
		}
	}

	static void Open()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(60);
		MenuTests.Press("Esc");
		Assert.True(Menu.IsMenuOpen());
	}

	[Fact]
	public void EscOpensTheMenuWhichSlowsTimeAndEscClosesIt()
	{
		Open();
		Assert.Equal("> Resume| Options| Load Save| Exit Game|", Shown);
		Assert.True(Menu.EscapePanel.gameObject.activeSelf);
		GameRun.Frames(30);
		Assert.Equal(TimeUtility.GetSlowTime(), Time.timeScale, 3);
		MenuTests.Press("Esc");
		Assert.False(Menu.IsMenuOpen());
		Assert.False(Menu.EscapePanel.gameObject.activeSelf);
		GameRun.Frames(2);
		Assert.Equal(1f, Time.timeScale);
	}

	// Options: the player holds the settings tablet (its Interact is on SlotLeft while held); Esc logs it out and
	// puts it away, and Esc opens the menu again.
	[Fact]
	public void OptionsShowsTheSettingsTabletWhichEscPutsAway()
	{
		Open();
		MenuTests.Press("MenuDown");
		MenuTests.Press("Interact");
		PlayerManager pm = MenuTests.Player.GetComponent<PlayerManager>();
		Assert.False(Menu.IsMenuOpen());
		Assert.True(MenuTests.Until(() => pm.IsShowingExamineCamera(), 60));
		ComputerInterface tablet = pm.GetExamineObject().GetComputerInterface();
		Assert.StartsWith("SettingsTablet", tablet.name);
		GameRun.Frames(120);
		MenuTests.Press("SlotLeft");
		Assert.True(MenuTests.Until(() => tablet.GetMenuState() == ScreenState.Menu, 60));
		MenuTests.Press("Esc");
		Assert.True(MenuTests.Until(() => !tablet.gameObject.activeSelf, 120));
		Assert.False(pm.HasExamineObject());
		MenuTests.Press("Esc");
		Assert.True(Menu.IsMenuOpen());
	}

	[Fact]
	public void ResumeClosesTheMenu()
	{
		Open();
		MenuTests.Press("Interact");
		Assert.False(Menu.IsMenuOpen());
	}

	[Fact]
	public void LoadSaveGoesBackToTheNewestSave()
	{
		Open();
		MenuTests.Press("Esc");
		Transform player = MenuTests.Player.transform;
		Vector3 console = Object.FindObjectOfType<SaveGameConsole>().transform.position;
		player.position = console + new Vector3(0f, 0f, -1.5f);
		DataTests.UseConsole(0);
		Vector3 saved = player.position;
		MenuTests.Press("Cancel");
		// The camera comes back from the console's screen before the player takes keys again.
		Assert.True(MenuTests.Until(() => !MenuTests.Player.GetComponent<PlayerManager>().IsBusyFocussingOnTerminal(), 60));
		player.position = console + new Vector3(5f, 0f, 5f);

		MenuTests.Press("Esc");
		MenuTests.Press("MenuDown");
		MenuTests.Press("MenuDown");
		Assert.Contains("> Load Save", Shown);
		MenuTests.Press("Interact");
		Assert.True(MenuTests.Until(() => SceneManager.GetActiveScene().name == "EscapeLoadGame", 30));
		Assert.True(MenuTests.Until(() => SceneManager.GetActiveScene().name == "Hibernation", 600));
		Assert.True(MenuTests.Until(() => MenuTests.Player != null && MenuTests.Player.transform.position == saved, 60));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void LoadSaveDoesNothingWithoutASave()
	{
		Open();
		MenuTests.Press("MenuDown");
		MenuTests.Press("MenuDown");
		MenuTests.Press("Interact");
		GameRun.Frames(30);
		Assert.Equal("Hibernation", SceneManager.GetActiveScene().name);
		Assert.True(Menu.IsMenuOpen());
	}

	[Fact]
	public void ExitGameQuits()
	{
		Open();
		MenuTests.Press("MenuUp");
		Assert.Contains("> Exit Game", Shown);
		MenuTests.Press("Interact");
		Assert.True(Application.QuitRequested);
	}
}
