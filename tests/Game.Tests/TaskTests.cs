using TMPro;
using UnityEngine;
using Xunit;

// Job 11, tasks and objectives: GameTask (on the game data manager) follows the player data keys and
// shows each task and objective as it is done.
public class TaskTests
{
	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	// Frames until the level's own HUD messages are done (the location is announced 7.5 s after loading).
	const int LevelSettled = 500;

	static TextMeshProUGUI AcuityText { get { return Player.GetPlayerProfile().AcuityText; } }

	// An objective's key ticks it in the checklist of the HUD's clue panel; the others stay open.
	[Fact]
	public void CompletedObjectiveIsTickedInTheChecklist()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(30);
		TextMeshProUGUI clue = GameObject.Find("HUDCanvas/FocusPanel/FocusSlotHoldPanel/CurrentPuzzleClue").GetComponent<TextMeshProUGUI>();
		Assert.Contains("[ ] <i>Main Quarters Command Center</i>", clue.text);

		Data.SetPlayerData("MainQuartersRebooted", true);
		GameRun.Frames(30);
		Assert.Contains("[x] <i>Main Quarters Command Center</i>", clue.text);
		Assert.Contains("[ ] Quadrant 7 Bioreserve", clue.text);
	}

	// The objectives' checklist shows while the player investigates once he has been told of the data packets:
	// MQ tells of them in the main quarters, answering his first question there.
	[Fact]
	public void ObjectivesShowOnceMQHasToldOfTheDataPackets()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(60);
		TextMeshProUGUI clue = GameObject.Find("HUDCanvas/FocusPanel/FocusSlotHoldPanel/CurrentPuzzleClue").GetComponent<TextMeshProUGUI>();
		GameRun.Press("Investigate");
		GameRun.Frames(100);
		Assert.True(Player.IsInvestigating());
		Assert.False(clue.enabled);

		StoryTests.EnterMQsZone();
		GameRun.Until(() => Player.GetPlayerInteractiveRobot().GetPlayerTalk().IsShowing(), 300);
		GameRun.Press("Cancel");
		Assert.True(GameRun.Until(() => Data.HasPlayerDataValue("informed_of_data_packets"), 300) < 300);
		GameRun.Frames(5);
		Assert.True(clue.enabled);
		Assert.Contains("Find Naic-29 Secure Terminals", clue.text);
	}

	// A key that completes no task leaves the HUD as it was.
	[Fact]
	public void KeysOutsideTheTaskListShowNothing()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(LevelSettled);
		string before = AcuityText.text;
		Data.SetPlayerData("some_other_key", true);
		GameRun.Frames(30);
		Assert.Equal(before, AcuityText.text);
	}

	// The comm tower achievement is only sent while Steam runs; here Steam is not running, so the task is
	// shown and nothing is sent.
	[Fact]
	public void CommTowerTaskShowsWithoutSteam()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(LevelSettled);
		Data.SetPlayerData("CommTowerRebooted", true);
		GameRun.Frames(30);
		Assert.Contains("Finished Blake's Mission", AcuityText.text);
		Assert.Contains("Linked Naic-29 Comm Arrays", AcuityText.text);
	}
}
