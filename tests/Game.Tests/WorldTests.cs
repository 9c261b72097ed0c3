using System;
using System.Collections;
using UnityEngine;
using Xunit;

// Job 8, world interaction, in the Hibernation level as the start builds it (Game/WorldObjects.cs).
public class WorldTests
{
	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	// What the player's interact does to the object in sight: its Activatable handles the activation.
	internal static void Activate(string name)
	{
		Activatable a = Find<Activatable>(name);
		Player.StartCoroutine(a.HandleActivate());
	}

	// Types CODE on the pin pad as a player does: moves the cursor over the key grid (A-C, D-F, 1-3, 4-6
	// in rows of three) and selects each key.
	internal static void EnterPin(string code)
	{
		const string keys = "ABCDEF123456";
		int at = 0;
		foreach (char c in code)
		{
			int target = keys.IndexOf(c);
			while (at / 3 < target / 3) { Press("MenuDown"); at += 3; }
			while (at / 3 > target / 3) { Press("MenuUp"); at -= 3; }
			while (at % 3 != target % 3) { Press("MenuRight"); at = at / 3 * 3 + (at + 1) % 3; }
			Press("Interact");
		}
	}

	static void Press(string name)
	{
		GameRun.Press(name);
		GameRun.Frames(2);
	}

	static string PinCode()
	{
		return KeyCodeManager.GetPinCode("hibernation_hatch", Data);
	}

	// The player spawns looking at the hatch's pin pad: Interact opens it, the right pin unlocks it (the pad
	// then leaves the player's sight), and Interact on the hatch behind it opens the hatch.
	[Fact]
	public void RightPinUnlocksTheHatchWhichThenOpens()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(120);
		StandardDoor door = Find<StandardDoor>("HatchDoor");
		Assert.Equal("PinEntryHatch", Player.GetDisplayKeyOption().GetTransform().name);

		Press("Interact");
		GameRun.Frames(30);
		Assert.True(Find<PinEntry>("PinEntryHatch").IsActive());
		EnterPin(PinCode());
		Assert.True(Find<PinEntry>("PinEntryHatch").IsUnlocked());
		Assert.True(Data.HasPlayerDataValue("unlocked_hibernation_hatch"));

