using System;
using UnityEngine;
using Xunit;

// Job 12: the companion robot of the main quarters, as the start puts it there (Game/CreatureObjects.Companion.cs).
public partial class CreatureTests
{
	[Fact]
	public void CompanionRobotRollsUpToThePlayerOnceItSeesHimGreetsHimAndGoesBackHome()
	{
		GameRun.Begin(CreatureObjects.CompanionLevel);
		CompanionRobot robot = Find<CompanionRobot>("CompanionRobot1");
		InteractiveRobot voice = robot.GetComponent<InteractiveRobot>();
		Vector3 home = robot.transform.position;
		Func<float> toPlayer = () => Vector3.Distance(robot.transform.position, Player.transform.position);

		// At the spawn point the save console hides him from it: it stays at home.
		GameRun.Frames(180);
		Assert.Equal(home, robot.transform.position);

		// He steps to his right, into its sight: it rolls up to him and, within 5 units, says its hello out loud.
		PlayerTests.Hold("MoveHorizontal", 1f, 6);
		GameRun.Until(voice.IsPlaying, 900);
		Assert.InRange(toPlayer(), 3f, 5f);
		Assert.Equal("MainQuartersRobot_h1", voice.GetDialogueAudioSource().clip.name);

		// It stays by him while they talk (7 s), then rolls back and comes to rest at home; having greeted
		// him, it stays there though it still sees him.
		GameRun.Frames(360);
		Assert.True(toPlayer() < 5f);
		GameRun.Until(() => robot.IsCloseEnough(robot.transform.position, home), 900);
		GameRun.Frames(60);
		Vector3 rest = robot.transform.position;
		Assert.True(robot.IsCloseEnough(rest, home));
		GameRun.Frames(120);
		Assert.True((robot.transform.position - rest).magnitude < 0.05f);
	}
}
