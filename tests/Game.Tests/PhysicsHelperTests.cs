using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The movement and physics helpers (jobs 5 and 13) as the start puts them in the levels (Game/PhysicsHelpers.cs).
public class PhysicsHelperTests
{
	static PlayerManager Player { get { return PlayerTests.Player; } }

	static void PutPlayer(Vector3 at, int frames = 2)
	{
		Player.transform.position = at;
		GameRun.Frames(frames);
	}

	// The facility's start push (CyririxFacilityConfiguration) left out, for a test that wants the player to stay where
	// the level puts him.
	public static void WithoutStartPush()
	{
		UnityEngine.Object.FindObjectOfType<CyririxFacilityConfiguration>().PlayerStartForce = Vector3.zero;
	}

	static Vector3 At(string level, float x, float z)
	{
		return PhysicsHelpers.At(level, x, 0f, z);
	}

	// Stepping over the invisible step with the hammer held turns the hammer's collider off till he leaves the climbing
	// volume. (Its check starts a second after the game: the level is loaded from test mode's list of levels.)
	[Fact]
	public void HeldHammerCollidesNotWhileHeStepsOverTheClimbStep()
	{
		GameRun.Begin("Introduction");
		GameRun.Frames(MenuTests.FadeIn);
		foreach (string key in new[] { "M", "I", "G", "O", "MenuDown", "MenuDown", "MenuDown", "MenuDown", "MenuDown", "MenuDown", "Interact" })
			MenuTests.Press(key);
		PlayerManager.IsEditor = false;
		Assert.True(GameRun.Until(() => SceneManager.GetActiveScene().name == PlayerPrefab.Level, 300) < 300);
		GameRun.Frames(60);
		Assert.False(GameObject.Find("ClimbStep1").GetComponent<Renderer>().enabled);
		PlayerTests.Face(60f);
		GameRun.Press("Interact");
		GameRun.Frames(50);
		GameRun.Press("SlotLeft");
		GameRun.Frames(60);
		Assert.True(Player.hammerCollider.enabled);
		PlayerTests.Face(75f);
		InputFeed.Add(Time.frameCount + 1, "MoveVertical", 1f);
		Assert.True(GameRun.Until(() => !Player.hammerCollider.enabled, 200) < 200);
		Assert.True(GameRun.Until(() => Player.transform.position.y > 2.3f, 60) < 60);
		Assert.True(GameRun.Until(() => Player.hammerCollider.enabled, 200) < 200);
		Assert.True(Player.transform.position.x > LevelScenes.NearSpawn(PlayerPrefab.Level, 75f, 8f).x);
	}

	// Taken up, the sample tray puts the sample lying in it on the carried layer; as it leaves the tray's volume its
	// own layer comes back. The tray keeps its centre of mass low.
	[Fact]
	public void SampleTrayPutsItsSampleOnTheCarriedLayerWhileTakenUp()
	{
		GameRun.Begin(PlayerPrefab.Level);
		GameRun.Frames(5);
		GameObject tray = GameObject.Find("SampleTray1");
		GameObject sample = GameObject.Find("BioSample1");
		Assert.Equal(-0.05f, tray.GetComponent<Rigidbody>().centerOfMass.y);
		PlayerTests.Face(-160f);
		GameRun.Press("Interact");
		Assert.True(GameRun.Until(() => sample.layer == 22, 30) < 30);
		Assert.Same(tray.transform, Player.GetExamineObject().GetTransform());
		Assert.True(GameRun.Until(() => sample.layer == LayerMask.NameToLayer("Clues"), 120) < 120);
	}

