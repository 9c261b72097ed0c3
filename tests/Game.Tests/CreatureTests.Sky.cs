using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Job 12 (and 10, the story), the sky over the surface as the start puts it there (Game/CreatureObjects.Sky.cs).
public partial class CreatureTests
{
	[Fact]
	public void OverTheLandingSiteAShipFliesItsLoopBirdsWheelAndSomethingStreaksAcrossEvery75Seconds()
	{
		GameRun.Begin("LandingSite");
		GameRun.Frames(60);
		AtmosphereShip ship = Find<AtmosphereShip>("AtmosphereShip1");
		LowPolyBird1 bird = Find<LowPolyBird1>("LowPolyBird1");
		SkyProjectile streak = Find<SkyProjectile>("SkyProjectile1");
		Vector3 shipFrom = ship.transform.position, birdFrom = bird.transform.position, streakFrom = streak.transform.position;
		Assert.True(ship.GetComponent<Renderer>().enabled && ship.SmokeTrail.isPlaying);
		// The birds fly 4 units over the top of the terrain.
		Assert.Equal(44f, birdFrom.y, 1);

		GameRun.Frames(600);
		float before = Vector3.Distance(shipFrom, ship.TravelPoints[0].position);
		Assert.True(Vector3.Distance(ship.transform.position, ship.TravelPoints[0].position) < before - 50f);
		Assert.True(Vector3.Distance(bird.transform.position, birdFrom) > 50f);
		Assert.Equal(streakFrom, streak.transform.position);
		Assert.False(streak.GetComponent<ParticleSystem>().isPlaying);

		// 75 s in, the streak crosses from its first coordinate toward its second, trailing particles.
		Assert.InRange(GameRun.Until(() => streak.GetComponent<ParticleSystem>().isPlaying, 4000), 3800, 3999);
		GameRun.Frames(150);
		Vector3 to = streak.TargetCoordinates[0].ToPosition;
		Assert.InRange(Vector3.Distance(streak.transform.position, to) / Vector3.Distance(streakFrom, to), 0.4f, 0.6f);
	}

	[Fact]
	public void ThirtySecondsAfterHeTalksWithMQAMeteorStrikesAndKnocksHimOutIntoTheDream()
	{
		GameRun.Begin("LandingSite");
		MeteorCrash meteor = Find<MeteorCrash>("MeteorCrash1");
		Vector3 sky = meteor.transform.position;
		GameRun.Press("Cancel", 240);
		GameRun.Press("Cancel", 600);
		GameDataManager data = GameDataManager.GetInstance();
		Assert.InRange(GameRun.Until(() => data.HasPlayerDataValue("talked_to_mq_at_landing"), 900), 600, 899);
		Assert.True(GameRun.Until(() => data.GetPlayerData("talked_to_mq_at_landing_triggered", false), 90) < 90);
		GameRun.Frames(1700);
		Assert.Equal(sky, meteor.transform.position);

		// It falls in 1.1 s onto the ground ahead; its light flares; the level loses its energy, and he, thrown
		// and stunned, wakes into the dream, to come back where he fell.
		Assert.True(GameRun.Until(() => meteor.ExplosionLight.enabled, 200) < 200);
		Assert.Equal(meteor.EndPosition.position, meteor.transform.position);
		Assert.True(GameRun.Until(() => SceneManager.GetActiveScene().name == "Dream", 300) < 300);
		Assert.True(data.GetPlayerData("facility_warning_state", false));
		Assert.True(data.GetPlayerData("meteor_knocked_out_seb", false));
		Assert.NotEqual(Vector3.zero, SceneManagerHelper.CustomSpawnPosition);
	}

	[Fact]
	public void OnceTheCommTowerIsRebootedLucieLandsAndTakesThePlayerAboardToTheFacility()
	{
		GameRun.Begin("Canyon");
		GameRun.Frames(60);
		MysteryShip lucie = Find<MysteryShip>("Lucie");
		Vector3 landing = lucie.MysteryShipEmergencyPosition.position;
		Assert.True(Vector3.Distance(lucie.transform.position, landing) > 300f);

		// The comm tower's reboot panel (in the main quarters) sets its key; she comes in and lands at the
		// player's left.
		GameDataManager.GetInstance().SetPlayerData("CommTowerRebooted", true);
		Assert.True(GameRun.Until(() => (bool)CreatureObjects.Own(lucie, "landed"), 3000) < 3000);
		Assert.True(Vector3.Distance(lucie.transform.position, landing) < 1f);

		// He steps left into her hold; her door shut, she lifts off with him, and in 12 s he is at the facility.
		PlayerTests.Hold("MoveHorizontal", -1f, 180);
		Assert.True((bool)CreatureObjects.Own(lucie, "leaveLevel"));
		Assert.Equal(lucie.transform, Player.transform.parent);
		Assert.True(GameRun.Until(() => SceneManager.GetActiveScene().name == "Cyririx Facility", 900) < 900);
	}
}
