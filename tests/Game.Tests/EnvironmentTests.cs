using System;
using UnityEngine;
using Xunit;

// Job 13, the environment, as the start puts it into the levels (Game/CreatureObjects.cs, Game/SequenceScenes.cs).
// Where the player enters a trigger, the test puts him into it and the engine stand-in raises it.
public class EnvironmentTests
{
	static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	// The player stepping into the trigger WHAT (standing where it stands, on his feet): the engine tells it.
	public static void PlayerEnters(GameObject what)
	{
		Vector3 at = what.transform.position;
		Player.transform.position = new Vector3(at.x, Player.transform.position.y, at.z);
		GameRun.Frames(1);
	}

	// The player stepping back out to the spawn point of SCENE.
	static void PlayerLeaves(string scene)
	{
		Player.transform.position = LevelScenes.SpawnPosition(scene, "SpawnPointIntroduction");
		GameRun.Frames(1);
	}

	// The largest turn about any one axis from A to B, in degrees.
	static float Off(Vector3 a, Vector3 b)
	{
		return Mathf.Max(Mathf.Abs(Mathf.DeltaAngle(a.x, b.x)), Mathf.Max(Mathf.Abs(Mathf.DeltaAngle(a.y, b.y)), Mathf.Abs(Mathf.DeltaAngle(a.z, b.z))));
	}

	[Fact]
	public void EarthquakeShakesThePlayersHeadHardAtFirstThenDyingAwayOnceOnly()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(120);
		Earthquake quake = Find<Earthquake>("Earthquake");
		Transform neck = Player.GetHeadbob().transform;
		Assert.False(quake.IsShaking());

		PlayerEnters(GameObject.Find("EarthquakeTrigger1"));
		GameRun.Frames(2);
		Assert.True(quake.IsShaking());
		Assert.Equal(1, Data.GetPlayerData("tremor_count", 0));

		// The head shakes by Headbob's ShakeCurve (1 at the start, easing to 0) over 85% of half the
		// rumble's 8 s: it jerks hard at first and hardly at all near the end.
		float early = 0f, late = 0f;
		Vector3 rest = neck.localEulerAngles, lateRest = rest;
		for (int f = 0; f < 200; f++)
		{
			GameRun.Frames(1);
			if (f == 185)
				lateRest = neck.localEulerAngles;
			if (f < 60)
				early = Mathf.Max(early, Off(rest, neck.localEulerAngles));
			else if (f > 185)
				late = Mathf.Max(late, Off(lateRest, neck.localEulerAngles));
		}
		Assert.True(early > 0.3f);
		Assert.True(late < early / 10f);

