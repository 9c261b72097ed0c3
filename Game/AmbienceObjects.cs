using System;
using UnityEngine;

// What the start registers for the levels' ambience (culling, lights and power, sound). Every facility level
// has its power sound (FacilityPowerAudio), which its script finds by name as it cuts the power. In the main
// quarters (Hibernation): the upper floor the elevator rides to, with its own culling areas, and the quarters'
// power: its narrative music, a light and an air recycler that come on with it. The canyon's lab module, the
// laboratory's lights and sounds, the small cave's sounds, the storage's alarm and the bioreserve's waste chute:
// each builder below says what it puts where. Watch lines in the output tell how they go.
public static class AmbienceObjects
{
	static readonly string[] FacilityLevels = { "Hibernation", "Bioreserve1", "CaveSmall", "CaveMain", "Lab1", "Storage1", "Storage2" };

	// The canyon's lab module stands out of doors.
	public const string Outdoors = "Canyon";

	// The storage's alarm and its damaged light.
	public const string Storage = "Storage1";

	public static void Register()
	{
		foreach (string level in FacilityLevels)
			Scenes.AddTo(level, BuildFacilityPowerAudio);
		Scenes.AddTo(WorldObjects.Level, BuildMainQuartersFloors);
		Scenes.AddTo(WorldObjects.Level, BuildMainQuartersPower);
		Scenes.AddTo(Outdoors, BuildLabModule);
		Scenes.AddTo(WorldObjects.Lab, BuildLabAmbience);
		Scenes.AddTo(PlayerPrefab.BodyLevel, BuildCaveSounds);
		Scenes.AddTo(Storage, BuildStorageAlarm);
		Scenes.AddTo(PlayerPrefab.Level, BuildWasteChute);
		Resources.RegisterPrefab("blinkinglightgroup1", () => LightGroup("blinkinglightgroup1", Enum.GetNames(typeof(LightGroupColor)), c => "BlinkingLightGroup1On" + c));
		Resources.RegisterPrefab("blinkinglightgroup2", () => LightGroup("blinkinglightgroup2", Enum.GetNames(typeof(LightPanelColor)), c => "BlinkingLightGroup2" + c + "On", c => "BlinkingLightGroup2" + c + "Off"));
		Resources.RegisterPrefab("OldLabLight3Off", () => new GameObject("OldLabLight3Off"));
		Resources.RegisterPrefab("LabMobularSeam1Off", () => new GameObject("LabMobularSeam1Off"));
	}

	// The facility's power sound, over the spawn point; the level's script plays its power-down as it cuts the power.
	public static void BuildFacilityPowerAudio()
	{
		GameObject go = Scenes.Make("FacilityPowerAudio", null, typeof(FacilityPowerAudio), typeof(GameDataSerializable));
		go.transform.position = LevelScenes.SpawnPosition(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "SpawnPointIntroduction") + new Vector3(0f, 4f, 0f);
		go.GetComponent<GameDataSerializable>().GUID = "facility-power-audio";
		FacilityPowerAudio power = go.GetComponent<FacilityPowerAudio>();
		power.PowerUpSound = SequenceScenes.Clip("FacilityPowerUp", 3f);
		power.PowerDownSound = SequenceScenes.Clip("FacilityPowerDown", 3f);
		Scenes.Wake(Scenes.Wire(go));
		Watch.Add("Facility power", () => Playing(go.GetComponentInChildren<AudioSource>(true)));
	}

