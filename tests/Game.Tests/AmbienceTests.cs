using System;
using UnityEngine;
using Xunit;

// Jobs 4 (culling) and 13 (lights and sound): the levels' ambience as the start puts it in (Game/AmbienceObjects.cs).
// Where the player walks into a trigger, the test puts him there and the engine stand-in raises it.
public class AmbienceTests
{
	static PlayerManager Player { get { return PlayerTests.Player; } }

	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	// Puts the player at AT (his body's centre) and lets the engine see him there.
	static void PutPlayer(Vector3 at, int frames = 2)
	{
		Player.transform.position = at;
		GameRun.Frames(frames);
	}

	static string Playing(string name)
	{
		return AmbienceObjects.Playing(GameObject.Find(name).GetComponentInChildren<AudioSource>());
	}

	[Fact]
	public void ElevatorShaftShowsTheFloorHeRidesToAndHidesTheOther()
	{
		GameRun.Begin(WorldObjects.Level);
		GameRun.Frames(60);
		CullingArea lower = Find<CullingArea>("MainQuartersLowerFloor"), upper = Find<CullingArea>("MainQuartersUpperFloor");
		Light lowerLight = GameObject.Find("OldLabLight3LowerFloor").transform.Find("Light").GetComponent<Light>();
		GameObject railing = Find<EnableDisableObject>("ElevatorShaftCullingTrigger").DisableBelowPlayerYPositionObject;
		Vector3 shaft = GameObject.Find("ElevatorShaftCullingTrigger").transform.position;
		Assert.Equal(CullingAreaState.Show, lower.GetCullingAreaState());
		Assert.Equal(CullingAreaState.Hide, upper.GetCullingAreaState());
		Assert.False(railing.activeSelf);

		// Up the shaft: leaving its trigger above where he came in shows the upper floor and hides the lower, whose
		// light goes off a second later; the railing shows while he is above 6 units.
		PutPlayer(new Vector3(shaft.x, 2f, shaft.z));
		PutPlayer(new Vector3(shaft.x, 8.5f, shaft.z));
		Assert.Equal(CullingAreaState.Show, upper.GetCullingAreaState());
		Assert.Equal(CullingAreaState.Hide, lower.GetCullingAreaState());
		Assert.True(railing.activeSelf);
		GameRun.Frames(70);
		Assert.False(lowerLight.enabled);

		// Down again and off sideways below where he came in: the lower floor shows, its light flickering on.
		PutPlayer(new Vector3(shaft.x, 5f, shaft.z));
		PutPlayer(new Vector3(shaft.x + 3f, 2f, shaft.z));
		Assert.Equal(CullingAreaState.Show, lower.GetCullingAreaState());
		Assert.Equal(CullingAreaState.Hide, upper.GetCullingAreaState());
		Assert.False(railing.activeSelf);
		Assert.True(GameRun.Until(() => lowerLight.enabled && lowerLight.intensity > 0f, 150) < 150);
	}

	[Fact]
	public void LabModuleStaysHiddenTillTheCentralAIHasSpokenThenItsDoorwayShowsAndHidesIt()
	{
		GameRun.Begin(AmbienceObjects.Outdoors);
		GameRun.Frames(90);
		CullingArea module = Find<CullingArea>("LabModuleInterior");
		Vector3 inside = module.transform.position;
		Vector3 doorway = GameObject.Find("LabModuleDoorway").transform.position;
		Assert.Equal(CullingAreaState.Hide, module.GetCullingAreaState());
		Assert.Equal("Wind", Playing("OutdoorWind"));
		Assert.False(GameObject.Find("Floodlight1LabModule").transform.Find("Light").GetComponent<Light>().enabled);

		// Walking right, his culling point leans that way.
		PlayerTests.Hold("MoveHorizontal", 1f, 40);
		Assert.True(Player.transform.Find("PlayerCullingVisibility").localPosition.x > 0.3f);

		// In the module before the Central AI has spoken: it shows as he enters, and is hidden again.
		PutPlayer(new Vector3(inside.x, 2f, inside.z));
		Assert.Equal(CullingAreaState.Show, module.GetCullingAreaState());
		GameRun.Frames(70);
		Assert.Equal(CullingAreaState.Hide, module.GetCullingAreaState());

		// Its voice trigger spoken, the module shows for good; indoors the wind stops.
		PutPlayer(GameObject.Find("AIVoiceTriggerLabModule").transform.position);
		GameRun.Frames(70);
		Assert.Equal(CullingAreaState.Show, module.GetCullingAreaState());
		Assert.True(Data.GetPlayerData("culling_trigger_event_canyon-lab-module-voice", false));
		PutPlayer(new Vector3(inside.x, 2f, inside.z), 200);
		Assert.True(Player.GetPlayerHelmet().IsIndoors());
		Assert.Equal("silent", Playing("OutdoorWind"));

		// Out through the doorway (rightwards) hides it; in again (leftwards) shows it.
		PutPlayer(new Vector3(doorway.x - 0.2f, 2f, doorway.z));
		PutPlayer(new Vector3(doorway.x + 2f, 2f, doorway.z));
		Assert.Equal(CullingAreaState.Hide, module.GetCullingAreaState());
		PutPlayer(new Vector3(doorway.x + 0.2f, 2f, doorway.z));
		PutPlayer(new Vector3(doorway.x - 2f, 2f, doorway.z));
		Assert.Equal(CullingAreaState.Show, module.GetCullingAreaState());
	}

