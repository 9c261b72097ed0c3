using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Doors, power and puzzles, as the start builds them (Game/DoorObjects*.cs).
public class DoorTests
{
	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	// Turns the player to YAW and his view to PITCH (up is negative), as the mouse controller takes a turn made
	// from outside.
	static void Look(float yaw, float pitch)
	{
		Player.GetTransform().eulerAngles = new Vector3(0f, yaw, 0f);
		Player.GetCameraTransform().localEulerAngles = new Vector3(pitch, 0f, 0f);
		Player.GetMouseController().ResetTargets();
		GameRun.Frames(3);
	}

	// Takes the item NAME into the inventory and puts it in through the object interaction trigger SLOT.
	static void PutIn(string name, string slot)
	{
		InventoryItem item = Find<InventoryItem>(name);
		Player.StartCoroutine(Player.AddInventoryItem(item));
		GameRun.Frames(60);
		WorldTests.Activate(slot);
		GameRun.Frames(60);
	}

	// Turns the reboot dial NAME (a quarter turn each use) past the decoy pairs it shows until it shows PAIR: a dial
	// only counts once it has been turned.
	static void DialIn(string name, string pair)
	{
		TMPro.TMP_Text label = GameObject.Find("CommTowerRebootPanel/Canvas/DialOutputLabel" + name).GetComponent<TMPro.TMP_Text>();
		for (int turns = 0; turns < 4 && WorldObjects.Plain(label.text) != pair; turns++)
		{
			WorldTests.Activate(name + "Dial");
			GameRun.Frames(40);
		}
		Assert.Equal(pair, WorldObjects.Plain(label.text));
	}

	// The main board put in beside the old lab board, the four dials turned to the letter pairs that the note by the
	// battery shelf gives (the reboot code): each shows its pair in green, the Quantum Radio reboots, the puzzle
	// camera shows it once, and the comm room's door, shut on the facility's warning, opens.
	[Fact]
	public void FourDialsAtTheirCodesRebootTheQuantumRadio()
	{
		GameRun.Begin(DoorObjects.Quarters);
		GameRun.Frames(60);
		string note = GameObject.Find("Notepad1/Canvas/NoteTextLabel").GetComponent<TMPro.TMP_Text>().text;
		Assert.Equal("Reboot code: " + Data.GetPlayerData("main_quarters_reboot_code", ""), note);
		string code = note.Substring("Reboot code: ".Length);
		PutIn("MainQuantumRadioBoard1", "ObjectInteractionTriggerCommRadioSocket2");
		GameRun.Frames(120);
		Assert.Equal("Naic Main Quantum Radio connected", Find<CommRadioSocket>("CommRadioSocket2").DisplayText.text);
		CommTowerRebootPanel panel = Find<CommTowerRebootPanel>("CommTowerRebootPanel");
		Assert.True(panel.MainMotherboardInserted());

		for (int i = 0; i < 3; i++)
			DialIn(new[] { "Left1", "Left2", "Right1" }[i], code.Substring(2 * i, 2));
		Assert.False(Data.HasPlayerDataValue("CommTowerRebooted"));
		CommTowerDoor door = Find<CommTowerDoor>("CommTowerDoor1");
		Assert.False(door.IsOpen());
		DialIn("Right2", code.Substring(6, 2));
		Assert.True(Data.GetPlayerData("CommTowerRebooted", false));
		string pair = Data.GetPlayerData("MainQuartersDialRight2", "");
		Assert.Equal("<color=green>" + pair + "</color>", GameObject.Find("CommTowerRebootPanel/Canvas/DialOutputLabelRight2").GetComponent<TMPro.TMP_Text>().text);

		GameObject puzzleCamera = panel.PuzzleCameraFX.gameObject;
		GameRun.Until(() => puzzleCamera.activeSelf, 600);
		Assert.Equal("Quantum Radio Operating:\nConnection successful", panel.DisplayPanel.text);
		GameRun.Frames(10);
		Assert.True(puzzleCamera.GetComponent<Camera>().enabled);
		GameRun.Until(() => Data.HasPlayerDataValue("hibernation-comm-reboot-panel_comm_radio_puzzle_cam"), 600);
		Assert.False(puzzleCamera.activeSelf);
		Assert.True(door.IsOpen());
	}

