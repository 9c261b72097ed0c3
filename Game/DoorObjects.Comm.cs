using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The main quarters' communications (Hibernation): the Quantum Radio's reboot panel with its two board sockets high
// on the wall to the right (the old lab board already in the first, the main board on a stand beside them to be put in the
// second) and its four dials high half left, each to be turned to the position of its letter pair; the puzzle camera that shows the
// reboot; the comm room's door behind the dials, shut with an alarm while the facility warns; and the maintenance
// locker behind to the left, its door held by a pin pad high on the wall, with the security token dongle that shows the pin.
public static partial class DoorObjects
{
	public const string Quarters = "Hibernation";

	static readonly string[] DialNames = { "Left1", "Left2", "Right1", "Right2" };

	static void BuildCommReboot()
	{
		GameObject panelGo = WorldObjects.Make("CommTowerRebootPanel", null, LevelScenes.NearSpawn(Quarters, -65f, 4f), typeof(GameDataSerializable), typeof(CommTowerRebootPanel));
		panelGo.GetComponent<GameDataSerializable>().GUID = "hibernation-comm-reboot-panel";
		CommTowerRebootPanel panel = panelGo.GetComponent<CommTowerRebootPanel>();
		panel.RebootedPDK = "CommTowerRebooted";
		panel.DisplayPanel = Scenes.Make("DisplayPanel", panelGo.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
		GameObject canvas = Scenes.Make("Canvas", panelGo.transform, typeof(Canvas));
		foreach (string label in new[] { "DialOutputLabelLeft1", "DialOutputLabelLeft2", "DialOutputLabelRight1", "DialOutputLabelRight2", "InstructionLabel" })
			Scenes.Make(label, canvas.transform, typeof(TextMeshProUGUI));
		GameObject meter = Scenes.Make("BoardPowerMeter", panelGo.transform, typeof(PowerMeter));
		new GameObject("Image", typeof(RectTransform), typeof(Image)).transform.SetParent(meter.transform, false);
		panel.BoardPowerMeter = meter.GetComponent<PowerMeter>();
		panel.HackedImage = Scenes.Make("HackedImage", panelGo.transform, typeof(MeshRenderer));
		for (int i = 0; i < 4; i++)
		{
			GameObject dialGo = WorldObjects.Make(DialNames[i] + "Dial", panelGo.transform, LevelScenes.NearSpawn(Quarters, -54f - 10f * i, 2.6f) + High,
				typeof(Activatable), typeof(CommTowerRebootDial));
			WorldObjects.Box(dialGo, new Vector3(0.4f, 0.4f, 0.4f));
			CommTowerRebootDial dial = dialGo.GetComponent<CommTowerRebootDial>();
			dial.ControlPanel = panel;
			dial.DialCodeName = "MainQuartersDial" + DialNames[i];
			dial.RotateDegrees = 90f;
			dial.Duration = 0.5f;
			dial.TextLabel = canvas.transform.Find("DialOutputLabel" + DialNames[i]).GetComponent<TextMeshProUGUI>();
		}
		panel.CommRadioSockets = new CommRadioSocket[] { Socket("CommRadioSocket1", 105f), Socket("CommRadioSocket2", 80f) };
		panel.objectInteractionTriggerObjs = new ObjectInteractionTrigger[] { panel.CommRadioSockets[0].ObjectInteractionTriggerObj,
			panel.CommRadioSockets[1].ObjectInteractionTriggerObj };
		// The puzzle camera stays inactive (its camera and listener off) until the panel shows it.
		GameObject cameraGo = WorldObjects.Make("CommPuzzleCamera", null, panelGo.transform.position + new Vector3(0f, 3f, -2f), typeof(Camera), typeof(PuzzleCamera));
		cameraGo.GetComponent<Camera>().enabled = false;
		Scenes.Make("AudioListener", cameraGo.transform, typeof(AudioListener)).SetActive(true);
		cameraGo.GetComponentInChildren<AudioListener>(true).enabled = false;
		panel.PuzzleCameraFX = cameraGo.GetComponent<PuzzleCamera>();
		Wire(cameraGo);
		Wire(panelGo);
		panel.LabExplosion = null;
		panel.MacroBeamParticleSystem = null;
		Scenes.Wake(panelGo);

		// The old lab board lies in the first socket; the main board on a stand right of them, as high (above the pod monitor).
		Board("OldLabQuantumRadioBoard1", panel.CommRadioSockets[0].ObjectInteractionTriggerObj.transform.Find("FinalPosition").position);
		Board("MainQuantumRadioBoard1", LevelScenes.NearSpawn(Quarters, 90f, 2.6f) + High);

		Watch.Shown(panel.DisplayPanel, "Comm radio panel");
		foreach (string d in DialNames)
		{
			TMP_Text label = canvas.transform.Find("DialOutputLabel" + d).GetComponent<TMP_Text>();
			Watch.Add("Comm dial " + d, () => (label.text.Contains("green") ? "green " : "") + WorldObjects.Plain(label.text));
		}
		foreach (CommRadioSocket s in panel.CommRadioSockets)
			Watch.Shown(s.DisplayText, s.name);
		Watch.Add("Puzzle camera", () => cameraGo.GetComponent<Camera>().enabled ? "showing" : "off");
	}

	// The comm room's door behind the dials, open until the facility warns: then it swings shut with its alarm;
	// it opens for good once the radio is rebooted.
	static void BuildCommTowerDoor()
	{
		GameObject door = WorldObjects.Make("CommTowerDoor1", null, LevelScenes.NearSpawn(Quarters, -65f, 6f), typeof(GameDataSerializable), typeof(CommTowerDoor));
		WorldObjects.Box(door, new Vector3(1.2f, 4f, 0.2f));
		door.GetComponent<GameDataSerializable>().GUID = "hibernation-comm-tower-door";
		CommTowerDoor ctd = door.GetComponent<CommTowerDoor>();
		ctd.AutoClosePDK = "facility_warning_state";
		ctd.AutoOpenPDK = "CommTowerRebooted";
		ctd.AlarmTransform = Scenes.Make("Alarm", door.transform).transform;
		ctd.AlarmLight = Scenes.Make("AlarmLight", ctd.AlarmTransform, typeof(Light)).GetComponent<Light>();
		ctd.AlarmLight.enabled = false;
		Scenes.Wake(Wire(door));
		Watch.Add("Comm room door", () => (ctd.IsBusy() ? "moving" : ctd.IsOpen() ? "open" : "shut") + ((bool)CreatureObjects.Own(ctd, "doPlayAlarm") ? ", alarm" : ""));
	}

	// The maintenance locker behind to the left: its door springs loose once the pin pad before it takes the
	// locker's pin, which the security token dongle on a stand to the right of it shows.
	static void BuildLocker()
	{
		GameObject locker = WorldObjects.Make("MaintenanceLockerDoor", null, LevelScenes.NearSpawn(Quarters, -110f, 3f), typeof(Rigidbody),
			typeof(GameDataSerializable), typeof(PinEntryRigidbody));
		locker.transform.rotation = Quaternion.Euler(0f, -110f, 0f);
		WorldObjects.Box(locker, new Vector3(1f, 2f, 0.1f));
		locker.GetComponent<GameDataSerializable>().GUID = "hibernation-maintenance-locker-door";
		PinEntry pin = WorldObjects.PinPad("PinEntryMaintenanceLocker", locker.transform, LevelScenes.NearSpawn(Quarters, -110f, 2.6f) + High, "hibernation_maintenance_locker");
		pin.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.2f);
		pin.GetComponent<GameDataSerializable>().GUID = "hibernation-pin-entry-maintenance-locker";
		pin.UnlockPDK = "unlocked_hibernation_maintenance_locker";
		Scenes.Wake(Wire(locker));

		GameObject dongle = WorldObjects.Make("SecurityTokenDongle1", null, LevelScenes.NearSpawn(Quarters, -100f, 2f), typeof(SecurityTokenDongle));
		Scenes.Make("ImageLabel", Scenes.Make("Canvas", dongle.transform, typeof(Canvas)).transform, typeof(TextMeshProUGUI));
		Scenes.Wake(Wire(dongle));

		WorldObjects.WatchPinPad("Locker pin pad", pin);
		Rigidbody body = locker.GetComponent<Rigidbody>();
		Watch.Add("Maintenance locker door", () => body.isKinematic ? "held shut" : "sprung loose");
		Watch.Shown(dongle.GetComponentInChildren<TextMeshProUGUI>(true), "Security token dongle");
	}

