using System;
using TMPro;
using UnityEngine;

// What the start registers for survival: the facilities the player lives by and the hazards of the levels, each
// where its level leaves room (bearings clockwise from +z, the way the player looks as he comes to the spot). In the
// main quarters (Hibernation) round the spawn point of a new game, between the world's objects there: the
// hibernation pod, its monitor and controls, the bed, the med unit's terminal (the med unit itself stands in the
// Terminal Recovery Unit). At the landing site, round the spawn point the player comes to from the main quarters
// (its shelter): the weather terminal, the bathroom (sink, shower, soap, toilet), the stove, a helmet recharging
// station, a healing stone and a place that the storm's gusts reach. In the canyon (its ground a terrain) round the spawn point:
// geysers that the earthquake sets off, the decontamination area and chamber, a wind vent with its lever, a
// meditation place, a cold zone, toxic fog, plants and crystals that hurt on contact. In Storage2: a leak of
// infecting particles ahead of the spawn point. Watch lines tell how they go.
public static class SurvivalObjects
{
	public const string Quarters = "Hibernation";

	public const string Outdoors = "Canyon";

	public const string Storage = "Storage2";

	public static void Register()
	{
		// The Central AI's lines of the med unit: clips of a few seconds, so their subtitles stay up while they play.
		foreach (string key in new[] { "InitiatingDiagnosticTest", "DiagnosticTestComplete", "TerminalRecoveryProcessComplete" })
			StoryObjects.Clip("Audio/Dialogue/CentralAI/" + key, 3f);
		Resources.RegisterPrefab("Survival/SurfaceGeyser", Geyser);
		Resources.RegisterPrefab("Survival/WispyDust", () => new GameObject("WispyDust", typeof(ParticleSystem)));
		Scenes.AddTo(Quarters, BuildQuarters);
		// A terminal's weather report reads the surface temperature on the object named TimeOfDay.
		foreach (string level in new[] { "LandingSite", Outdoors })
			Scenes.AddTo(level, () => GameObject.Find("TimeOfDay").AddComponent<OutdoorTemperature>());
		Scenes.AddTo("LandingSite", BuildShelter);
		Scenes.AddTo(Outdoors, BuildOutdoors);
		Scenes.AddTo(Storage, BuildStorage);
	}

	// Where the landing site's shelter is: round the spawn point of the player coming from the main quarters.
	public static Vector3 Shelter { get { return LevelScenes.SpawnPosition("LandingSite", "SpawnPointHibernation"); } }

	public static Vector3 Spawn(string level)
	{
		return LevelScenes.SpawnPosition(level, "SpawnPointIntroduction");
	}

	// An inactive object at AT with a box of SIZE (the player's sight finds it, his body stops at it), or with
	// TRIGGER a volume he walks into (on Ignore Raycast, where his sight passes it by).
	static GameObject Thing(string name, Vector3 at, Vector3 size, bool trigger, params Type[] components)
	{
		GameObject go = WorldObjects.Make(name, null, at, components);
		WorldObjects.Box(go, size).isTrigger = trigger;
		if (trigger)
			go.layer = LayerMask.NameToLayer("Ignore Raycast");
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		return WorldObjects.Make(name, parent.transform, parent.transform.position, components);
	}