		// Once only: a second entry does nothing more.
		GameRun.Frames(600);
		PlayerLeaves("Lab1");
		PlayerEnters(GameObject.Find("EarthquakeTrigger1"));
		GameRun.Frames(2);
		Assert.Equal(1, Data.GetPlayerData("tremor_count", 0));
		Assert.True(Data.GetPlayerData("felt_first_lab_tremor", false));
	}

	[Fact]
	public void GravityGoesAwayWhenTheGameEndsInTheCredits()
	{
		GameRun.Begin("LandingSite");
		GameRun.Frames(60);
		Assert.True(Physics.gravity.y < -1f);
		Assert.Equal(GravityType.Normal, Player.GetPhysicsFPSWalker().GetGravityType());
		// What the game's ending does: the player's SceneManagerHelper loads the credits.
		Player.GetComponent<SceneManagerHelper>().LoadLevel("Credits");
		GameRun.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Credits", 600);
		GameRun.Frames(10);
		Assert.Equal(Vector3.zero, Physics.gravity);
		Assert.Equal(GravityType.Zero, Player.GetPhysicsFPSWalker().GetGravityType());
	}

	// The Cyririx facility sets no gravity and gives the player drag: pushed up off the floor, he drifts up and comes to
	// rest in the air.
	[Fact]
	public void InTheFacilitysZeroGravityThePlayerFloatsUpAndComesToRestInTheAir()
	{
		GameRun.Begin(WorldObjects.Facility);
		GameRun.Frames(120);
		float floor = Player.transform.position.y;
		PlayerTests.Hold("LookVertical", 3f, 30);
		PlayerTests.Hold("MoveVertical", 1f, 60);
		GameRun.Frames(300);
		float afloat = Player.transform.position.y;
		Assert.True(afloat > floor + 1f);
		GameRun.Frames(120);
		Assert.Equal(afloat, Player.transform.position.y, 1);
	}

	[Fact]
	public void SurfaceWeatherTheSandStormTakingAirThenAnIonStormAndALighterSandStorm()
	{
		GameRun.Begin("LandingSite");
		OutdoorStorm storm = Find<OutdoorStorm>("OutdoorStorm");
		// Sounds start filtered; outdoors, with no helmet on, the audio filter manager passes them clear.
		AudioSource wind = storm.transform.Find("AudioManager_Default_outdoor_wind").GetComponent<AudioSource>();
		Assert.Equal("Filtered", wind.outputAudioMixerGroup.name);
		GameRun.Frames(60);
		Assert.Equal("Unfiltered", wind.outputAudioMixerGroup.name);
		Transform player = Player.transform;
		TimeOfDay sky = UnityEngine.Object.FindObjectOfType<TimeOfDay>();
		ParticleSystem sand = storm.transform.Find("Sandstorm_Particles_Efficient").GetComponent<ParticleSystem>();

		// The storm keeps to the player, heavy at first (its sand half opaque).
		Assert.Equal(player.position, storm.transform.position);
		Assert.Equal(0.5f, sand.main.startColor.color.a, 2);
		Assert.False(sky.InStorm());

		// Every 55 s out here with no closed helmet costs 6 of his air at once, on top of his breathing.
		GameRun.Frames(3220);
		float before = Player.GetPlayerAttributes().GetOxygen();
		GameRun.Frames(40);
		float after = Player.GetPlayerAttributes().GetOxygen();
		Assert.InRange(before - after, 6f, 7f);

		// At 120 s the sky turns to an ion storm and the sand storm eases to its light look.
		GameRun.Until(() => sky.InStorm(), 4200);
		Assert.Equal(sky.StormProfile, sky.SkyController.GetWeatherNumber());
		Assert.True(Data.GetPlayerData("sky_controller_in_storm", false));
		GameRun.Frames(300);
		Assert.Equal(0.35f, sand.main.startColor.color.a, 2);
		float limit = Data.GetPlayerData("current_storm_time_limit", 0f);
		Assert.InRange(limit, 120f, 300f);
	}

	// Out in the canyon MQ warns of an ion storm as it comes (the game is saved just before one).
	[Fact]
	public void MQWarnsOfAnApproachingIonStorm()
	{
		GameRun.Begin("Canyon");
		Data.SetPlayerData("sky_controller_storm_counter", 118f);
		TimeOfDay sky = UnityEngine.Object.FindObjectOfType<TimeOfDay>();
		Assert.True(GameRun.Until(() => sky.InStorm(), 600) < 600);
		Assert.True(GameRun.Until(() => WorldObjects.HudText("Answer Text").text.Contains("An ion storm is approaching."), 300) < 300);
	}

	// Indoors the fog on the player's camera takes the level's preset as the level loads; out on the surface,
	// under the level's sky (its TimeOfDay), the camera's fog is switched off.
	[Fact]
	public void FogTakesTheLevelsPresetIndoorsAndGivesWayToTheSkyOutside()
	{
		GameRun.Begin("Storage1");
		GameRun.Frames(60);
		DynamicFogPresets fog = Player.GetDynamicFogPresets();
		VolumetricFogAndMist.VolumetricFog volumetric = fog.GetComponent<VolumetricFogAndMist.VolumetricFog>();
		DynamicFogPresetSetting preset = fog.GetDayPresetSetting().presetSetting;
		Assert.True(fog.IsInitialized());
		Assert.True(volumetric.enabled);
		Assert.Equal(preset.height, volumetric.height);
		Assert.Equal(preset.maxDistance, volumetric.maxFogLength);

		Player.GetComponent<SceneManagerHelper>().LoadLevel("LandingSite");
		GameRun.Frames(300);
		fog = Player.GetDynamicFogPresets();
		Assert.True(fog.IsInitialized());
		Assert.False(fog.GetComponent<VolumetricFogAndMist.VolumetricFog>().enabled);
		Assert.False(fog.GetComponent<DynamicFogAndMist.DynamicFog>().enabled);
	}

	[Fact]
	public void FireBurnsThePlayerTillTheExtinguishersSprayPutsItOutForGood()
	{
		GameRun.Begin("Storage1");
		GameRun.Frames(60);
		GameObject fire = GameObject.Find("Fire1");
		Light light = fire.transform.Find("Light").GetComponent<Light>();
		AudioSource sound = fire.GetComponent<AudioSource>();
		TriggerDamageZone flames = fire.transform.Find("Core").GetComponent<TriggerDamageZone>();
		Assert.True(light.enabled);
		Assert.True(flames.enabled);

		// Stepping into it burns him.
		float health = Player.GetPlayerAttributes().GetHealth();
		PlayerEnters(flames.gameObject);
		GameRun.Frames(2);
		Assert.True(Player.GetPlayerAttributes().GetHealth() < health);
		PlayerLeaves("Storage1");

		// He takes the extinguisher and, 5 units before the fire, sprays it: the light and the flames' harm go at once, the
		// roar fades over 2 s.
		EngineObjectsTests.HoldExtinguisher();
		Player.transform.position = fire.transform.position + new Vector3(0f, 0f, -5f);
		PlayerTests.Face(0f);
		EngineObjectsTests.Spray(4);
		Assert.False(light.enabled);
		Assert.False(flames.enabled);
		Assert.True(sound.volume > 0.9f);
		GameRun.Until(() => sound.volume <= 0f, 180);
		GameRun.Frames(2);
		Assert.True(Data.GetPlayerData("put_out_storage_fire", false));

		// Back in the storage later, it is still out.
		Player.GetComponent<SceneManagerHelper>().LoadLevel("Storage1");
		GameRun.Frames(300);
		fire = GameObject.Find("Fire1");
		Assert.False(fire.transform.Find("Light").GetComponent<Light>().enabled);
		Assert.False(fire.transform.Find("Core").GetComponent<TriggerDamageZone>().enabled);
	}

	[Fact]
	public void MusicPlaysTheLevelsThemeThenFadesToCombatMusicWhenAFightStarts()
	{
		GameRun.Begin("CaveMain");
		GameMusicManager musicManager = Data.GetComponent<GameMusicManager>();
		AudioSource music = Data.transform.Find("AudioManager_Narration_cinematicaudio").GetComponent<AudioSource>();
		GameRun.Until(() => music.isPlaying, 900);
		Assert.Equal("CaveMainTheme", music.clip.name);
		Assert.Equal("CaveMain", musicManager.GetCurrentCinematicTheme().ThemeSetting.LevelName);
		// It fades in toward the theme's volume.
		float start = music.volume;
		GameRun.Frames(60);
		Assert.True(music.volume > start);

		// The player shoots two critters: the fight fades the theme out and the combat music loops.
		CreatureTests.IonBoltHits(GameObject.Find("Critter1"));
		CreatureTests.IonBoltHits(GameObject.Find("Critter2"));
		float playing = music.volume;
		GameRun.Frames(60);
		Assert.True(Player.IsEngagedInCombat());
		Assert.True(music.volume < playing);
		Assert.Equal("CaveMainTheme", music.clip.name);
		Assert.True(MenuTests.Until(() => music.clip == musicManager.CombatThemes[0], 600));
		Assert.True(music.isPlaying);
		Assert.True(music.loop);
	}

	// The storage loses its power as it starts: the light loop takes the level dark. The terminal beside the
	// player brings it back (its restored-power key set), and the lights light up again.
	[Fact]
	public void LightsGoDarkWithTheLevelsPowerAndLightUpAgainWhenTheTerminalRestoresIt()
	{
		GameRun.Begin("Storage1");
		ShadowRenderManager lights = Find<ShadowRenderManager>("CullingManager");
		// He turns right to the terminal (67 frames at 5 make a quarter turn).
		InputFeed.Add(400, "LookHorizontal", 5f);
		InputFeed.Add(467, "LookHorizontal", 0f);
		GameRun.Frames(500);
		Assert.Equal(LightState.Dark, lights.GetLightState());
		// Interact opens its menu (once his view has come to it) and chooses "Storage Power".
		GameRun.Press("Interact");
		GameRun.Frames(100);
		GameRun.Press("Interact");
		Assert.True(GameRun.Until(() => Data.GetPlayerData("restored_storage1_power", false), 300) < 300);
		Assert.True(GameRun.Until(() => lights.GetLightState() == LightState.Illuminated, 600) < 600);
	}

	// At night (the clock at 20 h as the level starts), indoors in the laboratory with its power on, the light loop
	// dims the lights.
	[Fact]
	public void LightsDimAtNightIndoors()
	{
		GameRun.Begin("Lab1");
		Data.SetPlayerData("master_clock_hours", 20);
		ShadowRenderManager lights = Find<ShadowRenderManager>("CullingManager");
		Assert.True(GameRun.Until(() => lights.GetLightState() == LightState.Dim, 120) < 120);
	}
}