	// The main quarters' two floors, each a culling area, the elevator (WorldObjects) riding between them: its
	// shaft's trigger shows the floor it arrives at and hides the other, the lower floor's OldLabLight3 going
	// off as he rides up and flickering on as he comes down. The upper floor's railing shows only while the
	// player is up there (EnableDisableObject, on the shaft's trigger).
	static void BuildMainQuartersFloors()
	{
		Vector3 spawn = LevelScenes.SpawnPosition(WorldObjects.Level, "SpawnPointIntroduction");
		CullingArea lower = Area("MainQuartersLowerFloor", new Bounds(spawn + new Vector3(0f, 1f, 0f), new Vector3(40f, 5f, 40f)), true);
		CullingArea upper = Area("MainQuartersUpperFloor", new Bounds(spawn + new Vector3(0f, 7.5f, 0f), new Vector3(40f, 4f, 40f)), true);
		GameObject light = Lamp("OldLabLight3LowerFloor", spawn + new Vector3(-2f, 3f, 2f));
		Light lowerLight = light.GetComponentInChildren<Light>(true);
		light.transform.Find("Light").gameObject.AddComponent<ShadowRenderCheck>();
		Scenes.Wake(Scenes.Wire(light));
		GameObject railing = WorldObjects.Make("UpperFloorRailing", null, spawn + new Vector3(0f, 7f, 6f), typeof(MeshRenderer));
		Scenes.Wake(railing);

		// The elevator's car floor, on which he rides.
		Transform car = GameObject.Find("Elevator1Elevator").transform;
		WorldObjects.Box(WorldObjects.Make("Floor", car, car.position + new Vector3(0f, -1.1f, 0f)), new Vector3(2f, 0.2f, 2f));
		car.Find("Floor").gameObject.SetActive(true);
		Vector3 shaft = car.position;
		GameObject trigger = WorldObjects.Make("ElevatorShaftCullingTrigger", null, new Vector3(shaft.x, 3.75f, shaft.z), typeof(CullingElevatorTrigger));
		WorldObjects.Box(trigger, new Vector3(2f, 4.5f, 2f)).isTrigger = true;
		EnableDisableObject below = trigger.AddComponent<EnableDisableObject>();
		below.DisableBelowPlayerYPosition = 6f;
		below.DisableBelowPlayerYPositionObject = railing;
		below.StatePDK = "main_quarters_upper_floor_shown";
		CullingElevatorTrigger cet = trigger.GetComponent<CullingElevatorTrigger>();
		cet.InclusiveCullingAreas = new CullingArea[] { lower };
		cet.ExclusiveCullingAreas = new CullingArea[] { upper };
		Scenes.Wake(trigger);

		Watch.Add("Lower floor", () => lower.GetCullingAreaState() + ", its light " + (lowerLight.enabled ? "on" : "off"));
		Watch.Add("Upper floor", () => upper.GetCullingAreaState() + ", the railing " + (railing.activeSelf ? "shown" : "hidden"));
	}

	// What SOURCE plays: its clip's name, or silent.
	public static string Playing(AudioSource source)
	{
		return source && source.isPlaying ? source.clip.name : "silent";
	}

	// A culling area filling AREA (a trigger on the culling layer), indoors or out.
	public static CullingArea Area(string name, Bounds area, bool indoors)
	{
		GameObject go = WorldObjects.Make(name, null, area.center, typeof(CullingArea));
		WorldObjects.Box(go, area.size).isTrigger = true;
		CullingArea ca = go.GetComponent<CullingArea>();
		ca.Indoors = indoors;
		Scenes.Wake(go);
		return ca;
	}

	// A light fixture the culling shows and hides (a Cullee), its light a child named Light.
	static GameObject Lamp(string name, Vector3 at)
	{
		GameObject lamp = WorldObjects.Make(name, null, at, typeof(Cullee), typeof(MeshRenderer));
		WorldObjects.Make("Light", lamp.transform, at, typeof(Light)).GetComponent<Light>().range = 8f;
		return lamp;
	}