	// Wired as the scene holds it (each blank sound a second long) and woken.
	static GameObject Wake(GameObject go)
	{
		return Scenes.Wake(WorldObjects.Wire(CreatureObjects.Wire(go)));
	}

	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	// The main quarters, in the gaps between the other parts' objects: the pod's monitor on the right, close by, the
	// pod half right beyond the briefing terminal (it rises by itself 5 s after the level loads, as at a new game's
	// wake-up, and its air bursts once it is up), its controls right behind; the med unit's terminal (beyond the
	// cargo transport's way) and the bed half left.
	static void BuildQuarters()
	{
		Vector3 c = Spawn(Quarters);
		CryoPlatformTrigger pod = BuildPod(LevelScenes.Around(c, 69f, 6f));
		BuildPodMonitor(LevelScenes.Around(c, 77f, 1.8f), c);
		GameObject controller = Thing("HibernationPodController1", LevelScenes.Around(c, 107f, 3.5f), new Vector3(0.4f, 4f, 0.4f), false, typeof(Activatable),
			typeof(HibernationPodController));
		controller.GetComponent<HibernationPodController>().CryoPlatform = pod;
		Wake(controller);
		BuildMedUnit(LevelScenes.Around(c, -55.5f, 4.5f));
		BuildBed(LevelScenes.Around(c, -66f, 4f));
		// The player's place is watched here by the mining part's watch.
		Watch.Add("Body", PlayerPrefab.DescribeBody);
	}

	// The hibernation pod: its platform (which the pod raises upright), its panel of vitals and its air burst.
	static CryoPlatformTrigger BuildPod(Vector3 at)
	{
		GameObject go = Thing("HibernationPod1", at, new Vector3(1.2f, 4f, 1.2f), false, typeof(Activatable), typeof(CryoPlatformTrigger));
		CryoPlatformTrigger pod = go.GetComponent<CryoPlatformTrigger>();
		pod.Platform = Child(go, "Platform").transform;
		pod.PanelText = Child(go, "PanelText", typeof(TextMeshPro)).GetComponent<TextMeshPro>();
		pod.AirBurstFX = Child(go, "AirBurst", typeof(ParticleSystem), typeof(AirBurst)).GetComponent<AirBurst>();
		ParticleSystem burst = pod.AirBurstFX.GetComponent<ParticleSystem>();
		burst.loop = false;
		pod.StartUp = true;
		pod.Description = "Pod 1";
		Wake(go);
		Transform platform = pod.Platform;
		Watch.Add("Hibernation pod", () => string.Format("platform at {0:0} degrees{1}{2}", Mathf.Round(Mathf.DeltaAngle(0f, platform.localEulerAngles.x) / 5f) * 5f,
			pod.IsUp() ? ", up" : "", burst.isPlaying ? ", its air bursting" : ""));
		Watch.Shown(pod.PanelText, "Pod panel");
		return pod;
	}

	// The pod's monitor: its vitals (the beat mark after the pressure blinks each second, left out here); Interact
	// brings the player's view to it.
	static void BuildPodMonitor(Vector3 at, Vector3 viewer)
	{
		GameObject go = Thing("HibernationPodMonitor1", at, new Vector3(0.3f, 4f, 0.15f), false, typeof(Activatable), typeof(HibernationPodMonitor));
		HibernationPodMonitor monitor = go.GetComponent<HibernationPodMonitor>();
		monitor.PanelText = Child(go, "PanelText", typeof(TextMeshPro)).GetComponent<TextMeshPro>();
		monitor.Description = "Pod 1";
		monitor.DisplayActivateText = "Pod 1\nVitals stable";
		LevelScenes.CameraPositions(go.transform, viewer);
		Wake(go);
		Watch.Shown(go, "Pod monitor", () => monitor.PanelText.text.Replace("+", ""));
	}

	// The bed: Interact, and again to confirm, and he sleeps where it puts him (the game's time passes).
	static void BuildBed(Vector3 at)
	{
		GameObject go = Thing("Bed1", at, new Vector3(0.8f, 4f, 0.8f), false, typeof(Activatable), typeof(RestArea));
		RestArea bed = go.GetComponent<RestArea>();
		bed.SleepOrientation = Child(go, "SleepOrientation").transform;
		Wake(go);
		bed.FocusTransform = null;
		Watch.Add("Bed", () => ((bool)CreatureObjects.Own(bed, "isResting") ? "resting" : "up") + (Data.HasPlayerDataKey("slept") ? ", slept" : "") +
			", the game's time day " + Data.GetComponent<GameTime>().GetDays() + ", hour " + Data.GetComponent<GameTime>().GetHours());
		WorldObjects.WatchHudText("Helmet console", "LeftConsoleText");
	}

