using System;
using UnityEngine;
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

	// Takes the item NAME into the inventory and puts it in through the object interaction trigger SLOT.
	static void PutIn(string name, string slot)
	{
		InventoryItem item = Find<InventoryItem>(name);
		Player.StartCoroutine(Player.AddInventoryItem(item));
		GameRun.Frames(60);
		WorldTests.Activate(slot);
		GameRun.Frames(60);
	}

	// Turns the reboot dial NAME (a quarter turn each use) until it stands at its code's position: a dial only
	// counts once it has been turned.
	static void DialIn(string name)
	{
		CommTowerRebootDial dial = Find<CommTowerRebootDial>(name + "Dial");
		int code = KeyCodeManager.GetRebootDialCode("MainQuartersDial" + name).position;
		do
		{
			WorldTests.Activate(name + "Dial");
			GameRun.Frames(40);
		}
		while (Mathf.RoundToInt(dial.transform.localEulerAngles.y) % 360 != code);
	}

	// The main board put in beside the old lab board, the four dials turned to their codes: each shows its letter
	// pair in green, the Quantum Radio reboots and the puzzle camera shows it once.
	[Fact]
	public void FourDialsAtTheirCodesRebootTheQuantumRadio()
	{
		GameRun.Begin(DoorObjects.Quarters);
		GameRun.Frames(60);
		PutIn("MainQuantumRadioBoard1", "ObjectInteractionTriggerCommRadioSocket2");
		GameRun.Frames(120);
		Assert.Equal("Naic Main Quantum Radio connected", Find<CommRadioSocket>("CommRadioSocket2").DisplayText.text);
		CommTowerRebootPanel panel = Find<CommTowerRebootPanel>("CommTowerRebootPanel");
		Assert.True(panel.MainMotherboardInserted());

		foreach (string d in new[] { "Left1", "Left2", "Right1" })
			DialIn(d);
		Assert.False(Data.HasPlayerDataValue("CommTowerRebooted"));
		DialIn("Right2");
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
	}
}
