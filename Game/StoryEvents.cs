using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

// What the start registers for the story's events: in the main quarters the new game's wake-up (the wall
// monitors, the arrival at the spawn point, the battery shelf), MQ's orientation talks, MQ's environment and head,
// a note and the memory it brings back; at the landing site the remote MQ; in the bioreserve the venting
// malfunction and its lever; in the first storage two crates the charge can break; in the second storage the
// freezer's chain of events; in the laboratory a terminal's events, the transmission on the HUD, a keepsake and
// the objects a tremor knocks down. Each sets or waits on the story keys its code names.
public static class StoryEvents
{
	const string Quarters = "Hibernation";


	const string Freezer = "Storage2";

	const string Lab = "Lab1";

	public static void Register()
	{
		foreach (string key in new[] { "ITZJump", "ITZJumpDone", "ITZCrouch", "ITZCrouchDone", "OrientationComplete", "mq_monitors",
			"mq_remote_landing_pad" })
			StoryObjects.Clip("Audio/Dialogue/MainQuartersRobot/" + key, 2f);
		foreach (string key in new[] { "VentingSystemMalfunction", "IncomingTransmission" })
			StoryObjects.Clip("Audio/Dialogue/CentralAI/" + key, 2f);
		Scenes.AddTo(Quarters, BuildWakeUp);
		Scenes.AddTo(Quarters, BuildOrientation);
		Scenes.AddTo(Quarters, BuildMQEnvironment);
		Scenes.AddTo(Quarters, BuildMemory);
		Scenes.AddTo("LandingSite", BuildLandingSite);
		Scenes.AddTo("Bioreserve1", BuildVenting);
		Scenes.AddTo("Storage1", BuildCrates);
		Scenes.AddTo(Freezer, BuildFreezer);
		Scenes.AddTo(Lab, BuildLab);
	}

	// The wake-up: the monitor that runs the new game's intro (the player on the main quarters' lower floor, a
	// culling area, is put at the spawn point, his controls handed back) and shows the crew's status; the one that
	// shows his health check once the orientation is done; the arrival at the spawn point (he blinks, dizzy, and
	// speaks).
	static void BuildWakeUp()
	{
		MonitorPanel intro = Monitor("MonitorPanelGameIntro", LevelScenes.NearSpawn(Quarters, 20f, 5f), MonitorDisplayType.GameIntroState);
		intro.SpawnCullingArea = WorldObjects.Find<CullingArea>("MainQuartersLowerFloor");
		Wake(intro.gameObject);
		MonitorPanel health = Monitor("MonitorPanelOrientation", RowAt(9f) + new Vector3(3f, 1f, 3f), MonitorDisplayType.OrientationState);
		health.OrientationStateEnablePDK = "completed_mq_orientation";
		Wake(health.gameObject);
		Key("did_game_intro");

		GameObject sp = GameObject.Find("SpawnPointIntroduction");
		sp.SetActive(false);
		GameObject panel = Scenes.Make("BlinkCanvas", sp.transform);
		panel = Scenes.Make("Panel", panel.transform);
		RectTransform top = new GameObject("TopEye", typeof(RectTransform)).GetComponent<RectTransform>();
		top.SetParent(panel.transform, false);
		new GameObject("BottomEye", typeof(RectTransform)).transform.SetParent(panel.transform, false);
		SpawnPointConfiguration arrival = sp.AddComponent<SpawnPointConfiguration>();
		arrival.DoBlink = true;
		arrival.DoDizzy = true;
		arrival.PlayerVocal = PlayerVocalAudioType.Phrase_ICanDoThis;
		Scenes.Wake(sp);
		Watch.Add("Eyelids", () => top.localPosition.y < -275f ? "shut" : "open");
		BuildBatteryShelf();
		Watch.Add("Dizzy", () => WorldObjects.PlayerPart<PlayerImageEffects>().IsEnablingDizzyEffect().ToString());
		WatchHelmet();
	}

	// The shelf the main quarters' battery lies on: a hint icon floats over the battery until it is taken, and the
	// shelf marks itself emptied (Sebastian remarks on it).
	static void BuildBatteryShelf()
	{
		GameObject battery = GameObject.Find("BatteryCell");
		battery.AddComponent<FloatingIcon>().StopOnPDK = "took_main_quarters_battery";
		GameObject shelf = Zone("MonitorObjectsZoneBatteryShelf", battery.transform.position, 1f, typeof(MonitorObjectsZone));
		MonitorObjectsZone moz = shelf.GetComponent<MonitorObjectsZone>();
		moz.ObjectNames = new[] { "BatteryCell" };
		moz.SetPDKOnEmpty = "took_main_quarters_battery";
		moz.OnEmptyVocalAudio = PlayerVocalAudioType.Phrase_ICanDoThis;
		Wake(shelf);
		Key("took_main_quarters_battery");
		Watch.Add("Hint icon", () =>
		{
			foreach (ObjectIcon icon in (ObjectIcon[])CreatureObjects.Own(WorldObjects.PlayerPart<PlayerManager>(), "floatingIcons"))
				if (icon != null && icon.InUse())
					return "over " + icon.GetKeyOption().GetTransform().name;
			return "none";
		});
	}

