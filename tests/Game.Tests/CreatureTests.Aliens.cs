using UnityEngine;
using Xunit;

// Job 12, the bat and the alien slug of the small cave and the canyon's boss fly, as the start puts them there
// (Game/CreatureObjects.Aliens.cs), their animators playing the states the start gives them.
public partial class CreatureTests
{
	[Fact]
	public void BatCirclesThenLandsOnEachPerchInTurnAndTakesOffAgain()
	{
		GameRun.Begin(CreatureObjects.NestLevel);
		FlyingCritter bat = Find<FlyingCritter>("Bat1");
		Vector3 centre = bat.RotationPoint.position;
		GameRun.Frames(120);
		float radius = Vector3.Distance(bat.transform.position, centre);
		GameRun.Frames(120);
		// Circling: it keeps its distance from the point it circles, and its place changes.
		Assert.Equal(radius, Vector3.Distance(bat.transform.position, centre), 1);

		// Then to the first perch, where it settles, and off again (its perch and phase saved as it goes).
		Transform perch = bat.LandingSpots[0].landing;
		Assert.True(GameRun.Until(() => Vector3.Distance(bat.transform.position, perch.position) < 0.2f, 1500) < 1500);
		Assert.Equal(0, GameDataManager.GetInstance().GetData("cavesmall-bat-1_landing", -1));
		Assert.True(GameRun.Until(() => Vector3.Distance(bat.transform.position, bat.LandingSpots[0].takeOff.position) < 0.5f, 900) < 900);
		Assert.True(GameRun.Until(() => Vector3.Distance(bat.transform.position, bat.LandingSpots[1].landing.position) < 0.2f, 1800) < 1800);
	}

	[Fact]
	public void BatFlapsItsWingsAsItFliesIsStillOnItsPerchAndTakesOffWithItsTakeOffFlap()
	{
		GameRun.Begin(CreatureObjects.NestLevel);
		FlyingCritter bat = Find<FlyingCritter>("Bat1");
		GameRun.Frames(30);
		AudioSource wings = (AudioSource)CreatureObjects.Own(bat, "wingFlapAudio");
		// Flying, its animator's clip flaps its wings twice a second (each flap starts its sound again).
		int flaps = 0;
		float last = wings.time;
		for (int i = 0; i < 60; i++)
		{
			GameRun.Frames(1);
			if (wings.time < last)
				flaps++;
			last = wings.time;
		}
		Assert.InRange(flaps, 2, 3);
		Assert.Equal("WingFlapSound", wings.clip.name);

		// On its first perch it falls still, then takes off with its take-off flap.
		Transform perch = bat.LandingSpots[0].landing;
		Assert.True(GameRun.Until(() => Vector3.Distance(bat.transform.position, perch.position) < 0.2f, 1500) < 1500);
		Assert.True(GameRun.Until(() => !wings.isPlaying, 120) < 120);
		Assert.True(GameRun.Until(() => wings.isPlaying, 600) < 600);
		Assert.Equal("WingFlapTakeOffSound", wings.clip.name);
	}

	[Fact]
	public void AlienSlugHurtsThePlayerItTouchesAndRearsUpWhenHurtThenSinksBack()
	{
		GameRun.Begin(CreatureObjects.NestLevel);
		GameRun.Frames(60);
		AlienSlug slug = Find<AlienSlug>("AlienSlug1");
		PlayerAttributes body = Player.GetPlayerAttributes();
		float torso = body.GetTorsoHealth();
		PlayerTests.Hold("MoveVertical", -1f, 100);
		PlayerTests.Hold("MoveHorizontal", -1f, 160);
		Assert.True((float)CreatureObjects.Own(slug, "lastCollisionTime") > 0f);
		Assert.True(body.GetTorsoHealth() <= torso - 5f);

		// Hurt (a tool's blow), it rears up 2.5 to 3 units, then sinks back.
		float rest = slug.UpTransform.position.y;
		slug.GetComponent<Health>().Decrease(HealthDamageType.Collision);
		Assert.True(GameRun.Until(() => (bool)CreatureObjects.Own(slug, "isUp"), 200) < 200);
		Assert.InRange(slug.UpTransform.position.y - rest, 2.5f, 3f);
		Assert.True(GameRun.Until(() => !(bool)CreatureObjects.Own(slug, "isUp"), 600) < 600);
		Assert.Equal(rest, slug.UpTransform.position.y, 1);
	}