	// The canyon's powered door: a use opens it (both leaves slide apart) and it closes by itself; once opened, walking into the lock trigger locks it, and a use no longer opens it.
	[Fact]
	public void PoweredDoorOpensClosesAndIsLockedByItsTrigger()
	{
		GameRun.Begin(DoorObjects.Canyon);
		GameRun.Frames(30);
		CullingDoorHandler door = Find<CullingDoorHandler>("CanyonPowerDoor/DoorHandler");
		Transform left = GameObject.Find("CanyonPowerDoor/DoorLeft").transform;
		Vector3 shut = left.position;
		WorldTests.Activate("CanyonPowerDoor/DoorLeft");
		GameRun.Until(() => door.GetDoorState() == DoorState.Open, 300);
		// Now and then a leaf sticks half open (its broken opening sound, drawn at random).
		Assert.Contains((float)Math.Round(Vector3.Distance(left.position, shut), 2), new[] { 0.55f, 1.1f });
		Assert.True(Data.HasPlayerDataValue("opened_canyon_power_door"));
		GameRun.Until(() => door.GetDoorState() == DoorState.Closed, 400);
		Assert.Equal(shut, left.position);

		Player.transform.position = Find<DoorLockTrigger>("DoorLockTrigger1").transform.position;
		GameRun.Frames(60);
		Assert.True(door.LockDoor);
		Assert.True(Data.HasPlayerDataValue("canyon-door-lock-trigger-1_entered_collider"));
		WorldTests.Activate("CanyonPowerDoor/DoorLeft");
		GameRun.Frames(200);
		Assert.Equal(DoorState.Closed, door.GetDoorState());
	}

	// The level door refuses until the powered door has been opened; then its side clamps draw back, a first use
	// asks for a second, and the second takes the player to the small cave.
	[Fact]
	public void LevelDoorNeedsTheOpeningAndASecondUse()
	{
		GameRun.Begin(DoorObjects.Canyon);
		GameRun.Frames(30);
		Transform clamp = GameObject.Find("CanyonLevelDoor/DoorSideClamps1/DoorSideClamp1").transform;
		Vector3 locked = clamp.position;
		DoorStatusLight light = GameObject.Find("CanyonLevelDoor/StatusLight").GetComponent<DoorStatusLight>();
		WorldTests.Activate("CanyonLevelDoor/DoorLeft");
		GameRun.Frames(200);
		Assert.Equal(StatusLightState.Inactive, light.GetStatusLightState());
		Assert.Equal("Canyon", SceneManager.GetActiveScene().name);

		Data.SetPlayerData("opened_canyon_power_door", true);
		GameRun.Frames(200);
		Assert.NotEqual(locked, clamp.position);
		WorldTests.Activate("CanyonLevelDoor/DoorLeft");
		GameRun.Frames(30);
		Assert.Equal(StatusLightState.Waiting, light.GetStatusLightState());
		WorldTests.Activate("CanyonLevelDoor/DoorLeft");
		Assert.True(GameRun.Until(() => SceneManager.GetActiveScene().name == "CaveSmall", 600) < 600);
	}

	// The detonator sets off the lab's explosion two seconds later, once per save: the laboratory explodes (its key,
	// the global key, the facility's warning), and the roof's dust falls over the player.
	[Fact]
	public void DetonatorSetsOffTheLaboratoryExplosionOnce()
	{
		GameRun.Begin(DoorObjects.Lab);
		GameRun.Frames(30);
		WorldTests.Activate("Detonator1");
		GameRun.Frames(100);
		Assert.False(Data.HasPlayerDataValue("triggered_explosion"));
		GameRun.Frames(60);
		Assert.True(Data.GetPlayerData("triggered_explosion", false));
		Assert.True(GameRun.Until(() => GameObject.FindWithTag("RoofDustParticles").GetComponent<ParticleSystem>().isPlaying, 30) < 30);
		LaboratoryExplosion blast = Find<LaboratoryExplosion>("LaboratoryExplosion");
		Assert.True(GameRun.Until(() => Data.HasPlayerDataValue("lab1-laboratory-explosionhas_lab_exploded"), 120) < 120);
		Assert.True(Data.GetPlayerData("has_lab_exploded", false));
		Assert.True(GameRun.Until(() => blast.ExplosionSmoke.isPlaying, 400) < 400);
		Assert.True(Data.GetPlayerData("facility_warning_state", false));

		// Used again, it only clicks.
		Data.SetPlayerData("triggered_explosion", false);
		WorldTests.Activate("Detonator1");
		GameRun.Frames(200);
		Assert.False(Data.GetPlayerData("triggered_explosion", false));
	}