	// At night (the clock at 20 h as the level starts) the floodlight is on and its glow up; its power consumer,
	// a part of it, keeps its power under the floodlight's GUID.
	[Fact]
	public void FloodlightShinesAtNight()
	{
		GameRun.Begin(AmbienceObjects.Outdoors);
		Data.SetPlayerData("master_clock_hours", 20);
		GameRun.Frames(5);
		Assert.True(GameObject.Find("Floodlight1LabModule").transform.Find("Light").GetComponent<Light>().enabled);
		Assert.Equal(0.4f, Floodlight.FloodlightMaterial.GetFloat("_EmissionGain"));
		PowerConsumer power = GameObject.Find("Floodlight1LabModule").GetComponentInChildren<PowerConsumer>();
		Assert.Equal("canyon-floodlight-1_power", CreatureObjects.Own(power, "powerKey"));
	}

	// At 7:00 the game's clock brings the facility's power back: its power-up sound plays.
	[Fact]
	public void FacilityPowerUpSoundsWhenTheClockReachesSeven()
	{
		GameRun.Begin(PlayerPrefab.Level);
		Data.SetPlayerData("master_clock_hours", 6);
		Data.SetPlayerData("master_clock_minutes", 59);
		Data.SetPlayerData("master_clock_seconds", 50f);
		Assert.True(GameRun.Until(() => Playing("FacilityPowerAudio") == "FacilityPowerUp", 300) < 300);
	}

	[Fact]
	public void MainQuartersPowerBringsTheLightAndTheRecyclerOnAndEndsTheNarrativeMusic()
	{
		GameRun.Begin(WorldObjects.Level);
		Assert.True(GameRun.Until(() => Playing("FacilityPowerAudio") == "FacilityPowerDown", 300) < 300);
		Assert.True(GameRun.Until(() => AmbienceObjects.Playing((AudioSource)CreatureObjects.Own(UnityEngine.Object.FindObjectOfType<GameMusicManager>(),
			"narrativeAudioSource")) == "MainQuartersNarrative", 200) < 200);
		Light light = Find<Light>("EmergencyLight");
		Assert.False(light.enabled);
		Assert.Equal("silent", Playing("AirRecycler1"));

		Data.SetPlayerData("restored_hibernation_power", true);
		GameRun.Frames(130);
		Assert.True(light.enabled);
		Assert.Equal("AirRecyclerHum", Playing("AirRecycler1"));
		Assert.True(GameRun.Until(() => AmbienceObjects.Playing((AudioSource)CreatureObjects.Own(UnityEngine.Object.FindObjectOfType<GameMusicManager>(),
			"narrativeAudioSource")) == "silent", 300) < 300);
	}

	// The terminal's notice light and the server rack's panel blink; once the terminal is opened its notice
	// light blinks no more, while the panel goes on.
	[Fact]
	public void LabLightsBlinkTillTheTerminalIsOpened()
	{
		GameRun.Begin(WorldObjects.Lab);
		MeshFilter notice = Find<MeshFilter>("NoticeLight"), panel = Find<MeshFilter>("ServerRackLightPanel");
		string noticeSeen = "", panelSeen = "";
		for (int f = 0; f < 250; f++)
		{
			GameRun.Frames(1);
			noticeSeen += notice.sharedMesh.name + " ";
			panelSeen += panel.sharedMesh.name + " ";
		}
		Assert.Contains("BlinkingLightGroup1OnOrange", noticeSeen);
		Assert.Contains("BlinkingLightGroup1Off", noticeSeen);
		Assert.Contains("BlinkingLightGroup2GreenOn", panelSeen);
		Assert.Contains("BlinkingLightGroup2GreenOff", panelSeen);

		GameRun.Press("Interact");
		GameRun.Frames(30);
		Mesh n = notice.sharedMesh, p = panel.sharedMesh;
		Assert.True(GameRun.Until(() => panel.sharedMesh != p, 120) < 120);
		GameRun.Frames(200);
		Assert.Same(n, notice.sharedMesh);
	}