	// In the cave's tunnel he walks through the hanging roots; in the low passage he crouches, and stands up once
	// out of it (walking: his body leaves the passage before his camera and his jump collider do).
	[Fact]
	public void TunnelRootsLetHimThroughAndTheLowPassageCrouchesHim()
	{
		GameRun.Begin(PhysicsHelpers.Tunnel);
		GameRun.Frames(5);
		PutPlayer(At(PhysicsHelpers.Tunnel, 0f, -9f));
		PlayerTests.Face(180f);
		PlayerTests.Hold("MoveVertical", 1f, 40);
		Assert.True(Player.transform.position.z < At(PhysicsHelpers.Tunnel, 0f, -10.5f).z);

		PhysicsFPSWalker walker = Player.GetPhysicsFPSWalker();
		PutPlayer(At(PhysicsHelpers.Tunnel, 0f, -24f));
		Assert.True(GameRun.Until(() => walker.IsCrouching(), 300) < 300);
		PutPlayer(At(PhysicsHelpers.Tunnel, 0f, -34.5f));
		InputFeed.Add(Time.frameCount + 1, "MoveVertical", 1f);
		Assert.True(GameRun.Until(() => !walker.IsCrouching(), 400) < 400);
		Assert.True(Player.transform.position.z < At(PhysicsHelpers.Tunnel, 0f, -36f).z);
	}

	// A jump beside the rock shelf goes higher than one in the open: the shelf coming into his jump collider nudges him up.
	[Fact]
	public void JumpBesideTheRockShelfIsNudgedUp()
	{
		GameRun.Begin(PhysicsHelpers.Tunnel);
		GameRun.Frames(100);
		Assert.True(Peak() > 3.0f);
		PutPlayer(At(PhysicsHelpers.Tunnel, -8f, 0f), 30);
		Assert.True(Peak() < 2.9f);
	}

	static float Peak()
	{
		GameRun.Press("Jump");
		float peak = 0f;
		for (int i = 0; i < 80; i++)
		{
			GameRun.Frames(1);
			peak = Mathf.Max(peak, Player.transform.position.y);
		}
		return peak;
	}

	// The pipe killed (as a blast does), it falls and drains the shelf it holds, which falls too and crashes on the floor.
	[Fact]
	public void BrokenPipeBringsTheShelfDownWithACrash()
	{
		GameRun.Begin("Storage1");
		GameRun.Frames(5);
		GameObject pipe = GameObject.Find("StoragePipe1");
		GameObject shelf = GameObject.Find("StorageShelf1");
		while (!pipe.GetComponent<Health>().IsDead())
			pipe.GetComponent<Health>().Decrease(HealthDamageType.Explosion);
		AudioSource crash = shelf.GetComponent<CollisionTrigger>().GetCollisionAudioSource();
		Assert.True(GameRun.Until(() => crash.isPlaying, 300) < 300);
		Assert.True(shelf.GetComponent<Health>().IsDead());
		Assert.False(pipe.GetComponent<Rigidbody>().isKinematic);
		Assert.True(shelf.transform.position.y < 1.5f);
	}

	// The loose rock on the canyon's edge falls out of the world and is gone from the game for good.
	[Fact]
	public void LooseRockFallenOutOfTheWorldIsRemovedFromTheGame()
	{
		GameRun.Begin("Canyon");
		GameObject rock = GameObject.Find("LooseRock1");
		Assert.True(GameRun.Until(() => rock == null, 400) < 400);
		Assert.True(GameDataManager.GetInstance().GetPlayerData("looserock1_removed", false));
	}

	// The facility's start pushes the floating player up and to the right; its debris drifts up and stops 20 units off,
	// as far as its limit (the distance taken from its saved place).
	[Fact]
	public void FacilityStartPushesThePlayerAndItsDebrisStopsAtItsLimit()
	{
		GameRun.Begin(WorldObjects.Facility);
		Vector3 start = Player.transform.position;
		GameRun.Frames(150);
		Assert.True(Player.transform.position.x > start.x + 0.5f);
		Assert.True(Player.transform.position.y > start.y + 0.5f);
		Transform debris = GameObject.Find("FloatingDebris1").transform;
		FloatingObject floating = debris.GetComponent<FloatingObject>();
		Assert.True(GameRun.Until(() => !(bool)CreatureObjects.Own(floating, "_enabled"), 1400) < 1400);
		float y = debris.position.y;
		GameRun.Frames(60);
		Assert.Equal(y, debris.position.y);
		Assert.InRange(y - PhysicsHelpers.At(WorldObjects.Facility, 0f, 1f, 0f).y, 20f, 23f);
	}
}