	// The main quarters' power: the quarters' narrative music plays from the level's start until the power is back;
	// a light (EnableOnPlayerDataKey) and the air recycler's hum (AudioLooper) come on with the power, the battery
	// put in its insert (WorldObjects).
	static void BuildMainQuartersPower()
	{
		Vector3 spawn = LevelScenes.SpawnPosition(WorldObjects.Level, "SpawnPointIntroduction");
		GameObject zone = WorldObjects.Make("NarrativeMusicZoneMainQuarters", null, spawn, typeof(SphereCollider), typeof(NarrativeMusicZone));
		zone.GetComponent<SphereCollider>().radius = 20f;
		zone.GetComponent<SphereCollider>().isTrigger = true;
		zone.GetComponent<GameDataSerializable>().GUID = "hibernation-narrative-music-zone";
		NarrativeMusicZone music = zone.GetComponent<NarrativeMusicZone>();
		music.MusicClip = SequenceScenes.Clip("MainQuartersNarrative", 60f);
		music.StartByPlayerDataKey = "start_hibernation_music";
		music.StopByPlayerDataKeys = new string[] { "restored_hibernation_power" };
		Scenes.Wake(zone);

		GameObject light = WorldObjects.Make("EmergencyLight", null, spawn + new Vector3(2f, 3f, -2f), typeof(Light), typeof(EnableOnPlayerDataKey));
		light.GetComponent<Light>().enabled = false;
		EnableOnPlayerDataKey onKey = light.GetComponent<EnableOnPlayerDataKey>();
		onKey.EnableFromPlayerDataKey = "restored_hibernation_power";
		onKey.HandleLight = true;
		Scenes.Wake(light);

		GameObject recycler = WorldObjects.Make("AirRecycler1", null, spawn + new Vector3(-3f, 3f, -2f), typeof(AudioLooper));
		AudioSource hum = WorldObjects.Make("Hum", recycler.transform, recycler.transform.position, typeof(AudioSource)).GetComponent<AudioSource>();
		hum.clip = SequenceScenes.Clip("AirRecyclerHum", 4f);
		hum.loop = true;
		recycler.GetComponent<AudioLooper>().PlayOnPDK = "restored_hibernation_power";
		recycler.GetComponent<AudioLooper>().PlayOnAwake = false;
		Scenes.Wake(Scenes.Wire(recycler));


		Watch.Add("Narrative music", () => Playing((AudioSource)CreatureObjects.Own(UnityEngine.Object.FindObjectOfType<GameMusicManager>(), "narrativeAudioSource")));
		Light emergency = light.GetComponent<Light>();
		Watch.Add("Emergency light", () => emergency.enabled ? "on" : "off");
		Watch.Add("Air recycler", () => Playing(hum));
	}