	// The glove put in the hand scanner's slot: the scan light runs down and back, and the glove is let go.
	[Fact]
	public void HandScannerScansTheGlovePutInIt()
	{
		GameRun.Begin(DoorObjects.Lab);
		GameRun.Frames(30);
		PutIn("LabGlove1", "ObjectInteractionTriggerLabHandScanner");
		DoorStatusLight light = GameObject.Find("LabHandScanner/StatusLight").GetComponent<DoorStatusLight>();
		Assert.Equal(StatusLightState.Active, light.GetStatusLightState());
		GameRun.Frames(120);
		Rigidbody glove = Find<Rigidbody>("LabGlove1");
		Assert.False(glove.isKinematic);
		Assert.True(glove.useGravity);
	}

	// The comm room's door swings shut with its alarm once the facility warns, and opens again once the radio is
	// rebooted.
	[Fact]
	public void CommRoomDoorShutsOnTheWarningAndOpensOnTheReboot()
	{
		GameRun.Begin(DoorObjects.Quarters);
		CommTowerDoor door = Find<CommTowerDoor>("CommTowerDoor1");
		GameRun.Frames(30);
		Assert.True(door.IsOpen());
		GameRun.Until(() => Data.HasPlayerDataValue("facility_warning_state"), 300);
		GameRun.Until(() => !door.IsOpen() && !door.IsBusy(), 300);
		Assert.True((bool)CreatureObjects.Own(door, "doPlayAlarm"));
		Data.SetPlayerData("CommTowerRebooted", true);
		Assert.True(GameRun.Until(() => door.IsOpen(), 300) < 300);
		Assert.False((bool)CreatureObjects.Own(door, "doPlayAlarm"));
	}

	// The security token dongle shows the maintenance locker's pin: typed on the locker's pin pad, the locker door
	// springs loose.
	[Fact]
	public void DonglesPinSetsTheLockerDoorLoose()
	{
		GameRun.Begin(DoorObjects.Quarters);
		GameRun.WakeUp();
		string pin = GameObject.Find("SecurityTokenDongle1/Canvas/ImageLabel").GetComponent<TMPro.TMP_Text>().text;
		Assert.Equal(KeyCodeManager.GetPinCode("hibernation_maintenance_locker", Data), pin);
		Rigidbody locker = Find<Rigidbody>("MaintenanceLockerDoor");
		Assert.True(locker.isKinematic);
		Look(-110f, -54f);
		Assert.Equal("PinEntryMaintenanceLocker", Player.GetDisplayKeyOption().GetTransform().name);
		GameRun.Press("Interact");
		GameRun.Frames(60);
		WorldTests.EnterPin(pin);
		Assert.True(Find<PinEntry>("PinEntryMaintenanceLocker").IsUnlocked());
		GameRun.Frames(90);
		Assert.False(locker.isKinematic);
		Assert.True(Data.HasPlayerDataValue("hibernation-maintenance-locker-door_did_unlock"));
	}

