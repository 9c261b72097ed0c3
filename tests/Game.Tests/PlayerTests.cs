using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 5, the player, as the start makes it in a level (Game/PlayerPrefab.cs, the levels' LoadPlayerTest).
public class PlayerTests
{
	public const string Level = PlayerPrefab.Level;

	public static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	// Holds NAME at VALUE for FRAMES frames from the next frame on, then releases it and runs past it.
	public static void Hold(string name, float value, int frames)
	{
		InputFeed.Add(Time.frameCount + 1, name, value);
		InputFeed.Add(Time.frameCount + 1 + frames, name, 0f);
		GameRun.Frames(frames + 1);
	}

	// Turns the player to look DEGREES clockwise from the level's +z, as the mouse controller takes a turn made
	// from outside (ResetTargets), and lets the sight find what is there.
	public static void Face(float degrees)
	{
		Player.GetTransform().eulerAngles = new Vector3(0f, degrees, 0f);
		Player.GetMouseController().ResetTargets();
		GameRun.Frames(3);
	}

	public static string Text(string name)
	{
		foreach (TMPro.TMP_Text t in Player.GetComponentsInChildren<TMPro.TMP_Text>(true))
			if (t.name == name)
				return t.text;
		return null;
	}

	// The exceptions logged from the scripts on the player (the first frame of each trace names its class).
	public static List<string> PlayerExceptions(string log)
	{
		HashSet<string> scripts = new HashSet<string>();
		foreach (MonoBehaviour mb in Player.GetComponentsInChildren<MonoBehaviour>(true))
			scripts.Add(mb.GetType().Name);
		List<string> found = new List<string>();
		string[] lines = log.Split('\n');
		for (int i = 0; i + 1 < lines.Length; i++)
		{
			if (!lines[i].StartsWith("Exception: "))
				continue;
			string at = lines[i + 1].Trim();
			if (!at.StartsWith("at "))
				continue;
			string type = at.Substring(3).Split('.', '(')[0];
			if (scripts.Contains(type))
				found.Add(lines[i].Trim() + " " + at);
		}
		return found;
	}

	[Fact]
	public void PlayerMadeByTheStartWakesWithEveryPartAndRuns()
	{
		string log;
		using (RunOutput output = new RunOutput())
		{
			GameRun.Begin(Level);
			GameRun.Frames(300);
			log = output.Text;
		}
		PlayerManager pm = Player;
		Assert.Equal("PlayerInventory", pm.GetPlayerInventory().name);
		Assert.True(pm.GetPlayerInventory().gameObject.activeInHierarchy);
		Assert.Equal(Level, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Empty(PlayerExceptions(log));
	}

	[Fact]
	public void LookingAndMovingFromInputTurnAndMoveThePlayer()
	{
		GameRun.Begin(Level);
		GameRun.Frames(30);
		Transform player = Player.GetTransform();
		Transform camera = Player.GetCameraTransform();
		float yaw = player.eulerAngles.y;
		float pitch = camera.localEulerAngles.x;

		Hold("LookHorizontal", 5f, 30);
		Hold("LookVertical", 3f, 20);
		Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, player.eulerAngles.y)) > 10f);
		Assert.True(Mathf.DeltaAngle(pitch, camera.localEulerAngles.x) < -5f);

		Vector3 start = player.position;
		Vector3 forward = player.forward;
		Hold("MoveVertical", 1f, 60);
		Vector3 moved = player.position - start;
		Assert.True(Vector3.Dot(moved, forward) > 2f);
		GameRun.Frames(180);
		Vector3 stopped = player.position;
		GameRun.Frames(30);
		Assert.True((player.position - stopped).magnitude < 0.01f);
	}

	[Fact]
	public void CrouchAndJumpReachTheWalker()
	{
		GameRun.Begin(Level);
		GameRun.Frames(120);
		PhysicsFPSWalker walker = Player.GetPhysicsFPSWalker();
		CapsuleCollider body = Player.GetComponent<CapsuleCollider>();
		float standing = body.height;

		float y = Player.GetTransform().position.y;
		GameRun.Press("Jump");
		GameRun.Frames(20);
		Assert.True(Player.GetTransform().position.y > y + 0.5f);
		GameRun.Frames(80);
		Assert.Equal(y, Player.GetTransform().position.y, 2);

		GameRun.Press("Crouch");
		GameRun.Frames(300);
		Assert.True(walker.IsCrouching());
		Assert.True(body.height < standing);

		GameRun.Press("Crouch");
		GameRun.Frames(300);
		Assert.False(walker.IsCrouching());
		Assert.Equal(standing, body.height, 2);
	}

	// Crouch held lowers him to 1.5 and, held on, lays him prone at 1.4 (his head does not push him up off the ground);
	// Jump stands him up.
	[Fact]
	public void HeldCrouchLaysHimProneAndJumpStandsHimUp()
	{
		GameRun.Begin(Level);
		GameRun.Frames(120);
		PhysicsFPSWalker walker = Player.GetPhysicsFPSWalker();
		Transform player = Player.GetTransform();
		InputFeed.Add(Time.frameCount + 1, "Crouch", 1f);
		GameRun.Until(walker.IsCrouching, 300);
		Assert.Equal(1.5f, player.position.y, 1);
		GameRun.Until(walker.IsProne, 300);
		InputFeed.Add(Time.frameCount + 1, "Crouch", 0f);
		GameRun.Frames(30);
		Assert.Equal(1.4f, player.position.y, 1);

		GameRun.Press("Jump");
		GameRun.Until(() => !walker.IsProne(), 450);
		GameRun.Frames(30);
		Assert.False(walker.IsCrouching());
		Assert.Equal(2f, player.position.y, 1);
	}

	// Dropped, the item he held is tossed ahead, falls to the ground and comes to rest there; looking down at it,
	// he takes it again.
	[Fact]
	public void ADroppedItemComesToRestOnTheGroundWhereHeTakesItAgain()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		GameObject aid = GameObject.Find("FirstAid1");
		GameRun.Press("Interact");
		GameRun.Frames(60);
		Assert.True(Player.CompareExamineObject(aid.transform));
		GameRun.Press("SlotDown");
		GameRun.Frames(120);
		Assert.False(Player.HasExamineObject());
		Assert.True(aid.GetComponent<Rigidbody>().IsSleeping());
		Assert.Equal(LevelScenes.GroundBounds(Level).max.y + 0.2f, aid.transform.position.y, 2);

		Hold("LookVertical", -3f, 20);
		GameRun.Frames(60);
		GameRun.Press("Interact");
		GameRun.Frames(40);
		Assert.True(Player.CompareExamineObject(aid.transform));
	}

	[Fact]
	public void ClimbingTheLadderInSightTakesThePlayerUp()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		Face(180f);
		Assert.Equal("Ladder1", Player.GetDisplayKeyOption().GetTransform().name);
		PhysicsFPSWalker walker = Player.GetPhysicsFPSWalker();

		GameRun.Press("Interact");
		GameRun.Frames(80);
		Assert.True(walker.GetRigidbody().isKinematic);
		float y = Player.GetTransform().position.y;
		InputFeed.Add(Time.frameCount + 1, "MoveVertical", 1f);
		GameRun.Frames(30);
		Assert.True(walker.IsClimbingLadder());
		GameRun.Frames(30);
		InputFeed.Add(Time.frameCount + 1, "MoveVertical", 0f);
		GameRun.Frames(2);
		Assert.True(Player.GetTransform().position.y > y + 0.5f);
		Assert.False(walker.IsClimbingLadder());
	}

	// Interact again on the ladder lets go of it: his body is no longer held and he can walk again.
	[Fact]
	public void InteractAgainOnTheLadderLetsGoOfIt()
	{
		GameRun.Begin(Level);
		GameRun.Frames(60);
		Face(180f);
		PhysicsFPSWalker walker = Player.GetPhysicsFPSWalker();
		GameRun.Press("Interact");
		GameRun.Frames(80);
		Assert.True(walker.GetRigidbody().isKinematic);
		Assert.False(Player.IsKeyboardControllable());

		GameRun.Press("Interact");
		GameRun.Frames(10);
		Assert.False(walker.GetRigidbody().isKinematic);
		Assert.True(Player.IsKeyboardControllable());
	}

	// The helmet in the main quarters (the player at its spawn point), taken and put on.
	public static PlayerHelmet PutOnHelmet()
	{
		GameRun.WakeUp();
		Face(PlayerPrefab.HelmetDegrees);
		Assert.Equal("OldLabSuit1", Player.GetDisplayKeyOption().GetTransform().name);
		GameRun.Press("Interact");
		GameRun.Frames(40);
		GameRun.Press("SlotRight");
		GameRun.Frames(90);
		PlayerHelmet helmet = Player.GetPlayerHelmet();
		Assert.True(helmet.HasHelmet());
		return helmet;
	}

	// The helmet in the main quarters: taken, it is put on and closes; SlotUp opens and closes it, and worn it
	// draws on its power.
	[Fact]
	public void TheHelmetTakenIsWornAndOpensAndClosesOnSlotUp()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(60);
		PlayerHelmet helmet = PutOnHelmet();
		// It swings for three quarters of its sound (a second).
		Assert.True(MenuTests.Until(helmet.IsClosed, 120));
		GameRun.Press("SlotUp");
		Assert.True(MenuTests.Until(helmet.IsOpen, 60));
		GameRun.Frames(60);
		GameRun.Press("SlotUp");
		Assert.True(MenuTests.Until(helmet.IsClosed, 150));
		Assert.True(MenuTests.Until(() => helmet.GetHelmetPowerConsumer().GetRemainingPower() < 100f, 700));
	}

	[Fact]
	public void ExaminingTheItemInSightHoldsItAndSetsTheHelmetTexts()
	{
		GameRun.Begin(Level);
		GameRun.Frames(330);
		Assert.Contains("Help Menu", Text("HelmetInstructions"));
		Face(0f);
		Assert.Equal("FirstAid1", Player.GetDisplayKeyOption().GetTransform().name);
		Assert.True(Player.GetPlayerUI().IsShowing());

		GameRun.Press("Interact");
		GameRun.Frames(30);
		Assert.True(Player.IsShowingExamineCamera());
		Assert.Equal("FirstAid1", Player.GetExamineObject().GetTransform().name);
		Assert.Contains("Carry Item", Text("HelmetInstructions"));
		Assert.Contains("Use First Aid", Text("ItemSlotUIAction1"));
		Assert.Contains("Drop", Text("ItemSlotUIAction2"));
		Assert.Contains("Inventory", Text("ItemSlotUIAction4"));
	}
}
