using UnityEngine;
using Xunit;

// Job 12, the protector bot as the start puts it into the Cyririx facility (Game/CreatureObjects.Protector.cs):
// its area to the right of the spawn point, the caution lasers' beam across the way in.
public partial class CreatureTests
{
	[Fact]
	public void ProtectorBotTargetsThePlayerInItsAreaComesCloseAndShocksHimOnceHeTripsTheCautionLaserAndLeavesHimBeOutsideIt()
	{
		GameRun.Begin(CreatureObjects.ProtectorLevel);
		PhysicsHelperTests.WithoutStartPush();
		GameRun.Frames(1);
		ProtectorBot bot = Find<ProtectorBot>("ProtectorBot1");
		PlayerAttributes body = Player.GetPlayerAttributes();
		Vector3 from = bot.transform.position;

		// He is outside its area: it patrols, not after him.
		GameRun.Frames(120);
		Assert.True(Vector3.Distance(from, bot.transform.position) > 1f);
		Assert.False(bot.IsTargetingPlayer());

		// He floats right into the area through the beam: the laser trips, and the area tells the bot where he is.
		PlayerTests.Hold("MoveHorizontal", 1f, 150);
		Assert.True(bot.IsAttacking());
		GameRun.Until(() => bot.IsTargetingPlayer(), 120);
		Assert.True(bot.IsTargetingPlayer());

		// It comes close, warns him and fires: three full hits on his head and on his torso (15 each); then
		// the lasers are reset.
		float head = body.GetHeadHealth(), torso = body.GetTorsoHealth();
		GameRun.Until(() => body.GetHeadHealth() < head, 1200);
		Assert.True((bot.transform.position - Player.transform.position).sqrMagnitude < 120f);
		Assert.Equal(head - 45f, body.GetHeadHealth(), 1);
		Assert.Equal(torso - 45f, body.GetTorsoHealth(), 1);
		GameRun.Frames(60);
		Assert.False(bot.IsAttacking());

		// He floats back left out of the area: the area tells the bot he has gone; it goes back to its patrol and
		// shocks him no more.
		InputFeed.Add(Time.frameCount + 1, "MoveHorizontal", -1f);
		GameRun.Until(() => !bot.IsTargetingPlayer(), 1200);
		InputFeed.Add(Time.frameCount + 1, "MoveHorizontal", 0f);
		Assert.False(bot.IsTargetingPlayer());
		Assert.False(bot.ProtectorBotArea.bounds.Contains(Player.transform.position));
		head = body.GetHeadHealth();
		GameRun.Frames(600);
		Assert.False(bot.IsTargetingPlayer());
		Assert.True(body.GetHeadHealth() >= head);
	}
}