	// The alarm unit beeps, its light waiting, till he looks at it; the wall vent hums only while he is within 13 units.
	[Fact]
	public void LabAlarmUnitStopsOnSightAndTheVentHumsOnlyNearby()
	{
		GameRun.Begin(WorldObjects.Lab);
		GameRun.Frames(70);
		DoorStatusLight light = Find<PlayerAudioTrigger>("AlarmUnit1").StatusLight;
		Assert.Equal("AlarmUnitBeep", Playing("AlarmUnit1"));
		Assert.Equal(StatusLightState.Waiting, light.GetStatusLightState());
		Assert.Equal("silent", Playing("OldLabVent1"));

		PlayerTests.Face(120f);
		GameRun.Frames(100);
		Assert.Equal(StatusLightState.Active, light.GetStatusLightState());
		Assert.Equal("silent", Playing("AlarmUnit1"));
		Assert.True(Data.GetPlayerData("lab-alarm-unit-1_playeraudiotrigger", false));

		Vector3 vent = GameObject.Find("OldLabVent1").transform.position;
		PutPlayer(new Vector3(vent.x + 8f, 2f, vent.z), 150);
		Assert.Equal("VentHum", Playing("OldLabVent1"));
		PutPlayer(LevelScenes.SpawnPosition(WorldObjects.Lab, "SpawnPointIntroduction"), 250);
		Assert.Equal("silent", Playing("OldLabVent1"));
	}

	// The cave's reverb dies in the tunnel, stays dead while he stays there (the trigger's checks each second),
	// and comes back as he leaves.
	[Fact]
	public void CaveReverbDiesInTheTunnelAndComesBackOutside()
	{
		GameRun.Begin(PlayerPrefab.BodyLevel);
		GameRun.Frames(60);
		AudioReverbZone zone = Find<AudioReverbZone>("CaveReverbZone");
		Assert.Equal(40f, zone.maxDistance);
		PutPlayer(GameObject.Find("TunnelReverbDeadZone").transform.position, 180);
		Assert.Equal(0f, zone.maxDistance);
		Assert.Equal(0f, zone.minDistance);
		PutPlayer(LevelScenes.SpawnPosition(PlayerPrefab.BodyLevel, "SpawnPointIntroduction"), 80);
		Assert.Equal(40f, zone.maxDistance);
		Assert.Equal(15f, zone.minDistance);
	}

	// The leaking pipe puffs gas with its hiss; the rumble plays once, 6 s in, and is marked played.
	[Fact]
	public void CaveGasLeakPuffsAndItsRumblePlaysOnce()
	{
		GameRun.Begin(PlayerPrefab.BodyLevel);
		Assert.True(GameRun.Until(() => Find<ParticleSystem>("GasLeak1").isPlaying && Playing("GasLeak1").StartsWith("GasHiss"), 200) < 200);
		Assert.True(GameRun.Until(() => Playing("CaveRumble") == "CaveRumble", 420) < 420);
		Assert.True(Data.GetData(GameObject.Find("CaveRumble"), false));
		GameRun.Frames(400);
		Assert.Equal("silent", Playing("CaveRumble"));
	}

	[Fact]
	public void StorageAlarmSoundsThroughTheSpeakerAndTheDamagedLightSparksOnceSetOff()
	{
		GameRun.Begin(AmbienceObjects.Storage);
		SpeakerUnit speaker = UnityEngine.Object.FindObjectOfType<SpeakerUnit>();
		Assert.True(GameRun.Until(() => AmbienceObjects.Playing(speaker.GetSpeakerAudio()) == "StorageAlarm", 900) < 900);

		ElectricalSpark spark = Find<ElectricalSpark>("DamagedLight1");
		Assert.False(spark.BrokenSparks.isPlaying);
		PlayerTests.Face(-90f);
		GameRun.Press("Interact");
		GameRun.Frames(10);
		Assert.True(spark.BrokenSparks.isPlaying);
		Assert.True(spark.SparkLight.enabled);
		Assert.False(Data.GetData("storage-damaged-light-1_edmg_isworking", true));
		GameRun.Frames(240);
		Assert.True(spark.BrokenSparks.isPlaying || GameRun.Until(() => spark.BrokenSparks.isPlaying, 130) < 130);
	}

	[Fact]
	public void WasteChuteTakesTheSampleForGood()
	{
		GameRun.Begin(PlayerPrefab.Level);
		GameRun.Frames(30);
		GameObject sample = GameObject.Find("ContaminatedSample1");
		sample.transform.position = GameObject.Find("WasteChute").transform.position;
		GameRun.Frames(40);
		Assert.False(sample.activeSelf);
		Assert.True(Data.GetData("bioreserve-contaminated-sample-1_disabled", false));
	}
}
