using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

// What the start registers for the world interaction, the terminals and the tasks. The objects the player
// uses stand around the spawn point of a new game (SpawnPointIntroduction, looking along +z), so that the
// player's sight finds each after a turn. In the main quarters (Hibernation): the hatch door with its pin
// pad straight ahead, the light switch to the right, the battery insert to the left, a battery behind, the
// elevator and the cargo transport half right and half left, a wall computer and the hacking device behind,
// a little to the right and to the left (the level's save console and way out stand between). In the
// laboratory (Lab1): a terminal, the lab door it releases, a water bottle to examine and a media transfer
// zone. In the Cyririx facility: the navigation joystick and the rings it turns. Every level also gets the
// TimeUtility that keeps the time scale the menus restore, and the player's HUD (a task done, a place found, the
// objectives' checklist) is echoed in each. Watch lines in the output tell how they go.
public static class WorldObjects
{
	public const string Level = "Hibernation";

	// The terminals and the datagraph are in the laboratory.
	public const string Lab = "Lab1";

	// The facility's navigation joystick is in the Cyririx facility.
	public const string Facility = "Cyririx Facility";

	public static void Register()
	{
		// TimeUtility records the time scale the level starts with, which the menus restore on closing.
		foreach (string level in MenuScenes.LevelNames)
			Scenes.AddTo(level, () =>
			{
				Scenes.Wake(Make("TimeUtility", null, Vector3.zero, typeof(TimeUtility)));
				WatchHud("HUD");
				WatchHudText("Objectives", "CurrentPuzzleClue");
			});
		Scenes.AddTo(Level, BuildHibernation);
		Scenes.AddTo(Lab, BuildLab);
		Scenes.AddTo(Facility, BuildFacility);
	}

	// The facility's joystick straight ahead of the spawn point; each push turns one of the four rings it
	// steers (their CyririxFacilityControllers) a step.
	static void BuildFacility()
	{
		Vector3 at = LevelScenes.NearSpawn(Facility, 0f, 1.5f);
		string[] rings = { "Up", "Down", "Left", "Right" };
		CyririxFacilityController[] controllers = new CyririxFacilityController[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject ring = Make("FacilityRing" + rings[i], null, LevelScenes.NearSpawn(Facility, 0f, 10f + 2f * i), typeof(CyririxFacilityController));
			controllers[i] = ring.GetComponent<CyririxFacilityController>();
			controllers[i].RotationStep = i < 2 ? new Vector3(0f, i == 0 ? 15f : -15f, 0f) : new Vector3(i == 2 ? 15f : -15f, 0f, 0f);
			Wire(ring);
			controllers[i].Target = ring.transform;
			Scenes.Wake(ring);
			Transform t = ring.transform;
			Watch.Add("Ring " + rings[i], () => t.localEulerAngles.ToString());
		}
		GameObject joystick = Make("CyririxFacilityJoystick1", null, at, typeof(Activatable), typeof(CyririxFacilityJoystick));
		Box(joystick, new Vector3(0.4f, 4f, 0.4f));
		CyririxFacilityJoystick js = joystick.GetComponent<CyririxFacilityJoystick>();
		js.UpController = controllers[0];
		js.DownController = controllers[1];
		js.LeftController = controllers[2];
		js.RightController = controllers[3];
		Scenes.Wake(Wire(joystick));
	}

	static void BuildHibernation()
	{
		BuildHatch(LevelScenes.NearSpawn(Level, 0f, 1.5f), LevelScenes.NearSpawn(Level, 0f, 3f));
		BuildLightswitch(LevelScenes.NearSpawn(Level, 90f, 2f));
		BuildBatteryInsert(LevelScenes.NearSpawn(Level, -90f, 2f));
		BuildBattery(LevelScenes.NearSpawn(Level, 180f, 1.5f));
		BuildElevator(LevelScenes.NearSpawn(Level, 45f, 2f));
		BuildCargoTransport(LevelScenes.NearSpawn(Level, -45f, 2.5f));
		BuildWallComputer(LevelScenes.NearSpawn(Level, 157f, 2f));
		BuildHackingDevice(LevelScenes.NearSpawn(Level, -157f, 2f));
		WatchHibernation();
	}