	[Fact]
	public void AlienSlugIsHurtByABlastAndRearsUpThenSinksBack()
	{
		// He turns to the charge half right of him, lights its 30 s fuse, throws it ahead and waits.
		GameRun.Begin(CreatureObjects.NestLevel, GameRun.Input("slug-blast.txt"));
		AlienSlug slug = Find<AlienSlug>("AlienSlug1");
		Health health = slug.GetComponent<Health>();
		float rest = slug.UpTransform.position.y;
		// The blast finds it through its Cullee: it is hurt, rears up and sinks back.
		Assert.True(GameRun.Until(() => health.Amount < 100f, 2400) < 2400);
		Assert.True(GameRun.Until(() => (bool)CreatureObjects.Own(slug, "isUp"), 200) < 200);
		Assert.InRange(slug.UpTransform.position.y - rest, 2.5f, 3f);
		Assert.True(GameRun.Until(() => !(bool)CreatureObjects.Own(slug, "isUp"), 600) < 600);
	}

	[Fact]
	public void BossFlyAttacksOnceThePlayerComesWithin20UnitsItsToxinInfectingHimItsStompShakingHisViewThenRests()
	{
		GameRun.Begin("Canyon");
		GameRun.Frames(120);
		AlienBossFly fly = Find<AlienBossFly>("AlienBossFlyRig");
		Animator body = fly.GetComponent<Animator>();
		Assert.Equal(0, body.GetInteger("TransitionState"));
		PlayerTests.Hold("MoveHorizontal", 1f, 120);
		Assert.True(GameRun.Until(() => body.GetInteger("TransitionState") == 1, 120) < 120);
		Assert.True(fly.transform.Find("AlienBossFly").GetComponent<Animator>().GetBool("DoStomp"));
		Assert.True(fly.GetComponentInChildren<CombatParticleSystem>().GetParticleSystem().isPlaying);
		Assert.True(GameDataManager.GetInstance().GetPlayerData("alien_boss_fly_attacked", false));
		// Its toxin reaches him: his infection starts and he is hurt.
		PlayerAttributes attributes = Player.GetPlayerAttributes();
		float health = attributes.GetHealth();
		Assert.True(GameRun.Until(() => Player.GetPlayerAttributesFeedback().IsTakingInfection(), 60) < 60);
		Assert.True(GameRun.Until(() => attributes.GetHealth() < health, 120) < 120);

		// At the end of its move forward its character stomps (its animator's event): the stomp sounds and shakes the
		// player's view, its toxin spewing.
		AlienBossFlyInner inner = fly.GetComponentInChildren<AlienBossFlyInner>();
		AudioSource stomp = (AudioSource)CreatureObjects.Own(inner, "stompAudioSource");
		ParticleSystem toxin = fly.GetComponentInChildren<CombatParticleSystem>().GetParticleSystem();
		Assert.False(stomp.isPlaying);
		Assert.True(GameRun.Until(() => stomp.isPlaying, 300) < 300);
		Assert.True(Player.GetHeadbob().IsShaking() && toxin.isPlaying);

		// Then it backs off and comes to rest, its toxin stopped and its attack over, not to begin again.
		Animator character = inner.GetComponent<Animator>();
		Assert.True(GameRun.Until(() => !(bool)CreatureObjects.Own(fly, "attacking"), 300) < 300);
		Assert.False(toxin.isPlaying || character.GetBool("DoStomp"));
		GameRun.Frames(300);
		Assert.True(body.GetCurrentAnimatorStateInfo(0).IsName("Idle") && character.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
		Assert.False((bool)CreatureObjects.Own(fly, "attacking") || toxin.isPlaying);
	}
}
