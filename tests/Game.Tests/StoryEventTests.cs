using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Job 10, the story's events: the main quarters' wake-up and MQ's orientation, MQ's environment and head, a note
// and its memory, the battery shelf, the remote MQ, the venting malfunction, the crates, the freezer's events and
// the laboratory's (StoryEvents).
public class StoryEventTests
{
	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static PlayerManager Player { get { return MenuTests.Player.GetComponent<PlayerManager>(); } }

	static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	static string Hud(string name) { return WorldObjects.Plain(WorldObjects.HudText(name).text); }

	static bool Key(string key) { return Data.GetPlayerData(key, false); }

	static void Enter(string zone) { EnvironmentTests.PlayerEnters(GameObject.Find(zone)); }

	// A new game's wake-up: the intro monitor puts the player at the spawn point once and marks the intro done; the
	// arrival there makes him dizzy, then he blinks and says his line.
	[Fact]
	public void WakeUpRunsTheIntroAndTheArrival()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(10);
		Assert.True(Player.GetPlayerImageEffects().IsEnablingDizzyEffect());
		Assert.True(GameRun.Until(() => Key("did_game_intro"), 120) < 120);
		Assert.Contains("NAIC-31 Crew Status", Find<MonitorPanel>("MonitorPanelGameIntro").screenText.text);
		GameRun.Until(() => Hud("SebastianSubtitleText").Contains("I can do this."), 300);
		Assert.Contains("I can do this.", Hud("SebastianSubtitleText"));
		Assert.False(Player.GetPlayerImageEffects().IsEnablingDizzyEffect());
		Transform top = GameObject.Find("SpawnPointIntroduction").transform.Find("BlinkCanvas/Panel/TopEye");
		Assert.True(GameRun.Until(() => top.localPosition.y < -275f, 120) < 120);
	}

	// MQ's orientation: in each zone MQ asks for the move and the move done marks it; both done, the orientation
	// zone marks it complete and the orientation monitor's health check runs.
	[Fact]
	public void OrientationTeachesJumpAndCrouchThenTheHealthCheckRuns()
	{
		GameRun.Begin("Hibernation");
		GameRun.Until(() => Key("did_game_intro"), 120);
		Enter("ITZJump");
		GameRun.Until(() => Hud("Answer Text").Contains("Jump over the step"), 300);
		Assert.Contains("Jump over the step", Hud("Answer Text"));
		GameRun.Press("Jump", 60);
		Assert.True(GameRun.Until(() => Key("ITZJump_action"), 300) < 300);
		Assert.True(GameRun.Until(() => !GameObject.Find("ITZJump").transform.Find("ITZJumpFloorLight").gameObject.activeSelf, 60) < 60);
		Assert.False(Key("completed_mq_orientation"));
		Enter("ITZCrouch");
		GameRun.Until(() => Hud("Answer Text").Contains("Now crouch"), 300);
		Assert.Contains("Now crouch", Hud("Answer Text"));
		GameRun.Press("Crouch", 60);
		Assert.True(GameRun.Until(() => Key("completed_mq_orientation"), 360) < 360);
		MonitorPanel health = Find<MonitorPanel>("MonitorPanelOrientation");
		Assert.True(GameRun.Until(() => health.screenText.text.Contains("approved for duty"), 600) < 600);
	}

	// The tutorial prompt holds the player, his controls off, until he presses its key; then it is not shown again.
	[Fact]
	public void TutorialPromptHoldsThePlayerUntilItsKey()
	{
		GameRun.Begin("Hibernation");
		GameRun.Until(() => Key("did_game_intro"), 120);
		Enter("InputEventTriggerInteract");
		TMP_Text instruction = Player.GetPlayerProfile().AcuityText;
		GameRun.Until(() => instruction.text.Contains("to use what is before you"), 30);
		Assert.Contains("to use what is before you", instruction.text);
		Assert.False(Player.GetMouseController().CanControl());
		GameRun.Press("Interact");
		GameRun.Frames(3);
		Assert.True(Player.GetMouseController().CanControl());
		Assert.True(Data.HasPlayerDataValue("InputEventTriggerInteract_showed_instruction"));
	}

	// The story's turn (the key the test mode sets): power down, the hatch opens, the light flickers; once done MQ
	// leaves its head, its eye swapped dark. Taken into the inventory, the head's key is set.
	[Fact]
	public void EnvironmentTurnsThenMQLeavesItsHeadWhichCanBeTaken()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(5);
		GameObject head = Find<MaterialSwapper>("MaterialSwapperMQ").MQHead;
		Assert.False(head.activeSelf);
		Data.SetPlayerData("mq_environment_turn_1", true);
		Assert.True(GameRun.Until(() => head.activeSelf, 180) < 180);
		GameRun.Until(() => Find<StandardDoor>("HatchDoor").GetDoorState() == DoorState.Open, 120);
		Assert.Equal(DoorState.Open, Find<StandardDoor>("HatchDoor").GetDoorState());
		Assert.Equal("MQEyeDark", GameObject.Find("InteractiveRobotMainQuarters").transform.Find("Eye").GetComponent<Renderer>().materials[0].name);
		Player.GetPlayerInventory().AddItem(head.GetComponent<InventoryItem>());
		Assert.True(Key("inventory_mq_head"));
	}

	// The note picked up is a clue (its key set, Sebastian remarks); at the circuit board the memory of the code comes
	// back, but only once the clue is found.
	[Fact]
	public void NoteBringsBackTheRebootCodeAtTheBoard()
	{
		GameRun.Begin("Hibernation");
		GameRun.Until(() => Key("did_game_intro"), 120);
		Assert.Equal("Reboot code: " + Data.GetPlayerData("main_quarters_reboot_code", ""),
			GameObject.Find("Notepad1").transform.Find("Canvas/NoteTextLabel").GetComponent<TMP_Text>().text);
		Enter("PlayerMemoryTriggerCircuitBoard");
		GameRun.Frames(90);
		Assert.Equal("", Hud("LeftConsoleText"));
		GameObject.Find("Notepad1").SendMessage("PickedUp");
		Assert.True(Key("found_main_quarters_reboot_code"));
		GameRun.Until(() => Hud("LeftConsoleText") == "The reboot code is BAHAMADA", 150);
		Assert.Equal("The reboot code is BAHAMADA", Hud("LeftConsoleText"));
		GameRun.Until(() => Hud("SebastianSubtitleText").Contains("what was that?"), 300);
		Assert.Contains("what was that?", Hud("SebastianSubtitleText"));
	}

	// The note fills in the {key} it names from the saved value: the reboot code, which the level puts together from
	// the four dials' letter pairs.
	[Fact]
	public void NoteFillsInASavedValue()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(40);
		string code = "";
		foreach (string d in new[] { "Left1", "Left2", "Right1", "Right2" })
			code += Data.GetPlayerData("MainQuartersDial" + d, "");
		Assert.Equal(8, code.Length);
		Assert.Equal("Reboot code: " + code, GameObject.Find("Notepad1/Canvas/NoteTextLabel").GetComponent<TMP_Text>().text);
	}

	// The shelf empties as the battery is taken: its key set, the battery's hint icon no longer shown.
	[Fact]
	public void BatteryShelfMarksItselfEmptied()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(120);
		Assert.False(Key("took_main_quarters_battery"));
		GameObject battery = GameObject.Find("BatteryCell");
		Assert.True(battery.GetComponent<FloatingIcon>().IsIconVisible());
		battery.transform.position += new Vector3(0f, 0f, -5f);
		Assert.True(GameRun.Until(() => Key("took_main_quarters_battery"), 200) < 200);
		GameRun.Frames(60);
		Assert.False(battery.GetComponent<FloatingIcon>().IsIconVisible());
	}

	// At the landing pad the remote MQ speaks its line once, then sets its key to 1; the robot's line is marked heard.
	[Fact]
	public void RemoteMQSpeaksAtTheLandingPad()
	{
		GameRun.Begin("LandingSite");
		GameRun.Frames(10);
		Enter("AIVoiceTriggerRemoteLandingPad");
		Assert.True(Key("interactive_robot_mq_remote_landing_pad"));
		GameRun.Until(() => Hud("Answer Text").Contains("I see you reached the landing pad."), 200);
		Assert.Contains("I see you reached the landing pad.", Hud("Answer Text"));
		Assert.True(GameRun.Until(() => Data.GetPlayerData("heard_mq_at_landing_pad", 0) == 1, 300) < 300);
	}

	// Come out by the way out with no talk open, the player walks into the landing pad's zone: the remote MQ speaks its
	// line in his ear (the helmet's right speaker) and sets its key.
	[Fact]
	public void RemoteMQSpeaksInHisEarWithNoTalkOpen()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(30);
		Player.GetComponent<SceneManagerHelper>().LoadLevel("LandingSite");
		GameRun.Until(() => SceneManager.GetActiveScene().name == "LandingSite", 60);
		GameRun.Frames(120);
		Assert.Equal("", Hud("TalkText"));
		Enter("AIVoiceTriggerRemoteLandingPad");
		AudioSource ear = Player.GetPlayerHelmet().GetInEarRightAudioSpeaker();
		Assert.True(GameRun.Until(() => ear.isPlaying && ear.clip.name == "mq_remote_landing_pad", 200) < 200);
		Assert.Contains("I see you reached the landing pad.", Hud("Answer Text"));
		Assert.True(GameRun.Until(() => Data.GetPlayerData("heard_mq_at_landing_pad", 0) == 1, 300) < 300);
	}

	// The speakers warn of the venting malfunction until the lever is on; pulling it marks it pulled.
	[Fact]
	public void VentingWarningsStopOnceTheLeverIsOn()
	{
		GameRun.Begin("Bioreserve1");
		GameRun.Until(() => Hud("SubtitleText").Contains("venting system malfunction"), 660);
		Assert.Contains("venting system malfunction", Hud("SubtitleText"));
		GameObject lever = GameObject.Find("VentLever");
		lever.GetComponent<Activatable>().StartCoroutine(lever.GetComponent<Activatable>().HandleActivate());
		Assert.True(GameRun.Until(() => Key("pulled_bioreserve_vent_lever"), 10) < 10);
		Assert.True(GameRun.Until(() => lever.GetComponent<LeverHandler>().IsOn(), 120) < 120);
		GameRun.Until(() => Hud("SubtitleText") == "", 200);
		Assert.True(GameRun.Until(() => Hud("SubtitleText").Contains("venting system malfunction"), 600) == 600);
	}

	// The stuck vent cover: without the hammer a hint; with it in the inventory the hammer is taken in hand, its own
	// hint shows, and the event is marked done.
	[Fact]
	public void VentCoverHintsAtTheHammerAndLoadsIt()
	{
		GameRun.Begin("Bioreserve1");
		GameRun.Frames(30);
		Activatable cover = Find<Activatable>("VentCover");
		cover.StartCoroutine(cover.HandleActivate());
		GameRun.Until(() => Hud("LeftConsoleText") == "Something heavy could knock this cover loose", 60);
		Assert.Equal("Something heavy could knock this cover loose", Hud("LeftConsoleText"));
		GameRun.Until(() => Hud("LeftConsoleText") == "", 400);
		Assert.Equal("", Hud("LeftConsoleText"));
		GameRun.Frames(60);
		Player.GetPlayerInventory().AddItem(Find<InventoryItem>("Hammer1"));
		cover.StartCoroutine(cover.HandleActivate());
		Assert.True(Key("bioreserve-vent-cover_did_event"));
		GameRun.Until(() => Hud("LeftConsoleText") == "The hammer should do it", 60);
		Assert.Equal("The hammer should do it", Hud("LeftConsoleText"));
	}

	// The storage counts as cleared once every watched crate is broken, not before.
	[Fact]
	public void CratesMarkTheStorageClearedOnceAllAreBroken()
	{
		GameRun.Begin("Storage1");
		GameRun.Frames(10);
		Find<Health>("SupplyCrate1").Decrease(HealthDamageType.Explosion);
		GameRun.Frames(90);
		Assert.False(Key("destroyed_storage_supply_crates"));
		Find<Health>("SupplyCrate2").Decrease(HealthDamageType.Explosion);
		Assert.True(GameRun.Until(() => Key("destroyed_storage_supply_crates"), 90) < 90);
	}

	// Reaching the freezer: footprints step into it, the sign types its message, the lamp sways; on the way Sebastian
	// remarks once.
	[Fact]
	public void ReachingTheFreezerSetsOffItsSigns()
	{
		GameRun.Begin("Storage2");
		GameRun.Frames(10);
		Enter("PlayerVocalAudioTriggerCold");
		GameRun.Until(() => Hud("SebastianSubtitleText").Contains("That's not good!"), 120);
		Assert.Contains("That's not good!", Hud("SebastianSubtitleText"));
		Enter("PlayerLocationEventFreezer");
		Assert.True(Key("reached_storage_freezer"));
		Transform left = GameObject.Find("ApparitionFootsteps1").transform.Find("LeftFoot");
		Assert.True(GameRun.Until(() => left.gameObject.activeSelf, 60) < 60);
		TMP_Text sign = Find<TMP_Text>("FreezerSign");
		Assert.True(GameRun.Until(() => sign.text == "HELP", 120) < 120);
		Assert.True((bool)CreatureObjects.Own(Find<BreakObjectEvent>("HangingLamp"), "isSwaying"));
		float z = left.position.z;
		Assert.True(GameRun.Until(() => left.position.z > z, 120) < 120);
		Assert.True(Key("remarked_on_storage_cold"));
	}

	// Stepping in: the HUD locks, the fire lights, the lamp falls, the crates float loose, the hum; the hum heard, the
	// view turns to the body; the body seen, the HUD comes back and the countdown runs; at its end he is held.
	[Fact]
	public void SteppingIntoTheFreezerRunsItsChain()
	{
		GameRun.Begin("Storage2");
		GameRun.Frames(10);
		TriggerDamageZone fire = GameObject.Find("FreezerFire").GetComponentInChildren<TriggerDamageZone>();
		Assert.False(fire.enabled);
		Enter("PlayerLocationEventFreezer");
		Enter("PlayerDataKeyTriggerFreezer");
		Assert.True(Key("entered_storage_freezer"));
		Assert.True(GameRun.Until(() => fire.enabled, 90) < 90);
		Assert.True(GameRun.Until(() => !(bool)CreatureObjects.Own(Player, "playerUIEnabled"), 90) < 90);
		Assert.True(GameRun.Until(() => Key("freezer_crate_loose"), 120) < 120);
		Assert.True(GameRun.Until(() => Find<BreakObjectEvent>("HangingLamp").DidFall(), 120) < 120);
		Assert.True(GameRun.Until(() => Key("heard_freezer_hum"), 240) < 240);
		Assert.True(GameRun.Until(() => Key("saw_freezer_body"), 180) < 180);
		Assert.True(GameRun.Until(() => Hud("LeftConsoleText").EndsWith("seconds remaining"), 120) < 120);
		Assert.True(GameRun.Until(() => (bool)CreatureObjects.Own(Player, "playerUIEnabled"), 120) < 120);
		Assert.False(GameObject.Find("FreezerSeal"));
		Assert.True(GameRun.Until(() => Key("freezer_timer_ended"), 360) < 360);
		Assert.True(GameRun.Until(() => Key("freezer_hold_completed"), 300) < 300);
	}

	// A hum that waits for a key waits only while he stands in the freezer: stepping out before the key ends the
	// wait, and the key set later plays nothing.
	[Fact]
	public void LeavingTheFreezerBeforeTheHumsKeyEndsItsWait()
	{
		GameRun.Begin("Storage2");
		GameRun.Frames(10);
		Find<SoundEffectTrigger>("PlayerDataKeyTriggerFreezer").WaitForPDK = "freezer_hum_cue";
		Enter("PlayerDataKeyTriggerFreezer");
		GameRun.Frames(30);
		Player.transform.position = LevelScenes.SpawnPosition("Storage2", "SpawnPointIntroduction");
		GameRun.Frames(60);
		Data.SetPlayerData("freezer_hum_cue", true);
		GameRun.Frames(240);
		Assert.False(Key("heard_freezer_hum"));
	}

	// The freezer door is swapped for the broken one at its next check (every 10 s) once the key is set, and at once
	// when the level loads with the key already set.
	[Fact]
	public void FreezerDoorIsBrokenOnTheNextLoad()
	{
		GameRun.Begin("Storage2");
		GameRun.Frames(10);
		Data.SetPlayerData("entered_storage_freezer", true);
		GameRun.Frames(30);
		Assert.True(GameObject.Find("FreezerDoor"));
		Assert.True(GameRun.Until(() => GameObject.Find("FreezerDoorBroken"), 660) < 660);
		Assert.False(GameObject.Find("FreezerDoor"));
		SceneManager.LoadScene("Storage2");
		GameRun.Frames(5);
		Assert.False(GameObject.Find("FreezerDoor"));
		Assert.True(GameObject.Find("FreezerDoorBroken"));
	}

	// The lamp that fell in the freezer lies where it fell on the next load, and swings and falls no more.
	[Fact]
	public void FallenLampStaysDownOnTheNextLoad()
	{
		GameRun.Begin("Storage2");
		GameRun.Frames(10);
		Data.SetPlayerData("reached_storage_freezer", true);
		Data.SetPlayerData("entered_storage_freezer", true);
		Assert.True(GameRun.Until(() => Find<BreakObjectEvent>("HangingLamp").DidFall(), 600) < 600);
		SceneManager.LoadScene("Storage2");
		GameRun.Frames(5);
		BreakObjectEvent lamp = Find<BreakObjectEvent>("HangingLamp");
		Vector3 floor = GameObject.Find("HangingLampFloor").transform.position;
		Assert.Equal(floor, lamp.transform.position);
		Assert.Equal(180, GameRun.Until(() => (bool)CreatureObjects.Own(lamp, "isSwaying"), 180));
		Assert.Equal(floor, lamp.transform.position);
	}

	// The event terminal's entries: the transmission (its key, the Central AI's announcement, the helmet typing the
	// datagraph entry of that name) and the logged event (its key set to 1).
	[Fact]
	public void TerminalEntriesSetOffTheTransmissionAndTheLog()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(60);
		// He turns round to the terminal (as lab-events.txt has him do) and uses it.
		InputFeed.Add(Time.frameCount + 1, "LookHorizontal", 5f);
		InputFeed.Add(Time.frameCount + 149, "LookHorizontal", 0f);
		GameRun.Press("Interact", 150);
		GameRun.Frames(250);
		GameRun.Press("Interact");
		Assert.True(GameRun.Until(() => Key("en121_transmission"), 30) < 30);
		Assert.Equal("EN122, this is EN121. | Stay out of the caves. | Meet me at the laboratory.", Hud("TextTransmission"));
		GameRun.Until(() => Hud("SubtitleText").Contains("Incoming transmission."), 240);
		Assert.Contains("Incoming transmission.", Hud("SubtitleText"));
		GameRun.Press("Interact", 30);
		GameRun.Press("MenuDown", 60);
		GameRun.Press("Interact", 90);
		Assert.True(GameRun.Until(() => Data.GetPlayerData("logged_lab_event", 0) == 1, 120) < 120);
	}

	// A true key that names no datagraph entry types nothing.
	[Fact]
	public void TransmissionTypesOnlyAKeyOfTheDatagraph()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(5);
		Data.SetPlayerData("no_such_transmission", true);
		GameRun.Frames(5);
		Assert.False(WorldObjects.HudText("TextTransmission").enabled);
	}

	// The keepsake taken up plays its memory once a save.
	[Fact]
	public void KeepsakeBringsBackItsMemoryOnce()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(5);
		GameObject keepsake = GameObject.Find("Keepsake1");
		keepsake.SendMessage("PickedUp");
		RoboticVoice voice = GameObject.FindWithTag("PlayerDataManager").GetComponent<RoboticVoice>();
		Assert.Contains("Nomoni Commander", voice.GetSubtitleText());
		Assert.True(GameRun.Until(() => !voice.GetSubtitleText().Contains("Nomoni Commander"), 300) < 300);
		keepsake.SendMessage("Dropped");
		keepsake.SendMessage("PickedUp");
		Assert.DoesNotContain("Nomoni Commander", voice.GetSubtitleText());
	}

	// The earthquake trigger's tremor throws the shelf's jar down, and Sebastian exclaims; on the next load the jar
	// lies where it fell.
	[Fact]
	public void TremorKnocksTheJarDown()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(10);
		Transform jar = GameObject.Find("Jar1").transform;
		Vector3 shelf = jar.position;
		Enter("EarthquakeTrigger1");
		Assert.True(GameRun.Until(() => jar.position.y < shelf.y - 2f, 120) < 120);
		GameRun.Until(() => Hud("SebastianSubtitleText").Contains("what was that?"), 300);
		Assert.Contains("what was that?", Hud("SebastianSubtitleText"));
		SceneManager.LoadScene("Lab1");
		GameRun.Frames(3);
		Assert.True(GameObject.Find("Jar1").transform.position.y < shelf.y - 2f);
	}
}
