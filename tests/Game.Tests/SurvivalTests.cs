using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Job 6, survival: the facilities the player lives by and the hazards of the levels, as the start builds them
// (Game/SurvivalObjects.cs): the main quarters' pod, bed and med unit, the landing site's shelter, the canyon's
// hazards and decontamination, and Storage2's leak.
public class SurvivalTests
{
	static PlayerManager Player { get { return PlayerTests.Player; } }

	static PlayerAttributes Body { get { return Player.GetPlayerAttributes(); } }

	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	// The player set down at AT (on his feet), looking DEGREES clockwise from +z.
	static void Stand(Vector3 at, float degrees)
	{
		Player.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Player.transform.position = at;
		PlayerTests.Face(degrees);
	}

	// The player set down in the middle of the volume NAME.
	static void StandIn(string name)
	{
		Stand(GameObject.Find(name).transform.position, 0f);
	}

	// The landing site's shelter, where the player comes from the main quarters.
	static void ToShelter()
	{
		GameRun.Begin(SurvivalObjects.Quarters);
		GameRun.Frames(30);
		Player.GetComponent<SceneManagerHelper>().LoadLevel("LandingSite");
		Assert.True(MenuTests.Until(() => SceneManager.GetActiveScene().name == "LandingSite" && Player.transform.position == SurvivalObjects.Shelter, 60));
		GameRun.Frames(120);
	}

	static string Screen(string terminal)
	{
		return WorldObjects.Plain(Find<ComputerInterface>(terminal).ScreenText.text);
	}

	// Interact at the terminal in sight shows its menu; Interact again chooses the first item.
	static void ChooseFirstItem(string terminal)
	{
		Assert.Equal(terminal, Player.GetDisplayKeyOption().GetTransform().name);
		GameRun.Press("Interact");
		Assert.True(MenuTests.Until(() => Screen(terminal).Contains("Navigate Select"), 120));
		GameRun.Frames(30);
		GameRun.Press("Interact");
	}

	// Whether his stamina rises AMOUNT above the lowest it has been within MAX frames (holding Investigate, it does not
	// come back by itself, and slowly falls).
	static bool Gains(float amount, int max)
	{
		float low = Body.GetStamina();
		return MenuTests.Until(() =>
		{
			low = Mathf.Min(low, Body.GetStamina());
			return Body.GetStamina() >= low + amount;
		}, max);
	}

	static void Tire(float stamina)
	{
		HealthModification hm = new HealthModification();
		hm.stamina = stamina - Body.GetStamina();
		Body.ApplyHealthModification(hm);
	}

	static float Tilt(CryoPlatformTrigger pod)
	{
		return Mathf.DeltaAngle(0f, pod.Platform.localEulerAngles.x);
	}

	// The pod the player wakes from rises by itself 5 s after the level loads; its panel shows it empty, with vitals.
	[Fact]
	public void TheHibernationPodRisesByItselfFiveSecondsAfterTheLevelLoads()
	{
		GameRun.Begin(SurvivalObjects.Quarters);
		CryoPlatformTrigger pod = Find<CryoPlatformTrigger>("HibernationPod1");
		GameRun.Frames(290);
		Assert.Equal(0f, Tilt(pod));
		Assert.True(pod.IsStarting());
		GameRun.Frames(120);
		Assert.True(Tilt(pod) > 1f);
		Assert.Contains("Empty", pod.PanelText.text);
		Assert.Contains("BIO-V", pod.PanelText.text);
	}

	// A pod saved up stands up at once; its controls lower it, and a second press while it moves does not turn it back.
	[Fact]
	public void ThePodsControlsLowerItAndIgnoreAPressWhileItMoves()
	{
		GameRun.Begin(SurvivalObjects.Quarters);
		CryoPlatformTrigger pod = Find<CryoPlatformTrigger>("HibernationPod1");
		Data.SetData(pod.gameObject, true);
		GameRun.Frames(2);
		Assert.Equal(65f, Tilt(pod));
		WorldTests.Activate("HibernationPodController1");
		GameRun.Frames(120);
		float tilt = Tilt(pod);
		Assert.True(tilt < 64f);
		WorldTests.Activate("HibernationPodController1");
		GameRun.Frames(60);
		Assert.True(Tilt(pod) < tilt);
		Assert.True(pod.IsUp());
	}