	// The med unit's terminal (its menu runs the unit's diagnostic test), and the med unit in the Terminal Recovery
	// Unit: it slides from its place to its end position, over the player lying there, and back.
	static void BuildMedUnit(Vector3 at)
	{
		// A narrow one, between the bed and the cargo transport's controls, clear of its way.
		WorldObjects.BuildTerminal("MedUnitTerminal1", "Med Unit Terminal", at).GetComponent<BoxCollider>().size = new Vector3(0.4f, 4f, 0.2f);
		Vector3 tru = LevelScenes.SpawnPosition(Quarters, "SpawnPointTerminalRecoveryUnit");
		GameObject go = WorldObjects.Make("MedUnitScanner1", null, tru + new Vector3(0f, 1.5f, 2f), typeof(MedUnitScanner));
		MedUnitScanner unit = go.GetComponent<MedUnitScanner>();
		unit.EndPosition = WorldObjects.Make("MedUnitEndPosition", null, tru + new Vector3(0f, 1.5f, 0f)).transform;
		unit.TRUParticles = Child(go, "TRUParticles", typeof(ParticleSystem), typeof(AudioSource)).GetComponent<ParticleSystem>();
		Wake(go);
		Vector3 home = go.transform.position;
		Watch.Add("Med unit", () => "out " + (Mathf.Round(Vector3.Distance(go.transform.position, home) * 2f) / 2f).ToString("0.0") +
			(Data.GetPlayerData("is_dead", false) ? ", the player dead" : "") + ", credits " + WorldObjects.PlayerPart<Person>().GetLocalCurrency().ToString("0"));
		WatchTerminal("MedUnitTerminal1");
	}

	static void WatchTerminal(string name)
	{
		TMP_Text screen = WorldObjects.Find<ComputerInterface>(name).ScreenText;
		Watch.Add("[" + name + "]", () => screen.enabled ? WorldObjects.Plain(screen.text) : "");
	}