	// A socket for a Quantum Radio board high on the wall DEGREES from straight ahead: its slot, status light, display
	// and the object interaction trigger a board is put in through.
	static CommRadioSocket Socket(string name, float degrees)
	{
		Vector3 at = LevelScenes.NearSpawn(Quarters, degrees, 2.6f) + High;
		GameObject go = WorldObjects.Make(name, null, at, typeof(CommRadioSocket));
		WorldObjects.Box(go, new Vector3(0.4f, 1f, 0.4f)).isTrigger = true;
		go.layer = LayerMask.NameToLayer("Ignore Raycast");
		Scenes.Make("SingleDoorStatusLight", go.transform, typeof(DoorStatusLight), typeof(MeshRenderer));
		CommRadioSocket socket = go.GetComponent<CommRadioSocket>();
		socket.DisplayText = Scenes.Make("DisplayText", go.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
		socket.ObjectInteractionTriggerObj = Slot("ObjectInteractionTrigger" + name, go.transform, "hibernation-" + name.ToLowerInvariant() + "-trigger",
			"MainQuantumRadioBoard", "OldLabQuantumRadioBoard");
		socket.ObjectInteractionTriggerObj.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
		Scenes.Wake(Wire(go));
		return socket;
	}

	static void Board(string name, Vector3 at)
	{
		GameObject board = Item(name, at);
		Scenes.Wake(Wire(board));
		LevelScenes.Stand(board);
	}
}
