using System;
using TMPro;
using UnityEngine;
using Xunit;

// Job 15, sequences and games, in the scenes the start registers for them (Game/SequenceScenes.cs).
public class SequenceTests
{
	static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	[Fact]
	public void CreditsPlayTheirMusicFadeEachCreditInAndOutAndMarkTheSequenceFinished()
	{
		GameRun.Begin("Credits");
		CreditsSequence credits = Find<CreditsSequence>("CreditsText");
		TextMeshProUGUI text = credits.GetComponent<TextMeshProUGUI>();
		GameRun.Frames(120);
		Assert.False(credits.PlaylistSpeaker.isPlaying);

		// The music starts after WaitToStart (3 s), the first credit fades in two seconds later.
		Assert.True(MenuTests.Until(() => credits.PlaylistSpeaker.isPlaying, 120));
		Assert.Equal("CreditsTheme1", credits.PlaylistSpeaker.clip.name);
		GameRun.Until(() => text.color.a > 0.99f, 200);
		Assert.Equal(SequenceScenes.CreditLines[0], text.text);

		// A credit's written \n becomes a line break.
		GameRun.Until(() => text.text != SequenceScenes.CreditLines[0], 400);
		Assert.Equal("Music\nby friends", text.text);
		Assert.False(Data.HasPlayerDataValue("finished_credits_sequence"));

		GameRun.Until(() => text.text.StartsWith("Thank you so much"), 600);
		Assert.Equal(Color.white, text.color);
		Assert.True(Data.GetPlayerData("finished_credits_sequence", false));
		Assert.Equal("CreditsTheme2", credits.PlaylistSpeaker.clip.name);
	}

	// The ball the player holds, thrown: fire held a third of a second, then let go.
	static void Throw()
	{
		PlayerTests.Hold("Fire", 1f, 20);
		GameRun.Frames(2);
	}

	// The thrown ball reaches WHO (put where he is, at rest): the engine tells both of the touch.
	static void Reaches(GameObject ball, Transform who)
	{
		ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
		ball.transform.position = who.position;
		GameRun.Frames(1);
	}

	// The player picks up the ball in front of him.
	static void PickUp(GameObject ball)
	{
		GameRun.Press("Interact");
		GameRun.Frames(30);
		Assert.True(Player.HasExamineObject());
		Assert.True(Player.CompareExamineObject(ball.transform));
	}

	[Fact]
	public void TwoMinuteQuarterbackRunsFromTheWhistleToTheFinalScoreAndKeepsTheBest()
	{
		GameRun.Begin("VR1");
		VR_QBGame game = Find<VR_QBGame>("VR_QBGame");
		GameObject ball = GameObject.FindWithTag("VRBall");
		VR_OL line = Find<VR_OL>("OL1");
		VR_WR receiver = Find<VR_WR>("WR1");
		VR_DB defender = Find<VR_DB>("DB1");
		Vector3 lineStart = line.transform.position;
		GameRun.Until(() => game.ScoreText.text.StartsWith("02:00"), 200);
		Assert.Equal("No best performance available", game.HighScoreText.text);

		// The snap: the line drives forward for BlockDuration, the receivers run their routes.
		GameRun.Frames(120);
		Assert.True(line.transform.position.z > lineStart.z);
		Assert.True(receiver.transform.position.z > 6f);

		// A throw caught downfield: the play resets 3.5 s later and counts an attempt.
		PickUp(ball);
		Throw();
		Assert.False(Player.HasExamineObject());
		// It reaches the receiver downfield (put where he runs): the engine tells both of the catch.
		Reaches(ball, receiver.transform);
		Assert.Equal(receiver.transform, ball.transform.parent);
		GameRun.Frames(215);
		Assert.Null(ball.transform.parent);
		Assert.Equal(lineStart, line.transform.position);
		GameRun.Frames(60);
		Assert.Contains("1 of 1 COMPs", game.ScoreText.text);

		// The next one is picked off by the defender.
		GameRun.Frames(120);
		PickUp(ball);
		Throw();
		Reaches(ball, defender.transform);
		GameRun.Frames(300);
		Assert.Contains("1 INTs", game.ScoreText.text);
		Assert.Contains("1 of 2 COMPs", game.ScoreText.text);

		// One thrown straight ahead at full power flies far downfield and lands on the field: an incomplete pass, and
		// the ball comes back to its spawn.
		PickUp(ball);
		Vector3 spawn = Find<VR_QBBall>("Football").BallSpawn.position;
		float farthest = 0f;
		PlayerTests.Hold("Fire", 1f, 150);
		GameRun.Until(() =>
		{
			farthest = Mathf.Max(farthest, ball.transform.position.z);
			return ball.transform.position == spawn;
		}, 600);
		Assert.True(farthest > 200f);
		GameRun.Frames(60);
		Assert.Contains("1 of 3 COMPs", game.ScoreText.text);

		// Time runs out: the whistle, the final score, and the performance kept as the best.
		GameRun.Until(() => !game.IsPlaying(), 7200);
		GameRun.Frames(120);
		Assert.Contains("Press [<color=orange>Tab</color>] to play again", game.ScoreText.text);
		Assert.Equal(3, Data.GetPlayerData("vr1_hs_attempts", 0));
		Assert.Equal(1, Data.GetPlayerData("vr1_hs_catches", 0));
		Assert.Equal(1, Data.GetPlayerData("vr1_hs_interceptions", 0));
		Assert.StartsWith("Best Performance:", game.HighScoreText.text);

		// Tab plays again: the clock starts anew, and he takes the ball again.
		GameRun.Press("Menu");
		GameRun.Until(() => game.ScoreText.text.StartsWith("02:00"), 300);
		Assert.True(game.IsPlaying());
		PickUp(ball);
	}