	// Without power the lever does nothing; once a battery powers the insert the emergency beacon signals (and
	// calls the ship) and the lever turns on, switching the energy handle's flow and setting its key.
	[Fact]
	public void BatteryPowersTheBeaconAndTheLever()
	{
		GameRun.Begin(DoorObjects.Quarters);
		GameRun.Frames(120);
		LeverHandler lever = Find<LeverHandler>("EnergyLever1/Lever");
		EnergyFlowState flow = lever.EnergyHandle.FlowState;
		WorldTests.Activate("EnergyLever1/Lever");
		GameRun.Frames(90);
		Assert.False(lever.IsOn());
		Assert.False(Data.GetPlayerData("enabled_beacon", false));

		PutIn("BatteryCell", "ObjectInteractionTriggerBattery");
		GameRun.Frames(150);
		Assert.True(Find<EmergencyBeaconBatteryTrigger>("EmergencyBeacon1").IsSignaling());
		Assert.True(Data.GetPlayerData("enabled_beacon", false));
		WorldTests.Activate("EnergyLever1/Lever");
		GameRun.Frames(90);
		Assert.True(lever.IsOn());
		Assert.NotEqual(flow, lever.EnergyHandle.FlowState);
		Assert.True(Data.GetPlayerData("hibernation_energy_lever_on", false));
		Assert.Equal(lever.OnPosition.position, lever.transform.position);
	}

	// The call station brings the elevator down from the top; while it moves, a call is refused.
	[Fact]
	public void CallStationBringsTheElevatorDown()
	{
		GameRun.Begin(DoorObjects.Quarters);
		GameRun.Frames(30);
		ElevatorControl elevator = GameObject.Find("Elevator1Elevator/Controls").GetComponent<ElevatorControl>();
		WorldTests.Activate("Elevator1Elevator/Controls");
		GameRun.Frames(20);
		WorldTests.Activate("ElevatorStation1");
		GameRun.Until(() => elevator.AtTop(), 300);
		GameRun.Frames(60);
		Assert.True(elevator.AtTop());
		WorldTests.Activate("ElevatorStation1");
		Assert.True(GameRun.Until(() => elevator.AtBottom(), 300) < 300);
	}

	// The backup area's light blinks while the drive lies in it and turns invalid once it is taken.
	[Fact]
	public void BackupAreaBlinksWhileTheDriveLiesInIt()
	{
		GameRun.Begin(DoorObjects.Quarters);
		GameRun.Frames(30);
		DoorStatusLight light = Find<DataBackupArea>("DataBackupArea1").StatusLight;
		StatusLightState first = light.GetStatusLightState();
		GameRun.Frames(60);
		Assert.NotEqual(first, light.GetStatusLightState());
		Assert.NotEqual(StatusLightState.Invalid, light.GetStatusLightState());
		Player.StartCoroutine(Player.AddInventoryItem(Find<InventoryItem>("PortableBackupDrive1")));
		GameRun.Frames(120);
		Assert.Equal(StatusLightState.Invalid, light.GetStatusLightState());
	}

	// The broken pipe valve turns off (the valve's key) and the flooded floor drains once (its key); a valve whose
	// Health still stands only gives the stopped-water sound.
	[Fact]
	public void BrokenValveTurnsOffAndDrainsTheFlood()
	{
		GameRun.Begin(DoorObjects.Storage);
		GameRun.Frames(30);
		PipeValve valve = Find<PipeValve>("PipeValve1");
		Health health = valve.GetComponent<Health>();
		health.Amount = 10f;
		WorldTests.Activate("PipeValve1");
		GameRun.Frames(120);
		Assert.True(valve.IsOn());

		health.Amount = 0f;
		float flood = valve.WaterPlane.position.y;
		WorldTests.Activate("PipeValve1");
		GameRun.Frames(90);
		Assert.False(valve.IsOn());
		Assert.True(Data.GetPlayerData("turned_storage_pipe_valve", false));
		Assert.True(GameRun.Until(() => Data.HasPlayerDataValue("drained_storage_water"), 600) < 600);
		Assert.Equal(flood - 0.5f, valve.WaterPlane.position.y, 2);
	}