		GameRun.Frames(10);
		Assert.Equal("HatchDoor", Player.GetDisplayKeyOption().GetTransform().name);
		Press("Interact");
		GameRun.Frames(90);
		Assert.True(door.IsOpen());
		Assert.True(Data.HasPlayerDataValue("opened_hibernation_hatch"));
		Assert.True(Find<Activatable>("HatchDoor").IsActivated());
	}

	[Fact]
	public void WrongPinKeepsTheHatchLocked()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(30);
		string code = PinCode();
		string wrong = (code[0] == 'A' ? "B" : "A") + code.Substring(1);

		Activate("PinEntryHatch");
		GameRun.Frames(60);
		EnterPin(wrong);
		Assert.False(Find<PinEntry>("PinEntryHatch").IsUnlocked());
		Assert.True(Data.HasPlayerDataValue("failed_hibernation_hatch_pin"));

		Activate("HatchDoor");
		GameRun.Frames(90);
		Assert.False(Find<StandardDoor>("HatchDoor").IsOpen());
		Assert.False(Find<Activatable>("HatchDoor").IsActivated());
	}

	// The light switch turns its lamp off and on; the lamp's glow is dimmed to IntensityModifier of its
	// lightness (HSLColor) and the state is kept per switch.
	[Fact]
	public void LightswitchTurnsTheLampOffAndOn()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(30);
		Light light = GameObject.Find("WallLamp/Light").GetComponent<Light>();
		Material glow = GameObject.Find("WallLamp").GetComponent<MeshRenderer>().materials[0];
		Color on = glow.color;
		Assert.True(light.enabled);

		Activate("Lightswitch");
		GameRun.Frames(30);
		Assert.False(light.enabled);
		Assert.Equal(0f, light.intensity);
		HSLColor dim = new HSLColor(on);
		dim.l *= 0.18f;
		Assert.Equal(dim.ToRGBA(), glow.color);
		Assert.False(Data.GetData("lightswitch_hibernation-lightswitch", true));

		Activate("Lightswitch");
		GameRun.Frames(30);
		Assert.True(light.enabled);
		Assert.Equal(1.5f, light.intensity);
		Assert.Equal(on, glow.color);
		Assert.True(Data.GetData("lightswitch_hibernation-lightswitch", false));
	}

	// A battery from the inventory is put into the insert through its object interaction trigger: the
	// battery listener opens the insert's doors, the charged battery powers it, the status light goes active.
	[Fact]
	public void BatteryPutIntoItsInsertGivesPower()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(30);
		InventoryItem cell = Find<InventoryItem>("BatteryCell");
		Player.StartCoroutine(Player.AddInventoryItem(cell));
		GameRun.Frames(60);
		Assert.True(Player.GetPlayerInventory().Contains(cell));

		Activate("ObjectInteractionTriggerBattery");
		GameRun.Frames(150);
		ObjectInteractionTrigger trigger = Find<ObjectInteractionTrigger>("ObjectInteractionTriggerBattery");
		BatteryInsert insert = Find<BatteryInsert>("BatteryInsert1");
		Assert.Equal(cell.transform, trigger.GetCurrentObject());
		Assert.False(Player.GetPlayerInventory().Contains(cell));
		Assert.True(insert.HasPower());
		Assert.True(insert.IsOpen());
		Assert.Equal(StatusLightState.Active, GameObject.Find("BatteryInsert1/StatusLight").GetComponent<DoorStatusLight>().GetStatusLightState());
		Assert.True(Data.HasPlayerDataValue("restored_hibernation_power"));
		Assert.True(Data.GetPlayerData("inserted_hibernation_batterycell", false));
	}

	// Saved with the battery in its insert and loaded from the escape menu: the battery lies in the trigger as the level
	// wakes, the trigger takes it for its object again, and the insert has power.
	[Fact]
	public void BatteryInItsInsertGivesPowerAgainAfterALoad()
	{
		GameRun.Begin(WorldObjects.Level);
		// Past the save on arriving in the level (7.5 s after it loads).
		GameRun.Frames(480);
		Player.StartCoroutine(Player.AddInventoryItem(Find<InventoryItem>("BatteryCell")));
		GameRun.Frames(60);
		Activate("ObjectInteractionTriggerBattery");
		GameRun.Frames(150);
		Assert.True(Find<BatteryInsert>("BatteryInsert1").HasPower());
		Data.StartCoroutine(Data.Save());
		GameRun.Frames(30);

		foreach (string key in new[] { "Esc", "MenuDown", "MenuDown", "Interact" })
			MenuTests.Press(key);
		Assert.True(MenuTests.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "EscapeLoadGame", 300));
		Assert.True(MenuTests.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == WorldObjects.Level, 900));
		GameRun.Frames(150);
		Assert.Equal("BatteryCell", Find<ObjectInteractionTrigger>("ObjectInteractionTriggerBattery").GetCurrentObject().name);
		Assert.True(Find<BatteryInsert>("BatteryInsert1").HasPower());
	}

	// Without a battery in the inventory the put fails: nothing is placed and there is no power.
	[Fact]
	public void BatteryInsertWithoutABatteryStaysUnpowered()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(30);
		Activate("ObjectInteractionTriggerBattery");
		GameRun.Frames(150);
		Assert.Null(Find<ObjectInteractionTrigger>("ObjectInteractionTriggerBattery").GetCurrentObject());
		Assert.False(Find<BatteryInsert>("BatteryInsert1").HasPower());
		Assert.False(Data.HasPlayerDataValue("restored_hibernation_power"));
	}

	// The elevator's controls take it from the bottom to the top and back, saving where it rests.
	[Fact]
	public void ElevatorGoesUpAndDown()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(30);
		ElevatorControl ec = Find<ElevatorControl>("Elevator1Elevator/Controls");
		Assert.True(ec.AtBottom());

		Activate("Elevator1Elevator/Controls");
		GameRun.Frames(10);
		Assert.True(ec.IsBusy());
		GameRun.Frames(300);
		Assert.True(ec.AtTop());
		Assert.False(ec.IsBusy());
		Assert.False(Data.GetData(GameObject.Find("Elevator1Elevator"), true));

		Activate("Elevator1Elevator/Controls");
		GameRun.Frames(300);
		Assert.True(ec.AtBottom());
		Assert.True(Data.GetData(GameObject.Find("Elevator1Elevator"), false));
	}

	// The cargo transport's controls run it only while the player rides in its monitored volume and has
	// cargo insurance; leaving the volume stops it (the monitor tells the controls, its watcher).
	[Fact]
	public void CargoTransportRunsWhileThePlayerRides()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(30);
		CargoTransport transport = Find<CargoTransport>("CargoTransport");
		CargoTransportPlayerMonitor monitor = Find<CargoTransportPlayerMonitor>("CargoTransport/PlayerMonitor");

		Activate("CargoTransport/Controls");
		GameRun.Frames(5);
		Assert.False(transport.IsActivated());

		// He steps aboard (into its monitored volume).
		Player.transform.position = monitor.transform.position;
		GameRun.Frames(1);
		Activate("CargoTransport/Controls");
		GameRun.Frames(5);
		Assert.False(transport.IsActivated());

		Data.SetPlayerData("purchased_cargo_insurance", true);
		Activate("CargoTransport/Controls");
		GameRun.Frames(5);
		Assert.True(transport.IsActivated());
		Assert.True(Find<Activatable>("CargoTransport/Controls").IsActivated());
		Assert.Equal(transport.transform, Player.transform.parent);
		// It lifts off, carrying him.
		float y = Player.transform.position.y;
		GameRun.Frames(60);
		Assert.True(Player.transform.position.y > y + 0.5f);

		// He steps off.
		Player.transform.position = LevelScenes.SpawnPosition(WorldObjects.Level, "SpawnPointIntroduction");
		GameRun.Frames(5);
		Assert.False(transport.IsActivated());
		Assert.False(monitor.IsPlayerInCollider());
	}

	// An Activatable waits for its prerequisite (polled about once a second): an attempt before it only
	// records the attempt; once the key is set it activates its behaviour (the wall computer's screen goes on), sets its one-time key and
	// keeps its state.
	[Fact]
	public void ActivatableWaitsForItsPrerequisite()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(90);
		Activatable a = Find<Activatable>("WallComputer1");
		Renderer screen = GameObject.Find("WallComputer1/Screen").GetComponent<Renderer>();
		Assert.False(screen.enabled);

		Activate("WallComputer1");
		GameRun.Frames(30);
		Assert.True(Data.HasPlayerDataValue("tried_hibernation_wall_computer"));
		Assert.False(a.IsActivated());
		Assert.False(screen.enabled);
		Assert.False(Data.HasPlayerDataValue("used_hibernation_wall_computer"));

		Data.SetPlayerData("restored_hibernation_power", true);
		GameRun.Frames(90);
		Activate("WallComputer1");
		GameRun.Frames(60);
		Assert.True(a.IsActivated());
		Assert.True(screen.enabled);
		Assert.True(GameObject.Find("WallComputer1/ScreenLight").GetComponent<Light>().enabled);
		Assert.True(Data.HasPlayerDataValue("used_hibernation_wall_computer"));
		Assert.True(Data.GetData(GameObject.Find("WallComputer1"), false));

		Activate("WallComputer1");
		GameRun.Frames(60);
		Assert.False(a.IsActivated());
		Assert.False(screen.enabled);
	}

	// The prompt the player sees for an object is the first row of Activatable.Activatables whose
	// behaviour the object has.
	[Fact]
	public void KeyOptionPromptComesFromTheActivatablesTable()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(30);
		Assert.Equal(UIAction.TurnLightOn, Prompt("Lightswitch"));
		Assert.Equal(UIAction.Open, Prompt("HatchDoor"));
		Assert.Equal(UIAction.Interact, Prompt("PinEntryHatch"));
		Assert.Equal(UIAction.Use, Prompt("ObjectInteractionTriggerBattery"));
		Assert.Equal(UIAction.Interact, Prompt("Elevator1Elevator/Controls"));
		Assert.Equal(UIAction.Activate, Prompt("CargoTransport/Controls"));
		Assert.Equal(UIAction.Interact, Prompt("WallComputer1"));
	}

	static UIAction Prompt(string name)
	{
		return Player.GetKeyOption(GameObject.Find(name).transform).GetDefaultActivatableUIAction();
	}

	// The hacking device, used while the player looks at a pin entry, cycles characters for each of the
	// pin's four places; pressing fire while the right one shows takes it, and the whole pin is revealed.
	[Fact]
	public void HackingDeviceRevealsThePinInSight()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(120);
		Assert.Equal("PinEntryHatch", Player.GetActivateRaycastHit().transform.name);
		HackingDevice device = Find<HackingDevice>("HackingDevice");
		TMPro.TextMeshProUGUI label = GameObject.Find("HackingDevice/Canvas/HackingLabel").GetComponent<TMPro.TextMeshProUGUI>();
		Player.StartCoroutine(device.Activate());

		string code = PinCode();
		string revealed = "<color=green>" + code + "</color>";
		int taken = 0;
		for (int i = 0; i < 1500 && label.text != revealed; i++)
		{
			// Each place taken shows green; one more green is the right character of the place cycling now.
			if (label.text.Split("<color=green>").Length - 1 == taken + 1)
			{
				GameRun.Press("Fire");
				taken++;
			}
			GameRun.Frames(1);
		}
		Assert.Equal("<color=green>" + code + "</color>", label.text);
	}

	// In the Cyririx facility the player pushes the joystick in sight: each push turns the ring that direction
	// steers one step (its CyririxFacilityController) while the stick tilts and comes back.
	[Fact]
	public void FacilityJoystickTurnsItsRings()
	{
		GameRun.Begin(WorldObjects.Facility);
		PhysicsHelperTests.WithoutStartPush();
		GameRun.Frames(120);
		Assert.Equal("CyririxFacilityJoystick1", Player.GetActivateRaycastHit().transform.name);
		CyririxFacilityJoystick joystick = Find<CyririxFacilityJoystick>("CyririxFacilityJoystick1");
		CyririxFacilityController up = Find<CyririxFacilityController>("FacilityRingUp");

		Player.StartCoroutine(Player.HandleUIAction(UIAction.PushUp));
		GameRun.Frames(10);
		Assert.True(joystick.IsMoving());
		Assert.True(up.IsRotating());
		GameRun.Frames(300);
		Assert.False(joystick.IsMoving());
		Assert.False(up.IsRotating());
		Assert.Equal(15f, up.transform.localEulerAngles.y, 3);
		Assert.Equal(Quaternion.identity, Find<CyririxFacilityController>("FacilityRingDown").transform.localRotation);

		Player.StartCoroutine(Player.HandleUIAction(UIAction.PushRight));
		GameRun.Frames(300);
		Assert.Equal(345f, Find<CyririxFacilityController>("FacilityRingRight").transform.localEulerAngles.x, 3);
		Assert.Equal(15f, up.transform.localEulerAngles.y, 3);
	}
}