	[Fact]
	public void FootballThrownToTheReceiverOnTheRightIsCaughtForACompletion()
	{
		GameRun.Begin("VR1");
		VR_QBGame game = Find<VR_QBGame>("VR_QBGame");
		GameObject ball = GameObject.FindWithTag("VRBall");
		GameRun.Frames(99);
		PickUp(ball);

		// He turns right and down a little, to the receiver stopped at the end of his short route, and throws:
		// the ball's first touch is the receiver's, a catch.
		GameRun.Frames(10);
		PlayerTests.Hold("LookHorizontal", 5f, 30);
		GameRun.Frames(9);
		PlayerTests.Hold("LookVertical", -3f, 25);
		GameRun.Frames(34);
		Throw();
		GameRun.Until(() => ball.transform.parent != null, 60);
		Assert.Equal(Find<VR_WR>("WR2").transform, ball.transform.parent);
		GameRun.Until(() => game.ScoreText.text.Contains("1 of 1 COMPs"), 300);
		Assert.Contains("1 of 1 COMPs", game.ScoreText.text);
	}

	[Fact]
	public void NinesThrowComesToRestAndIsScoredByItsNearestPole()
	{
		GameRun.Begin("VR2");
		NinesGameManager nines = Find<NinesGameManager>("NinesGameManager");
		GameObject ball = GameObject.Find("NinesBall");
		GameRun.Frames(99);
		PickUp(ball);

		// He looks down before his feet and throws: the ball strikes the ground, comes to rest, and the nearest
		// pole (straight ahead) scores it.
		GameRun.Frames(10);
		PlayerTests.Hold("LookVertical", -3f, 85);
		GameRun.Frames(54);
		Throw();
		GameRun.Until(() => nines.ScoreText.text.Contains("1 of 9 throws completed"), 300);
		Assert.Contains("1 of 9 throws completed", nines.ScoreText.text);
		Assert.NotEqual("", nines.Flags[1].GetComponentInChildren<UnityEngine.UI.Text>().text);

		// Back at its stand, the ball is taken again and thrown straight ahead: it flies far beyond the poles, lands on
		// the field, and is scored too.
		PlayerTests.Hold("LookVertical", 3f, 85);
		PickUp(ball);
		Throw();
		float farthest = 0f;
		GameRun.Until(() =>
		{
			farthest = Mathf.Max(farthest, ball.transform.position.z);
			return nines.ScoreText.text.Contains("2 of 9 throws completed");
		}, 600);
		Assert.True(farthest > 200f);
		Assert.Contains("2 of 9 throws completed", nines.ScoreText.text);
	}

	// The thrown ball comes down and rolls to a stop at WHERE, on the ground below its stand.
	static void Lands(GameObject ball, Vector3 where)
	{
		Rigidbody rb = ball.GetComponent<Rigidbody>();
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		ball.transform.position = where;
	}