	// Interact at the pod's monitor brings the view to it (its screen says so); Interact again lets the view go.
	[Fact]
	public void ThePodMonitorHoldsTheViewUntilInteractLetsItGo()
	{
		GameRun.Begin(SurvivalObjects.Quarters);
		GameRun.Frames(60);
		GameRun.WakeUp();
		HibernationPodMonitor monitor = Find<HibernationPodMonitor>("HibernationPodMonitor1");
		PlayerTests.Face(76f);
		Assert.Equal("HibernationPodMonitor1", Player.GetDisplayKeyOption().GetTransform().name);
		GameRun.Press("Interact");
		Assert.True(MenuTests.Until(Player.IsFocussedOnTerminal, 120));
		Assert.True(MenuTests.Until(() => monitor.PanelText.text.Contains("Vitals stable"), 70));
		GameRun.Press("Interact");
		Assert.True(MenuTests.Until(() => !Player.IsFocussedOnTerminal(), 60));
	}

	// The med unit's terminal starts its diagnostic test: the unit slides out to its end position and back.
	[Fact]
	public void TheMedUnitTerminalRunsTheUnitsDiagnosticTest()
	{
		GameRun.Begin(SurvivalObjects.Quarters);
		GameRun.Frames(60);
		GameRun.WakeUp();
		Transform unit = GameObject.Find("MedUnitScanner1").transform;
		Vector3 home = unit.position;
		PlayerTests.Face(-55.5f);
		ChooseFirstItem("MedUnitTerminal1");
		Assert.True(MenuTests.Until(() => Data.GetPlayerData("medunit_diagnostic_test", false), 30));
		Assert.True(MenuTests.Until(() => Vector3.Distance(unit.position, home) > 1.9f, 400));
		Assert.True(MenuTests.Until(() => Vector3.Distance(unit.position, home) < 0.01f, 400));
	}

	// Revived at the med unit after death: the player is put in the Terminal Recovery Unit and brought round, for
	// 750,000 credits, once.
	[Fact]
	public void TheMedUnitRevivesTheDeadPlayerOnceForItsPrice()
	{
		GameRun.Begin(SurvivalObjects.Quarters);
		GameRun.Frames(30);
		Person person = Player.GetComponent<Person>();
		float credits = person.GetLocalCurrency();
		Player.GetComponent<SceneManagerHelper>().LoadFromDeath();
		GameRun.Frames(1);
		Assert.True(Vector3.Distance(LevelScenes.SpawnPosition(SurvivalObjects.Quarters, "SpawnPointTerminalRecoveryUnit"), Player.transform.position) < 0.1f, Player.transform.position.ToString());
		Assert.True(MenuTests.Until(() => !Data.GetPlayerData("is_dead", false), 800));
		Assert.Equal(credits - 750000f, person.GetLocalCurrency());
		Assert.True(Body.GetHealth() >= 80f);
		GameRun.Frames(200);
		Assert.Equal(credits - 750000f, person.GetLocalCurrency());
	}

	// The bed asks for a second Interact, then he sleeps and the game's time passes.
	[Fact]
	public void SleepingInTheBedPassesTheGamesTime()
	{
		GameRun.Begin(SurvivalObjects.Quarters);
		GameRun.Frames(60);
		GameRun.WakeUp();
		GameTime time = Data.GetComponent<GameTime>();
		int hours = time.GetDays() * 24 + time.GetHours();
		PlayerTests.Face(-66f);
		Assert.Equal("Bed1", Player.GetDisplayKeyOption().GetTransform().name);
		GameRun.Press("Interact");
		GameRun.Frames(60);
		Assert.False(Data.HasPlayerDataKey("slept"));
		GameRun.Press("Interact");
		Assert.True(MenuTests.Until(() => Data.HasPlayerDataKey("slept"), 400));
		Assert.True(time.GetDays() * 24 + time.GetHours() >= hours + 2);
	}

