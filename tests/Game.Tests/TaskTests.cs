using System;
using System.Collections;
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

	// Putting the battery into its insert restores the main quarters' power: the "Restored Power" task
	// of the main quarters objective is done and shows on the HUD with its reward.
	[Fact]
	public void RestoringPowerCompletesATaskOnTheHud()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(LevelSettled);
		InventoryItem cell = GameObject.Find("BatteryCell").GetComponent<InventoryItem>();
		Player.StartCoroutine(Player.AddInventoryItem(cell));
		GameRun.Frames(60);
		WorldTests.Activate("ObjectInteractionTriggerBattery");
		GameRun.Frames(60);

		Assert.True(Data.HasPlayerDataValue("restored_hibernation_power"));
		Assert.True(AcuityText.enabled);
		Assert.Contains("Restored Power", AcuityText.text);
		Assert.Contains("Restored power back to Main Quarters", AcuityText.text);
	}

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
		Assert.DoesNotContain("some_other_key", AcuityText.text);
	}

	// The comm tower achievement is only sent while Steam runs; here Steam is not running, so the task is
	// shown and nothing is sent.
	[Fact]
	public void CommTowerTaskShowsWithoutSteam()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(LevelSettled);
		Assert.False(SteamManager.Initialized);
		Data.SetPlayerData("CommTowerRebooted", true);
		GameRun.Frames(30);
		Assert.Contains("Finished Blake's Mission", AcuityText.text);
		Assert.Contains("Linked Naic-29 Comm Arrays", AcuityText.text);
	}

	// A helmet instruction held by one of the player's generated (Boo) coroutines, started as the game starts
	// coroutines: the instruction shows, a second hold with the same id while it shows is dropped, and the
	// coroutine runs to its end, releasing the instruction after its duration.
	[Fact]
	public void GeneratedCoroutineHoldsAHelmetInstructionToItsEnd()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(30);
		Type generator = typeof(PlayerManager).GetNestedType("bqo", System.Reflection.BindingFlags.NonPublic);
		IEnumerable hold = (IEnumerable)Activator.CreateInstance(generator, "Hold to open the hatch", 1f, 7, Player);
		IEnumerable again = (IEnumerable)Activator.CreateInstance(generator, "Hold again", 1f, 7, Player);
		IEnumerator running = hold.GetEnumerator();
		Player.StartCoroutine(running);
		GameRun.Frames(2);
		TextMeshProUGUI instructions = Player.GetPlayerHelmet().HelmetInstructions;
		Assert.Equal("Hold to open the hatch", instructions.text);
		Assert.True(instructions.enabled);

		IEnumerator dropped = again.GetEnumerator();
		Player.StartCoroutine(dropped);
		GameRun.Frames(2);
		Assert.Equal("Hold to open the hatch", instructions.text);
		Assert.False(dropped.MoveNext());

		GameRun.Frames(70);
		Assert.False(running.MoveNext());
		IEnumerator next = ((IEnumerable)Activator.CreateInstance(generator, "Next hint", 1f, 7, Player)).GetEnumerator();
		Player.StartCoroutine(next);
		GameRun.Frames(2);
		Assert.Equal("Next hint", instructions.text);
	}
}