	// Cells in use drain by the rate times the mounts over the cells in use, every ten seconds; the master cell
	// totals them; a cell taken down (Interact at the charger) stops; it lies on the floor, where he takes it up, and
	// hung back on the charger (the mount activated while he holds it: his own Activate goes to the held cell) it
	// gains 17.3 times the rate.
	[Fact]
	public void BatteryCellsDrainInUseAndChargeOnTheCharger()
	{
		GameRun.Begin(DoorObjects.Storage);
		GameRun.Frames(70);
		Activate_BatteryCell a = Find<Activate_BatteryCell>("BatteryCellA"), b = Find<Activate_BatteryCell>("BatteryCellB");
		Assert.Equal(2, Data.GetData("battery_active_count", 0));
		Assert.Equal(a.GetPowerLevel() + b.GetPowerLevel(), Data.GetData("battery_power_level", 0f), 2);
		float start = a.GetPowerLevel();
		GameRun.Frames(610);
		Assert.Equal(start - 0.1f, a.GetPowerLevel(), 2);

		PlayerTests.Face(190f);
		Assert.Equal("BatteryCharger1", Player.GetDisplayKeyOption().GetTransform().name);
		GameRun.Press("Interact");
		GameRun.Frames(70);
		Assert.Equal(1, Data.GetData("battery_active_count", 0));
		float aNow = a.GetPowerLevel(), bNow = b.GetPowerLevel();
		GameRun.Frames(610);
		Assert.Equal(aNow - 0.2f, a.GetPowerLevel(), 2);
		Assert.Equal(bNow, b.GetPowerLevel());

		PlayerTests.Hold("LookVertical", -3f, 30);
		Assert.Equal("BatteryCellB", Player.GetDisplayKeyOption().GetTransform().name);
		GameRun.Press("Interact");
		GameRun.Frames(40);
		Assert.Same(b.transform, Player.GetExamineObject().GetTransform());
		WorldTests.Activate("BatteryCharger1");
		GameRun.Frames(70);
		Assert.False(Player.HasExamineObject());
		Assert.True(Find<Activate_WallAttachment>("BatteryCharger1").HasConnectedObject());
		Assert.Equal(bNow, b.GetPowerLevel());
		Assert.True(GameRun.Until(() => b.GetPowerLevel() != bNow, 700) < 700);
		Assert.Equal(Mathf.Min(bNow + 1.73f, 99.9f), b.GetPowerLevel(), 2);
	}

	// The mag-lock key put in its socket unlocks and opens the surface hatch and fixes the solar array, whose
	// panel then turns to the sun.
	[Fact]
	public void MagLockKeyOpensTheHatchAndFixesTheArray()
	{
		GameRun.Begin(DoorObjects.Surface);
		GameRun.Frames(30);
		StandardDoor hatch = Find<StandardDoor>("SolarPanelSurfaceHatch");
		PutIn("MagLockKey1", "ObjectInteractionTriggerMagLock");
		Assert.True(GameRun.Until(() => hatch.IsOpen(), 300) < 300);
		Assert.True(Data.GetPlayerData("q7_solar_panels_fixed", false));
		Assert.Equal(StatusLightState.Active, GameObject.Find("MagLockSocket1/StatusLight").GetComponent<DoorStatusLight>().GetStatusLightState());
		Transform panel = GameObject.Find("SolarPanelArray1/SolarPanel1").transform;
		Vector3 toSun = GameObject.Find("Sun Transform").transform.position - panel.position;
		toSun.y = 0f;
		GameRun.Frames(600);
		Assert.Equal(Quaternion.LookRotation(toSun).eulerAngles.y, panel.eulerAngles.y, 0);
	}

	// A broken panel sparks and flickers, and its breaking is kept; it breaks only once.
	[Fact]
	public void BrokenSolarPanelSparks()
	{
		GameRun.Begin(DoorObjects.Surface);
		GameRun.Frames(30);
		ElectricDamage damage = GameObject.Find("SolarPanelArray1/SolarPanel1").GetComponent<ElectricDamage>();
		Assert.True(damage.CanBreak());
		damage.DoBreak();
		GameRun.Frames(2);
		Assert.True(damage.SparkLight.enabled);
		Assert.True(damage.BrokenSparks.isPlaying);
		Assert.False(damage.CanBreak());
		Assert.Equal(1, Data.GetData("landingsite-solar-panel-array-1_edmg_brokencount", 0));
	}