	// The game's clock goes from 23:59 on to 00:00 of the next day, not to a minute 60 or an hour 24.
	[Fact]
	public void TheGamesClockTurnsOverToTheNextDayAtMidnight()
	{
		GameRun.Begin(SurvivalObjects.Quarters);
		Data.SetPlayerData("master_clock_hours", 23);
		Data.SetPlayerData("master_clock_minutes", 59);
		Data.SetPlayerData("master_clock_seconds", 50f);
		GameRun.Frames(30);
		GameTime time = Data.GetComponent<GameTime>();
		int day = time.GetDays();
		Assert.Equal("23:59", time.GetGameTime());
		Assert.True(GameRun.Until(() => time.GetGameTime() != "23:59", 300) < 300);
		Assert.Equal("00:00", time.GetGameTime());
		Assert.Equal(day + 1, time.GetDays());
	}

	// The weather terminal reads the surface temperature on the object named TimeOfDay.
	[Fact]
	public void TheWeatherTerminalReportsTheSurfaceTemperature()
	{
		ToShelter();
		PlayerTests.Face(0f);
		ChooseFirstItem("WeatherTerminal1");
		Assert.True(MenuTests.Until(() => Screen("WeatherTerminal1").Contains("The current surface temperature is 43.3."), 30));
	}

	// The sink: he drinks (a little health and stamina, the level's water used) and it shuts itself off; the
	// shower gives stamina and runs till turned off; the soap squirts; the sink and the toilet are noticed.
	[Fact]
	public void TheBathroomWatersTheTiredPlayer()
	{
		ToShelter();
		// Investigating, his stamina does not come back by itself.
		InputFeed.Add(Time.frameCount + 1, "Investigate", 1f);
		Tire(50f);
		float health = Body.GetHealth();
		PlayerTests.Face(40f);
		WaterSource sink = Find<WaterSource>("BathroomSink1");
		float stamina = Body.GetStamina();
		GameRun.Press("Interact");
		GameRun.Frames(5);
		Assert.Equal(health + 1.5f, Body.GetHealth(), 3);
		Assert.True(Body.GetStamina() > stamina + 4f);
		Assert.True(MenuTests.Until(() => !sink.WaterParticles.enableEmission, 100));
		Assert.True(Data.HasPlayerDataKey("noticed_bathroom_sink"));

		PlayerTests.Face(80f);
		WaterSource shower = Find<WaterSource>("Shower1");
		stamina = Body.GetStamina();
		GameRun.Press("Interact");
		GameRun.Frames(5);
		Assert.True(Body.GetStamina() > stamina + 4f);
		GameRun.Frames(120);
		Assert.True(shower.WaterParticles.enableEmission);
		GameRun.Press("Interact");
		GameRun.Frames(5);
		Assert.False(shower.WaterParticles.enableEmission);

		PlayerTests.Face(120f);
		GameRun.Press("Interact");
		GameRun.Frames(5);
		Assert.True(((AudioSource)CreatureObjects.Own(Find<SoapDispenser>("SoapDispenser1"), "dispenserAudio")).isPlaying);
		PlayerTests.Face(160f);
		Assert.True(MenuTests.Until(() => Data.HasPlayerDataKey("noticed_toilet"), 150));
	}

	// The stove's top burns an arm of the player against it only while it is lit.
	[Fact]
	public void TheStoveBurnsAnArmOnlyWhileLit()
	{
		ToShelter();
		PlayerTests.Face(-90f);
		PlayerTests.Hold("MoveVertical", 1f, 40);
		GameRun.Frames(120);
		float arms = Body.GetLeftArmHealth() + Body.GetRightArmHealth();
		StoveControl stove = Find<StoveControl>("Stove1");
		GameRun.Press("Interact");
		Assert.True(MenuTests.Until(stove.IsOn, 5));
		GameRun.Frames(70);
		Assert.True(Body.GetLeftArmHealth() + Body.GetRightArmHealth() < arms);
		Assert.True(stove.StoveParticles.emissionRate > 0f);
	}

