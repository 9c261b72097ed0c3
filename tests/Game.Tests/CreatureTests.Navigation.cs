using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

// Navigation agents that move and sounds that end, as the start joins them (Game/CreatureObjects.Navigation.cs):
// the critter and the security bot come up to the player (the critter bites him, and burns itself on a flare he holds), MQ's rounds and its following him, a first aid kit
// used twice, the level's music moving on.
public partial class CreatureTests
{
	static float Apart(Component a, Component b)
	{
		return Vector3.Distance(a.transform.position, b.transform.position);
	}

	[Fact]
	public void CritterComesUpToThePlayerWalkingTowardItAndBitesHim()
	{
		GameRun.Begin("CaveMain");
		EnemyCritterOnNavMesh critter = Find<EnemyCritterOnNavMesh>("Critter1");
		Vector3 home = critter.transform.position;
		GameRun.Frames(60);
		PlayerTests.Hold("MoveVertical", 1f, 740);
		// It comes up to him (its body is 2.5 units across), and its leap touches him: it bites (it marks its hit on
		// him) and his health falls.
		PlayerAttributes body = Player.GetPlayerAttributes();
		Func<float> bitten = () => (float)CreatureObjects.Own(critter, "lastTimeTargetAttackHit");
		float nearest = 100f, before = body.GetHealth();
		GameRun.Until(() =>
		{
			nearest = Mathf.Min(nearest, Apart(critter, Player));
			if (bitten() > 0f)
				return true;
			before = body.GetHealth();
			return false;
		}, 2400);
		Assert.True(nearest < 3f);
		Assert.True(Vector3.Distance(home, Player.transform.position) > 20f);
		Assert.True(bitten() > 0f);
		Assert.True(body.GetHealth() < before);

		// It lands back on its agent, which has come up to him: it stays by him, its body half a unit above the agent.
		float farthest = 0f;
		GameRun.Until(() =>
		{
			farthest = Mathf.Max(farthest, Apart(critter, Player));
			return false;
		}, 90);
		Assert.True(farthest < 8f);
		// Still easing down onto it for a moment after its landing.
		GameRun.Until(() => Mathf.Abs(critter.transform.position.y - critter.navAgent.transform.position.y - 0.5f) < 0.005f, 30);
		Assert.Equal(0.5f, critter.transform.position.y - critter.navAgent.transform.position.y, 2);
	}

	[Fact]
	public void CritterStruckByTheFlareThePlayerTossesAtItTakesAnIonBurn()
	{
		GameRun.Begin("CaveMain");
		EnemyCritterOnNavMesh critter = Find<EnemyCritterOnNavMesh>("Critter1");
		Health health = critter.GetHealth();

		// He walks up toward the critter, a little left of it, stops short of the lit flare before him, takes it up
		// and turns right to the critter coming for him.
		GameRun.Frames(30);
		PlayerTests.Hold("LookHorizontal", -5f, 3);
		GameRun.Frames(27);
		PlayerTests.Hold("MoveVertical", 1f, 765);
		GameRun.Frames(24);
		GameRun.Press("Interact");
		GameRun.Frames(19);
		PlayerTests.Hold("LookHorizontal", 5f, 20);
		Assert.Equal("EmergencyFlare1", Player.GetExamineObject().GetTransform().name);

		// The critter comes for him; a few units off, before him, he tosses the flare at it: it burns.
		Func<Vector3> off = () => critter.transform.position - Player.transform.position;
		Assert.Equal(100f, health.Amount);
		GameRun.Until(() => new Vector2(off().x, off().z).magnitude < 5f && off().y < 0.5f
			&& Vector3.Angle(Player.transform.forward, new Vector3(off().x, 0f, off().z)) < 20f, 1800);
		GameRun.Press("SlotDown");
		GameRun.Until(() => health.Amount < 100f, 60);
		Assert.True(health.Amount < 100f);
	}

	[Fact]
	public void SecurityBotArrivesAtThePlayerAndStopsSevenUnitsShortOfHim()
	{
		GameRun.Begin("Lab1");
		SecurityBotOnNavMesh bot = Find<SecurityBotOnNavMesh>("SecurityBot1");
		NavMeshAgent agent = bot.GetComponent<NavMeshAgent>();
		Transform player = Player.transform;
		Func<Vector3> spot = () => player.position + player.forward + Vector3.down;
		GameRun.Until(() => agent.hasPath && (agent.destination - spot()).magnitude < 0.01f && bot.ReachedDestination(), 900);
		Assert.True(bot.ReachedDestination());
		Vector3 off = bot.transform.position - spot();
		off.y = 0f;
		Assert.InRange(off.magnitude, 6.5f, 7.5f);
		Vector3 at = bot.transform.position;
		GameRun.Frames(60);
		Assert.True(Vector3.Distance(new Vector3(at.x, 0f, at.z), new Vector3(bot.transform.position.x, 0f, bot.transform.position.z)) < 0.1f);
	}

