using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

// The levels' sky, water and effects and the labs' and caves' working props. The landing site: clouds, their
// shadows, a fog bank, insects and a force field. The canyon: sphere machines on a lever with their coolant flow and
// meters, the terraformer's sphere and an overhang where the eyes adapt. The small cave: a lab corner (a terminal
// that switches the scanner and the O2 extractor, a lamp, a record player, a clock, a security camera, a server, a
// hologram, a marking seen in investigate mode), the measuring device, and robotic arms on a turning base and on a
// monitor's track. The storage: display panels and water on the floor. Storage2: the blast of Nataliya's bomb. The
// main menu's camera: the splash viewport and colour grading. The dream: its zone and meters. Watch lines tell how
// they go.
public static class AmbienceProps
{
	public static void Register()
	{
		Scenes.AddTo("LandingSite", BuildSky);
		Scenes.AddTo("Canyon", BuildCanyon);
		Scenes.AddTo("CaveSmall", BuildCaveLab);
		Scenes.AddTo("CaveSmall", BuildCave);
		Scenes.AddTo("CaveSmall", BuildSphereMachines);
		Scenes.AddTo("Storage1", BuildStorage);
		Scenes.AddTo("Storage2", BuildBombBlast);
		Scenes.AddTo("Introduction", BuildSplash);
		Scenes.AddTo("Dream", BuildDream);
	}

	// An object of the level at AT (Scenes.Make, placed).
	static GameObject Prop(string name, Transform parent, Vector3 at, params Type[] components)
	{
		return WorldObjects.Make(name, parent, at, components);
	}

	// Wakes GO once wired, its blank sounds a second long (CreatureObjects.Wire).
	static GameObject Wake(GameObject go)
	{
		return Scenes.Wake(CreatureObjects.Wire(go));
	}

	static GameObject Guid(GameObject go, string guid)
	{
		go.GetComponent<GameDataSerializable>().GUID = guid;
		return go;
	}

	static Material Named(string name)
	{
		Material m = new Material();
		m.name = name;
		return m;
	}

	// A turn in whole steps of STEP degrees about the axis, for lines that change now and then.
	static string Steps(float degrees, float step)
	{
		return (Mathf.Round(Mathf.Repeat(degrees, 360f) / step) * step % 360f).ToString("0");
	}