	// The station recharges the worn helmet while he stands in it, then says it is full. As the README row's run has
	// it (helmet-recharge.txt): the helmet put on in the main quarters and worn out of doors at the landing site till
	// its power is below 99, then he steps back into the station.
	[Fact]
	public void TheStationRechargesTheWornHelmet()
	{
		GameRun.Begin(SurvivalObjects.Quarters, GameRun.Input("helmet-recharge.txt"));
		GameRun.Frames(9799);
		Assert.Equal("LandingSite", SceneManager.GetActiveScene().name);
		PlayerHelmet helmet = Player.GetPlayerHelmet();
		PowerConsumer power = helmet.GetHelmetPowerConsumer();
		Assert.True(helmet.IsClosed());
		Assert.True(power.GetRemainingPower() < 99f);
		Assert.True(MenuTests.Until(() => helmet.LeftConsoleText.text == "Recharging helmet...", 150));
		Assert.True(MenuTests.Until(() => power.GetRemainingPower() > 99.9f, 90));
		Assert.True(MenuTests.Until(() => helmet.LeftConsoleText.text == "Your helmet is fully charged", 240));
	}

	// Standing still where the storm's gusts reach, a gust pushes him along +x.
	[Fact]
	public void AGustPushesThePlayerStandingWhereTheGustsReach()
	{
		ToShelter();
		Vector3 at = GameObject.Find("PlayerPhysicsForceZone1").transform.position;
		Stand(at, 0f);
		OutdoorStorm storm = Object.FindObjectOfType<OutdoorStorm>();
		Assert.True(MenuTests.Until(() => (bool)CreatureObjects.Own(storm, "applyStormForce"), 120));
		Assert.True(MenuTests.Until(() => Player.transform.position.x > at.x + 0.2f, 240));
	}

	// The earthquake sets off the geysers round the player; one erupting where he stands hurts him.
	[Fact]
	public void GeysersEruptWhileTheGroundShakesAndHurtThePlayerOverOne()
	{
		GameRun.Begin(SurvivalObjects.Outdoors);
		GameRun.Frames(60);
		Assert.Empty(System.Array.FindAll(Object.FindObjectsOfType<TerrainGeyser>(), g => g.IsErupting()));
		StandIn("EarthquakeTrigger1");
		Assert.True(MenuTests.Until(Find<Earthquake>("Earthquake").IsShaking, 10));
		TerrainGeyser geyser = null;
		Assert.True(MenuTests.Until(() => (geyser = System.Array.Find(Object.FindObjectsOfType<TerrainGeyser>(), g => g.IsErupting() && g.transform.position.y < 100f)) != null, 200));
		float head = Body.GetHeadHealth();
		Stand(geyser.transform.position + Vector3.up * 1.5f, 0f);
		GameRun.Frames(70);
		Assert.True(Body.GetHeadHealth() < head);
	}

	// Touching the healing stone gives 5 stamina, at most every 3.5 s.
	[Fact]
	public void TheHealingStoneGivesStaminaAtMostEveryThreeAndAHalfSeconds()
	{
		ToShelter();
		GameRun.Frames(90);
		InputFeed.Add(Time.frameCount + 1, "Investigate", 1f);
		Tire(50f);
		PlayerTests.Face(-135f);
		InputFeed.Add(Time.frameCount + 1, "MoveVertical", 1f);
		Assert.True(Gains(4f, 120));
		InputFeed.Add(Time.frameCount + 1, "MoveVertical", -1f);
		GameRun.Frames(10);
		InputFeed.Add(Time.frameCount + 1, "MoveVertical", 1f);
		Assert.False(Gains(1f, 60));
		// He is against it again (within a hair of his body's half width).
		Bounds stone = GameObject.Find("HealingStone1").GetComponent<Collider>().bounds;
		Bounds near = new Bounds(stone.center, stone.size + new Vector3(1.1f, 0f, 1.1f));
		Assert.True(near.Contains(new Vector3(Player.transform.position.x, stone.center.y, Player.transform.position.z)));
	}

