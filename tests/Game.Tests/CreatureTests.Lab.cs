using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// Job 12 (and 10, Edna), the laboratory's small machines and Edna's body as the start puts them there
// (Game/CreatureObjects.Lab.cs).
public partial class CreatureTests
{
	[Fact]
	public void FloorCleanerHoversAboutRaisingDirtAndTurnsOffAndOnSavingItsState()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(180);
		Animate_oldlabfloorcleaner1 cleaner = Find<Animate_oldlabfloorcleaner1>("OldLabFloorCleaner1");
		Light spot = cleaner.GetComponentInChildren<Light>();
		ParticleSystem dirt = cleaner.GetComponentInChildren<ParticleSystem>();
		Assert.True(spot.enabled && dirt.enableEmission);
		// It hovers over the floor and moves off.
		Vector3 from = cleaner.transform.position;
		GameRun.Frames(120);
		Assert.True(Vector3.Distance(from, cleaner.transform.position) > 1f);
		Assert.InRange(cleaner.transform.position.y, 1.2f, 3f);

		// Turned off (what the player's Interact does through its Activatable): dark, no dirt, and saved so.
		Activatable switcher = cleaner.GetComponent<Activatable>();
		switcher.StartCoroutine(switcher.HandleActivate());
		GameRun.Frames(5);
		Assert.False(spot.enabled || dirt.enableEmission);
		Assert.False(GameDataManager.GetInstance().GetActivated(cleaner.gameObject, true));
		switcher.StartCoroutine(switcher.HandleActivate());
		GameRun.Frames(5);
		Assert.True(spot.enabled && GameDataManager.GetInstance().GetActivated(cleaner.gameObject, false));
	}

	[Fact]
	public void SmallBotGoesFromPlaceToPlaceOnTheMesh()
	{
		GameRun.Begin("Lab1");
		SimpleBotOnNavMesh bot = Find<SimpleBotOnNavMesh>("SmallBot1");
		NavMeshAgent agent = bot.GetComponent<NavMeshAgent>();
		// Its destinations: its own places or home; it reaches each and goes on to another.
		Assert.InRange(GameRun.Until(() => Vector3.Distance(agent.destination, bot.NavDestinations[0].position) < 1.5f, 1200), 1, 1199);
		Assert.True(GameRun.Until(() => Vector3.Distance(agent.destination, bot.NavDestinations[0].position) > 1.5f, 1800) < 1800);
		Assert.True(Vector3.Distance(bot.transform.position, bot.NavDestinations[0].position) < 3f);
	}

	[Fact]
	public void EdnaTouchedSpeaksHerLastLinesThenDiesGoingLimp()
	{
		GameRun.Begin("Lab1");
		HumanController edna = Find<HumanController>("EdnaBody");
		HumanControllerLimb hand = edna.GetComponentsInChildren<HumanControllerLimb>()[6];
		Rigidbody limb = hand.GetComponent<Rigidbody>();
		GameRun.Frames(60);
		Assert.True(limb.isKinematic);
		Assert.Equal("Edna", hand.name);

		// He turns right, to her, and touches her (Interact): her message with its three subtitles, then she dies; her limbs go limp, her rig stills.
		RoboticVoice voice = GameObject.FindWithTag("PlayerDataManager").GetComponent<RoboticVoice>();
		PlayerTests.Hold("LookHorizontal", 5f, 82);
		GameRun.Press("Interact");
		Assert.True(GameRun.Until(() => voice.GetSubtitleText().Contains("Hey Rothskind... is that you?"), 300) < 300);
		Assert.True(GameDataManager.GetInstance().GetPlayerData("touched_edna", false));
		Assert.True(GameRun.Until(() => voice.GetSubtitleText().Contains("You... you have to find it!"), 900) < 900);
		Assert.False(GameDataManager.GetInstance().HasPlayerDataValue("edna_died"));
		Assert.True(GameRun.Until(() => GameDataManager.GetInstance().HasPlayerDataValue("edna_died"), 1200) < 1200);
		GameRun.Frames(70);
		Assert.False(limb.isKinematic);
		Assert.False(edna.transform.parent.parent.GetComponent<Animator>().enabled);
	}
}
