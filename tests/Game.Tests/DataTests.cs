using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Game data (job 2): GameDataManager with CoreGameDataSerializer's files, as the game's own callers use
// it: the level's save console (SaveGameConsole), the main menu's Continue and Previous (a later run
// reads the files), the autosave the escape menu's checkpoint load uses, the listeners.
public class DataTests
{
	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static string Scene { get { return SceneManager.GetActiveScene().name; } }

	static Transform Player { get { return MenuTests.Player.transform; } }

	// Uses the level's save console as the player does: activates it, moves down to OPTION (0 Save
	// Game, 1 Load Game, 2 Exit) and chooses it.
	public static void UseConsole(int option)
	{
		SaveGameConsole console = Object.FindObjectOfType<SaveGameConsole>();
		Player.GetComponent<PlayerManager>().StartCoroutine(console.GetComponent<Activatable>().HandleActivate());
		Assert.True(MenuTests.Until(() => console.IsActive(), 120));
		for (int i = 0; i < option; i++)
			MenuTests.Press("MenuDown");
		MenuTests.Press("Interact");
	}

	// A level started on its own, the player then walked to the save console: standing OFFSET from it,
	// facing it.
	static string BeginAt(Vector3 offset)
	{
		string dir = GameRun.Begin("Hibernation");
		GameRun.WakeUp();
		WalkTo(offset);
		return dir;
	}

	static void WalkTo(Vector3 offset)
	{
		Vector3 console = Object.FindObjectOfType<SaveGameConsole>().transform.position;
		Player.position = console + offset;
		Player.rotation = Quaternion.LookRotation(-offset);
	}

	static void ToMenuOption(string option)
	{
		GameRun.Frames(MenuTests.FadeIn);
		for (int i = 0; i < 4 && !MenuTests.MenuText.Contains("> " + option); i++)
			MenuTests.Press("MenuDown");
		Assert.Contains("> " + option, MenuTests.MenuText);
		MenuTests.Press("Interact");
	}

	[Fact]
	public void ASaveMadeAtTheConsoleIsContinuedFromTheMainMenuOfALaterRun()
	{
		// He puts on the helmet and opens it, then goes to the console.
		string dir = GameRun.Begin("Hibernation");
		GameRun.Frames(60);
		PlayerHelmet helmet = PlayerTests.PutOnHelmet();
		Assert.True(MenuTests.Until(helmet.IsClosed, 120));
		GameRun.Press("SlotUp");
		Assert.True(MenuTests.Until(helmet.IsOpen, 60));
		WalkTo(new Vector3(0f, 0f, -1.5f));
		string code = Data.GetPlayerData("main_quarters_reboot_code", string.Empty);
		Assert.Equal(8, code.Length);
		UseConsole(0);
		Vector3 saved = Player.position;
		Assert.True(File.Exists(Path.Combine(dir, "save_1.hvn")));
		Assert.Contains("Game session saved", Object.FindObjectOfType<SaveGameConsole>().GetComponentInChildren<TMPro.TextMeshProUGUI>().text);

		MenuTests.Again(dir, "Introduction");
		GameRun.Frames(MenuTests.FadeIn);
		// Continue is listed first and chosen; no previous save yet.
		Assert.Contains("> Load Save", MenuTests.MenuText);
		Assert.DoesNotContain("Previous", MenuTests.MenuText);
		MenuTests.Press("Interact");
		Assert.True(MenuTests.Until(() => Scene == "Hibernation", 900));
		Assert.True(MenuTests.Until(() => MenuTests.Player != null && Player.position == saved, 60));
		Assert.Equal(code, Data.GetPlayerData("main_quarters_reboot_code", string.Empty));
		Assert.True(Data.HasPlayerDataValue("loaded_save_from_main_menu"));
		// The helmet comes back open, as it was saved.
		Assert.True(MenuTests.Until(() => MenuTests.Player.GetComponent<PlayerManager>().GetPlayerHelmet().IsOpen(), 120));
	}

	// A save that holds a type the game never writes to it (here its keys compared another way) is refused as one
	// that cannot be read: Continue goes on with nothing of it loaded.
	[Fact]
	public void ContinueLoadsNothingFromASaveHoldingATypeTheGameDoesNotWrite()
	{
		string dir = GameRun.Begin("Introduction");
		Dictionary<string, GameDataValue> shared = new Dictionary<string, GameDataValue>(System.StringComparer.OrdinalIgnoreCase);
		shared["shared_flag"] = new GameDataValue();
		new CoreGameDataSerializer().SaveGame(Path.Combine(dir, "save_1.hvn"), shared);

		MenuTests.Again(dir, "Introduction");
		GameRun.Frames(MenuTests.FadeIn);
		Assert.Contains("> Load Save", MenuTests.MenuText);
		MenuTests.Press("Interact");
		Assert.True(MenuTests.Until(() => Scene == "Hibernation", 900));
		Assert.False(Data.HasPlayerDataValue("shared_flag"));
	}