	// In the cold zone his breath shows and the cold hurts his head every 7 s; out of it, no breath.
	[Fact]
	public void TheColdZoneShowsHisBreathAndHurtsHisHead()
	{
		GameRun.Begin(SurvivalObjects.Outdoors);
		GameRun.Frames(30);
		PlayerVocalAudio vocals = Player.GetPlayerVocalAudio();
		float head = Body.GetHeadHealth();
		StandIn("ColorLUTZone1");
		Assert.True(vocals.IsShowingVisibleBreath());
		Assert.True(MenuTests.Until(() => Body.GetHeadHealth() < head, 450));
		Stand(SurvivalObjects.Spawn(SurvivalObjects.Outdoors), 0f);
		Assert.False(vocals.IsShowingVisibleBreath());
	}

	// The toxic fog hurts his torso as he comes in, and without a helmet takes his oxygen every 2 s.
	[Fact]
	public void TheToxicFogHurtsAndTakesTheOxygenOfAPlayerWithoutAHelmet()
	{
		GameRun.Begin(SurvivalObjects.Outdoors);
		GameRun.Frames(30);
		float torso = Body.GetTorsoHealth();
		float oxygen = Body.GetOxygen();
		StandIn("FogDamage1");
		Assert.True(Body.GetTorsoHealth() < torso);
		Assert.True(MenuTests.Until(() => Body.GetOxygen() <= oxygen - 5f, 150));
	}

	// Crouched in the meditation place he gains 5 stamina every 8.3 s (once down, 3 s after he crouches); standing, nothing.
	[Fact]
	public void MeditatingCrouchedGivesStamina()
	{
		GameRun.Begin(SurvivalObjects.Outdoors);
		GameRun.Frames(30);
		InputFeed.Add(Time.frameCount + 1, "Investigate", 1f);
		StandIn("MeditationArea1");
		Tire(50f);
		Assert.False(Gains(1f, 520));
		GameRun.Press("Crouch");
		Assert.True(Gains(4f, 900));
	}

	// The lever (off at first) sets the vent blowing and its area pulling: the player who steps in is taken to its target.
	[Fact]
	public void TheWindLeverSetsTheVentBlowingAndTheAreaPullsThePlayerIn()
	{
		GameRun.Begin(SurvivalObjects.Outdoors);
		GameRun.Frames(120);
		WindForceArea area = Find<WindForceArea>("WindForceArea1");
		Assert.False(area.IsEnabled);
		PlayerTests.Face(73f);
		Assert.Equal("WindLever1", Player.GetDisplayKeyOption().GetTransform().name);
		GameRun.Press("Interact");
		Assert.True(MenuTests.Until(() => area.IsEnabled, 90));
		Assert.True(Find<ParticleSystem>("WindVent1").isPlaying);
		Vector3 target = area.transform.Find("WindTarget").position;
		Stand(target - new Vector3(1.2f, 0f, 0f), 0f);
		Assert.True(MenuTests.Until(() => Mathf.Abs(Player.transform.position.x - target.x) < 0.3f, 60));
	}

	// The plant half right recoils and stings his legs; the one half left is picked: it lifts, and stays picked.
	[Fact]
	public void PlantsStingAndArePicked()
	{
		GameRun.Begin(SurvivalObjects.Outdoors);
		GameRun.Frames(60);
		float legs = Body.GetLeftLegHealth();
		PlayerTests.Face(30f);
		PlayerTests.Hold("MoveVertical", 1f, 20);
		Assert.True(MenuTests.Until(() => Body.GetLeftLegHealth() < legs, 60));
		Assert.Equal(1, Find<Animator>("Plant1").GetInteger("State"));
		PickablePlant plant = Find<PickablePlant>("PickablePlant1");
		float y = plant.transform.position.y;
		Stand(SurvivalObjects.Spawn(SurvivalObjects.Outdoors), -45f);
		Assert.Equal("PickablePlant1", Player.GetDisplayKeyOption().GetTransform().name);
		GameRun.Press("Interact");
		GameRun.Frames(40);
		Assert.True(plant.transform.position.y > y + 0.5f);
		Assert.True(Data.GetData(plant.GetGUID(), false));
	}