	// A wall monitor: its screen shows what its display type writes.
	static MonitorPanel Monitor(string name, Vector3 at, MonitorDisplayType display)
	{
		GameObject go = WorldObjects.Make(name, null, at, typeof(GameDataSerializable), typeof(PowerConsumer), typeof(MonitorPanel));
		go.GetComponent<GameDataSerializable>().GUID = name;
		MonitorPanel m = go.GetComponent<MonitorPanel>();
		m.MonitorDisplay = display;
		m.screenText = Scenes.Make("Screen", go.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
		TMP_Text screen = m.screenText;
		Watch.Add(name, () => WorldObjects.Plain(screen.text));
		return m;
	}

	// MQ's orientation along a row half left of the player: a tutorial prompt that holds him until he presses
	// Interact, MQ speaking of the monitors, the mark that he has entered; a zone where MQ asks him to jump, one
	// further on where it asks him to crouch with a helmet tip on crouching (each zone's floor light goes out and the
	// speaker chimes as it is done), round both the orientation zone that praises him once both are done.
	static void BuildOrientation()
	{
		InteractiveRobot mq = WorldObjects.Find<InteractiveRobot>("InteractiveRobotMainQuarters");
		InstructionalTalkZone jump = TalkZone("ITZJump", 5f, RewiredConsts.Action.Jump, "ITZJump", "ITZJumpDone", mq);
		InstructionalTalkZone crouch = TalkZone("ITZCrouch", 9f, RewiredConsts.Action.Crouch, "ITZCrouch", "ITZCrouchDone", mq);
		GameObject zone = WorldObjects.Make("InstructionZoneOrientation", null, RowAt(7f), typeof(InstructionZone),
			typeof(GameDataSerializable));
		zone.AddComponent<SphereCollider>().radius = 5f;
		zone.GetComponent<SphereCollider>().isTrigger = true;
		zone.GetComponent<GameDataSerializable>().GUID = zone.name;
		InstructionZone iz = zone.GetComponent<InstructionZone>();
		iz.InstructionalTalkZones = new[] { jump, crouch };
		iz.InstructionCompletePDK = "completed_mq_orientation";
		iz.InstructionCompleteStmt = "OrientationComplete";
		iz.NarrativeTriggerDelay = 1;
		iz.InteractiveBot = mq;
		Wake(zone);
		Watch.Add("Player", PlayerPrefab.DescribePlayer);
		Key("ITZJump_action");
		Key("ITZCrouch_action");
		Key("completed_mq_orientation");

		GameObject voice = Zone("AIVoiceTriggerMonitors", RowAt(1.5f), 2f, typeof(AIVoiceTrigger));
		voice.GetComponent<AIVoiceTrigger>().PhraseNames = new[] { "mq_monitors" };
		voice.GetComponent<AIVoiceTrigger>().InteractiveBot = mq;
		voice.GetComponent<AIVoiceTrigger>().OnTriggerAddPlayerDataKey = "heard_mq_on_monitors";
		Wake(voice);
		Key("heard_mq_on_monitors");
		GameObject tip = Zone("HelmetInstructionTipZoneCrouch", RowAt(9f), 4f, typeof(HelmetInstructionTipZone));
		tip.GetComponent<HelmetInstructionTipZone>().OnlyOncePDKName = "tip_crouch_main_quarters";
		Wake(tip);
		GameObject prompt = Zone("InputEventTriggerInteract", RowAt(0.5f), 2f, typeof(AudioSource),
			typeof(GameDataSerializable), typeof(InputEventTrigger));
		InputEventTrigger iet = prompt.GetComponent<InputEventTrigger>();
		iet.HoldInputKey = RewiredConsts.Action.Interact;
		iet.HoldInstruction = "to use what is before you";
		iet.PrerequisitePDK = "did_game_intro";
		Wake(prompt);
		GameObject entered = Zone("AIPlayerDataKeyTriggerOrientation", RowAt(2.5f), 2f, typeof(AIPlayerDataKeyTrigger));
		entered.GetComponent<AIPlayerDataKeyTrigger>().PlayerDataKey = "entered_mq_orientation";
		entered.GetComponent<AIPlayerDataKeyTrigger>().Remove = false;
		Wake(entered);
		Key("entered_mq_orientation");
	}

	// A place DISTANCE along MQ's orientation row: it starts past the cargo transport half left of the spawn point
	// (the way out of the ring of things round it) and runs on to his left.
	static Vector3 RowAt(float distance)
	{
		return LevelScenes.SpawnPosition(Quarters, "SpawnPointIntroduction") + new Vector3(-4f, 0f, 3f)
			+ Quaternion.Euler(0f, -49f, 0f) * Vector3.forward * distance;
	}

	// A zone NAME of MQ's orientation DISTANCE along its row: MQ asks for the move (the input ACTION, which the
	// helmet names), and praises it once done.
	static InstructionalTalkZone TalkZone(string name, float distance, int action, string ask, string done, InteractiveRobot mq)
	{
		GameObject go = Zone(name, RowAt(distance), 4f, typeof(InstructionalTalkZone));
		InstructionalTalkZone itz = go.GetComponent<InstructionalTalkZone>();
		itz.InstructionPDKs = new[] { name + "_action" };
		ControllerHint hint = new ControllerHint();
		hint.rewiredAction = action;
		hint.control = name.Substring(3);
		itz.ControllerHints = new[] { hint };
		itz.InstructionStmts = new[] { ask };
		itz.InstructionCompleteStmts = new[] { done };
		itz.InteractiveBot = mq;
		itz.CompletionSpeakerUnit = WorldObjects.Find<SpeakerUnit>("SpeakerUnit");
		GameObject floor = Scenes.Make(name + "FloorLight", go.transform, typeof(Light));
		itz.OrientationFloorLights = new[] { floor };
		Wake(go);
		Watch.Add(name + " floor light", () => floor.activeInHierarchy ? "on" : "off");
		return itz;
	}

	// MQ's environment: once the story turns (the key the test mode's Backslash sets), the facility's power hums
	// down, the hatch opens and the wall light flickers; after that MQ leaves its head, which the player can take
	// (its inventory key keeps it from coming back).
	static void BuildMQEnvironment()
	{
		Vector3 spawn = LevelScenes.SpawnPosition(Quarters, "SpawnPointIntroduction");
		GameObject env = WorldObjects.Make("MQEnvironmentController", null, spawn, typeof(MQEnvironmentController));
		MQEnvironmentEvent turn = new MQEnvironmentEvent();
		turn.onTriggerPDK = "mq_environment_turn_1";
		turn.powerDownFacilityAudio = true;
		turn.openStandardDoor = new[] { WorldObjects.Find<StandardDoor>("HatchDoor") };
		GameObject fixture = WorldObjects.Make("oldlablight1MainQuarters", null, spawn + new Vector3(0f, 4f, 2f));
		ShadowRenderCheck light = Scenes.Make("Light", fixture.transform, typeof(Light), typeof(ShadowRenderCheck)).GetComponent<ShadowRenderCheck>();
		Wake(fixture);
		turn.flickerLight = new[] { light };
		// The wall vent beside it, which smokes once the story turns.
		WallVent vent = WorldObjects.Make("WallVentMainQuarters", null, spawn + new Vector3(2f, 3f, 2f), typeof(WallVent)).GetComponent<WallVent>();
		vent.AirParticles = Scenes.Make("AirParticles", vent.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		vent.SmokeParticles = Scenes.Make("SmokeParticles", vent.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		Wake(vent.gameObject);
		turn.turnOnVentSmoke = new[] { vent };
		Watch.Add("MQ's wall vent", () => vent.SmokeParticles.isPlaying ? "smoking" : vent.AirParticles.isPlaying ? "blowing air" : "still");
		env.GetComponent<MQEnvironmentController>().MQEnvironmentEvents = new[] { turn };
		Wake(env);
		Watch.Add("Wall light", () => light.IsBusy() ? "flickering" : "steady");
		Key("mq_environment_turn_1");

		InteractiveRobot mq = WorldObjects.Find<InteractiveRobot>("InteractiveRobotMainQuarters");
		GameObject head = WorldObjects.Make("InteractiveRobotMainQuartersHead", null, LevelScenes.NearSpawn(Quarters, -60f, 3f), typeof(InventoryItem),
			typeof(PlayerInventoryEvent), typeof(MeshRenderer));
		head.tag = "SentryRobot";
		head.layer = LayerMask.NameToLayer("Clues");
		WorldObjects.Box(head, new Vector3(0.4f, 4f, 0.4f));
		head.GetComponent<GameDataSerializable>().GUID = "main-quarters-mq-head";
		head.GetComponent<PlayerInventoryEvent>().PlayerDataKeyName = "inventory_mq_head";
		Scenes.Make("Light", head.transform, typeof(Light), typeof(RobotSpeechLight));
		Scenes.Make("Lens", head.transform, typeof(InteractiveRobotAperture));
		Wake(head);
		GameObject swapper = WorldObjects.Make("MaterialSwapperMQ", null, spawn, typeof(MaterialSwapper), typeof(GameDataSerializable));
		swapper.GetComponent<GameDataSerializable>().GUID = "main-quarters-mq-swapper";
		MaterialSwapper ms = swapper.GetComponent<MaterialSwapper>();
		ms.SwapOnPDK = "mq_environment_turn_1_mqee_commpleted";
		ms.MQHead = head;
		ms.OriginalMQ = mq;
		Renderer eye = Scenes.Make("Eye", mq.transform, typeof(MeshRenderer)).GetComponent<Renderer>();
		Wake(swapper);
		ms.SourceMaterial.name = "MQEyeLit";
		ms.SwapMaterial.name = "MQEyeDark";
		eye.materials = new[] { ms.SourceMaterial };
		ms.SwapRenderers = new[] { eye };
		Watch.Add("MQ's head", () => (head.activeSelf ? "left on the floor" : GameDataManager.GetInstance().GetPlayerData("inventory_mq_head", false) ? "taken" : "on MQ")
			+ ", its eye " + eye.materials[0].name);
		Key("inventory_mq_head");
	}

	// Past the end of the orientation's row, where his walk on along it ends, a note (the reboot code written on
	// it) that Sebastian takes for a clue, and at the circuit board past it his memory of the code once found.
	static void BuildMemory()
	{
		Vector3 spawn = LevelScenes.SpawnPosition(Quarters, "SpawnPointIntroduction");
		GameObject note = WorldObjects.Make("Notepad1", null, spawn + new Vector3(-14.2f, 0f, 9.25f), typeof(InventoryItem),
			typeof(ExaminePlayerDataKeyTrigger), typeof(LabNotepad), typeof(MeshRenderer));
		note.layer = LayerMask.NameToLayer("Clues");
		WorldObjects.Box(note, new Vector3(0.6f, 4f, 0.6f));
		note.GetComponent<GameDataSerializable>().GUID = "main-quarters-notepad-1";
		note.GetComponent<ExaminePlayerDataKeyTrigger>().PlayerDataKeyName = "found_main_quarters_reboot_code";
		note.GetComponent<ExaminePlayerDataKeyTrigger>().VocalSnippet = PlayerVocalAudioType.Phrase_HolyWhatWasThat_Ex;
		note.GetComponent<LabNotepad>().NoteTextPDK = "Reboot code: {main_quarters_reboot_code}";
		TMP_Text label = Scenes.Make("NoteTextLabel", Scenes.Make("Canvas", note.transform).transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
		Wake(note);
		Watch.Add("Notepad1", () => label.text);
		Key("found_main_quarters_reboot_code");
		GameObject board = Zone("PlayerMemoryTriggerCircuitBoard", spawn + new Vector3(-16.8f, 0f, 10.8f), 4f, typeof(PlayerMemoryTrigger));
		board.GetComponent<PlayerMemoryTrigger>().MemoryUnlockPDK = "replaced_main_spooky_circuit_board";
		// The player's memory of pins and codes (PlayerMemory, a part of him) joins him here, where its memories are,
		// once the level has loaded with him; then the board's trigger, which looks it up on him, wakes.
		UnityAction<Scene, LoadSceneMode> joined = null;
		joined = (scene, mode) =>
		{
			SceneManager.sceneLoaded -= joined;
			GameObject player = GameObject.FindWithTag("Player");
			if (!player.GetComponent<PlayerMemory>())
				player.AddComponent<PlayerMemory>();
			Wake(board);
		};
		SceneManager.sceneLoaded += joined;
	}

	// At the landing site, 12 units ahead, the remote MQ speaks once as he walks in (in his ear, with or without a
	// talk open), and the robot's line there is marked heard.
	static void BuildLandingSite()
	{
		GameObject remote = Zone("AIVoiceTriggerRemoteLandingPad", LevelScenes.NearSpawn("LandingSite", 0f, 12f), 3f, typeof(AIVoiceTriggerRemote));
		remote.GetComponent<AIVoiceTriggerRemote>().PlayerDataKey = "mq_remote_landing_pad";
		remote.GetComponent<AIVoiceTriggerRemote>().PostTriggerAcuityDataKey = "heard_mq_at_landing_pad";
		Wake(remote);
		GameObject heard = Zone("InteractiveRobotDialogueTriggerLandingPad", LevelScenes.NearSpawn("LandingSite", 0f, 12f), 3f,
			typeof(InteractiveRobotDialogueTrigger));
		Wake(heard);
		heard.GetComponent<InteractiveRobotDialogueTrigger>().DialogueSound.name = "mq_remote_landing_pad";
		Key("heard_mq_at_landing_pad");
		Key("interactive_robot_mq_remote_landing_pad");
		WatchHelmet();
		// What the helmet plays in his ear (its right speaker), as the remote MQ speaks there.
		Watch.Add("In his ear", () =>
		{
			AudioSource ear = WorldObjects.PlayerPart<PlayerHelmet>().GetInEarRightAudioSpeaker();
			return ear && ear.isPlaying ? ear.clip.name : "silent";
		});
	}

	// The bioreserve's ventilation: the facility speakers warn of its malfunction until the player pulls the vent
	// lever behind him (which marks it pulled); the rusted vent cover in the floor before it wants the hammer.
	static void BuildVenting()
	{
		GameObject panel = WorldObjects.Make("VentLeverPanel", null, LevelScenes.NearSpawn("Bioreserve1", 165f, 2.5f));
		Scenes.Make("StatusLight", panel.transform, typeof(DoorStatusLight), typeof(MeshRenderer));
		GameObject lever = WorldObjects.Make("VentLever", panel.transform, panel.transform.position, typeof(Activatable), typeof(LeverHandler),
			typeof(PlayerInteractionEvent), typeof(GameDataSerializable));
		WorldObjects.Box(lever, new Vector3(0.3f, 4f, 0.3f));
		lever.GetComponent<GameDataSerializable>().GUID = "bioreserve-vent-lever";
		lever.GetComponent<PlayerInteractionEvent>().EventName = "pulled_bioreserve_vent_lever";
		LeverHandler lh = lever.GetComponent<LeverHandler>();
		lh.StartOff = true;
		lh.OnPosition = Place("VentLeverOn", lever.transform.position + new Vector3(0f, -0.3f, 0f));
		lh.OffPosition = Place("VentLeverOff", lever.transform.position);
		Wake(panel);
		GameObject warn = WorldObjects.Make("SystemMalfunctionAITriggerVent", null, panel.transform.position, typeof(SystemMalfunctionAITrigger));
		warn.GetComponent<SystemMalfunctionAITrigger>().Lever = lh;
		warn.GetComponent<SystemMalfunctionAITrigger>().Duration = 10f;
		Wake(warn);
		Watch.Add("Vent lever", () => lh.IsOn() ? "on" : "off");
		Key("pulled_bioreserve_vent_lever");

		GameObject cover = WorldObjects.Make("VentCover", null, LevelScenes.NearSpawn("Bioreserve1", 165f, 1.5f) + new Vector3(0f, -0.7f, 0f),
			typeof(Activatable), typeof(Animate_door), typeof(InventoryItemEvent), typeof(GameDataSerializable));
		WorldObjects.Box(cover, new Vector3(0.8f, 0.6f, 0.8f));
		cover.GetComponent<GameDataSerializable>().GUID = "bioreserve-vent-cover";
		cover.GetComponent<Activatable>().PrerequisitePDK = "opened_bioreserve_vent_cover";
		InventoryItemEvent iie = cover.GetComponent<InventoryItemEvent>();
		iie.InventoryItemName = "Hammer1";
		iie.InventoryConsoleHint = "Something heavy could knock this cover loose";
		iie.InventoryItemConsoleHint = "The hammer should do it";
		Wake(cover);
		iie.InventorySebDialogue = iie.InventoryItemSebDialogue = null;
		WatchHelmet();
	}

	// Two damaged supply crates behind the player in the storage: once the charge's blast has broken both, the
	// storage is marked cleared.
	static void BuildCrates()
	{
		Health[] crates = new Health[2];
		for (int i = 0; i < crates.Length; i++)
		{
			GameObject crate = WorldObjects.Make("SupplyCrate" + (i + 1), null, LevelScenes.NearSpawn("Storage1", i == 0 ? 120f : -120f, 3f),
				typeof(Rigidbody), typeof(GameDataSerializable), typeof(Health), typeof(Cullee));
			WorldObjects.Box(crate, new Vector3(0.8f, 0.8f, 0.8f));
			crate.GetComponent<Rigidbody>().isKinematic = true;
			crate.GetComponent<GameDataSerializable>().GUID = "storage1-supply-crate-" + (i + 1);
			crates[i] = crate.GetComponent<Health>();
			crates[i].Amount = 50f;
			Wake(crate);
		}
		GameObject zone = Zone("HealthMonitorZoneCrates", LevelScenes.SpawnPosition("Storage1", "SpawnPointIntroduction"), 8f, typeof(HealthMonitorZone));
		zone.GetComponent<HealthMonitorZone>().HealthToMonitor = crates;
		zone.GetComponent<HealthMonitorZone>().OnDeathPDK = "destroyed_storage_supply_crates";
		Wake(zone);
		Watch.Add("Supply crates", () => crates[0].Amount.ToString("0") + ", " + crates[1].Amount.ToString("0"));
		Key("destroyed_storage_supply_crates");
	}

	// The freezer ahead of the player, its events one after another as he walks in: reaching it (footprints
	// appear, the hanging lamp snaps and sways, the sign types its message), stepping in (the HUD locks, sparks set
	// the fire going, the lamp falls, the seal vanishes, the freezer hums), the hum heard (his view turns to the
	// body), the body seen (the HUD comes back, a countdown runs), the countdown ended (he is held while the door
	// swings); his remark on the cold, the vent he notices, and the work terminal he looks at. Once he has stepped
	// in, the next load finds the freezer door broken.
	static void BuildFreezer()
	{
		const string reached = "reached_storage_freezer", inside = "entered_storage_freezer", hum = "heard_freezer_hum",
			body = "saw_freezer_body", timer = "freezer_timer_ended";
		GameObject reachedZone = Zone("PlayerLocationEventFreezer", At(4f), 2f, typeof(PlayerLocationEvent));
		reachedZone.GetComponent<PlayerLocationEvent>().PlayerDataKeyName = reached;
		Wake(reachedZone);
		GameObject inZone = Zone("PlayerDataKeyTriggerFreezer", At(7.5f), 2f, typeof(PlayerDataKeyTrigger), typeof(PlayerUIEvent),
			typeof(SoundEffectTrigger));
		inZone.GetComponent<PlayerDataKeyTrigger>().TriggerPDK = inside;
		PlayerUIEvent ui = inZone.GetComponent<PlayerUIEvent>();
		ui.LockHUDOnPDK = inside;
		ui.UnlockHUDOnPDK = body;
		ui.PostUnlockHUDDuration = 1f;
		inZone.GetComponent<SoundEffectTrigger>().SetPDKAfterSoundFX = hum;
		Scenes.Make("Hum", inZone.transform, typeof(AudioSource));
		Wake(inZone);
		inZone.GetComponentInChildren<AudioSource>().clip = SequenceScenes.Clip("FreezerHum", 2f);

		GameObject steps = WorldObjects.Make("ApparitionFootsteps1", null, At(5.5f), typeof(AudioSource), typeof(GameDataSerializable), typeof(ApparitionFootsteps));
		steps.GetComponent<GameDataSerializable>().GUID = "storage2-footsteps-1";
		steps.GetComponent<ApparitionFootsteps>().OnShowFootstepsPDK = reached;
		// The prints lie on the floor, their tops pointing back to the player: each step goes the other way, into the freezer.
		Transform left = Scenes.Make("LeftFoot", steps.transform).transform, right = Scenes.Make("RightFoot", steps.transform).transform;
		left.position = steps.transform.position + new Vector3(-0.15f, -0.9f, 0f);
		right.position = steps.transform.position + new Vector3(0.15f, -0.9f, 0f);
		left.rotation = right.rotation = Quaternion.LookRotation(Vector3.down, Vector3.back);
		Wake(steps);
		Watch.Add("Footprints", () => left.gameObject.activeSelf ? string.Format("left at {0:0.0}, right at {1:0.0}", left.position.z, right.position.z) : "none");

		GameObject sign = WorldObjects.Make("FreezerSign", null, At(6f) + Vector3.up, typeof(TextMeshPro), typeof(TextMeshProTrigger), typeof(GameDataSerializable));
		sign.GetComponent<GameDataSerializable>().GUID = "storage2-freezer-sign";
		TextMeshProTrigger tmt = sign.GetComponent<TextMeshProTrigger>();
		tmt.DefaultText = "FREEZER";
		tmt.DisplayText = "HELP";
		tmt.TriggerOnPDK = reached;
		Wake(sign);
		TMP_Text signText = sign.GetComponent<TMP_Text>();
		Watch.Add("Freezer sign", () => signText.text);

		GameObject lamp = WorldObjects.Make("HangingLamp", null, At(6f) + new Vector3(-2f, 2f, 0f), typeof(GameDataSerializable), typeof(BreakObjectEvent));
		lamp.GetComponent<GameDataSerializable>().GUID = "storage2-hanging-lamp";
		BreakObjectEvent boe = lamp.GetComponent<BreakObjectEvent>();
		boe.OnPendullumPDK = reached;
		boe.OnFallPDK = inside;
		boe.OnPendullumStartDest = Place("HangingLampSwingBack", lamp.transform.position + new Vector3(0f, 0f, 0.5f));
		boe.OnPendullumEndDest = Place("HangingLampSwingFore", lamp.transform.position + new Vector3(0f, 0f, -0.5f));
		boe.OnFallDest = Place("HangingLampFloor", At(6f) + new Vector3(-2f, -1f, 0f));
		Wake(lamp);
		Watch.Add("Hanging lamp", () => boe.DidFall() ? (lamp.transform.position.y < At(6f).y ? "fallen" : "falling") : (bool)CreatureObjects.Own(boe, "isSwaying") ? "swaying" : "hanging");

		InteractiveFire fire = CreatureObjects.Fire("FreezerFire", At(8.5f) + new Vector3(-3f, 0f, 0f), "storage2-freezer-fire");
		GameObject sparks = WorldObjects.Make("ElementalEventFreezer", null, At(8.5f), typeof(GameDataSerializable), typeof(ElementalEvent));
		sparks.GetComponent<GameDataSerializable>().GUID = "storage2-elemental-event";
		sparks.GetComponent<ElementalEvent>().TriggerOnPDK = inside;
		sparks.GetComponent<ElementalEvent>().Fires = new[] { fire };
		Wake(sparks);

		GameObject seal = WorldObjects.Make("FreezerSeal", null, At(8.2f), typeof(MeshRenderer));
		Wake(seal);
		GameObject renderers = WorldObjects.Make("PlayerRendererEventFreezer", null, At(8.2f), typeof(GameDataSerializable), typeof(PlayerRendererEvent));
		renderers.GetComponent<GameDataSerializable>().GUID = "storage2-freezer-renderers";
		renderers.GetComponent<PlayerRendererEvent>().DisableObjectPlayerDataKey = inside;
		renderers.GetComponent<PlayerRendererEvent>().DisableObjectsByPlayerDataKey = new[] { seal };
		Wake(renderers);
		Watch.Add("Freezer seal", () => seal.activeSelf ? "there" : "gone");

		GameObject focus = WorldObjects.Make("FreezerBody", null, At(8.5f) + new Vector3(-2f, 0f, 0f), typeof(GameDataSerializable), typeof(PlayerFocusEvent));
		focus.GetComponent<GameDataSerializable>().GUID = "storage2-freezer-body";
		PlayerFocusEvent pfe = focus.GetComponent<PlayerFocusEvent>();
		pfe.TriggerType = PlayerFocusEventTriggerType.OnExamine;
		pfe.TriggerOnPDK = hum;
		pfe.OnTriggerPDK = body;
		pfe.SubtitleText = "<color=orange>Recording:</color> Whoever finds this, do not open the freezer.";
		FovPositions(focus.transform, new Vector3(0f, 0f, -1.5f));
		Wake(focus);
		pfe.Dialogue.length = 3f;
		pfe.PostSebDialogue = null;

		GameObject countdown = WorldObjects.Make("PlayerTimerEventFreezer", null, At(8.5f), typeof(GameDataSerializable), typeof(PlayerTimerEvent));
		countdown.GetComponent<GameDataSerializable>().GUID = "storage2-freezer-timer";
		PlayerTimerEvent pte = countdown.GetComponent<PlayerTimerEvent>();
		pte.StartTimerOnPDK = body;
		pte.Duration = 5f;
		pte.AlertPlayerConsoleText = true;
		pte.DoSetPDK = timer;
		CreatureObjects.Wire(countdown);
		pte.EndGameSoundFX = null;
		Scenes.Wake(countdown);

		GameObject hold = Zone("PlayerHoldTriggerFreezer", At(7.5f), 6f, typeof(GameDataSerializable), typeof(PlayerHoldTrigger));
		PlayerHoldTrigger pht = hold.GetComponent<PlayerHoldTrigger>();
		pht.EnableOnPDK = timer;
		pht.HoldDuration = 3f;
		pht.Target = focus.transform;
		pht.SetPDKOnStartHold = "freezer_hold_started";
		pht.SetPDKOnComplete = "freezer_hold_completed";
		CreatureObjects.Wire(hold);
		pht.HoldPlayerObject = null;
		Scenes.Wake(hold);

		GameObject remark = Zone("PlayerVocalAudioTriggerCold", At(2.5f), 2f, typeof(GameDataSerializable), typeof(PlayerVocalAudioTrigger));
		remark.GetComponent<PlayerVocalAudioTrigger>().VocalSound = PlayerVocalAudioType.Phrase_BigThatsNotGood;
		remark.GetComponent<PlayerVocalAudioTrigger>().PostVocalSoundPDK = "remarked_on_storage_cold";
		Wake(remark);
		remark.GetComponent<PlayerVocalAudioTrigger>().SebDialogue = null;
		GameObject vent = WorldObjects.Make("LowVent", null, At(7f) + new Vector3(-1.5f, 0f, 0f), typeof(GameDataSerializable), typeof(Cullee),
			typeof(SebastianInteractionTrigger));
		vent.GetComponent<GameDataSerializable>().GUID = "storage2-low-vent";
		SebastianInteractionTrigger sit = vent.GetComponent<SebastianInteractionTrigger>();
		sit.OnTriggerObservationConsoleText = SebastianObservation.ProneInstruction;
		Wake(vent);
		Wake(WorldObjects.Make("WorkTerminal1", null, At(12.5f), typeof(WorkTerminal)));

		Rigidbody[] crates = new Rigidbody[2];
		for (int i = 0; i < crates.Length; i++)
		{
			GameObject crate = WorldObjects.Make("FreezerCrate" + (i + 1), null, At(8f + i) + new Vector3(3f, -0.5f, 0f), typeof(Rigidbody),
				typeof(AntiGravityRigidbody));
			WorldObjects.Box(crate, new Vector3(0.8f, 0.8f, 0.8f));
			crates[i] = crate.GetComponent<Rigidbody>();
			crates[i].isKinematic = true;
			crate.GetComponent<AntiGravityRigidbody>().EnableAntiGravityOnPDK = inside;
			Wake(crate);
		}
		GameObject loose = WorldObjects.Make("RigidbodiesPDKTriggerCrate", null, At(8.2f), typeof(RigidbodiesPDKTrigger), typeof(PlayerMonitorObjectEvent));
		loose.GetComponent<RigidbodiesPDKTrigger>().Rigidbodies = new[] { crates[0] };
		loose.GetComponent<RigidbodiesPDKTrigger>().PlayerDataKeyName = "freezer_crate_loose";
		loose.GetComponent<PlayerMonitorObjectEvent>().WatchForNonKinematicRigidbodies = crates;
		loose.GetComponent<PlayerMonitorObjectEvent>().PlayerDataKeyName = "freezer_crates_afloat";
		Wake(loose);
		Watch.Add("Freezer crates", () => crates[0].isKinematic ? "at rest" : crates[0].position.y > At(8.2f).y ? "afloat, rising" : "afloat");

		GameObject intact = WorldObjects.Make("FreezerDoor", null, At(9f), typeof(MeshRenderer));
		Wake(intact);
		GameObject broken = WorldObjects.Make("FreezerDoorBroken", null, At(9f), typeof(MeshRenderer), typeof(GameObjectSwapEvent));
		broken.GetComponent<GameObjectSwapEvent>().OriginalGameObject = intact;
		broken.GetComponent<GameObjectSwapEvent>().PlayerDataKeyEventName = inside;
		Wake(broken);
		Watch.Add("Freezer door", () => broken.activeSelf ? "broken" : intact.activeSelf ? "intact" : "none");
		foreach (string k in new[] { reached, inside, hum, body, timer, "freezer_hold_started", "freezer_hold_completed", "remarked_on_storage_cold",
			"noticed_work_terminal", "freezer_crate_loose", "freezer_crates_afloat" })
			Key(k);
		Watch.Add("Player", PlayerPrefab.DescribePlayer);
		Watch.Add("Player UI", () => (bool)CreatureObjects.Own(WorldObjects.PlayerPart<PlayerManager>(), "playerUIEnabled") ? "enabled" : "locked");
		TriggerDamageZone flames = fire.transform.parent.GetComponentInChildren<TriggerDamageZone>();
		Watch.Add("FreezerFire", () => flames.enabled ? "burning" : "out");
		WatchHelmet();
	}

	// A place in the freezer's row, DISTANCE ahead of the player, between the bomb's dials and short of the
	// apparition (the things beside it stand on his left, -x, and right).
	static Vector3 At(float distance)
	{
		return LevelScenes.NearSpawn(Freezer, 0f, distance);
	}

	// The laboratory: behind the spawn point, left of the EMP bomb, a terminal whose entries set off its events (a
	// transmission that the Central AI announces and the helmet types out, a logged event), a keepsake on his right
	// that brings back a memory, and the shelf's jar that the earthquake trigger's tremor throws down.
	static void BuildLab()
	{
		GameObject terminal = WorldObjects.BuildTerminal("EventTerminal1", "Event Terminal", LevelScenes.NearSpawn(Lab, 200f, 2.5f));
		TMP_Text screen = terminal.GetComponent<ComputerInterface>().ScreenText;
		Watch.Add("[EventTerminal1]", () => screen.enabled ? WorldObjects.Plain(screen.text) : "");
		GameObject tracking = WorldObjects.Make("InterfaceEventTrackingTransmission", null, LevelScenes.NearSpawn(Lab, 200f, 3.2f), typeof(InterfaceEventTracking));
		InterfaceEventTracking iet = tracking.GetComponent<InterfaceEventTracking>();
		iet.EventTrackingName = "en121_transmission";
		iet.BroadcastMessageAudioName = "IncomingTransmission";
		Wake(tracking);
		GameObject logged = WorldObjects.Make("MainEventTriggerLab", null, LevelScenes.NearSpawn(Lab, 200f, 3.2f), typeof(MainEventTrigger));
		logged.GetComponent<MainEventTrigger>().EventNamePrefix = "logged_lab_event";
		logged.GetComponent<MainEventTrigger>().DoActivateByDatagraph = false;
		Wake(logged);
		Key("en121_transmission");
		Key("logged_lab_event");

		GameObject keepsake = WorldObjects.Make("Keepsake1", null, LevelScenes.NearSpawn(Lab, 77f, 3.2f), typeof(InventoryItem), typeof(PlayerReminisceObject),
			typeof(MeshRenderer));
		keepsake.layer = LayerMask.NameToLayer("Clues");
		WorldObjects.Box(keepsake, new Vector3(0.3f, 4f, 0.3f));
		keepsake.GetComponent<GameDataSerializable>().GUID = "lab-keepsake-1";
		keepsake.GetComponent<PlayerReminisceObject>().ReminiscePhraseText = "We came here to find out what the soviten does to us.";
		Wake(keepsake);
		keepsake.GetComponent<PlayerReminisceObject>().ReminiscePhrase.length = 3f;

		GameObject shelf = WorldObjects.Make("FallingObjectEventShelf", null, LevelScenes.NearSpawn(Lab, 0f, 11f), typeof(GameDataSerializable), typeof(FallingObjectEvent));
		shelf.GetComponent<GameDataSerializable>().GUID = "lab-falling-shelf";
		FallingObjectEvent foe = shelf.GetComponent<FallingObjectEvent>();
		GameObject jar = WorldObjects.Make("Jar1", shelf.transform, shelf.transform.position + new Vector3(1f, 2f, 0f), typeof(Rigidbody), typeof(AudioSource));
		jar.GetComponent<Rigidbody>().isKinematic = true;
		FallingObject fo = new FallingObject();
		fo.fallingObject = jar.GetComponent<Rigidbody>();
		fo.destinationTransform = Scenes.Make("Jar1Floor", shelf.transform).transform;
		fo.destinationTransform.position = shelf.transform.position + new Vector3(1.5f, -0.8f, 0f);
		fo.fallDuration = 0.5f;
		foe.FallingObjects = new[] { fo };
		foe.ShakeIntensityOnImpact = 0.4f;
		foe.OnTriggerPlayerVocalAudio = PlayerVocalAudioType.Phrase_HolyWhatWasThat_Ex;
		Wake(shelf);
		WorldObjects.Find<EarthquakeTrigger>("EarthquakeTrigger1").FallingObjectEvents = new[] { foe };
		Watch.Add("Jar1", () => jar.transform.position.y < shelf.transform.position.y ? "on the floor" : "on the shelf");
		WatchHelmet();
		WorldObjects.WatchHudText("Transmission", "TextTransmission");
		Watch.Add("Player", PlayerPrefab.DescribePlayer);
	}

	// The places the player's camera takes as it focusses on T, one for each field of view setting, AT from it.
	static void FovPositions(Transform t, Vector3 at)
	{
		GameObject fov = Scenes.Make("FOVCameraPositions", t);
		foreach (string f in new[] { "75", "85", "95", "105" })
			Scenes.Make(f + "FOV", fov.transform).transform.localPosition = at;
	}

	// A trigger volume NAME of SIZE at AT with the given components, its GUID its name; on Ignore Raycast, as the
	// player's sight passes through it.
	static GameObject Zone(string name, Vector3 at, float size, params Type[] components)
	{
		GameObject go = WorldObjects.Make(name, null, at, components);
		go.layer = LayerMask.NameToLayer("Ignore Raycast");
		WorldObjects.Box(go, new Vector3(size, 4f, size)).isTrigger = true;
		if (!go.GetComponent<GameDataSerializable>())
			go.AddComponent<GameDataSerializable>();
		go.GetComponent<GameDataSerializable>().GUID = name;
		return go;
	}

	// A place (a plain transform) NAME at AT, which an event moves its object to.
	static Transform Place(string name, Vector3 at)
	{
		Transform t = new GameObject(name).transform;
		t.position = at;
		return t;
	}

	// Wires the tree (a sound in each of its lists, a second long) and wakes it.
	static GameObject Wake(GameObject go)
	{
		return Scenes.Wake(CreatureObjects.Wire(go));
	}

	// What the helmet shows as these events speak to the player: Sebastian's subtitles, the left console, the tips.
	static void WatchHelmet()
	{
		WorldObjects.WatchHudText("Sebastian says", "SebastianSubtitleText");
		WorldObjects.WatchHudText("Left console", "LeftConsoleText");
		WorldObjects.WatchHudText("Helmet tip", "HelmetInstructions");
	}

	// The story key KEY as the game holds it: unset, true, false or its number.
	static void Key(string key)
	{
		Watch.Add("Key " + key, () =>
		{
			GameDataManager gdm = GameDataManager.GetInstance();
			return !gdm.HasPlayerDataValue(key) ? "unset" : gdm.GetPlayerData(key, false) ? "true"
				: gdm.GetPlayerData(key, int.MinValue) != int.MinValue ? gdm.GetPlayerData(key, 0).ToString() : "false";
		});
	}
}