	// The landing site: the cloud layer high overhead, the cloud shadows hung under the sun's pivot (turned to the
	// afternoon), a bank of ground fog 22 units to the player's right, shown only within 20 units of him, a force
	// field across the base's doorway on his left, and a swarm of insects ahead.
	static void BuildSky()
	{
		const string level = "LandingSite";
		Vector3 spawn = LevelScenes.SpawnPosition(level, "SpawnPointIntroduction");
		GameObject clouds = Guid(Prop("FlatClouds1", null, spawn + new Vector3(0f, 200f, 0f), typeof(MeshRenderer), typeof(GameDataSerializable), typeof(FlatClouds)), "landingsite-flat-clouds");
		clouds.GetComponent<MeshRenderer>().sharedMaterial = Named("FlatClouds");
		FlatClouds fc = clouds.GetComponent<FlatClouds>();
		fc.CloudColor = new Color(0.9f, 0.85f, 0.8f, 0.6f);
		Wake(clouds);
		Material sky = clouds.GetComponent<MeshRenderer>().sharedMaterial;
		Watch.Add("Clouds", () => "scrolled " + (Mathf.FloorToInt(sky.GetTextureOffset("_MainTex").x * 2f) / 2f).ToString("0.0"));

		GameObject pivot = Prop("SunPivot", null, spawn);
		pivot.transform.localEulerAngles = new Vector3(0f, 0f, 120f);
		GameObject sun = Prop("Sun", pivot.transform, spawn + new Vector3(0f, 100f, 0f));
		GameObject shadows = Prop("CloudShadows", sun.transform, sun.transform.position, typeof(EntroPi.CloudShadows), typeof(CloudShadowsHandler));
		CloudShadowsHandler csh = shadows.GetComponent<CloudShadowsHandler>();
		csh.CorrectionAngles = new[] { Correction(0f, 90f, -45f), Correction(90f, 180f, 30f), Correction(180f, 270f, 135f) };
		Wake(pivot);
		EntroPi.CloudShadows cs = shadows.GetComponent<EntroPi.CloudShadows>();
		Watch.Add("Cloud shadows", () => "direction " + (Mathf.Round(cs.DirectionModifier / 10f) * 10f).ToString("0"));

		GameObject fog = Prop("GroundFog1", null, spawn + new Vector3(22f, -0.5f, 0f), typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(GroundFog));
		GroundFog gf = fog.GetComponent<GroundFog>();
		gf.DoDistanceCheck = true;
		gf.EnableAtDistance = 400f;
		Wake(fog);
		Renderer fogRenderer = fog.GetComponent<Renderer>();
		ParticleSystem fogParticles = fog.GetComponent<ParticleSystem>();
		Watch.Add("Ground fog", () => (fogRenderer.enabled && fogParticles.enableEmission ? "shown" : "hidden") + (fogParticles.isPlaying ? ", drifting" : ""));

		// The force field across the base's doorway 2.5 units to the player's left: where he (or anything) strikes
		// it, its particles flash at the point struck, and its impact sounds.
		GameObject field = Prop("ForceField1", null, LevelScenes.NearSpawn(level, -90f, 2.5f), typeof(CollisionTrigger), typeof(ForceFieldEffect));
		WorldObjects.Box(field, new Vector3(0.2f, 4f, 3f));
		ParticleSystem flash = Prop("ForceFieldParticles", field.transform, field.transform.position, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		flash.loop = false;
		field.GetComponent<ForceFieldEffect>().ForceFieldParticles = flash;
		Wake(field);
		Watch.Add("Force field", () => (flash.isPlaying ? "flashing " + Vector3.Distance(flash.transform.position, WorldObjects.PlayerPart<PlayerManager>().transform.position).ToString("0.0") + " from the player" : "still")
			+ (Sound(field, "_collision").isPlaying ? ", struck" : ""));

		GameObject insects = Prop("InsectSwarm1", null, spawn + new Vector3(0f, 1f, 15f), typeof(ParticleSystem), typeof(InsectParticleSystem));
		insects.GetComponent<InsectParticleSystem>().Rotation = Vector3.up;
		Wake(insects);
		Watch.Add("Insects", () => "turned " + Steps(insects.transform.eulerAngles.y, 45f) + (Sound(insects, "_insect").isPlaying ? ", buzzing" : ""));
	}

	// The sound AudioManager gave GO, by its description.
	static AudioSource Sound(GameObject go, string desc)
	{
		return go.transform.Find("AudioManager_Default" + desc).GetComponent<AudioSource>();
	}

	static CloudShadowCorrectionAngle Correction(float start, float end, float modifier)
	{
		CloudShadowCorrectionAngle c = new CloudShadowCorrectionAngle();
		c.SunPivotZAxisStart = start;
		c.SunPivotZAxisEnd = end;
		c.DirectionModifier = modifier;
		return c;
	}

	// The canyon: an overhang 5 units to the player's right, where his eyes adapt to its shade; far off, high up,
	// the terraformer's sphere turns.
	static void BuildCanyon()
	{
		const string level = "Canyon";
		GameObject passage = Prop("Overhang1", null, LevelScenes.NearSpawn(level, 90f, 5f), typeof(PlayerImageEffectsZone));
		WorldObjects.Box(passage, new Vector3(3f, 4f, 3f)).isTrigger = true;
		passage.layer = LayerMask.NameToLayer("Ignore Raycast");
		PlayerImageEffectsZone zone = passage.GetComponent<PlayerImageEffectsZone>();
		zone.AdjustEyeAdaptation = true;
		zone.EyeAdaptationMaxExposure = 2f;
		Wake(passage);
		// The eyes' maximum exposure, once PlayerImageEffects first sets its target (half a second in).
		Watch.Add("Eyes", () => Time.time < 1f ? null : "adapting up to " + WorldObjects.PlayerPart<DeluxeEyeAdaptation>().m_Logic.m_MaximumExposure.ToString("0"));

		GameObject terraformer = Prop("TerraformerSphere1", null, LevelScenes.NearSpawn(level, 180f, 40f) + Vector3.up * 20f, typeof(Rigidbody), typeof(TerraformerSphere));
		terraformer.GetComponent<Rigidbody>().isKinematic = true;
		Wake(terraformer);
		float pitch = 0f, turned = 0f;
		Watch.Add("Terraformer sphere", () =>
		{
			Vector3 f = terraformer.transform.forward;
			float now = Mathf.Atan2(-f.y, f.z) * Mathf.Rad2Deg;
			turned += Mathf.DeltaAngle(pitch, now);
			pitch = now;
			return "turned " + (Mathf.FloorToInt(turned / 30f) * 30).ToString();
		});
	}

	// The small cave's sphere machines, by its lab corner: the lever (off, on its wall with a status light) at the
	// row's right end, which starts and stops two powered sphere machines beyond the row and sets the coolant in the
	// pipe between them flowing; the meter panel by the lever follows the lever.
	static void BuildSphereMachines()
	{
		Vector3 spawn = LevelScenes.SpawnPosition("CaveSmall", "SpawnPointIntroduction");
		GameObject wall = Prop("SphereLever1", null, spawn + new Vector3(-7f, 0f, -2f));
		GameObject leverGo = Guid(Prop("Lever", wall.transform, wall.transform.position, typeof(Activatable), typeof(GameDataSerializable), typeof(LeverHandler)), "cavesmall-sphere-lever");
		WorldObjects.Box(leverGo, new Vector3(0.3f, 4f, 0.3f));
		Prop("StatusLight", wall.transform, wall.transform.position, typeof(DoorStatusLight), typeof(MeshRenderer));
		LeverHandler lever = leverGo.GetComponent<LeverHandler>();
		lever.StartOff = true;
		lever.OffPosition = Prop("OffPosition", wall.transform, wall.transform.position).transform;
		lever.OnPosition = Prop("OnPosition", wall.transform, wall.transform.position + Vector3.up * 0.5f).transform;
		SphereRotator[] spheres = new SphereRotator[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject sphere = Guid(Prop("SphereMachine" + (i + 1), null, spawn + new Vector3(i == 0 ? -8f : -4f, 2f, -6f),
				typeof(PowerConsumer), typeof(GameDataSerializable), typeof(SphereRotator)), "cavesmall-sphere-machine-" + (i + 1));
			spheres[i] = sphere.GetComponent<SphereRotator>();
			spheres[i].GlobalAngle = new Vector3(0f, 1f, 0f);
			Wake(sphere);
		}
		lever.SphereRotators = spheres;
		GameObject pipe = Prop("CoolantPipe1", null, spawn + new Vector3(-6f, 0f, -6f), typeof(MeshRenderer), typeof(TextureOffset));
		pipe.GetComponent<MeshRenderer>().sharedMaterial = Named("Coolant");
		lever.TextureOffsetUV = pipe.GetComponent<TextureOffset>();
		Wake(pipe);

		GameObject panel = Prop("SphereMeterPanel1", null, spawn + new Vector3(-7f, 1f, -2.2f), typeof(ImageMeterPanel));
		ImageMeterPanel imp = panel.GetComponent<ImageMeterPanel>();
		imp.LeverHandlerMonitor = lever;
		imp.LeverHandlerImages = Meters(panel.transform, 3);
		Wake(wall);
		Wake(panel);
		Watch.Add("Sphere lever", () => lever.IsOn() ? "on" : "off");
		Watch.Add("Sphere machines", Spin(spheres[0].transform, 1f));
		Material coolant = pipe.GetComponent<MeshRenderer>().material;
		Vector2 was = Vector2.zero;
		Watch.Add("Coolant", () =>
		{
			Vector2 now = coolant.GetTextureOffset("_MainTex");
			bool flowing = now != was;
			was = now;
			return flowing ? "flowing" : "still";
		});
		WatchMeters("Sphere meters", imp.LeverHandlerImages);
	}

	// COUNT bar meters on a canvas under PARENT, each 10 wide.
	static ImageMeter[] Meters(Transform parent, int count)
	{
		Transform canvas = Prop("Canvas", parent, parent.position, typeof(RectTransform), typeof(Canvas)).transform;
		ImageMeter[] meters = new ImageMeter[count];
		for (int i = 0; i < count; i++)
		{
			GameObject bar = new GameObject("ImageMeter" + (i + 1), typeof(RectTransform));
			bar.SetActive(false);
			bar.transform.SetParent(canvas, false);
			bar.GetComponent<RectTransform>().sizeDelta = new Vector2(10f, 0f);
			bar.AddComponent<Image>();
			meters[i] = bar.AddComponent<ImageMeter>();
		}
		return meters;
	}

	// The meters' mean height (low under 30, high over 60), and whether they are dark.
	static void WatchMeters(string label, ImageMeter[] meters)
	{
		Watch.Add(label, () =>
		{
			float h = 0f;
			foreach (ImageMeter m in meters)
				h += m.GetComponent<RectTransform>().sizeDelta.y / meters.Length;
			return (h < 30f ? "low" : h > 60f ? "high" : "between") + (meters[0].GetComponent<Image>().color.a < 0.5f ? ", dark" : "");
		});
	}

	// The small cave's lab corner. What the player uses stands in a row 2 units behind a place 5 units to his left
	// (out of the way of his runs there): the lamp, the terminal (its menu switches the scanner and the O2 extractor,
	// which nothing else reaches) and the record player. Half right ahead 4.5 units off, the scanner over a specimen
	// lying in its beam; beyond, the extractor, the clock, the security camera, the server, the hologram and a
	// marking on the wall that the investigate mode shows.
	static void BuildCaveLab()
	{
		const string level = "CaveSmall";
		Vector3 spawn = LevelScenes.SpawnPosition(level, "SpawnPointIntroduction");
		GameObject lamp = Guid(Usable("TableLamp1", spawn + new Vector3(-4f, 0f, -2f), typeof(PowerConsumer), typeof(Activate_tablelamp)), "cavesmall-table-lamp");
		ShadowRenderCheck lampLight = Prop("Light", lamp.transform, lamp.transform.position + Vector3.up, typeof(Light), typeof(ShadowRenderCheck)).GetComponent<ShadowRenderCheck>();
		Wake(lamp);
		Watch.Add("Table lamp", () => (bool)CreatureObjects.Own(lampLight, "isOn") ? "on" : "off");

		ComputerInterface terminal = WorldObjects.BuildTerminal("CaveLabTerminal1", "Cave Lab Terminal", spawn + new Vector3(-5f, 0f, -2f)).GetComponent<ComputerInterface>();
		Watch.Add("[CaveLabTerminal1]", () => terminal.ScreenText.enabled ? WorldObjects.Plain(terminal.ScreenText.text) : "");

		GameObject record = Guid(Usable("RecordPlayer1", spawn + new Vector3(-6f, 0f, -2f), typeof(Activate_oldlabrecorddisplay1)), "cavesmall-record-player");
		Transform vinyl = Prop("Vinyl", record.transform, record.transform.position).transform;
		record.GetComponent<Activate_oldlabrecorddisplay1>().Songs = new[] { SequenceScenes.Clip("OldSong1", 30f), SequenceScenes.Clip("OldSong2", 30f) };
		Wake(record);
		Func<string> vinylSpin = Spin(vinyl, 8f);
		Watch.Add("Record player", () =>
		{
			AudioSource song = Sound(record, "_player");
			return (song.isPlaying ? "playing " + song.clip.name : "silent") + ", the vinyl " + vinylSpin();
		});

		GameObject scanner = Prop("CaveLabScanner1", null, LevelScenes.NearSpawn(level, 45f, 4.5f) + Vector3.up * 1.5f, typeof(Activate_oldlabequipment3));
		Light spot = Prop("Spotlight", scanner.transform, scanner.transform.position, typeof(Light)).GetComponent<Light>();
		GameObject beam = Prop("ScanBeam", scanner.transform, scanner.transform.position + Vector3.down, typeof(ParticleSystem), typeof(Activate_oldlabequipment3particles));
		WorldObjects.Box(beam, new Vector3(1f, 1f, 1f)).isTrigger = true;
		beam.layer = LayerMask.NameToLayer("Ignore Raycast");
		GameObject specimen = Prop("Specimen1", null, beam.transform.position, typeof(Rigidbody), typeof(BoxCollider));
		specimen.GetComponent<Rigidbody>().isKinematic = true;
		specimen.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		Wake(specimen);
		Wake(scanner);
		Activate_oldlabequipment3 scan = scanner.GetComponent<Activate_oldlabequipment3>();
		ParticleSystem beamParticles = beam.GetComponent<ParticleSystem>();
		Watch.Add("Scanner", () => !spot.enabled ? "off" : "sweeping to the " + (((Vector3)CreatureObjects.Own(scan, "dir")).x > scanner.transform.position.x ? "east" : "west")
			+ (beamParticles.enableEmission ? ", its beam glittering over the specimen" : ""));

		GameObject extractor = Prop("O2Extractor1", null, LevelScenes.NearSpawn(level, 60f, 6f) + Vector3.up, typeof(Animate_oldlabequipment1));
		Prop("Spinner", extractor.transform, extractor.transform.position);
		Animate_oldlabequipment1 o2 = extractor.GetComponent<Animate_oldlabequipment1>();
		o2.SpinnerLight = Prop("SpinnerLight", extractor.transform, extractor.transform.position, typeof(Light)).GetComponent<Light>();
		Wake(extractor);
		Watch.Add("O2 extractor", () => o2.getCurrentOperation());

		GameObject clock = Prop("MasterClock1", null, spawn + new Vector3(6f, 3f, 4f), typeof(MasterClock));
		Transform hand = Prop("Hand", clock.transform, clock.transform.position).transform;
		Wake(clock);
		Watch.Add("Wall clock", () => string.Format("{0}:{1:00}, its hand at {2:0}", GameTime.GetInstance().GetHours(), GameTime.GetInstance().GetMinutes(), hand.localEulerAngles.x));

		GameObject camera = Prop("OldLabCamera1", null, spawn + new Vector3(5f, 4f, 5f), typeof(OldLabCamera1));
		OldLabCamera1 cam = camera.GetComponent<OldLabCamera1>();
		cam.spotlight = Prop("Spotlight", camera.transform, camera.transform.position, typeof(Light)).GetComponent<Light>();
		Wake(camera);
		Watch.Add("Security camera", () => cam.spotlight.enabled ? "sweeping, its spotlight on" : "still at " + Steps(camera.transform.eulerAngles.z, 10f) + " degrees, its spotlight off");

		GameObject server = Guid(Prop("ComputerServer1", null, spawn + new Vector3(7f, 1f, 5f), typeof(GameDataSerializable), typeof(PowerConsumer), typeof(ComputerServer)), "cavesmall-server");
		Wake(server);
		Watch.Add("Server", () => Sound(server, "_server").isPlaying ? "humming" : "silent");

		GameObject emitter = Prop("HologramEmitter1", null, spawn + new Vector3(4f, 1f, 6f), typeof(HologramEmitter));
		Transform hologram = Prop("Hologram", emitter.transform, emitter.transform.position + Vector3.up).transform;
		emitter.GetComponent<HologramEmitter>().Hologram = hologram;
		Wake(emitter);
		float facing = 0f, turned = 0f;
		Watch.Add("Hologram", () =>
		{
			float now = Mathf.Atan2(hologram.forward.x, hologram.forward.z) * Mathf.Rad2Deg;
			turned += Mathf.DeltaAngle(facing, now);
			facing = now;
			return "full turns: " + Mathf.FloorToInt(turned / 360f);
		});

		GameObject marking = Prop("WallMarking1", null, spawn + new Vector3(3f, 2f, 7f), typeof(MeshRenderer), typeof(InvestigationMaterialSwapper));
		marking.GetComponent<MeshRenderer>().sharedMaterial = Named("RockWall");
		marking.GetComponent<InvestigationMaterialSwapper>().InvestigateMaterial = Named("RevealedMarking");
		Wake(marking);
		Renderer markingRenderer = marking.GetComponent<Renderer>();
		Watch.Add("Wall marking", () => markingRenderer.sharedMaterial.name);
	}

	// Something the player uses (Activatable): its box is what his sight finds.
	static GameObject Usable(string name, Vector3 at, params Type[] components)
	{
		GameObject go = Prop(name, null, at, components);
		if (!go.GetComponent<Activatable>())
			go.AddComponent<Activatable>();
		go.AddComponent<GameDataSerializable>();
		WorldObjects.Box(go, new Vector3(0.6f, 4f, 0.6f));
		return go;
	}

	static string ColourName(Color c)
	{
		return c == Color.green ? "green" : c == Color.blue ? "blue" : c == Color.yellow ? "yellow" : c.ToString();
	}

	// Whether T turns, over the last 6 frames: still, turning, or at full speed (FULL degrees a frame).
	static Func<string> Spin(Transform t, float full)
	{
		Quaternion last = t.rotation;
		string spin = "still";
		return () =>
		{
			if (Time.frameCount % 6 != 0)
				return spin;
			float turn = Quaternion.Angle(last, t.rotation) / 6f;
			last = t.rotation;
			return spin = turn < 0.01f ? "still" : turn > full * 0.75f ? "spinning" : "turning";
		};
	}

	// The small cave's working parts: the measuring device on its pipe ahead and to the left; a robotic arm on a
	// base that turns while he stands in its trigger 2.5 units to his left; and a monitor on a track 6 units ahead
	// that follows him across, with a robotic arm that swings while it tracks him.
	static void BuildCave()
	{
		const string level = "CaveSmall";
		Vector3 spawn = LevelScenes.SpawnPosition(level, "SpawnPointIntroduction");
		GameObject gauge = Prop("Cave1MeasuringDevice1", null, spawn + new Vector3(-5f, 0f, 6f), typeof(Animate_cave1measuringdevice));
		Mesh pipeMesh = new Mesh();
		pipeMesh.bounds = new Bounds(Vector3.zero, new Vector3(0.2f, 6f, 0.2f));
		Prop("Pipe", gauge.transform, gauge.transform.position, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>().sharedMesh = pipeMesh;
		Transform device = Prop("Device", gauge.transform, gauge.transform.position).transform;
		Wake(gauge);
		Animate_cave1measuringdevice amd = gauge.GetComponent<Animate_cave1measuringdevice>();
		Watch.Add("Measuring device", () => ((bool)CreatureObjects.Own(amd, "isDeviceActive") ? "moving " : "resting ") + ((Vector3)CreatureObjects.Own(amd, "lastDir") == (Vector3)CreatureObjects.Own(amd, "deviceTop") ? "up" : "down")
			+ ", at " + Mathf.RoundToInt(device.position.y - spawn.y));

		GameObject baseGo = Prop("TurningBase1", null, LevelScenes.NearSpawn(level, -90f, 2.5f), typeof(RotateObjectTrigger));
		WorldObjects.Box(baseGo, new Vector3(2f, 4f, 2f)).isTrigger = true;
		baseGo.layer = LayerMask.NameToLayer("Ignore Raycast");
		RotateObjectTrigger rot = baseGo.GetComponent<RotateObjectTrigger>();
		RoboticArm arm1 = Arm("RoboticArm1", baseGo.transform);
		arm1.ParentRotationObject = rot;
		Wake(baseGo);
		Func<bool> baseBusy = Lately(rot.IsRotating), arm1Busy = Lately(() => (bool)CreatureObjects.Own(arm1, "isRotating"));
		Watch.Add("Turning base", () => (baseBusy() ? "swinging" : "at rest") + ", its arm " + (arm1Busy() ? "swinging" : "still"));

		GameObject track = Prop("StraightTrackMonitor1", null, spawn + new Vector3(0f, 3f, 6f), typeof(StraightTrackMonitor));
		StraightTrackMonitor stm = track.GetComponent<StraightTrackMonitor>();
		stm.MonitorObject = Prop("Monitor", track.transform, track.transform.position).transform;
		stm.StartTrack = Prop("StartTrack", track.transform, track.transform.position + Vector3.right * 4f).transform;
		stm.EndTrack = Prop("EndTrack", track.transform, track.transform.position + Vector3.left * 4f).transform;
		stm.FollowXAxis = true;
		RoboticArm arm2 = Arm("RoboticArm2", stm.MonitorObject);
		arm2.ParentStraightTrack = stm;
		Wake(track);
		Func<bool> arm2Busy = Lately(() => (bool)CreatureObjects.Own(arm2, "isRotating"));
		Watch.Add("Track monitor", () => "at " + Mathf.RoundToInt(stm.MonitorObject.position.x - spawn.x) + ", its arm " + (arm2Busy() ? "swinging" : "still"));
	}

	// Whether BUSY held at some time in the last 2.5 s: a part that swings, pauses and swings again is at work.
	static Func<bool> Lately(Func<bool> busy)
	{
		float last = -10f;
		return () =>
		{
			if (busy())
				last = Time.time;
			return Time.time - last < 2.5f;
		};
	}

	// A robotic arm under PARENT, swinging up to 90 degrees about its y axis.
	static RoboticArm Arm(string name, Transform parent)
	{
		RoboticArm arm = Prop(name, parent, parent.position + Vector3.up, typeof(RoboticArm)).GetComponent<RoboticArm>();
		arm.AxisMax = 90f;
		return arm;
	}

	// The storage (Quadrant 8): display panels beside the storage terminal, dark until its "Storage Power" brings
	// the level's energy back; Interact then shows their next screen. Water on the floor before the player.
	static void BuildStorage()
	{
		const string level = "Storage1";
		GameObject display = Guid(Usable("DisplayPanels1", LevelScenes.NearSpawn(level, 110f, 2f), typeof(PowerConsumer), typeof(Cullee), typeof(Activate_oldlabdisplaypanels1)), "storage1-display-panels");
		Activate_oldlabdisplaypanels1 panels = display.GetComponent<Activate_oldlabdisplaypanels1>();
		string[] screens = { "StatusScreen", "MapScreen", "LogScreen" };
		Color[] colours = { Color.green, Color.blue, Color.yellow };
		panels.Displays = new DisplayPanel[3];
		for (int i = 0; i < 3; i++)
		{
			panels.Displays[i] = new DisplayPanel();
			panels.Displays[i].panel1 = new Texture2D();
			panels.Displays[i].panel1.name = screens[i];
			panels.Displays[i].panel2 = new Texture2D();
			panels.Displays[i].lightColor = colours[i];
			panels.Displays[i].sound = SequenceScenes.Clip(screens[i] + "Sound", 3f);
		}
		Renderer screen = Prop("DisplayPanel1", display.transform, display.transform.position, typeof(MeshRenderer)).GetComponent<Renderer>();
		Renderer background = Prop("DisplayPanel2", display.transform, display.transform.position, typeof(MeshRenderer)).GetComponent<Renderer>();
		panels.DisplayLight = Prop("DisplayLight", display.transform, display.transform.position, typeof(Light)).GetComponent<Light>();
		Wake(display);
		Watch.Add("Display panels", () => !panels.DisplayLight.enabled ? "dark" : screen.material.mainTexture.name + ", its light " + ColourName(panels.DisplayLight.color)
			+ (background.material.GetTextureOffset("_MainTex").y > 0f ? ", its background scrolling" : ""));


		// Water on the floor: a film of it before the player, where what drops in splashes and what lies in it
		// ripples the surface while he is near.
		GameObject water = Prop("FloorWater1", null, LevelScenes.NearSpawn(level, 0f, 1.2f) + new Vector3(0f, -0.75f, 0f), typeof(WaterCollider));
		water.layer = LayerMask.NameToLayer("Water");
		WorldObjects.Box(water, new Vector3(1.6f, 0.5f, 0.8f)).isTrigger = true;
		WaterCollider wc = water.GetComponent<WaterCollider>();
		wc.WaterSplashParticleSystemPrefab = Prop("WaterSplash", water.transform, water.transform.position, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		GameObject surface = Prop("Surface", water.transform, water.transform.position + new Vector3(0f, -0.35f, 0f), typeof(WaterRipple));
		WorldObjects.Box(surface, new Vector3(1.6f, 0.2f, 0.8f));
		GameObject ripple = Prop("Ripple", surface.transform, surface.transform.position, typeof(MeshRenderer));
		surface.GetComponent<WaterRipple>().RipplePrefab = ripple.transform;
		Wake(water);
		ripple.SetActive(false);
		Watch.Add("Floor water", () =>
		{
			ParticleSystem splash = (ParticleSystem)CreatureObjects.Own(wc, "waterParticleSystem");
			bool rippling = false;
			foreach (Transform t in surface.transform)
				rippling |= t != ripple.transform && t.gameObject.activeSelf;
			string now = (splash.particleCount > 0 ? ", splashing" : "") + (Sound(splash.gameObject, "_wateraudio").isPlaying ? ", a splash heard" : "") + (rippling ? ", rippling" : "");
			return now == "" ? "still" : now.Substring(2);
		});
	}

	// Nataliya's NXT3 bomb in Storage2, on a stand half right behind the player: taken up undefused, it kills him,
	// and the blast (PlayerExplosionEffect, found by its tag) goes off before him, throwing the crates around him.
	static void BuildBombBlast()
	{
		const string level = "Storage2";
		GameObject bomb = Guid(Prop("NXT3Bomb1", null, LevelScenes.NearSpawn(level, 150f, 1.5f), typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer),
			typeof(GameDataSerializable), typeof(InventoryItem), typeof(Activatable)), "storage2-nxt3-bomb");
		bomb.layer = LayerMask.NameToLayer("Clues");
		bomb.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
		Wake(bomb);
		LevelScenes.Stand(bomb);
		GameObject blast = Prop("PlayerExplosionEffect", null, Vector3.zero, typeof(ParticleSystem), typeof(PlayerExplosionEffect));
		blast.tag = "PlayerExplosionEffect";
		Wake(blast);
		Rigidbody[] crates = new Rigidbody[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject crate = Prop("Crate" + (i + 1), null, LevelScenes.NearSpawn(level, 120f + 60f * i, 4f) + Vector3.down * 0.6f, typeof(Rigidbody), typeof(BoxCollider));
			crate.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
			crates[i] = Wake(crate).GetComponent<Rigidbody>();
		}
		ParticleSystem fire = blast.GetComponent<ParticleSystem>();
		Watch.Add("Bomb blast", () => fire.isPlaying ? "going off " + Vector3.Distance(blast.transform.position, WorldObjects.PlayerPart<PlayerManager>().transform.position).ToString("0") + " unit before the player"
			+ (Sound(blast, "_explosion").isPlaying ? ", its roar heard" : "") : "none");
		Watch.Add("Crates", () => Array.FindAll(crates, c => c.velocity.magnitude > 0.5f).Length + " of 3 thrown");
	}

	// The main menu's camera: the splash screen under it, sized to fill its view wherever it moves (MainMenu keeps
	// it as SplashViewport), and its colour grading table made from its LUT as it wakes.
	static void BuildSplash()
	{
		GameObject camera = GameObject.Find("MainCamera");
		GameObject splash = Prop("SplashViewport", camera.transform, camera.transform.position, typeof(MeshRenderer), typeof(FillViewport));
		UnityEngine.Object.FindObjectOfType<MainMenu>().SplashViewport = splash.GetComponent<FillViewport>();
		splash.SetActive(true);
		Transform cam = camera.transform;
		Watch.Add("Splash viewport", () => string.Format("{0:0.00} x {1:0.00}, {2:0.0} before the camera, {3}facing its way", splash.transform.localScale.x,
			splash.transform.localScale.y, Vector3.Dot(splash.transform.position - cam.position, cam.forward), Quaternion.Angle(splash.transform.rotation, cam.rotation) < 0.1f ? "" : "not "));
		camera.AddComponent<ColorCorrectionLookup>();
		camera.AddComponent<ColorCorrectionLutFix>().LUT = new Texture2D();
		Watch.Add("Colour grading", () => "table from " + camera.GetComponent<ColorCorrectionLookup>().basedOnTempTex);
	}

	// The dream: a zone 3 units to the player's left that bursts into an explosion the first time he walks in,
	// and beside the monitor a display whose four meters light yellow one after another, over and over.
	static void BuildDream()
	{
		GameObject zone = Guid(Prop("DreamTriggerZone1", null, new Vector3(-3f, 0f, 0f), typeof(GameDataSerializable), typeof(DreamTriggerZone)), "dream-trigger-zone");
		WorldObjects.Box(zone, new Vector3(2f, 4f, 2f)).isTrigger = true;
		DreamTriggerZone dtz = zone.GetComponent<DreamTriggerZone>();
		dtz.ExplosionParticles = Prop("ExplosionParticles", zone.transform, zone.transform.position, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		Wake(zone);
		Watch.Add("Dream zone", () => (dtz.ExplosionParticles.isPlaying ? "exploding" : "quiet") + (((AudioSource)CreatureObjects.Own(dtz, "fxAudio")).isPlaying ? ", its blast heard" : "")
			+ (GameDataManager.GetInstance().GetData(zone, false) ? ", triggered" : ""));

		GameObject display = Prop("DreamDisplay1", null, new Vector3(3f, 2f, 4f), typeof(DreamDisplaySequence));
		ImageMeter[] meters = Meters(display.transform, 4);
		display.GetComponent<DreamDisplaySequence>().ImageMeterSequence = meters;
		Wake(display);
		Watch.Add("Dream display", () => Array.FindAll(meters, m => m.GetComponent<Image>().color.a > 0.5f).Length + " of 4 meters lit");
	}
}
