using System;
using TMPro;
using UnityEngine;
using Xunit;

// Job 9, terminals and datagraph, in the laboratory as the start builds it (Game/WorldObjects.cs).
public class TerminalTests
{
	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	// Frames until the player has landed at the spawn point (focussing on a terminal waits for that).
	const int Landed = 120;

	static string Screen { get { return GameObject.Find("LabTerminal1/ScreenText").GetComponent<TextMeshPro>().text; } }

	static void Press(string name, int frames = 40)
	{
		GameRun.Press(name);
		GameRun.Frames(frames);
	}

	// The player spawns looking at the terminal: Interact opens it on its menu (from its JSON entry), the
	// cursor walks down to "Lab Door", choosing it releases the lab door, and Escape logs out.
	[Fact]
	public void TerminalMenuReleasesTheLabDoor()
	{
		GameRun.Begin(WorldObjects.Lab);
		GameRun.Frames(Landed);
		ComputerInterface ci = GameObject.Find("LabTerminal1").GetComponent<ComputerInterface>();

		Press("Interact", 60);
		Assert.Equal(ScreenState.Menu, ci.GetScreenState());
		Assert.True(Player.IsFocussedOnTerminal());
		Assert.Contains("Laboratory Terminal", Screen);
		Assert.Contains("Lab News", Screen);
		Assert.Contains("Datagraphs", Screen);

		Press("MenuDown");
		Assert.Contains(StringUtility.FormatSelected("Lab Door"), Screen);
		Press("Interact");
		Assert.Equal(ScreenState.SubMenu, ci.GetScreenState());
		Assert.Contains("Releasing the lab door...", Screen);
		GameRun.Frames(90);
		Assert.True(GameObject.Find("LabDoor1").GetComponent<StandardDoor>().IsOpen());
		Assert.True(Data.HasPlayerDataValue("opened_lab_door_1"));

		Press("Esc", 120);
		Assert.False(Player.IsFocussedOnTerminal());
	}

	// The news item shows the news stories (NewsDescriptions) one after the other, each time it is chosen.
	[Fact]
	public void NewsItemShowsTheStoriesInTurn()
	{
		GameRun.Begin(WorldObjects.Lab);
		GameRun.Frames(Landed);
		WorldTests.Activate("LabTerminal1");
		GameRun.Frames(90);
		Assert.Contains(StringUtility.FormatSelected("Lab News"), Screen);

		Press("Interact");
		Assert.Contains("Expedition lands safely", Screen);
		Assert.Contains("The crew reached the surface", Screen);
		Press("MenuUp");
		Assert.Equal(ScreenState.Menu, GameObject.Find("LabTerminal1").GetComponent<ComputerInterface>().GetScreenState());
		Press("Interact");
		Assert.Contains("Storm season begins", Screen);
	}

	// Examining an object shows its datagraph on the helmet: its name and description from the object
	// descriptions (DatagraphObjects); an object with no entry shows that there is no data.
	[Fact]
	public void ExaminedObjectShowsItsDatagraph()
	{
		GameRun.Begin(WorldObjects.Lab);
		GameRun.Frames(Landed);
		PlayerDatagraph datagraph = Player.GetPlayerDatagraph();
		Player.FindExamineObject(GameObject.Find("WaterBottle").transform, UIAction.Examine);
		GameRun.Frames(30);
		Assert.True(datagraph.IsActive());
		string text = Player.GetPlayerHelmet().DatagraphText.text;
		Assert.Contains("Water Bottle", text);
		Assert.Contains("drinking water.", text);
		Assert.DoesNotContain("\"A sealed", text);

		DatagraphData none = datagraph.getCaptureDatagraph().GetDatagraphData(GameObject.Find("LabTerminal1").transform, null);
		Assert.Equal("No datagraph data", none.pageDescriptionText);
	}

	// The media transfer zone imports its images into the helmet's gallery once, and remembers it.
	[Fact]
	public void MediaTransferImportsItsImagesIntoTheGallery()
	{
		GameRun.Begin(WorldObjects.Lab);
		GameRun.Frames(Landed);
		MediaTransfer media = GameObject.Find("MediaTransferLab").GetComponent<MediaTransfer>();
		Assert.Equal("1 Images", GameObject.Find("MediaTransferLab/Canvas/ImageLabel").GetComponent<TextMeshProUGUI>().text);

		WorldTests.Activate("MediaTransferLab");
		GameRun.Frames(120);
		Assert.True(media.Imported());
		Assert.Contains("LabResearchNotes", Player.GetPlayerCamera().GetCurrentPhotographNames());
		Assert.True(Data.GetData("lab-media-transfer_successfully_imported", false));
	}
}