	// A run's output shows how these objects go (Watch writes a line whenever what it reads changes).
	static void WatchHibernation()
	{
		WatchPinPad("Hatch pin pad", Find<PinEntry>("PinEntryHatch"));
		StandardDoor door = Find<StandardDoor>("HatchDoor");
		Watch.Add("Hatch door", () => door.GetDoorState().ToString());
		ElevatorControl elevator = GameObject.Find("Elevator1Elevator").transform.Find("Controls").GetComponent<ElevatorControl>();
		Watch.Add("Elevator", () => elevator.AtTop() ? "at the top" : elevator.AtBottom() ? "at the bottom" : "moving");
		Light lamp = GameObject.Find("WallLamp").transform.Find("Light").GetComponent<Light>();
		Watch.Add("Lamp", () => lamp.enabled ? "on" : "off");
		Renderer screen = GameObject.Find("WallComputer1").transform.Find("Screen").GetComponent<Renderer>();
		Watch.Add("Wall computer", () => screen.enabled ? "on" : "off");
		BatteryInsert insert = Find<BatteryInsert>("BatteryInsert1");
		Watch.Add("Battery insert", () => insert.HasPower() ? "powered" : "no power");
		CargoTransport cargo = Find<CargoTransport>("CargoTransport");
		CargoTransportPlayerMonitor aboard = cargo.GetComponentInChildren<CargoTransportPlayerMonitor>();
		Watch.Add("Cargo transport", () => (cargo.IsActivated() ? "running" : "stopped") + (aboard.IsPlayerInCollider() ? ", the player aboard" : ""));
		TMP_Text hacking = GameObject.Find("HackingLabel").GetComponent<TMP_Text>();
		Watch.Add("Hacking device", () => Plain(hacking.text));
		ItemTool hackingTool = Find<ItemTool>("HackingDevice");
		Watch.Add("Hacking device swing", () => (hackingTool.InUse() ? "swinging" : "at rest") + ", stamina " + PlayerPart<PlayerAttributes>().GetStamina().ToString("0"));
	}

	// A pin pad's screen, and whether it is being entered, refused or unlocked.
	public static void WatchPinPad(string label, PinEntry pin)
	{
		TMP_Text keyScreen = pin.transform.Find("KeyScreen").GetComponent<TMP_Text>();
		Watch.Add(label, () => Plain(keyScreen.text) + (pin.IsUnlocked() ? " (unlocked)" : keyScreen.text.Contains("color=red") ? " (wrong pin)" : pin.IsActive() ? " (entering)" : ""));
	}

	// The HUD line that tells of a task done or a place found.
	public static void WatchHud(string label)
	{
		Watch.Add(label, () =>
		{
			TMP_Text text = PlayerPart<PlayerProfile>().AcuityText;
			return text.enabled ? Plain(text.text) : "";
		});
	}

	// A text of the player's HUD, by name.
	public static TMP_Text HudText(string name)
	{
		foreach (TMP_Text t in UnityEngine.Object.FindObjectsOfType<TMP_Text>(true))
			if (t.name == name)
				return t;
		return null;
	}

	// Watches a text of the player's HUD while it shows.
	public static void WatchHudText(string label, string name)
	{
		Watch.Add(label, () =>
		{
			TMP_Text text = HudText(name);
			return text.enabled && text.gameObject.activeInHierarchy ? Plain(text.text) : "";
		});
	}

	// A component of the player (who joins the scene once its objects wake).
	public static T PlayerPart<T>() where T : Component
	{
		return GameObject.FindWithTag("Player").GetComponentInChildren<T>(true);
	}

	public static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	// A text as it reads on screen: rich-text tags out, lines joined with " | ".
	public static string Plain(string text)
	{
		if (text == null)
			return "";
		return Regex.Replace(Regex.Replace(Regex.Replace(text, "<[^>]*>", ""), "[ \\t]+", " ").Trim(), " ?\n ?", " | ");
	}