	// The canyon out of doors (an outdoor culling area round the spawn point) and a lab module 8 units to the
	// player's left (an indoor one) with a doorway on its right-hand side: its trigger (CullingTrigger) shows the
	// module as he walks in (leftwards) and hides it as he walks out. The Central AI speaks as he comes to the
	// doorway (an AIVoiceTrigger); the module stays hidden until it has (CullingTriggerEvent). The wind blows
	// while he is out of doors (OutdoorWind); the module's seam lights glow on its outside (ExtSeamLight), and a
	// floodlight beside it shines at night (Floodlight).
	static void BuildLabModule()
	{
		Vector3 spawn = LevelScenes.SpawnPosition(Outdoors, "SpawnPointIntroduction");
		Area("CanyonOutdoors", new Bounds(spawn + new Vector3(0f, 3f, 0f), new Vector3(100f, 12f, 100f)), false);
		Vector3 module = spawn + new Vector3(-8f, 0f, 0f);
		CullingArea inside = Area("LabModuleInterior", new Bounds(module + new Vector3(0f, 1f, 0f), new Vector3(8f, 5f, 8f)), true);
		GameObject doorway = WorldObjects.Make("LabModuleDoorway", null, module + new Vector3(4.5f, 1f, 0f), typeof(CullingTrigger));
		WorldObjects.Box(doorway, new Vector3(1f, 5f, 3f)).isTrigger = true;
		doorway.GetComponent<CullingTrigger>().CullingAreas = new CullingArea[] { inside };
		doorway.GetComponent<CullingTrigger>().ExitDirection = GlobalTriggerDirection.RightToLeft;
		Scenes.Wake(doorway);

		GameObject voice = WorldObjects.Make("AIVoiceTriggerLabModule", null, module + new Vector3(6.5f, 1f, 0f), typeof(AIVoiceTrigger), typeof(GameDataSerializable));
		WorldObjects.Box(voice, new Vector3(2f, 5f, 4f)).isTrigger = true;
		voice.GetComponent<GameDataSerializable>().GUID = "canyon-lab-module-voice";
		voice.GetComponent<AIVoiceTrigger>().PhraseNames = new string[] { "PleaseActiveAgainForDoorReleasePressureLock" };
		Scenes.Wake(voice);
		GameObject reveal = WorldObjects.Make("CullingTriggerEventLabModule", null, module, typeof(CullingTriggerEvent));
		reveal.GetComponent<CullingTriggerEvent>().AIVoiceTriggerEvent = voice.GetComponent<AIVoiceTrigger>();
		reveal.GetComponent<CullingTriggerEvent>().CullingAreas = new CullingArea[] { inside };
		Scenes.Wake(reveal);

		GameObject wind = WorldObjects.Make("OutdoorWind", null, spawn + new Vector3(0f, 5f, 0f), typeof(AudioSource), typeof(OutdoorWind));
		AudioSource gust = wind.GetComponent<AudioSource>();
		gust.clip = SequenceScenes.Clip("Wind", 10f);
		gust.loop = true;
		gust.playOnAwake = false;
		Scenes.Wake(wind);

		GameObject seam = WorldObjects.Make("ExtSeam1LabModule", null, module + new Vector3(4.2f, 2.5f, 3f), typeof(Cullee), typeof(MeshRenderer));
		GameObject seamLight = WorldObjects.Make("SeamLight", seam.transform, seam.transform.position, typeof(Light), typeof(ExtSeamLight));
		Scenes.Wake(Scenes.Wire(seam));

		GameObject flood = WorldObjects.Make("Floodlight1LabModule", null, module + new Vector3(5f, 4f, -5f), typeof(Cullee), typeof(MeshRenderer), typeof(Floodlight), typeof(GameDataSerializable));
		flood.GetComponent<GameDataSerializable>().GUID = "canyon-floodlight-1";
		Material glow = new Material();
		glow.name = "FloodlightGlow";
		flood.GetComponent<MeshRenderer>().sharedMaterials = new Material[] { glow };
		// Its light off until the floodlight switches it on.
		WorldObjects.Make("Light", flood.transform, flood.transform.position, typeof(Light)).GetComponent<Light>().enabled = false;
		// Its power consumer, a part of it (IdentifyParent), keeps its power under the floodlight's GUID.
		WorldObjects.Make("PowerConsumer", flood.transform, flood.transform.position, typeof(PowerConsumer), typeof(IdentifyParent))
			.GetComponent<IdentifyParent>().Parent = flood.transform;
		Scenes.Wake(Scenes.Wire(flood));

		Watch.Add("Lab module", () => inside.GetCullingAreaState().ToString());
		Watch.Add("Helmet", () => WorldObjects.PlayerPart<PlayerHelmet>().IsIndoors() ? "indoors" : "out of doors");
		Watch.Add("Wind", () => Playing(gust));
		Light seamGlow = seamLight.GetComponent<Light>();
		Transform cover = seam.transform;
		Watch.Add("Seam light", () => string.Format("range {0:0}, intensity {1:0.#}, {2}", seamGlow.range, seamGlow.intensity,
			cover.Find("LabMobularSeam1Off(Clone)") && cover.Find("LabMobularSeam1Off(Clone)").gameObject.activeSelf ? "covered" : "uncovered"));
		Light floodLight = flood.transform.Find("Light").GetComponent<Light>();
		Watch.Add("Clock", () => GameTime.GetInstance().GetHours() + " h");
		Watch.Add("Floodlight", () => (floodLight.enabled ? "on" : "off") + ", glow " + Floodlight.FloodlightMaterial.GetFloat("_EmissionGain").ToString("0.#"));
		Watch.Add("Culling point", () =>
		{
			Vector3 lean = GameObject.FindWithTag("Player").transform.Find("PlayerCullingVisibility").localPosition;
			return (lean.x <= -0.5f ? "leaning left" : lean.x >= 0.5f ? "leaning right" : "upright") + (lean.z >= 0.5f ? ", ahead" : lean.z <= -0.5f ? ", back" : "");
		});
	}

