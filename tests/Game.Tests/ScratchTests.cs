using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ScratchTests
{
	readonly ITestOutputHelper o;
	public ScratchTests(ITestOutputHelper o) { this.o = o; }
	[Fact]
	public void Turn()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(60);
		PlayerTests.Player.GetComponent<SceneManagerHelper>().LoadFromDeath();
		for (int i = 0; i < 30; i++) { GameRun.Frames(60); o.WriteLine(Time.frameCount + " player " + PlayerTests.Player.transform.position + " dead " + GameDataManager.GetInstance().GetPlayerData("is_dead", false) + " credits " + PlayerTests.Player.GetComponent<Person>().GetLocalCurrency() + " unit " + GameObject.Find("MedUnitScanner1").transform.position + " health " + PlayerTests.Player.GetPlayerAttributes().GetHealth()); }
	}
}