	// The shelter at the landing site: the weather terminal straight ahead (before the solar panel), the bathroom on
	// the right (a sink he drinks at, the shower, the soap, the toilet), the stove on the left, a place that the storm's
	// gusts reach beyond it (clear of the remote MQ's voice zone ahead), the helmet's recharging station behind and a
	// healing stone behind on the left.
	static void BuildShelter()
	{
		Vector3 c = Shelter;
		WorldObjects.BuildTerminal("WeatherTerminal1", "Weather Terminal", LevelScenes.Around(c, 0f, 1.2f));
		WatchTerminal("WeatherTerminal1");
		WaterSource sink = BuildWater("BathroomSink1", LevelScenes.Around(c, 40f, 2.5f), false);
		sink.gameObject.AddComponent<BathroomSink>();
		WaterSource shower = BuildWater("Shower1", LevelScenes.Around(c, 80f, 2.5f), true);
		GameObject soap = Wake(Thing("SoapDispenser1", LevelScenes.Around(c, 120f, 2.5f), new Vector3(0.4f, 4f, 0.4f), false, typeof(Activatable), typeof(SoapDispenser)));
		Wake(Thing("Toilet1", LevelScenes.Around(c, 160f, 2.5f), new Vector3(0.6f, 1f, 0.6f), false, typeof(Toilet)));
		StoveControl stove = BuildStove(LevelScenes.Around(c, -90f, 2.5f));
		Wake(Thing("HealingStone1", LevelScenes.Around(c, -135f, 2.5f), new Vector3(1f, 4f, 1f), false, typeof(HealingStone)));
		Wake(Thing("PlayerPhysicsForceZone1", LevelScenes.Around(c, -90f, 6f), new Vector3(3f, 4f, 3f), true, typeof(PlayerPhysicsForceZone)));
		GameObject station = WorldObjects.Make("BatteryRechargeArea1", null, LevelScenes.Around(c, 180f, 2.5f), typeof(SphereCollider), typeof(BatteryRechargeArea));
		station.GetComponent<SphereCollider>().isTrigger = true;
		station.layer = LayerMask.NameToLayer("Ignore Raycast");
		station.GetComponent<SphereCollider>().radius = 0.8f;
		station.GetComponent<BatteryRechargeArea>().StatusLight = Child(station, "StatusLight", typeof(DoorStatusLight), typeof(MeshRenderer)).GetComponent<DoorStatusLight>();
		Wake(station);

		WatchBody();
		WorldObjects.WatchHudText("Helmet console", "LeftConsoleText");
		Watch.Add("Sink", () => sink.WaterParticles.enableEmission ? "running" : "off");
		Watch.Add("Shower", () => shower.WaterParticles.enableEmission ? "running" : "off");
		Watch.Add("Landing site's water", () => ((LevelResource)CreatureObjects.Own(sink, "levelResource")).GetTotalWater().ToString("0.00"));
		SoapDispenser dispenser = soap.GetComponent<SoapDispenser>();
		Watch.Add("Soap dispenser", () => ((AudioSource)CreatureObjects.Own(dispenser, "dispenserAudio")).isPlaying ? "squirting" : "still");
		Watch.Add("Stove", () => (stove.IsOn() ? "on" : "off") + ", flame rate " + Mathf.RoundToInt(stove.StoveParticles.emissionRate));
		Watch.Add("Noticed", () => (Data.HasPlayerDataKey("noticed_bathroom_sink") ? "the bathroom sink " : "") +
			(Data.HasPlayerDataKey("noticed_toilet") ? "the toilet" : ""));
		OutdoorStorm storm = UnityEngine.Object.FindObjectOfType<OutdoorStorm>();
		Watch.Add("Storm gust", () => (bool)CreatureObjects.Own(storm, "applyStormForce") ? "pushing the player" : "none");
	}

	// Where the player is, his body, and each limb for the hurts these parts do to one or another.
	static void WatchBody()
	{
		Watch.Add("Player", PlayerPrefab.DescribePlayer);
		Watch.Add("Body", PlayerPrefab.DescribeBody);
		Watch.Add("Limbs", () =>
		{
			PlayerAttributes a = WorldObjects.PlayerPart<PlayerAttributes>();
			return string.Format("head {0:0} torso {1:0} arms {2:0} {3:0} legs {4:0} {5:0}", a.GetHeadHealth(), a.GetTorsoHealth(),
				a.GetLeftArmHealth(), a.GetRightArmHealth(), a.GetLeftLegHealth(), a.GetRightLegHealth());
		});
	}

