using UnityEngine;
using Xunit;

// Job 12, the EMP bomb as the start puts it into the laboratory (Game/CreatureObjects.Emp.cs).
public partial class CreatureTests
{
	[Fact]
	public void ArmedEmpBombLetGoStunsTheSecurityBotInReachForTenSecondsAndShakesThePlayer()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(100);
		EMPBombTrigger bomb = Find<EMPBombTrigger>("EMPBomb1");
		Health bot = Find<Health>("SecurityBot2");
		PlayerAttributes body = Player.GetPlayerAttributes();

		// He turns round to the bomb behind him, picks it up and arms it: held, it does not go off.
		PlayerTests.Hold("LookHorizontal", 5f, 134);
		GameRun.Press("Interact");
		GameRun.Frames(30);
		GameRun.Press("SlotLeft");
		GameRun.Frames(120);
		Assert.True(bomb.IsActivated());
		Assert.False(bot.IsStunned());

		// Let go, it goes off within its next pulse (the bot 8 units off is in its reach of 8 and its box):
		// the bot is stunned, the player, who steps back from where it comes to rest, over 5 units off, only shaken.
		float health = body.GetHealth();
		GameRun.Press("SlotDown");
		InputFeed.Add(Time.frameCount + 2, "MoveVertical", -1f);
		InputFeed.Add(Time.frameCount + 32, "MoveVertical", 0f);
		Assert.InRange(GameRun.Until(() => bot.IsStunned(), 200), 60, 180);
		Assert.True(Player.GetHeadbob().IsShaking());
		Assert.Equal(health, body.GetHealth());
		Assert.True(GameDataManager.GetInstance().GetData(bomb.GetComponent<GameDataSerializable>().GUID + "_did_explode", false));

		// Ten seconds later the bot works again.
		GameRun.Frames(570);
		Assert.True(bot.IsStunned());
		GameRun.Frames(60);
		Assert.False(bot.IsStunned());
	}
}