	// The decontamination area sprays the player who stands in it, once: its lights turn red, then green.
	[Fact]
	public void TheDecontaminationAreaSpraysThePlayerOnce()
	{
		GameRun.Begin(SurvivalObjects.Outdoors);
		GameRun.Frames(30);
		DoorStatusLight light = GameObject.Find("DecontaminationArea1").GetComponentInChildren<DoorStatusLight>();
		StandIn("DecontaminationArea1");
		Assert.True(MenuTests.Until(() => light.GetStatusLightState() == StatusLightState.Invalid, 30));
		Assert.True(MenuTests.Until(() => light.GetStatusLightState() == StatusLightState.Active, 500));
		Stand(SurvivalObjects.Spawn(SurvivalObjects.Outdoors), 0f);
		StandIn("DecontaminationArea1");
		GameRun.Frames(60);
		Assert.Equal(StatusLightState.Active, light.GetStatusLightState());
	}

	// Out of doors, he opens the decontamination chamber's entrance door.
	static DecontaminationChamber OpenTheDecontaminationChamber()
	{
		GameRun.Begin(SurvivalObjects.Outdoors);
		GameRun.Frames(30);
		InputFeed.Add(Time.frameCount + 1, "Investigate", 1f);
		DecontaminationChamber chamber = Find<DecontaminationChamber>("DecontaminationChamber1");
		WorldTests.Activate("EntranceDoor");
		Assert.True(MenuTests.Until(() => (bool)CreatureObjects.Own(chamber.EntranceDoor, "isOpen"), 90));
		return chamber;
	}

	// The chamber shuts the opened entrance door on the player who walks in, sprays him, gives him 5 stamina and
	// opens the door again.
	[Fact]
	public void TheDecontaminationChamberSpraysThePlayerShutIn()
	{
		DecontaminationChamber chamber = OpenTheDecontaminationChamber();
		Tire(50f);
		Stand(chamber.transform.position, 0f);
		Assert.True(MenuTests.Until(() => chamber.Sprays[0].isPlaying, 200));
		Assert.False((bool)CreatureObjects.Own(chamber.EntranceDoor, "isOpen"));
		Assert.True(Gains(4f, 700));
		Assert.True(MenuTests.Until(() => (bool)CreatureObjects.Own(chamber.EntranceDoor, "isOpen"), 60));
	}

	// The player who steps out of the chamber as it starts (before its sprays, 2 s on) leaves it off: no sprays
	// start after him.
	[Fact]
	public void TheDecontaminationChamberLeftAsItStartsSpraysNoMore()
	{
		DecontaminationChamber chamber = OpenTheDecontaminationChamber();
		Stand(chamber.transform.position, 0f);
		GameRun.Frames(90);
		Stand(SurvivalObjects.Spawn(SurvivalObjects.Outdoors), 0f);
		GameRun.Frames(240);
		Assert.False(chamber.Sprays[0].isPlaying);
	}

	// The canyon's crystals hurt both his arms as he bumps into them, and not again within a second.
	[Fact]
	public void CrystalsHurtThePlayerWhoBumpsIntoThem()
	{
		GameRun.Begin(SurvivalObjects.Outdoors);
		GameRun.Frames(30);
		float arms = Body.GetLeftArmHealth();
		PlayerTests.Hold("LookHorizontal", -5f, 11);
		InputFeed.Add(Time.frameCount + 1, "MoveVertical", 1f);
		Assert.True(MenuTests.Until(() => Body.GetLeftArmHealth() < arms, 150));
		arms = Body.GetLeftArmHealth();
		PlayerTests.Hold("MoveVertical", -1f, 5);
		PlayerTests.Hold("MoveVertical", 1f, 20);
		Assert.Equal(arms, Body.GetLeftArmHealth());
	}

	// The leak's particles infect and hurt the player they reach.
	[Fact]
	public void TheLeaksParticlesInfectThePlayer()
	{
		GameRun.Begin(SurvivalObjects.Storage);
		GameRun.Frames(30);
		float health = Body.GetHealth();
		Stand(SurvivalObjects.Spawn(SurvivalObjects.Storage) + new Vector3(0f, 0f, 5f), 0f);
		Assert.True(Player.GetPlayerAttributesFeedback().IsTakingInfection());
		Assert.True(Body.GetHealth() < health);
	}
}