	// A tap (a sink he drinks at) or a shower, with its water's particles.
	static WaterSource BuildWater(string name, Vector3 at, bool shower)
	{
		GameObject go = Thing(name, at, new Vector3(0.6f, 4f, 0.6f), false, typeof(Activatable), typeof(GameDataSerializable), typeof(WaterSource));
		go.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		WaterSource w = go.GetComponent<WaterSource>();
		w.WaterParticles = Child(go, "WaterParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		w.IsShower = shower;
		w.PlayerCanDrink = !shower;
		Wake(go);
		return w;
	}

	// The stove: Interact lights it (its flames rise); its top burns an arm of the player who touches it while lit.
	static StoveControl BuildStove(Vector3 at)
	{
		GameObject go = Thing("Stove1", at, new Vector3(0.6f, 4f, 1f), false, typeof(Activatable), typeof(StoveControl), typeof(HeatingArea));
		StoveControl stove = go.GetComponent<StoveControl>();
		stove.StoveParticles = Child(go, "StoveParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		stove.StoveParticles.emissionRate = 0f;
		stove.StoveParticles.enableEmission = false;
		go.GetComponent<HeatingArea>().Stove = stove;
		Wake(go);
		return stove;
	}

	// A geyser of the outdoor ground: its two plumes of steam and the zone of its eruption, which throws the player up.
	static GameObject Geyser()
	{
		GameObject go = new GameObject("SurfaceGeyser");
		go.SetActive(false);
		foreach (string plume in new[] { "Slow", "SlowSmall" })
			Child(go, plume, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
		GameObject zone = Child(go, "DamageZone", typeof(TerrainGeyserDamageZone));
		WorldObjects.Box(zone, new Vector3(3f, 3f, 3f)).isTrigger = true;
		zone.transform.localPosition = new Vector3(0f, 1.5f, 0f);
		zone.GetComponent<TerrainGeyserDamageZone>().PlayerThrowForce = new Vector3(0f, 6f, 0f);
		go.AddComponent<TerrainGeyser>();
		WorldObjects.Wire(CreatureObjects.Wire(go));
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			t.gameObject.SetActive(true);
		return go;
	}

	// The canyon: behind the player (between the save console and the way out) the earthquake's trigger; the geysers
	// erupt round him while the ground shakes. Ahead, past the geotag's zone (and out of the boss fly's reach on his
	// right), one after another: the decontamination area, the decontamination chamber, a wind vent blowing into an
	// area (its lever half right, beyond the triangulation device), a meditation place, a cold zone and toxic fog. Half right a stinging plant; half left a plant to pick
	// and, further, crystals that cut whoever bumps into them (the way ahead stays clear).
	static void BuildOutdoors()
	{
		Vector3 c = Spawn(Outdoors);
		// The level's ground is its terrain, where the geysers rise.
		GameObject ground = GameObject.Find("Ground");
		ground.name = "Terrain";
		ground.AddComponent<Terrain>();
		Earthquake quake = CreatureObjects.Quake(c + new Vector3(0f, 0f, -4f), "canyon-earthquake-trigger-1", "felt_canyon_tremor");
		GameObject geysers = Thing("SurfaceGeysers", c, new Vector3(5f, 1f, 5f), true, typeof(SurfaceGeysers));
		SurfaceGeysers sg = geysers.GetComponent<SurfaceGeysers>();
		sg.SurfaceGeyser = MenuScenes.Prefab("Survival/SurfaceGeyser");
		sg.WispyDust = MenuScenes.Prefab("Survival/WispyDust");
		sg.Earthquake = quake;
		sg.TerrainCheckLayerMask = LayerMask.GetMask("TerrainLayer");
		Wake(geysers);

		BuildDecontamination(c + new Vector3(0f, 0f, 15f));
		BuildChamber(c + new Vector3(0f, 0f, 21f));
		BuildWind(c + new Vector3(0f, 0f, 27f), LevelScenes.Around(c, 72f, 3.3f));
		Wake(Thing("MeditationArea1", c + new Vector3(0f, 0f, 32f), new Vector3(3f, 4f, 3f), true, typeof(MeditationArea)));
		Wake(Thing("ColorLUTZone1", c + new Vector3(0f, 0f, 37f), new Vector3(3f, 4f, 3f), true, typeof(ColorLUTZone))).GetComponent<ColorLUTZone>().DoPlayerHealthDamage = true;
		Wake(Thing("FogDamage1", c + new Vector3(0f, 0f, 42f), new Vector3(3f, 4f, 3f), true, typeof(FogDamage)));

		GameObject spikes = Thing("ColliderDamage1", LevelScenes.Around(c, -15f, 4.2f), new Vector3(0.6f, 4f, 0.6f), false, typeof(ColliderDamage));
		spikes.GetComponent<ColliderDamage>().PlayerDamageBodyParts = new[] { HealthBodyPart.LeftArm, HealthBodyPart.RightArm };
		Wake(spikes);
		GameObject plant = Wake(Thing("Plant1", LevelScenes.Around(c, 30f, 2.2f), new Vector3(0.6f, 4f, 0.6f), false, typeof(Animator), typeof(Plant)));
		GameObject pick = Thing("PickablePlant1", LevelScenes.Around(c, -45f, 2.5f), new Vector3(0.4f, 0.4f, 0.4f), false, typeof(Rigidbody), typeof(Health),
			typeof(GameDataSerializable), typeof(Activatable), typeof(PickablePlant));
		pick.GetComponent<Rigidbody>().isKinematic = true;
		pick.GetComponent<GameDataSerializable>().GUID = "canyon-pickable-plant-1";
		Wake(pick);
		LevelScenes.Stand(pick);

		WatchBody();
		Watch.Add("Earthquake", () => quake.IsShaking() ? "the ground shakes" : "still");
		Watch.Add("Geysers", () =>
		{
			int n = 0;
			foreach (TerrainGeyser g in UnityEngine.Object.FindObjectsOfType<TerrainGeyser>())
				n += g.IsErupting() ? 1 : 0;
			return n + " erupting";
		});
		Watch.Add("Breath", () => WorldObjects.PlayerPart<PlayerVocalAudio>().IsShowingVisibleBreath() ? "visible" : "unseen");
		Animator recoil = plant.GetComponent<Animator>();
		Watch.Add("Plant1", () => recoil.GetInteger("State") == 1 ? "recoiling" : "at rest");
		PickablePlant picked = pick.GetComponent<PickablePlant>();
		Health plantHealth = pick.GetComponent<Health>();
		Watch.Add("PickablePlant1", () => (picked.WasPicked() ? "picked" : "growing") + string.Format(", at height {0:0.0}, health {1:0}",
			Mathf.Round(pick.transform.position.y * 2f) / 2f, plantHealth.Amount));
	}

	// A wind vent blowing into an area that pulls what comes into it toward its target; its lever (off at first)
	// switches both.
	static void BuildWind(Vector3 at, Vector3 leverAt)
	{
		GameObject area = Thing("WindForceArea1", at, new Vector3(3f, 4f, 3f), true, typeof(WindForceArea));
		Child(area, "WindTarget");
		Wake(area);
		GameObject vent = Wake(WorldObjects.Make("WindVent1", null, at + Vector3.down, typeof(ParticleSystem), typeof(WindVent)));
		GameObject lever = WorldObjects.Make("WindLeverBase", null, leverAt, typeof(DoorStatusLight), typeof(MeshRenderer));
		GameObject handle = Thing("WindLever1", leverAt, new Vector3(0.3f, 4f, 0.3f), false, typeof(Activatable), typeof(LeverHandler));
		handle.transform.SetParent(lever.transform, true);
		LeverHandler lh = handle.GetComponent<LeverHandler>();
		lh.StartOff = true;
		lh.WindVents = new[] { vent.GetComponent<WindVent>() };
		lh.WindForceAreas = new[] { area.GetComponent<WindForceArea>() };
		lh.OnPosition = Child(lever, "OnPosition").transform;
		lh.OffPosition = Child(lever, "OffPosition").transform;
		lh.OffPosition.position = leverAt + Vector3.down * 0.3f;
		Wake(lever);
		ParticleSystem wind = vent.GetComponent<ParticleSystem>();
		WindForceArea pull = area.GetComponent<WindForceArea>();
		Watch.Add("Wind vent", () => (wind.isPlaying ? "blowing" : "still") + (pull.IsEnabled ? ", pulling" : ""));
	}

	// Storage2: ahead of the player a leak of infecting particles.
	static void BuildStorage()
	{
		Vector3 c = Spawn(Storage);
		// Ahead on the right a leak of infecting particles, blowing left across the way 5 units ahead.
		GameObject leak = WorldObjects.Make("HazardParticles1", null, c + new Vector3(3f, 0f, 5f), typeof(ParticleSystem), typeof(EnvironmentalParticleHitSystem));
		leak.transform.rotation = Quaternion.LookRotation(Vector3.left);
		ParticleSystem spray = leak.GetComponent<ParticleSystem>();
		spray.startSpeed = 2f;
		spray.startLifetime = 3f;
		spray.startSize = 1f;
		ParticleSystem.CollisionModule collision = spray.collision;
		collision.enabled = true;
		collision.sendCollisionMessages = true;
		Wake(leak);
		spray.Play();
		WatchBody();
		Watch.Add("Infection", () => WorldObjects.PlayerPart<PlayerAttributesFeedback>().IsTakingInfection() ? "taking hold" : "none");
	}

	// The decontamination area at AT: the player who stands in it is sprayed, once; its status light tells how it goes.
	static void BuildDecontamination(Vector3 at)
	{
		GameObject area = Thing("DecontaminationArea1", at, new Vector3(3f, 4f, 3f), true, typeof(DecontaminationArea));
		DecontaminationArea da = area.GetComponent<DecontaminationArea>();
		da.DecontaminationParticles = new[] { Child(area, "Spray", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
		da.DecontaminationAudio = new AudioSource[3];
		for (int i = 0; i < 3; i++)
			da.DecontaminationAudio[i] = Child(area, "DecontaminationAudio" + i, typeof(AudioSource)).GetComponent<AudioSource>();
		da.StatusLights = new[] { Child(area, "StatusLight", typeof(DoorStatusLight), typeof(MeshRenderer)).GetComponent<DoorStatusLight>() };
		da.SebVocalAudio = PlayerVocalAudioType.None;
		Wake(area);
		foreach (AudioSource a in area.GetComponentsInChildren<AudioSource>(true))
			if (a.clip == null)
				a.clip = SequenceScenes.Clip(a.name, 1f);
		DoorStatusLight light = da.StatusLights[0];
		Watch.Add("Decontamination area", () => light.GetStatusLightState() + ((bool)CreatureObjects.Own(da, "isDecontaminating") ? ", spraying" : ""));
	}

	// The decontamination chamber at AT, walked into along +z: Interact opens its entrance door (at the way's left
	// side, on a pivot at its edge), and the player who walks in is shut in and sprayed for 10 s; the door opens
	// again. Its exit door is beyond.
	static void BuildChamber(Vector3 at)
	{
		GameObject chamber = Thing("DecontaminationChamber1", at, new Vector3(2f, 4f, 3f), true, typeof(DecontaminationChamber));
		DecontaminationChamber dc = chamber.GetComponent<DecontaminationChamber>();
		dc.Sprays = new[] { Child(chamber, "SprayFront", typeof(ParticleSystem)).GetComponent<ParticleSystem>(),
			Child(chamber, "SprayBack", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
		RotateDoor[] doors = new RotateDoor[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject pivot = WorldObjects.Make(i == 0 ? "EntranceDoorPivot" : "ExitDoorPivot", chamber.transform, at + new Vector3(-1.3f, 0f, i == 0 ? -2f : 2f));
			GameObject door = Thing(i == 0 ? "EntranceDoor" : "ExitDoor", pivot.transform.position + new Vector3(-0.7f, 0f, 0f), new Vector3(1.4f, 4f, 0.1f), false,
				typeof(Activatable), typeof(RotateDoor));
			door.transform.SetParent(pivot.transform, true);
			doors[i] = door.GetComponent<RotateDoor>();
		}
		DoorObjects.PairChamberDoors(dc, doors);
		Wake(chamber);
		RotateDoor entrance = doors[0];
		Watch.Add("Decontamination chamber", () => (dc.IsBusy() ? "busy" : "idle") + (dc.Sprays[0].isPlaying ? ", spraying" : "") + ", entrance door " +
			(entrance.IsBusy() ? "moving" : (bool)CreatureObjects.Own(entrance, "isOpen") ? "open" : "shut"));
	}
}