	// The hacking device, a tool that reads the pin of the pin entry the player looks at.
	static void BuildHackingDevice(Vector3 at)
	{
		GameObject device = Make("HackingDevice", null, at, typeof(HackingDevice), typeof(ItemTool), typeof(InventoryItem), typeof(Activatable), typeof(MeshRenderer));
		Box(device, new Vector3(0.3f, 4f, 0.3f));
		device.layer = LayerMask.NameToLayer("Clues");
		device.GetComponent<GameDataSerializable>().GUID = "hibernation-hacking-device";
		Make("ImpactDistortion", device.transform, at, typeof(ParticleSystem));
		GameObject canvas = Make("Canvas", device.transform, at, typeof(Canvas));
		Make("HackingLabel", canvas.transform, at, typeof(TextMeshProUGUI));
		Make("HackingAttemptsLabel", canvas.transform, at, typeof(TextMeshProUGUI));
		StatusLight("StatusLight", device.transform, at);
		Wire(device);
		HackingDevice hd = device.GetComponent<HackingDevice>();
		hd.StartHackingSound.length = 0.2f;
		hd.HackedSound.length = 0.2f;
		hd.ErrorSound.length = 0.2f;
		hd.HackingSound.length = 0.1f;
		// Its swing as a held tool, as the hammer's: wind up and strike over 0.4 s each.
		ItemTool tool = device.GetComponent<ItemTool>();
		tool.StartAnimationSpeed = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4f, 1f));
		tool.EndAnimationSpeed = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4f, 1f));
		Scenes.Wake(device);
	}

	// The laboratory: a terminal straight ahead (its menu in Resources/JSON/Story: news, the lab door's
	// release, the lab monitor switched on, the datagraph sync, exit), the lab door it releases, a water bottle to
	// the right whose datagraph the helmet shows, and a media transfer zone to the left.
	static void BuildLab()
	{
		BuildTerminal("LabTerminal1", "Laboratory Terminal", LevelScenes.NearSpawn(Lab, 0f, 1.5f));
		StandardDoor labDoor = Door("LabDoor1", LevelScenes.NearSpawn(Lab, 30f, 4f), "lab-door-1", sd => sd.PostOpenPDK = "opened_lab_door_1");

		GameObject bottle = Make("WaterBottle", null, LevelScenes.NearSpawn(Lab, 90f, 1.5f), typeof(InventoryItem), typeof(MeshRenderer));
		Box(bottle, new Vector3(0.3f, 4f, 0.3f));
		bottle.layer = LayerMask.NameToLayer("Clues");
		bottle.GetComponent<GameDataSerializable>().GUID = "lab-water-bottle";
		Scenes.Wake(Wire(bottle));

		GameObject media = Make("MediaTransferLab", null, LevelScenes.NearSpawn(Lab, -90f, 1.5f), typeof(Activatable), typeof(MediaTransfer), typeof(GameDataSerializable));
		Box(media, new Vector3(0.6f, 4f, 0.6f));
		media.GetComponent<GameDataSerializable>().GUID = "lab-media-transfer";
		Texture2D photo = new Texture2D();
		photo.name = "LabResearchNotes";
		media.GetComponent<MediaTransfer>().MediaImages = new Texture2D[] { photo };
		GameObject canvas = Make("Canvas", media.transform, media.transform.position, typeof(Canvas));
		Make("ImageLabel", canvas.transform, media.transform.position, typeof(TextMeshProUGUI));
		Scenes.Wake(Wire(media));

		TMP_Text screen = Find<ComputerInterface>("LabTerminal1").ScreenText;
		Watch.Add("[LabTerminal1]", () => screen.enabled ? Plain(screen.text) : "");
		Watch.Add("Lab door", () => labDoor.GetDoorState().ToString());
		Watch.Add("Datagraph", () =>
		{
			TMP_Text text = PlayerPart<PlayerHelmet>().DatagraphText;
			return text.enabled ? Plain(text.text) : "";
		});
		MediaTransfer mt = media.GetComponent<MediaTransfer>();
		Watch.Add("Media transfer", () => mt.Imported() ? "imported" : "not imported");
	}

	// A wall terminal: what its screen shows is its entry (by name) in ComputerInterfaceOptions.
	public static GameObject BuildTerminal(string name, string description, Vector3 at)
	{
		GameObject terminal = Make(name, null, at, typeof(Activatable), typeof(ComputerInterface));
		Box(terminal, new Vector3(0.8f, 4f, 0.2f));
		ComputerInterface ci = terminal.GetComponent<ComputerInterface>();
		ci.TerminalDescription = description;
		ci.ScreenText = Make("ScreenText", terminal.transform, at, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
		// Where the player's camera goes when focussing on the terminal, for each field of view setting.
		GameObject fov = Make("FOVCameraPositions", terminal.transform, at);
		foreach (string f in new[] { "75", "85", "95", "105" })
			Make(f + "FOV", fov.transform, at + new Vector3(0f, 0f, -0.8f));
		Wire(terminal);
		return Scenes.Wake(terminal);
	}

	// A wall computer that only switches on once the main quarters have power again.
	static void BuildWallComputer(Vector3 at)
	{
		GameObject computer = Make("WallComputer1", null, at, typeof(Activatable), typeof(Activate_wallcomputer1), typeof(GameDataSerializable));
		Box(computer, new Vector3(0.6f, 4f, 0.6f));
		computer.GetComponent<GameDataSerializable>().GUID = "hibernation-wall-computer-1";
		Activatable a = computer.GetComponent<Activatable>();
		a.PrerequisitePDK = "restored_hibernation_power";
		a.AttemptedPDK = "tried_hibernation_wall_computer";
		a.OnActivatePDK = "used_hibernation_wall_computer";
		Activate_wallcomputer1 wc = computer.GetComponent<Activate_wallcomputer1>();
		wc.Screen = Make("Screen", computer.transform, at, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		wc.ScreenLight = Make("ScreenLight", computer.transform, at, typeof(Light)).GetComponent<Light>();
		Wire(computer);
		wc.OnSound.length = 0.3f;
		wc.OffSound.length = 0.3f;
		Scenes.Wake(computer);
	}

	// The hatch door, locked by the pin entry in front of it.
	static void BuildHatch(Vector3 pinAt, Vector3 doorAt)
	{
		PinEntry pe = PinPad("PinEntryHatch", null, pinAt, "hibernation_hatch");
		pe.GetComponent<GameDataSerializable>().GUID = "hibernation-pin-entry-hatch";
		pe.UnlockPDK = "unlocked_hibernation_hatch";
		pe.FailedPinEntryPDK = "failed_hibernation_hatch_pin";
		Scenes.Wake(Wire(pe.gameObject));

		Door("HatchDoor", doorAt, "hibernation-hatch-door", sd =>
		{
			sd.PinEntryPanel = pe;
			sd.PostOpenPDK = "opened_hibernation_hatch";
		});
	}

	// A door (StandardDoor) at AT, which SET readies before it is wired and woken; it opens and closes in a second.
	public static StandardDoor Door(string name, Vector3 at, string guid, Action<StandardDoor> set)
	{
		GameObject door = Make(name, null, at, typeof(Activatable), typeof(StandardDoor), typeof(Rigidbody), typeof(GameDataSerializable));
		Box(door, new Vector3(1.2f, 4f, 0.2f));
		door.GetComponent<GameDataSerializable>().GUID = guid;
		door.GetComponent<Rigidbody>().isKinematic = true;
		StandardDoor sd = door.GetComponent<StandardDoor>();
		set(sd);
		Wire(door);
		sd.PrepareOpenPosition = null;
		sd.OpenSound.length = 1f;
		sd.CloseSound.length = 1f;
		Scenes.Wake(door);
		return sd;
	}

	// A pin pad (inactive, to be wired) whose code KeyCodeManager keeps under KEYNAME: its key grid and screen.
	public static PinEntry PinPad(string name, Transform parent, Vector3 at, string keyName)
	{
		GameObject pin = Make(name, parent, at, typeof(PinEntry), typeof(Activatable), typeof(Health), typeof(GameDataSerializable));
		Box(pin, new Vector3(0.6f, 4f, 0.2f));
		PinEntry pe = pin.GetComponent<PinEntry>();
		pe.PassCodeKeyName = keyName;
		string[] keys = { "Cursor", "Keypad1", "Keypad2", "Keypad3", "Keypad4", "Keypad5", "Keypad6",
			"KeypadA", "KeypadB", "KeypadC", "KeypadD", "KeypadE", "KeypadF", "KeypadExit" };
		for (int i = 0; i < keys.Length; i++)
			Make(keys[i], pin.transform, Vector3.zero).transform.localPosition = new Vector3((i % 3) * 0.1f, -(i / 3) * 0.1f, 0f);
		Make("KeyScreen", pin.transform, Vector3.zero, typeof(TextMeshPro));
		return pe;
	}

	// A wall lamp and the switch that turns it on and off.
	static void BuildLightswitch(Vector3 at)
	{
		GameObject lamp = Make("WallLamp", null, at + new Vector3(0f, 1.5f, 0.5f), typeof(MeshRenderer));
		Material glow = new Material();
		glow.name = "LampGlow";
		glow.shader = Shader.Find("Self-Illumin/Diffuse");
		glow.color = new Color(1f, 0.8f, 0.4f, 1f);
		lamp.GetComponent<MeshRenderer>().sharedMaterials = new Material[] { glow };
		GameObject light = Make("Light", lamp.transform, lamp.transform.position, typeof(Light));
		light.GetComponent<Light>().intensity = 1.5f;
		light.GetComponent<Light>().range = 10f;
		Scenes.Wake(Wire(lamp));
		// The room's shadow rendering light, which the switch waits on before it applies its saved state.
		GameObject clamp = Make("ClampLight1", null, at + new Vector3(0f, 3f, 0f));
		GameObject shadowLight = Make("Light", clamp.transform, clamp.transform.position, typeof(Light), typeof(ShadowRenderCheck));
		Scenes.Wake(Wire(clamp));

		GameObject sw = Make("Lightswitch", null, at, typeof(Activatable), typeof(Lightswitch), typeof(PowerConsumer), typeof(GameDataSerializable));
		Box(sw, new Vector3(0.2f, 4f, 0.4f));
		sw.GetComponent<GameDataSerializable>().GUID = "hibernation-lightswitch";
		Lightswitch ls = sw.GetComponent<Lightswitch>();
		ls.Lights = new Light[] { light.GetComponent<Light>() };
		ls.GameDataSerial = sw.GetComponent<GameDataSerializable>();
		ls.PowerCon = sw.GetComponent<PowerConsumer>();
		ls.ShadowRender = shadowLight.GetComponent<ShadowRenderCheck>();
		Scenes.Wake(Wire(sw));
	}

	// The battery insert: its doors, status light and the object interaction trigger a battery is put in.
	static void BuildBatteryInsert(Vector3 at)
	{
		GameObject insert = Make("BatteryInsert1", null, at, typeof(BatteryInsert));
		Make("BatteryInsert1DoorLeft", insert.transform, at + new Vector3(0f, 0f, -0.1f));
		Make("BatteryInsert1DoorRight", insert.transform, at + new Vector3(0f, 0f, 0.1f));
		StatusLight("StatusLight", insert.transform, at + new Vector3(0f, 0.3f, 0f));
		GameObject trigger = Make("ObjectInteractionTriggerBattery", insert.transform, at, typeof(ObjectInteractionTrigger), typeof(Activatable), typeof(GameDataSerializable));
		Box(trigger, new Vector3(0.4f, 4f, 0.6f)).isTrigger = true;
		trigger.GetComponent<GameDataSerializable>().GUID = "hibernation-battery-insert-trigger";
		ObjectInteractionTrigger oit = trigger.GetComponent<ObjectInteractionTrigger>();
		oit.ObjectPrefabNames = new string[] { "BatteryCell" };
		oit.OneTimeTriggerPDK = "restored_hibernation_power";
		Make("PreparationPosition", trigger.transform, at + new Vector3(0.3f, 0f, 0f));
		Make("FinalPosition", trigger.transform, at);
		Scenes.Wake(Wire(insert));
	}

	// A charged battery cell the player can pick up.
	static void BuildBattery(Vector3 at)
	{
		GameObject cell = Make("BatteryCell", null, at, typeof(Battery), typeof(InventoryItem), typeof(MeshRenderer));
		Box(cell, new Vector3(0.3f, 4f, 0.3f));
		cell.layer = LayerMask.NameToLayer("Clues");
		cell.GetComponent<GameDataSerializable>().GUID = "hibernation-battery-cell";
		cell.GetComponent<Battery>().InitialBatteryState = BatteryState.Charged;
		StatusLight("StatusLight", cell.transform, at);
		Scenes.Wake(Wire(cell));
	}

	// The elevator body with its controls; it starts at the bottom.
	static void BuildElevator(Vector3 at)
	{
		GameObject top = Make("ElevatorTop", null, at + new Vector3(0f, 6f, 0f));
		GameObject bottom = Make("ElevatorBottom", null, at);
		Scenes.Wake(top);
		Scenes.Wake(bottom);
		GameObject body = Make("Elevator1Elevator", null, at, typeof(GameDataSerializable));
		body.GetComponent<GameDataSerializable>().GUID = "hibernation-elevator";
		GameObject controls = Make("Controls", body.transform, at, typeof(Activatable), typeof(ElevatorControl));
		Box(controls, new Vector3(0.4f, 4f, 0.4f));
		ElevatorControl ec = controls.GetComponent<ElevatorControl>();
		ec.TopPosition = top.transform;
		ec.BottomPosition = bottom.transform;
		ec.StartAtBottom = true;
		ec.MaxTravelDuration = 3f;
		GameObject monitor = Make("ElevatorPlayerMonitor", body.transform, at, typeof(ElevatorPlayerMonitor));
		Box(monitor, new Vector3(2f, 3f, 2f)).isTrigger = true;
		monitor.layer = LayerMask.NameToLayer("Ignore Raycast");
		monitor.GetComponent<ElevatorPlayerMonitor>().Elevator = ec;
		Wire(body);
		ec.ButtonSound.length = 0.5f;
		ec.StopSound.length = 0.5f;
		ec.ErrorSound.length = 0.5f;
		Scenes.Wake(body);
	}

	// The cargo transport: the vehicle, its onboard controls and the volume that knows whether the player rides.
	static void BuildCargoTransport(Vector3 at)
	{
		GameObject vehicle = Make("CargoTransport", null, at, typeof(CargoTransport), typeof(Rigidbody), typeof(GameDataSerializable));
		Box(vehicle, new Vector3(2f, 1f, 3f)).isTrigger = true;
		vehicle.layer = LayerMask.NameToLayer("Ignore Raycast");
		vehicle.GetComponent<GameDataSerializable>().GUID = "hibernation-cargo-transport";
		CargoTransport ct = vehicle.GetComponent<CargoTransport>();
		ct.CollisionSounds = new AudioClip[] { new AudioClip() };
		// What its rays find: the ground it hovers over.
		ct.RaycastLayer = LayerMask.GetMask("TerrainLayer");
		ct.InnerCargoTransport = Make("InnerCargoTransport", vehicle.transform, at).transform;
		ct.Raycaster = Make("Raycaster", vehicle.transform, at + new Vector3(0f, 0f, 1.5f)).transform;
		ct.RearRaycaster = Make("RearRaycaster", vehicle.transform, at + new Vector3(0f, 0f, -1.5f)).transform;
		GameObject monitor = Make("PlayerMonitor", vehicle.transform, at, typeof(CargoTransportPlayerMonitor));
		Box(monitor, new Vector3(2f, 3f, 3f)).isTrigger = true;
		monitor.layer = LayerMask.NameToLayer("Ignore Raycast");
		GameObject controls = Make("Controls", vehicle.transform, at, typeof(Activatable), typeof(CargoTransportControls), typeof(GameDataSerializable));
		Box(controls, new Vector3(0.4f, 4f, 0.4f));
		controls.GetComponent<GameDataSerializable>().GUID = "hibernation-cargo-transport-controls";
		CargoTransportControls ctc = controls.GetComponent<CargoTransportControls>();
		ctc.Transport = ct;
		ctc.PlayerMonitor = monitor.GetComponent<CargoTransportPlayerMonitor>();
		ctc.StatusLight = StatusLight("StatusLight", controls.transform, at).GetComponent<DoorStatusLight>();
		Scenes.Wake(Wire(vehicle));
	}

	static GameObject StatusLight(string name, Transform parent, Vector3 at)
	{
		return Make(name, parent, at, typeof(DoorStatusLight), typeof(MeshRenderer));
	}

	// An inactive object at AT with the given components (Scenes.Make, placed).
	public static GameObject Make(string name, Transform parent, Vector3 at, params Type[] components)
	{
		GameObject go = Scenes.Make(name, parent, components);
		go.transform.position = at;
		return go;
	}

	// A box collider of SIZE on the object: what the player's sight finds.
	public static BoxCollider Box(GameObject go, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		return box;
	}

	// Scenes.Wire, leaving empty the references these objects leave empty in the scene: what Seb says on a
	// refused look, a trigger's moving parent.
	public static GameObject Wire(GameObject root)
	{
		Scenes.Wire(root);
		foreach (Activatable a in root.GetComponentsInChildren<Activatable>(true))
			a.SebDialogueNotWorking = null;
		foreach (ObjectInteractionTrigger t in root.GetComponentsInChildren<ObjectInteractionTrigger>(true))
			t.NonStaticParent = null;
		return root;
	}
}