	// The sliding door moves by its Direction and keeps its open state; the hatch's handle twists out and back
	// before the hatch opens; the chamber's entrance door swings open and shut on its pivot.
	[Fact]
	public void StorageDoorsSlideTwistAndSwing()
	{
		GameRun.Begin(DoorObjects.Store);
		GameRun.Frames(30);
		Animate_door sliding = Find<Animate_door>("StorageSlidingDoor1");
		float shut = sliding.transform.position.y;
		WorldTests.Activate("StorageSlidingDoor1");
		GameRun.Frames(60);
		Assert.True(sliding.IsOpen());
		Assert.Equal(shut + 3.5f, sliding.transform.position.y, 2);
		Assert.True(Data.GetData(sliding.gameObject, false));

		StandardDoor hatch = Find<StandardDoor>("StorageHatch1");
		Transform handle = hatch.transform.Find("Handle");
		WorldTests.Activate("StorageHatch1");
		Assert.True(GameRun.Until(() => handle.localEulerAngles.z > 14f, 60) < 60);
		Assert.False(hatch.IsOpen());
		GameRun.Until(() => hatch.IsOpen(), 300);
		Assert.Equal(0f, handle.localEulerAngles.z, 1);

		Transform pivot = GameObject.Find("DecontaminationChamber1/EntrancePivot").transform;
		WorldTests.Activate("DecontaminationChamber1/EntrancePivot/EntranceDoor");
		GameRun.Frames(60);
		Assert.Equal(90f, pivot.localEulerAngles.y, 1);
		WorldTests.Activate("DecontaminationChamber1/EntrancePivot/EntranceDoor");
		GameRun.Frames(60);
		Assert.Equal(0f, pivot.localEulerAngles.y, 1);
	}

	// The damaged door rattles until the player steps into its trigger, which stops it for good (kept) and then
	// marks it noticed; the crate is put on its shelf once, with its key.
	[Fact]
	public void DamagedDoorStopsAndTheCrateIsShelved()
	{
		GameRun.Begin(DoorObjects.Store);
		GameRun.Frames(30);
		DamagedDoor door = Find<DamagedDoor>("DamagedDoor1");
		Assert.True(door.IsHandlingRandomClose());
		Player.transform.position = GameObject.Find("DamageDoorTrigger1").transform.position;
		GameRun.Frames(10);
		Assert.False(door.IsHandlingRandomClose());
		Assert.True(Data.HasPlayerDataValue(Data.GetGUID(door.gameObject) + "_handle_random"));
		Assert.True(GameRun.Until(() => Data.HasPlayerDataValue("noticed_storage2_damaged_door"), 900) < 900);

		PlaceObject crate = Find<PlaceObject>("StorageCrate1");
		WorldTests.Activate("StorageCrate1");
		GameRun.Frames(120);
		Assert.Equal(crate.Target.position, crate.transform.position);
		Assert.True(Data.GetPlayerData("shelved_storage2_crate", false));
		Assert.True(Data.GetPlayerData("storage2-crate-1_moved", false));
	}

	// The cable between the two connectors is a mesh built on the first connector from its Bezier curve.
	[Fact]
	public void CableHangsBetweenItsConnectors()
	{
		GameRun.Begin(DoorObjects.Store);
		GameRun.Frames(2);
		Assert.NotEmpty(Find<MeshFilter>("WireConnector1").mesh.vertices);
		Assert.NotNull(Find<MeshRenderer>("WireConnector1"));
		Assert.Null(Find<MeshFilter>("WireConnector2"));
	}

	// Lucie's door opens and shuts, but not while Lucie lifts off.
	[Fact]
	public void LuciesDoorOpensExceptAtLiftOff()
	{
		GameRun.Begin(DoorObjects.Canyon);
		GameRun.Frames(30);
		LucieDoor door = Find<LucieDoor>("LucieShuttle1/LucieDoor");
		Vector3 shut = door.transform.localPosition;
		WorldTests.Activate("LucieShuttle1/LucieDoor");
		GameRun.Until(() => door.GetDoorState() == DoorState.Open, 300);
		Assert.Equal(door.UnlockPosition.localPosition, door.transform.localPosition);
		WorldTests.Activate("LucieShuttle1/LucieDoor");
		GameRun.Until(() => door.GetDoorState() == DoorState.Closed, 300);
		Assert.Equal(shut, door.transform.localPosition);
		Data.SetPlayerData("lucie_lifting_off", true);
		WorldTests.Activate("LucieShuttle1/LucieDoor");
		GameRun.Frames(60);
		Assert.Equal(DoorState.Closed, door.GetDoorState());
	}