	[Fact]
	public void MainQuartersBotGoesOnItsRoundsAndOnceItsKeyIsSetFollowsThePlayerAfterALoad()
	{
		GameRun.Begin(CreatureObjects.MQBotLevel);
		CompanionBotOnNavMesh mq = Find<CompanionBotOnNavMesh>("CompanionBotMainQuarters");
		Vector3 home = mq.transform.position;
		NavMeshAgent agent = mq.GetComponent<NavMeshAgent>();
		Vector3[] rounds = mq.PatrolPoints.Select(p => p.transform.position + Vector3.down).ToArray();
		GameRun.Until(() => rounds.Contains(agent.destination), 900);
		Assert.Contains(agent.destination, rounds);
		GameRun.Frames(60);
		Assert.True(Vector3.Distance(mq.transform.position, home) > 1f);

		// The main quarters have their power back: the CompanionBotManager has it follow the player; it keeps
		// to its rounds till the level is loaded again.
		GameDataManager.GetInstance().SetPlayerData("restored_hibernation_power", true);
		GameRun.Frames(150);
		Assert.True(mq.FollowPlayer);
		Transform player = MenuTests.Player.transform;
		player.position = UnityEngine.Object.FindObjectOfType<SaveGameConsole>().transform.position + new Vector3(0f, 0f, -1.5f);
		DataTests.UseConsole(0);
		MenuTests.Press("Cancel");
		Assert.True(MenuTests.Until(() => !MenuTests.Player.GetComponent<PlayerManager>().IsBusyFocussingOnTerminal(), 60));
		MenuTests.Press("Esc");
		MenuTests.Press("MenuDown");
		MenuTests.Press("MenuDown");
		MenuTests.Press("Interact");
		Assert.True(MenuTests.Until(() => SceneManager.GetActiveScene().name == "EscapeLoadGame", 30));
		Assert.True(MenuTests.Until(() => SceneManager.GetActiveScene().name == CreatureObjects.MQBotLevel, 600));

		mq = Find<CompanionBotOnNavMesh>("CompanionBotMainQuarters");
		GameRun.Frames(60);
		Assert.True(mq.FollowPlayer);
		float far = Apart(mq, Player);
		Assert.True(far > 12f);
		GameRun.Frames(600);
		Assert.InRange(Apart(mq, Player), 7f, 10f);
	}

	[Fact]
	public void FirstAidKitUsedTwiceHealsTwice()
	{
		GameRun.Begin(PlayerPrefab.BodyLevel);
		GameRun.Frames(60);
		FirstAid kit = Find<FirstAid>("FirstAid1");
		PlayerAttributes body = Player.GetPlayerAttributes();
		float health = body.GetHealth();
		MenuTests.Press("Interact");
		GameRun.Frames(30);
		MenuTests.Press("SlotUp");
		Assert.True(body.GetHealth() > health);
		Assert.Equal(2, kit.GetUnitsLeft());

		// Into the inventory, into the fire and back; the quick menu's Smart Heal uses the kit again.
		GameRun.Frames(60);
		MenuTests.Press("SlotRight");
		GameRun.Frames(60);
		PlayerTests.Hold("MoveHorizontal", 1f, 25);
		GameRun.Frames(35);
		PlayerTests.Hold("MoveHorizontal", -1f, 25);
		health = body.GetHealth();
		Assert.True(health < 100f);
		MenuTests.Press("QuickMenu");
		GameRun.Frames(40);
		MenuTests.Press("Interact");
		GameRun.Frames(90);
		Assert.True(body.GetHealth() > health);
		Assert.Equal(1, kit.GetUnitsLeft());
	}

	[Fact]
	public void LevelsMusicMovesToItsNextThemeOnceOneEnds()
	{
		GameRun.Begin(CreatureObjects.MusicLevel);
		GameMusicManager music = UnityEngine.Object.FindObjectOfType<GameMusicManager>();
		AudioSource source = music.transform.Find("AudioManager_Narration_cinematicaudio").GetComponent<AudioSource>();
		GameRun.Until(() => source.isPlaying, 900);
		Assert.Equal(CreatureObjects.MusicLevel + "Theme", source.clip.name);

		// The theme (20 s) ends; five seconds later the alternate theme plays, and after it the level's theme again.
		Assert.InRange(GameRun.Until(() => source.clip == music.AlternateThemes[0], 1800), 1470, 1560);
		Assert.InRange(GameRun.Until(() => source.clip.name == CreatureObjects.MusicLevel + "Theme", 1800), 1470, 1560);
	}
}