	[Fact]
	public void NinesScoresEachThrowByItsNearestPoleAndKeepsTheBestAverageAfterNine()
	{
		GameRun.Begin("VR2");
		GameRun.Frames(60);
		NinesGameManager nines = Find<NinesGameManager>("NinesGameManager");
		GameObject ball = GameObject.Find("NinesBall");
		Assert.Contains("0 of 9 throws completed", nines.ScoreText.text);

		// Nine throws, each landing 2 units (on the ground) from a pole not scored yet: 2.00 every time.
		for (int i = 0; i < 9; i++)
		{
			PickUp(ball);
			Throw();
			Vector3 pole = nines.Flags[i].position;
			Lands(ball, new Vector3(pole.x + 2f, -0.5f, pole.z));
			GameRun.Until(() => nines.Flags[i].GetComponentInChildren<UnityEngine.UI.Text>().text != "", 60);
			Assert.Equal("2.00", nines.Flags[i].GetComponentInChildren<UnityEngine.UI.Text>().text);
			if (i < 8)
			{
				Assert.Contains((i + 1) + " of 9 throws completed", nines.ScoreText.text);
				GameRun.Frames(30);
				Assert.Equal(nines.NinesBallSpawn.position, ball.transform.position);
			}
		}
		Assert.StartsWith("Final Score: 2.00\nNo one is this good.", nines.ScoreText.text);
		Assert.Equal(2f, Data.GetPlayerData("vr2_score", 0f), 3);

		// Tab starts a new round with every pole open again.
		GameRun.Press("Menu");
		GameRun.Frames(30);
		Assert.Contains("0 of 9 throws completed", nines.ScoreText.text);
		Assert.Equal("", nines.Flags[0].GetComponentInChildren<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void DreamWaitsForTheDoorBellThenBlowsUpFloatsTheRoomAndWakesThePlayerBackInHisLevel()
	{
		GameRun.Begin("Dream");
		GameRun.Frames(600);
		DreamSequence dream = Find<DreamSequence>("DreamSequence");
		Assert.True(Data.GetPlayerData("starting_dream_scene", false));
		// The monitor scrolls its welcome across, a few letters at a time.
		string shown = dream.TextSideScroll.GetComponent<TextMeshProUGUI>().text;
		Assert.True(shown.Trim().Length > 5);
		Assert.Contains(shown.Trim(), "Congratulations on joining Nomoni! Your trip to Naic will begin on board the Ibis-9.");
		Assert.False(dream.OniMaskDecalTransform.gameObject.activeSelf);

		// He rings the bell at the door before him.
		GameRun.Press("Interact");
		GameRun.Until(() => dream.OniMaskDecalTransform.gameObject.activeSelf, 200);
		Assert.True(Data.GetPlayerData("finished_dream", false));
		Rigidbody thing = GameObject.Find("FloatingThing1").GetComponent<Rigidbody>();
		GameRun.Frames(2);
		Assert.True(thing.velocity.y > 0f);
		GameRun.Frames(88);
		Assert.Equal(1f, RenderSettings.skybox.GetFloat("_Blend"));
		GameRun.Until(() => dream.RocketShip.gameObject.activeSelf, 120);

		// Black, the health restored, and back to the level he came from.
		GameRun.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Dream", 900);
		Assert.Equal("LandingSite", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.True(Data.GetPlayerData("handled_dream", false));
		Assert.Equal(100f, Player.GetPlayerAttributes().GetHeadHealth());
	}

	[Fact]
	public void BombPuzzleIsSolvedByTurningEachDialToItsCode()
	{
		GameRun.Begin("Storage2");
		GameRun.Frames(120);
		BombControlPanelDial left = Find<BombControlPanelDial>("LeftDial");
		BombControlPanelDial right = Find<BombControlPanelDial>("RightDial");
		Assert.False(Data.GetPlayerData("defused_storage_bomb", false));

		foreach (BombControlPanelDial dial in new[] { left, right })
		{
			// He faces the dial and turns it a quarter at a time to its code's position.
			PlayerTests.Face(dial == left ? -30f : 30f);
			int turns = KeyCodeManager.GetDialCode(dial.DialCodeName).position / 90;
			for (int i = 0; i < turns; i++)
			{
				Assert.False(dial.isDialedIn());
				GameRun.Press("Interact");
				GameRun.Frames(45);
			}
			Assert.True(dial.isDialedIn());
		}
		Assert.True(Data.GetPlayerData("defused_storage_bomb", false));
		Assert.StartsWith("<color=green>", left.TextLabel.text);
		Assert.StartsWith("<color=green>", right.TextLabel.text);

		// One more turn and the code is lost again.
		GameRun.Press("Interact");
		GameRun.Frames(45);
		Assert.False(Data.GetPlayerData("defused_storage_bomb", false));
		Assert.StartsWith("<color=red>", left.TextLabel.text);
	}

	[Fact]
	public void ApparitionWokenByTheButtonShowsForAWhileIrradiatingThePlayerThenIsGoneForGood()
	{
		GameRun.Begin("Storage2");
		GameRun.Frames(120);
		SkinnedMeshRenderer body = GameObject.Find("Apparition1").GetComponentInChildren<SkinnedMeshRenderer>();
		Light light = GameObject.Find("Apparition1").transform.Find("SovitenLight").GetComponent<Light>();
		PlayerAttributes attributes = Player.GetPlayerAttributes();
		Assert.False(body.enabled);
		float radiation = attributes.GetRadiation();

		// He presses the button on the wall to his left.
		PlayerTests.Face(-90f);
		GameRun.Press("Interact");
		GameRun.Until(() => body.enabled, 300);
		Assert.True(light.enabled);
		Assert.True(attributes.GetRadiation() > radiation);
		Assert.False(Data.HasPlayerDataValue("saw_storage_apparition"));

		// After ShowApparitionDuration (3.75 s) she is gone, and stays gone.
		int shown = GameRun.Until(() => !body.enabled, 600);
		Assert.InRange(shown, 220, 260);
		Assert.False(light.enabled);
		GameRun.Until(() => Data.HasPlayerDataValue("saw_storage_apparition"), 300);
		Assert.True(Data.GetData(GameObject.Find("Apparition1"), false));
		GameRun.Frames(120);
		Assert.False(body.enabled);
	}
}