	// The light groups' meshes: a child a colour (and state) of each NAMES gives, its mesh named after it.
	static GameObject LightGroup(string name, string[] colors, params Func<string, string>[] names)
	{
		GameObject root = new GameObject(name);
		foreach (string c in colors)
			foreach (Func<string, string> n in names)
				Scenes.Make(n(c), root.transform, typeof(MeshFilter)).GetComponent<MeshFilter>().sharedMesh = new Mesh { name = n(c) };
		return root;
	}

	// A blinking light's mesh: lit (its mesh named ...On...) or dark.
	static string Blink(MeshFilter light)
	{
		return light.sharedMesh.name.Contains("On") ? "lit" : "dark";
	}

	// The laboratory: the terminal's notice light (a BlinkingLightGroup under it) blinks until he opens the terminal;
	// a server rack's light panel blinks green (BlinkingLightPanel). A wall vent 18 units half left hums while
	// he is within 13 units (AudioLooper, by its name). An alarm unit to his right beeps until he looks at it, its
	// status light waiting, then active (PlayerAudioTrigger).
	static void BuildLabAmbience()
	{
		Vector3 spawn = LevelScenes.SpawnPosition(WorldObjects.Lab, "SpawnPointIntroduction");
		Transform terminal = GameObject.Find("LabTerminal1").transform;
		GameObject notice = WorldObjects.Make("NoticeLight", terminal, terminal.position + new Vector3(0.3f, 0.5f, 0f), typeof(MeshFilter), typeof(BlinkingLightGroup));
		notice.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "BlinkingLightGroup1Off" };
		notice.GetComponent<BlinkingLightGroup>().LightColor = LightGroupColor.Orange;
		Scenes.Wake(notice);
		GameObject panel = WorldObjects.Make("ServerRackLightPanel", null, LevelScenes.NearSpawn(WorldObjects.Lab, -30f, 4f), typeof(MeshFilter), typeof(BlinkingLightPanel));
		panel.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "BlinkingLightGroup2GreenOff" };
		panel.GetComponent<BlinkingLightPanel>().LightColor = LightPanelColor.Green;
		Scenes.Wake(panel);

		GameObject vent = WorldObjects.Make("OldLabVent1", null, LevelScenes.NearSpawn(WorldObjects.Lab, -30f, 18f) + new Vector3(0f, 1f, 0f), typeof(AudioLooper));
		AudioSource hum = WorldObjects.Make("VentHum", vent.transform, vent.transform.position, typeof(AudioSource)).GetComponent<AudioSource>();
		hum.clip = SequenceScenes.Clip("VentHum", 4f);
		hum.loop = true;
		hum.playOnAwake = false;
		Scenes.Wake(vent);

		GameObject alarm = WorldObjects.Make("AlarmUnit1", null, LevelScenes.NearSpawn(WorldObjects.Lab, 120f, 3f), typeof(PlayerAudioTrigger), typeof(GameDataSerializable));
		alarm.GetComponent<GameDataSerializable>().GUID = "lab-alarm-unit-1";
		PlayerAudioTrigger beeper = alarm.GetComponent<PlayerAudioTrigger>();
		beeper.SoundFX = SequenceScenes.Clip("AlarmUnitBeep", 0.5f);
		beeper.playerAudioTriggerType = PlayerAudioTriggerType.StopOnSight;
		beeper.StatusLight = WorldObjects.Make("StatusLight", alarm.transform, alarm.transform.position, typeof(DoorStatusLight), typeof(MeshRenderer)).GetComponent<DoorStatusLight>();
		Scenes.Wake(Scenes.Wire(alarm));

		MeshFilter noticeMesh = notice.GetComponent<MeshFilter>(), panelMesh = panel.GetComponent<MeshFilter>();
		Watch.Add("Terminal notice light", () => Blink(noticeMesh));
		Watch.Add("Server rack panel", () => Blink(panelMesh));
		Watch.Add("Wall vent", () => Playing(hum));
		Watch.Add("Alarm unit", () => Playing(alarm.GetComponentInChildren<AudioSource>()) + ", its light " + beeper.StatusLight.GetStatusLightState());
	}

	// The small cave's sounds: its reverb (an AudioReverbZone), dead in the tunnel 5 to 9 units behind the spawn
	// point (a MonitorPlayerTrigger tagged ReverbZoneModifier); pebbles trickling with falling rock near him
	// (PebbleSound, every 30 s); drips now and then (AmbientAudioFXLooper); gas puffing from a leaking pipe with its
	// hiss (ParticleAudioLooper); a rumble once, 6 s after he first comes (AudioPlayback).
	static void BuildCaveSounds()
	{
		Vector3 spawn = LevelScenes.SpawnPosition(PlayerPrefab.BodyLevel, "SpawnPointIntroduction");
		GameObject reverb = WorldObjects.Make("CaveReverbZone", null, spawn, typeof(AudioReverbZone), typeof(ReverbZoneModifier));
		AudioReverbZone zone = reverb.GetComponent<AudioReverbZone>();
		zone.minDistance = 15f;
		zone.maxDistance = 40f;
		Scenes.Wake(reverb);
		GameObject tunnel = WorldObjects.Make("TunnelReverbDeadZone", null, spawn + new Vector3(0f, 0f, -7f), typeof(MonitorPlayerTrigger));
		WorldObjects.Box(tunnel, new Vector3(4f, 4f, 4f)).isTrigger = true;
		tunnel.tag = "ReverbZoneModifier";
		Scenes.Wake(tunnel);

		GameObject pebbles = WorldObjects.Make("PebbleSound1", null, spawn + new Vector3(-4f, 4f, 6f), typeof(ParticleSystem), typeof(PebbleSound));
		pebbles.GetComponent<PebbleSound>().PebbleSounds = new AudioClip[] { SequenceScenes.Clip("PebblesFalling1", 2f), SequenceScenes.Clip("PebblesFalling2", 2f) };
		Scenes.Wake(pebbles);
		GameObject drips = WorldObjects.Make("CaveDrips", null, spawn + new Vector3(3f, 4f, 5f), typeof(AmbientAudioFXLooper));
		AmbientAudioFXLooper dripping = drips.GetComponent<AmbientAudioFXLooper>();
		dripping.AmbientSounds = new AudioClip[] { SequenceScenes.Clip("Drip1", 1f), SequenceScenes.Clip("Drip2", 1f) };
		dripping.MinDuration = 8f;
		dripping.MaxDuration = 15f;
		Scenes.Wake(drips);
		GameObject gas = WorldObjects.Make("GasLeak1", null, spawn + new Vector3(-3f, 1.5f, -3f), typeof(ParticleSystem), typeof(ParticleAudioLooper));
		gas.GetComponent<ParticleAudioLooper>().SoundFX = new AudioClip[] { SequenceScenes.Clip("GasHiss1", 1.5f), SequenceScenes.Clip("GasHiss2", 1.5f) };
		Scenes.Wake(gas);
		GameObject rumble = WorldObjects.Make("CaveRumble", null, spawn + new Vector3(0f, 6f, 10f), typeof(AudioPlayback));
		rumble.GetComponent<AudioPlayback>().PlaybackSound = SequenceScenes.Clip("CaveRumble", 4f);
		rumble.GetComponent<AudioPlayback>().WaitSecsToPlay = 6f;
		Scenes.Wake(rumble);

		Watch.Add("Cave reverb", () => zone.maxDistance >= 40f ? "full" : zone.maxDistance <= 0f ? "dead" : "fading");
		ParticleSystem rocks = pebbles.GetComponent<ParticleSystem>(), puffs = gas.GetComponent<ParticleSystem>();
		Watch.Add("Pebbles", () => Playing(pebbles.GetComponentInChildren<AudioSource>()) + (rocks.isPlaying ? ", rocks falling" : ""));
		Watch.Add("Cave drips", () => Playing(drips.GetComponentInChildren<AudioSource>()));
		Watch.Add("Gas leak", () => Playing(gas.GetComponentInChildren<AudioSource>()) + (puffs.isPlaying ? ", puffing" : ""));
		Watch.Add("Rumble", () => Playing(rumble.GetComponentInChildren<AudioSource>()));
	}

	// The storage's alarm, sounding through the speakers within about 70 units (the level's, over the spawn point:
	// StoryObjects) while they are on (AlarmSound); a damaged light fixture 3 units to the player's left, which
	// Interact sets sparking, its light flickering, for good (ElectricalSpark).
	static void BuildStorageAlarm()
	{
		Vector3 spawn = LevelScenes.SpawnPosition(Storage, "SpawnPointIntroduction");
		GameObject alarm = WorldObjects.Make("StorageAlarm", null, spawn + new Vector3(0f, 3f, 5f), typeof(AlarmSound));
		alarm.GetComponent<AlarmSound>().clip = SequenceScenes.Clip("StorageAlarm", 2f);
		Scenes.Wake(alarm);

		GameObject fixture = WorldObjects.Make("DamagedLight1", null, LevelScenes.NearSpawn(Storage, -90f, 3f), typeof(Activatable), typeof(ElectricalSpark), typeof(GameDataSerializable));
		WorldObjects.Box(fixture, new Vector3(0.4f, 4f, 0.4f));
		fixture.GetComponent<GameDataSerializable>().GUID = "storage-damaged-light-1";
		ElectricalSpark spark = fixture.GetComponent<ElectricalSpark>();
		spark.BrokenSparks = WorldObjects.Make("Sparks", fixture.transform, fixture.transform.position, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		spark.SparkLight = WorldObjects.Make("SparkLight", fixture.transform, fixture.transform.position, typeof(Light)).GetComponent<Light>();
		spark.BrokenAudio = SequenceScenes.Clip("SparkCrackle", 1.5f);
		Scenes.Wake(WorldObjects.Wire(fixture));
		spark.AmbientAudio = null;
		spark.AlertAudio = null;
		spark.AmbientAudioPosition = null;

		SpeakerUnit speaker = UnityEngine.Object.FindObjectOfType<SpeakerUnit>();
		Watch.Add("Speaker", () => Playing(speaker.GetSpeakerAudio()));
		Watch.Add("Damaged light", () => (spark.BrokenSparks.isPlaying ? "sparking" : "still") + (spark.SparkLight.enabled ? ", its light flickering" : ""));
	}

	// The bioreserve's waste chute, a step to the player's right (DisableZone): a contaminated sample behind him on
	// his left, dropped into it, is gone for good (its Cullee off, the object inactive, <GUID>_disabled saved).
	static void BuildWasteChute()
	{
		GameObject sample = WorldObjects.Make("ContaminatedSample1", null, LevelScenes.NearSpawn(PlayerPrefab.Level, -110f, 2.2f),
			typeof(Rigidbody), typeof(InventoryItem), typeof(MeshRenderer));
		WorldObjects.Box(sample, new Vector3(0.4f, 0.4f, 0.4f));
		sample.GetComponent<Rigidbody>().mass = 10f;
		sample.layer = LayerMask.NameToLayer("Clues");
		sample.GetComponent<GameDataSerializable>().GUID = "bioreserve-contaminated-sample-1";
		Scenes.Wake(WorldObjects.Wire(sample));
		LevelScenes.Stand(sample);
		GameObject chute = WorldObjects.Make("WasteChute", null, LevelScenes.NearSpawn(PlayerPrefab.Level, 90f, 1f), typeof(DisableZone));
		WorldObjects.Box(chute, new Vector3(1.2f, 2f, 1.2f)).isTrigger = true;
		chute.GetComponent<DisableZone>().MonitorTransform = sample.transform;
		Scenes.Wake(chute);
		Watch.Add("Contaminated sample", () => sample.activeSelf ? "there" : "gone");
	}
}