	// After a load from the console, one Interact at it only opens it (the camera goes to its screen) and saves nothing.
	[Fact]
	public void AfterALoadOneInteractOpensTheConsoleWithoutSaving()
	{
		BeginAt(new Vector3(0f, 0f, -1.5f));
		UseConsole(0);
		MenuTests.Press("MenuDown");
		MenuTests.Press("Interact");
		Assert.True(MenuTests.Until(() => Scene == "EscapeLoadGame", 120));
		Assert.True(MenuTests.Until(() => Scene == "Hibernation" && MenuTests.Player != null, 600));
		GameRun.Frames(60);
		SaveGameConsole console = Object.FindObjectOfType<SaveGameConsole>();
		MenuTests.Press("Interact");
		Assert.True(MenuTests.Until(() => console.IsActive(), 60));
		GameRun.Frames(10);
		Assert.DoesNotContain("saved", console.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
	}

	[Fact]
	public void PreviousLoadsTheSaveBeforeTheNewest()
	{
		string dir = BeginAt(new Vector3(0f, 0f, -1.5f));
		UseConsole(0);
		Vector3 first = Player.position;
		GameRun.Frames(30);
		WalkTo(new Vector3(1.5f, 0f, 0f));
		Data.SetPlayerData("second_visit", true);
		Data.StartCoroutine(Data.Save());
		GameRun.Frames(2);
		Assert.True(File.Exists(Path.Combine(dir, "previous_1.hvn")));

		MenuTests.Again(dir, "Introduction");
		ToMenuOption("Load Previous Save");
		Assert.True(MenuTests.Until(() => Scene == "Hibernation", 900));
		Assert.True(MenuTests.Until(() => MenuTests.Player != null && Player.position == first, 60));
		Assert.False(Data.GetPlayerData("second_visit", false));
	}

	// Which saves the menu offers follows the files in the save folder: Continue when a save_N is there,
	// Previous when the newest N also has its previous_N; a new game takes the slot after the newest.
	[Fact]
	public void TheMenuOffersWhatTheSaveFilesHoldAndANewGameTakesTheNextSlot()
	{
		string dir = BeginAt(new Vector3(0f, 0f, -1.5f));
		UseConsole(0);
		UseConsole(0);
		File.Copy(Path.Combine(dir, "save_1.hvn"), Path.Combine(dir, "save_3.hvn"));

		MenuTests.Again(dir, "Introduction");
		GameRun.Frames(MenuTests.FadeIn);
		Assert.Contains("> Load Save", MenuTests.MenuText);
		Assert.DoesNotContain("Load Previous Save", MenuTests.MenuText);
		ToMenuOption("Begin Journey");
		Assert.True(MenuTests.Until(() => Scene == "Hibernation", 900));
		// Nothing was loaded: an unknown key gives its default, so the new game began in Hibernation
		// with the level's codes made anew.
		Assert.Equal(Vector3.zero, Data.GetPlayerData("saved_position", Vector3.zero));
		Data.StartCoroutine(Data.Save());
		GameRun.Frames(2);
		Assert.True(File.Exists(Path.Combine(dir, "save_4.hvn")));
	}

	// The escape menu's checkpoint load (RestartManager in EscapeLoadGame) goes back to the autosave: the
	// first save made after the level was entered.
	[Fact]
	public void TheCheckpointLoadGoesBackToTheFirstSaveInTheLevel()
	{
		string dir = BeginAt(new Vector3(0f, 0f, -1.5f));
		UseConsole(0);
		Vector3 checkpoint = Player.position;
		WalkTo(new Vector3(1.5f, 0f, 0f));
		UseConsole(0);
		Assert.True(File.Exists(Path.Combine(dir, "autosave_1.hvn")));

		Data.SetPlayerData("escape_menu_load_type", "checkpoint");
		Player.GetComponent<SceneManagerHelper>().LoadLevel("EscapeLoadGame");
		Assert.True(MenuTests.Until(() => Scene == "EscapeLoadGame", 30));
		Assert.True(MenuTests.Until(() => Scene == "Hibernation", 600));
		Assert.True(MenuTests.Until(() => MenuTests.Player != null && Player.position == checkpoint, 60));
	}

	// Listeners hear each change: the main quarters robot notes every flag that turns true, e.g. the one
	// the level's own script sets as it starts.
	[Fact]
	public void APlayerDataListenerHearsTheKeysThatAreSet()
	{
		GameRun.Begin("Hibernation");
		Assert.True(MenuTests.Until(() => Data.GetPlayerData("start_hibernation_music", false), 120));
		List<string> heard = Data.GetPlayerData("triggered_player_data_keys_MainQuartersRobot", new List<string>());
		Assert.Contains("start_hibernation_music", heard);
		// The facility warning turns on with it and off a second later: the robot lets it go again.
		Assert.Contains("facility_warning_state", heard);
		GameRun.Frames(90);
		heard = Data.GetPlayerData("triggered_player_data_keys_MainQuartersRobot", new List<string>());
		Assert.DoesNotContain("facility_warning_state", heard);
	}

	// The level-only parts ask whether the level is played: the CullingManager loads its culling areas
	// and places the player by the spawn rules only in a level, not in the main menu.
	[Theory]
	[InlineData("Introduction", false)]
	[InlineData("Hibernation", true)]
	public void OnlyALevelIsPlayed(string scene, bool playable)
	{
		GameRun.Begin(scene);
		GameRun.Frames(10);
		Assert.Equal(playable, GameDataManager.IsLevelPlayable());
		Assert.Equal(playable, Object.FindObjectOfType<CullingManager>().DidLoadCullees());
	}
}