	// The tunnel terminal's items send Activate: the entrance door slides 5.9 down (kept), and the lift door takes
	// the player on to the storage.
	[Fact]
	public void TunnelTerminalOpensTheTunnelAndTakesTheLift()
	{
		GameRun.Begin(DoorObjects.Canyon);
		GameRun.Frames(30);
		Transform entrance = GameObject.Find("Tunnel1/EntranceDoor").transform;
		float shut = entrance.position.y;
		GameObject.Find("Tunnel1/EntranceDoor").SendMessage("Activate");
		GameRun.Until(() => entrance.GetComponent<TunnelEntranceDoor>().IsOpen(), 600);
		Assert.Equal(shut - 5.9f, entrance.position.y, 2);
		Assert.True(Data.GetData(entrance.gameObject, false));
		GameObject.Find("Tunnel1/MidDoor").SendMessage("Activate");
		Assert.True(GameRun.Until(() => SceneManager.GetActiveScene().name == "Storage1", 300) < 300);
	}

	// The hinged hatch, left open, is as open on the next load: turned as it turned, where it was.
	[Fact]
	public void HingedHatchLeftOpenIsTurnedOpenOnTheNextLoad()
	{
		GameRun.Begin(DoorObjects.Canyon);
		GameRun.Frames(30);
		GameObject.Find("HingedHatch1").SendMessage("Activate");
		Animate_hinged_door hatch = Find<Animate_hinged_door>("HingedHatch1");
		Assert.True(GameRun.Until(() => hatch.IsOpen(), 300) < 300);
		Vector3 at = hatch.transform.position;
		float tilt = hatch.transform.eulerAngles.x;
		SceneManager.LoadScene(DoorObjects.Canyon);
		GameRun.Frames(5);
		hatch = Find<Animate_hinged_door>("HingedHatch1");
		Assert.True(hatch.IsOpen());
		Assert.Equal(at, hatch.transform.position);
		Assert.Equal(tilt, hatch.transform.eulerAngles.x, 0.1f);
	}

	// The pull bar draws the player, drifting on the facility's push, near its alignment point, then pushes him along
	// its axis far faster than he drifts.
	[Fact]
	public void PullBarDrawsThePlayerAndPushesHimUp()
	{
		GameRun.Begin(WorldObjects.Facility);
		GameRun.Frames(60);
		Transform bar = GameObject.Find("CyririxPullBar1").transform;
		WorldTests.Activate("CyririxPullBar1");
		GameRun.Frames(95);
		Assert.True(Vector3.Distance(Player.transform.position, bar.position + new Vector3(1f, 0f, 0f)) < 1f);
		float y = Player.transform.position.y;
		GameRun.Frames(150);
		Assert.True(Player.transform.position.y > y + 5f);
	}

	// The bridge's button swings it to its end position and back, refusing while it swings; its angles are kept.
	[Fact]
	public void BridgeButtonSwingsTheBridge()
	{
		GameRun.Begin(DoorObjects.Store);
		GameRun.Frames(30);
		BridgeStationControl station = Find<BridgeStationControl>("BridgeStation1");
		WorldTests.Activate("BridgeStation1");
		GameRun.Frames(20);
		WorldTests.Activate("BridgeStation1");
		GameRun.Frames(180);
		Assert.Equal(station.EndTransform.position, station.Bridge.position);
		Assert.Equal(90f, station.Bridge.eulerAngles.y, 1);
		Assert.Equal(station.EndTransform.eulerAngles, Data.GetData(station.gameObject, Vector3.zero));
		WorldTests.Activate("BridgeStation1");
		GameRun.Frames(180);
		Assert.Equal(station.StartTransform.position, station.Bridge.position);
	}
}
