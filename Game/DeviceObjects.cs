using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// What the start registers for the devices and media: cameras, screens and the gallery, audio logs, the radio
// and the antenna, tablets, the triangulation device, the analyzer drone, scanners, grenades and wall mounts.
// Each stands in the level its story fits, near the spawn point of a new game where the player's sight finds it
// after a turn, at bearings the other parts leave free. Watch lines in the output tell how they go.
public static class DeviceObjects
{
	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	public static void Register()
	{
		Scenes.AddTo("Hibernation", BuildMainQuarters);
		Scenes.AddTo("Lab1", BuildLab);
		// The cave's scanning booths, one behind the other behind the spawn point.
		Scenes.AddTo("CaveSmall", () => Scanner("HealthScanBooth", typeof(HealthScan), LevelScenes.NearSpawn("CaveSmall", 180f, 3f)));
		Scenes.AddTo("CaveSmall", () => Scanner("EquipmentScanBooth", typeof(EquipmentScan), LevelScenes.NearSpawn("CaveSmall", 180f, 6f)));
		Scenes.AddTo("Storage2", BuildStorage);
		Scenes.AddTo("Storage1", BuildExtinguisherMount);
		Scenes.AddTo("Storage1", BuildIonBomb);
		Scenes.AddTo("LandingSite", BuildLandingSite);
		Scenes.AddTo("Canyon", BuildTriangulation);
		Scenes.AddTo("CaveMain", BuildCave);
		Scenes.AddTo("Bioreserve1", BuildBioreserve);
		// The grenades as the player's test items are spawned (by name, under Resources/RuntimeSpawn).
		Resources.RegisterPrefab("RuntimeSpawn/SonicGrenade1", () => Scenes.Wake(Ready(SonicGrenade("SonicGrenade1", Vector3.zero))));
		Resources.RegisterPrefab("RuntimeSpawn/SmokeGrenade", () => Scenes.Wake(Ready(SmokeGrenade("SmokeGrenade", Vector3.zero))));
	}

	// The main quarters: the briefing terminal half right (its slideshow on the screen behind it), a movie
	// on the wall above, and the VR helmet on a stand behind to the left.
	static void BuildMainQuarters()
	{
		BuildBriefing(LevelScenes.NearSpawn("Hibernation", 67f, 2f));
		BuildMovie(LevelScenes.NearSpawn("Hibernation", 67f, 3f) + new Vector3(0f, 2f, 0f));
		PlayerPrefab.PlaceItem("Hibernation", "VRHelmet1", LevelScenes.NearSpawn("Hibernation", -112f, 2f));
		Watch.Add("VR helmet", () =>
		{
			VRHelmet vr = WorldObjects.PlayerPart<VRHelmet>();
			return vr.isActiveAndEnabled && (bool)CreatureObjects.Own(vr, "isActive") ? WorldObjects.Plain(vr.VRMenuText.text) : "not worn";
		});
	}

	// A terminal whose menu plays the mission briefing (VIDEO_INSTANT_PLAY) on its slideshow screen: two
	// segments, the second with the code of the player's tablet; watching it to the end sets the key
	// finish_watching_briefing_video.
	static void BuildBriefing(Vector3 at)
	{
		ComputerInterface ci = WorldObjects.BuildTerminal("BriefingTerminal1", "Mission Briefing", at).GetComponent<ComputerInterface>();
		GameObject screen = WorldObjects.Make("BriefingScreen", null, at + (at - LevelScenes.SpawnPosition("Hibernation", "SpawnPointIntroduction")).normalized,
			typeof(MeshRenderer), typeof(SlideshowVideo));
		screen.GetComponent<MeshRenderer>().sharedMaterial = new Material();
		WorldObjects.Make("ScreenText", screen.transform, screen.transform.position, typeof(TextMeshPro));
		SlideshowVideo slideshow = screen.GetComponent<SlideshowVideo>();
		MockVideoPlaybackGroup briefing = new MockVideoPlaybackGroup();
		briefing.mockVideoSegments = new MockVideoSegment[]
		{
			Segment("Welcome back, Sebastian", "Your hibernation is over.\nThe main quarters are short of power.\nRestore it with a battery cell.", 4f, null),
			Segment("Your tablet: [PIN]", "Keep this code.", 2f, "finish_watching_briefing_video")
		};
		slideshow.MockVideoPlaybacks = new MockVideoPlaybackGroup[] { briefing };
		Scenes.Wire(screen);
		slideshow.ParentAudioSource = null;
		Scenes.Wake(screen);
		ci.MoviePlayback = slideshow;
		Watch.Add("[BriefingTerminal1]", () => ci.ScreenText.enabled ? WorldObjects.Plain(ci.ScreenText.text) : "");
		Watch.Shown(screen.GetComponentInChildren<TextMeshPro>(), "Briefing screen");
	}

	static MockVideoSegment Segment(string title, string text, float seconds, string finishKey)
	{
		MockVideoSegment s = new MockVideoSegment();
		s.titleText = title;
		s.displayText = text;
		s.audioFile = SequenceScenes.Clip(title, seconds);
		s.backgroundImage = new Texture2D();
		s.triggerPDKOnFinish = finishKey;
		return s;
	}

	// A movie on a screen of the main quarters (a UI image): black for a moment, then playing with its sound.
	static void BuildMovie(Vector3 at)
	{
		GameObject canvas = WorldObjects.Make("MovieCanvas", null, at, typeof(Canvas));
		GameObject screen = WorldObjects.Make("MovieScreen", canvas.transform, at, typeof(RawImage), typeof(AudioSource), typeof(PlayMovie));
		MovieTexture movie = new MovieTexture();
		movie.name = "QuadrantEightWelcome";
		movie.audioClip = SequenceScenes.Clip(movie.name, 30f);
		screen.GetComponent<PlayMovie>().VideoTexture = movie;
		Scenes.Wake(Scenes.Wire(canvas));
		RawImage image = screen.GetComponent<RawImage>();
		Watch.Add("Movie screen", () => image.color == Color.black ? "black" : image.texture ? "showing " + image.texture.name + (movie.isPlaying ? ", playing" : "") : "blank");
	}

	// The laboratory: the drawer holding the magazine tablet half left, the electron microscope's two dials half right
	// (out of the way half left), a monitor behind to the right, the datagraph's query pulse flying off ahead.
	static void BuildLab()
	{
		BuildMicroscope(LevelScenes.NearSpawn("Lab1", 30f, 2.4f), LevelScenes.NearSpawn("Lab1", 42f, 2.4f));
		BuildMagazineDrawer(LevelScenes.NearSpawn("Lab1", -60f, 2f));
		BuildMonitor(LevelScenes.NearSpawn("Lab1", 115f, 2f));
		GameObject query = WorldObjects.Make("DatagraphQuery", null, LevelScenes.NearSpawn("Lab1", 0f, 1f) + Vector3.up, typeof(DatagraphQuery));
		Scenes.Wake(query);
		BuildSmokeGrenade(LevelScenes.NearSpawn("Lab1", 160f, 2f));
		Vector3 from = query.transform.position, last = from;
		Watch.Add("Datagraph query", () =>
		{
			if (!query)
				return string.Format("gone {0:0} units out", Vector3.Distance(from, last));
			last = query.transform.position;
			return "flying ahead";
		});
	}

	// The electron microscope: its image and two dials, the first panning it along x (and keeping the saved
	// offsets), the second along y; each turn pans it a little, and a find lies at x 2.3 to 2.7, y 0.45 to 0.75.
	static void BuildMicroscope(Vector3 xAt, Vector3 yAt)
	{
		GameObject image = WorldObjects.Make("ElectronImage", null, (xAt + yAt) / 2f + Vector3.up, typeof(MeshRenderer));
		image.GetComponent<MeshRenderer>().sharedMaterial = new Material();
		Scenes.Wake(image);
		ElectronMicroscopeDial[] dials = new ElectronMicroscopeDial[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject dial = WorldObjects.Make(i == 0 ? "ElectronMicroscopeDialX" : "ElectronMicroscopeDialY", null, i == 0 ? xAt : yAt,
				typeof(Activatable), typeof(GameDataSerializable), typeof(ElectronMicroscopeDial));
			WorldObjects.Box(dial, new Vector3(0.3f, 4f, 0.3f));
			dial.GetComponent<GameDataSerializable>().GUID = "lab-electron-microscope-" + (i == 0 ? "x" : "y");
			dials[i] = dial.GetComponent<ElectronMicroscopeDial>();
			dials[i].ElectronImage = image.GetComponent<MeshRenderer>();
			dials[i].IsXAxis = i == 0;
		}
		dials[0].PairedDial = dials[1];
		dials[1].PairedDial = dials[0];
		foreach (ElectronMicroscopeDial d in dials)
			Scenes.Wake(WorldObjects.Wire(d.gameObject));
		Watch.Add("Electron microscope", () => dials[0].IsBusy() || dials[1].IsBusy() ? "turning" : string.Format("image at x {0:0.00}, y {1:0.00}", CreatureObjects.Own(dials[0], "xOffset"),
			CreatureObjects.Own(dials[1], "yOffset")) + (Data.HasData("lab-electron-microscope-x_electron_microscope_mystery")
			|| Data.HasData("lab-electron-microscope-y_electron_microscope_mystery") ? "; the find seen" : ""));
	}

	// A drawer: Interact slides the magazine tablet in it out into the player's hands (ExamineObjectTrigger),
	// once. The tablet keeps facing him while held; the action it offers swipes to its next page, taking a
	// swipe's sound to slide over.
	static void BuildMagazineDrawer(Vector3 at)
	{
		GameObject drawer = WorldObjects.Make("MagazineDrawer", null, at, typeof(Activatable), typeof(GameDataSerializable), typeof(ExamineObjectTrigger));
		WorldObjects.Box(drawer, new Vector3(0.6f, 4f, 0.6f));
		drawer.GetComponent<GameDataSerializable>().GUID = "lab-magazine-drawer";
		Vector3 toward = (LevelScenes.SpawnPosition("Lab1", "SpawnPointIntroduction") - at).normalized;
		ExamineObjectTrigger trigger = drawer.GetComponent<ExamineObjectTrigger>();
		trigger.Positions = new Vector3[] { toward * 0.2f, toward * 0.5f + Vector3.up * 0.3f };

		GameObject tablet = WorldObjects.Make("SpacetimeMagazineTablet", null, at, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer),
			typeof(GameDataSerializable), typeof(RigidbodyAudio), typeof(Cullee), typeof(Activatable), typeof(MagazineTablet), typeof(FacePlayerTablet),
			typeof(ExamineFocusObject), typeof(ExamineScreenHandler));
		tablet.layer = LayerMask.NameToLayer("Ignore Raycast");
		tablet.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.05f, 0.4f);
		tablet.GetComponent<Rigidbody>().isKinematic = true;
		tablet.GetComponent<GameDataSerializable>().GUID = "lab-spacetime-magazine-tablet";
		ExamineFocusObject focus = tablet.GetComponent<ExamineFocusObject>();
		focus.FacePlayer = true;
		focus.FOVModifier = 1.05f;
		focus.PlayerExamineDistance = 0.07f;
		MagazineTablet magazine = tablet.GetComponent<MagazineTablet>();
		magazine.Pages = Textures("SpacetimePage", 15);
		magazine.SwipeAudio = new AudioClip[] { SequenceScenes.Clip("Swipe", 0.3f) };
		Transform canvas = CreatureObjects.Child(tablet.transform, "Canvas", typeof(RectTransform), typeof(Canvas));
		CreatureObjects.Child(canvas, "Mask", typeof(RectTransform), typeof(Image), typeof(Mask));
		magazine.RawPages = new RawImage[3];
		for (int i = 0; i < 3; i++)
		{
			magazine.RawPages[i] = CreatureObjects.Child(canvas, "Page" + i, typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
			magazine.RawPages[i].transform.localPosition = new Vector3((i - 1) * 0.3f, 0f, 0f);
		}
		tablet.GetComponent<ExamineScreenHandler>().ExamineScreenObjects = new Transform[] { canvas };
		CreatureObjects.Wire(tablet);
		tablet.GetComponent<RigidbodyAudio>().OnExamineSebDialogue = null;
		trigger.ExamineObject = tablet.transform;
		Scenes.Wake(tablet);
		Scenes.Wake(WorldObjects.Wire(drawer));
		Watch.Add("Magazine tablet", () =>
		{
			PlayerManager pm = WorldObjects.PlayerPart<PlayerManager>();
			if (!pm.HasExamineObject() || pm.GetExamineObject().GetTransform() != tablet.transform)
				return "page " + magazine.RawPages[1].texture.name;
			float off = Vector3.Angle(tablet.transform.forward, pm.GetPlayerCamera().transform.position - tablet.transform.position);
			return "page " + magazine.RawPages[1].texture.name + ", held" + (off < 10f ? " facing the player" : "");
		});
	}

	// A monitor whose input trigger shows its text while its power lasts; the trigger puts itself on Ignore Raycast,
	// which the player's sight passes, so the lab terminal's menu activates it by name (TRIGGER_ACTIVATE).
	static void BuildMonitor(Vector3 at)
	{
		GameObject monitor = WorldObjects.Make("LabMonitor1", null, at, typeof(PowerConsumer), typeof(GameDataSerializable));
		monitor.GetComponent<GameDataSerializable>().GUID = "lab-monitor-1";
		GameObject input = WorldObjects.Make("MonitorInputTrigger", monitor.transform, at, typeof(Activatable), typeof(MonitorInputTrigger));
		WorldObjects.Box(input, new Vector3(0.6f, 4f, 0.6f)).isTrigger = true;
		GameObject canvas = WorldObjects.Make("Canvas", monitor.transform, at + Vector3.up, typeof(Canvas));
		Text text = WorldObjects.Make("ScreenText", canvas.transform, at + Vector3.up, typeof(Text)).GetComponent<Text>();
		text.text = "Specimen 14: cell walls intact";
		text.enabled = false;
		input.GetComponent<MonitorInputTrigger>().ScreenText = text;
		Scenes.Wake(WorldObjects.Wire(monitor));
		Watch.Add("Lab monitor", () => text.enabled ? text.text : "dark");
	}

	// A smoke grenade behind the player: taken up and set off, its fuse burns (its sound's length), its smoke
	// plays, and while it plays it hides the player (from the security bots) whenever more than two of its
	// particles are within his body.
	static void BuildSmokeGrenade(Vector3 at)
	{
		GameObject go = Place(SmokeGrenade("SmokeGrenade1", at));
		SmokeGrenade smoke = go.GetComponent<SmokeGrenade>();
		ParticleSystem cloud = go.transform.Find("Fuse/Smoke Particle System").GetComponent<ParticleSystem>();
		Activatable use = go.GetComponent<Activatable>();
		Watch.Add("SmokeGrenade1", () => (!(bool)CreatureObjects.Own(smoke, "exploded") ? "safe" : cloud.isPlaying ? "smoking" : use.enabled ? "lit" : "spent")
			+ ((bool)CreatureObjects.Own(WorldObjects.PlayerPart<PlayerManager>(), "isHidden") ? "; the player hidden" : ""));
	}

	// A smoke grenade (inactive): its fuse (particles, with the smoke under them, played with them) and the
	// fuse's light.
	static GameObject SmokeGrenade(string name, Vector3 at)
	{
		GameObject go = CreatureObjects.Throwable(name, at, typeof(SmokeGrenade));
		go.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		Transform fuse = WorldObjects.Make("Fuse", go.transform, at, typeof(ParticleSystem)).transform;
		ParticleSystem cloud = WorldObjects.Make("Smoke Particle System", fuse, at, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		foreach (ParticleSystem ps in new[] { fuse.GetComponent<ParticleSystem>(), cloud })
		{
			ps.loop = false;
			ps.playOnAwake = false;
		}
		// Its smoke billows out all round, slowly, each puff for 8 s: a cloud some 7 units across where it lies.
		cloud.emissionRate = 100f;
		cloud.startLifetime = 8f;
		cloud.startSpeed = 0.4f;
		ParticleSystem.ShapeModule shape = cloud.shape;
		shape.shapeType = ParticleSystemShapeType.Sphere;
		shape.radius = 0.5f;
		WorldObjects.Make("FuseLight", go.transform, at, typeof(Light));
		go.GetComponent<SmokeGrenade>().FuseSound = SequenceScenes.Clip("SmokeFuse", 2f);
		return go;
	}

	// A scanning booth the player walks into (its trigger): its light flashes and the Central AI, through the
	// level's speaker, names what his state calls for (HealthScan: low health, stamina or oxygen; EquipmentScan:
	// a missing helmet, boot or suit), once in 30 s.
	static void Scanner(string name, Type scan, Vector3 at)
	{
		GameObject booth = WorldObjects.Make(name, null, at, scan);
		WorldObjects.Box(booth, new Vector3(1.5f, 4f, 1.5f)).isTrigger = true;
		booth.layer = LayerMask.NameToLayer("Ignore Raycast");
		Light light = WorldObjects.Make("ScanLight", booth.transform, at + Vector3.up * 2f, typeof(Light)).GetComponent<Light>();
		Transform scanner = WorldObjects.Make("Scanner", booth.transform, at + Vector3.up * 2f).transform;
		if (scan == typeof(HealthScan))
		{
			booth.GetComponent<HealthScan>().ScanLight = light;
			booth.GetComponent<HealthScan>().HealthScanner = scanner;
		}
		else
		{
			booth.GetComponent<EquipmentScan>().ScanLight = light;
			booth.GetComponent<EquipmentScan>().EquipmentScanner = scanner;
		}
		Scenes.Wake(CreatureObjects.Wire(booth));
		int flashes = 0;
		bool was = light.enabled;
		Watch.Add(name, () =>
		{
			if (light.enabled != was)
				flashes++;
			was = light.enabled;
			return flashes == 0 ? "waiting" : flashes < 5 ? "scanning" : "scanned";
		});
	}

	// The storage: the maintenance radio half right (playing from the start; the apparition turns it on and
	// warps it, and once she has been seen it warps and stops as soon as it plays), an audio log to the right,
	// the surveillance monitor half left.
	static void BuildStorage()
	{
		GameObject radioGo = WorldObjects.Make("MaintenanceRadio1", null, LevelScenes.NearSpawn("Storage2", 60f, 2f), typeof(Activatable),
			typeof(GameDataSerializable), typeof(MaintenanceRadio));
		WorldObjects.Box(radioGo, new Vector3(0.4f, 4f, 0.4f));
		radioGo.GetComponent<GameDataSerializable>().GUID = "storage2-maintenance-radio";
		MaintenanceRadio radio = radioGo.GetComponent<MaintenanceRadio>();
		radio.RadioClips = new AudioClip[] { SequenceScenes.Clip("RadioSong1", 8f), SequenceScenes.Clip("RadioSong2", 8f) };
		radio.StopOnPDK = "saw_storage_apparition";
		Scenes.Wake(WorldObjects.Wire(radioGo));
		ApparitionEvent apparition = GameObject.Find("Apparition1").GetComponent<ApparitionEvent>();
		apparition.MaintRadio = radio;
		Watch.Add("Maintenance radio", () =>
		{
			AudioSource radioAudio = (AudioSource)CreatureObjects.Own(radio, "radioAudio");
			return !(bool)CreatureObjects.Own(radio, "isOn") ? "off" : !radioAudio.isPlaying ? "on"
				: "playing " + radioAudio.clip.name + (Mathf.Abs((float)CreatureObjects.Own(radio, "currentPitch") - 1f) > 0.01f ? ", its pitch warped" : "");
		});

		GameObject log = WorldObjects.Make("AudioLog1", null, LevelScenes.NearSpawn("Storage2", 90f, 2f), typeof(Activatable), typeof(PlaybackAudio));
		WorldObjects.Box(log, new Vector3(0.4f, 4f, 0.4f));
		PlaybackAudio playback = log.GetComponent<PlaybackAudio>();
		playback.PlaybackClip = SequenceScenes.Clip("StorageMaintenanceLog", 2f);
		Scenes.Wake(WorldObjects.Wire(log));
		Watch.Add("Audio log", () =>
		{
			AudioSource logAudio = (AudioSource)CreatureObjects.Own(playback, "playbackAudio");
			return logAudio.isPlaying ? "playing " + logAudio.clip.name : "silent";
		});

		GameObject monitor = WorldObjects.Make("SurveillanceMonitor1", null, LevelScenes.NearSpawn("Storage2", -60f, 2f), typeof(Activatable),
			typeof(SurveillanceMonitor));
		WorldObjects.Box(monitor, new Vector3(0.6f, 4f, 0.4f));
		SurveillanceMonitor surveillance = monitor.GetComponent<SurveillanceMonitor>();
		surveillance.LeftImages = Textures("StorageCam", 3);
		surveillance.MiddleImages = Textures("CorridorCam", 2);
		surveillance.RightImages = Textures("LandingPadCam", 2);
		Transform canvas = WorldObjects.Make("Canvas", monitor.transform, monitor.transform.position + Vector3.up, typeof(Canvas)).transform;
		RawImage[] screens = new RawImage[3];
		string[] names = { "Left", "Middle", "Right" };
		for (int i = 0; i < 3; i++)
			screens[i] = WorldObjects.Make(names[i] + "RawImage", canvas, canvas.position, typeof(RawImage)).GetComponent<RawImage>();
		surveillance.LeftRawImage = screens[0];
		surveillance.MiddleRawImage = screens[1];
		surveillance.RightRawImage = screens[2];
		Scenes.Wake(CreatureObjects.Wire(monitor));
		Watch.Add("Surveillance monitor", () => string.Join(" | ", Array.ConvertAll(screens, r => r.texture ? r.texture.name : "-")));
	}

	static Texture[] Textures(string name, int n)
	{
		Texture[] t = new Texture[n];
		for (int i = 0; i < n; i++)
			t[i] = new Texture2D() { name = name + (i + 1) };
		return t;
	}

	// The storage, where the fire burns: a fire extinguisher held on the wall half left of the player by a clamp.
	// Opening the clamp (Interact) swings it open and lets the extinguisher drop; held and equipped, Interact at
	// the clamp hangs it back: it slides to its place on the wall and the clamp closes on it.
	static void BuildExtinguisherMount()
	{
		Vector3 at = LevelScenes.NearSpawn("Storage1", -45f, 3f);
		Vector3 toward = (LevelScenes.SpawnPosition("Storage1", "SpawnPointIntroduction") - at).normalized;
		// A second extinguisher in the storage, named as a scene names a copy.
		GameObject extinguisher = PlayerPrefab.Item("FireExtinguisher1", at, "storage1-wall-fireextinguisher1");
		extinguisher.name = "FireExtinguisher1 (1)";
		GameObject mount = WorldObjects.Make("WallAttachmentFireExtinguisher", null, at - toward * 0.3f, typeof(Activate_WallAttachment));
		WorldObjects.Box(mount, new Vector3(0.3f, 1f, 0.3f));
		Activate_WallAttachment wall = mount.GetComponent<Activate_WallAttachment>();
		wall.TransformName = "FireExtinguisher";
		wall.TransformNameStartsWith = true;
		wall.AttachmentTransform = extinguisher.transform;
		// The clamp before the extinguisher, closed round it (it swings about its own axes, 10 degrees a frame).
		GameObject clamp = WorldObjects.Make("Clamp", mount.transform, at + toward * 0.25f, typeof(WallAttachmentClamp));
		WorldObjects.Box(clamp, new Vector3(0.2f, 0.3f, 0.2f));
		clamp.transform.localRotation = Quaternion.Euler(270f, 0f, 0f);
		wall.Clamp = clamp.transform;
		clamp.GetComponent<WallAttachmentClamp>().WallAttachment = wall;
		Scenes.Wake(CreatureObjects.Wire(mount));
		Watch.Add("Wall clamp", () => string.Format("{0}, the extinguisher {1}", Mathf.RoundToInt(clamp.transform.localEulerAngles.x) == 270 ? "closed" : "open",
			wall.HasConnectedObject() ? "held on the wall" : WorldObjects.PlayerPart<PlayerManager>().HasExamineObject() ? "in the player's hands" : "loose"));
	}

	// An ion emulsifier bomb on a stand behind the player: armed, it goes off at its next knock against anything but
	// the player (a drop from his hands): its light flares, its particles burst and its mesh is swapped for
	// the burst one. It only shows; it hurts nothing.
	static void BuildIonBomb()
	{
		GameObject go = CreatureObjects.Throwable("IonEmulsifierBomb1", LevelScenes.NearSpawn("Storage1", 160f, 2f), typeof(IonEmulsifierBomb));
		foreach (string n in new[] { "ExplosionParticles", "SmokeParticles", "RingParticles" })
		{
			ParticleSystem ps = WorldObjects.Make(n, go.transform, go.transform.position, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			ps.loop = false;
			ps.playOnAwake = false;
			ps.startLifetime = 1f;
		}
		WorldObjects.Make("ExplosionLight", go.transform, go.transform.position, typeof(Light));
		IonEmulsifierBomb bomb = go.GetComponent<IonEmulsifierBomb>();
		bomb.ExplodedMesh = new Mesh() { name = "IonEmulsifierBombExploded" };
		Place(go);
		MeshFilter mesh = go.GetComponent<MeshFilter>();
		Watch.Add("IonEmulsifierBomb1", () => ((bool)CreatureObjects.Own(bomb, "isExploding") ? "bursting" : (bool)CreatureObjects.Own(bomb, "exploded") ? "gone off"
			: (bool)CreatureObjects.Own(bomb, "activated") ? "armed" : "safe") + (mesh.sharedMesh == bomb.ExplodedMesh ? ", its burst mesh" : ""));
	}

	// The landing site: the audio log transmitter half right, whose antenna unfolds while MQ talks to the
	// player from afar (its zone, LocalTriggerZoneMQLanding, round the spawn point); the landing pad as a point
	// of interest 10 units ahead, on the helmet's headings; the atmosphere analyzer drone on its own pad behind.
	static void BuildLandingSite()
	{
		BuildTransmitter(LevelScenes.NearSpawn("LandingSite", 60f, 3f));
		GameObject pad = WorldObjects.Make("PointOfInterestLandingPad", null, LevelScenes.NearSpawn("LandingSite", 0f, 10f), typeof(GameDataSerializable),
			typeof(PointOfInterest));
		WorldObjects.Box(pad, new Vector3(4f, 4f, 4f)).isTrigger = true;
		pad.GetComponent<GameDataSerializable>().GUID = "landingsite-poi-landing-pad";
		PointOfInterest poi = pad.GetComponent<PointOfInterest>();
		poi.Desc = "Landing Pad";
		Scenes.Wake(pad);
		Watch.Add("Helmet heading", () =>
		{
			foreach (PointOfInterestHeading h in WorldObjects.PlayerPart<PlayerHelmet>().GetPointOfInterestHeadingsInView())
				if (h.inView)
					return string.Format("{0} {1:0} units{2}", h.name, h.distance, h.visited ? ", visited" : "");
			return "none in view" + (poi.WasVisited() ? "; Landing Pad visited" : "");
		});
		BuildAnalyzer(LevelScenes.NearSpawn("LandingSite", 180f, 15f));
	}

	// The transmitter: its base and antenna fold out to their End poses as a transmission starts, the antenna
	// turns while it lasts, and both fold back once the talk is over.
	static void BuildTransmitter(Vector3 at)
	{
		GameObject go = WorldObjects.Make("AudioLogTransmitter1", null, at, typeof(Activatable), typeof(GameDataSerializable), typeof(AudioLogTransmitter));
		WorldObjects.Box(go, new Vector3(0.6f, 4f, 0.6f));
		go.GetComponent<GameDataSerializable>().GUID = "landingsite-audio-log-transmitter";
		Transform antenna = WorldObjects.Make("AudioLogTransmitter1Antenna", go.transform, at + Vector3.up * 0.5f).transform;
		WorldObjects.Make("AudioLogTransmitter1Base", go.transform, at);
		WorldObjects.Make("AudioLogTransmitter1AntennaEnd", go.transform, at + Vector3.up * 2f).transform.rotation = Quaternion.Euler(0f, 0f, 30f);
		WorldObjects.Make("AudioLogTransmitter1BaseEnd", go.transform, at + Vector3.up * 0.5f);
		AudioLogTransmitter transmitter = go.GetComponent<AudioLogTransmitter>();
		transmitter.LocalTriggerZones = new LocalTriggerZone[] { WorldObjects.Find<LocalTriggerZone>("LocalTriggerZoneMQLanding") };
		transmitter.TransmitAntennaRotation = new Vector3(0f, 0f, 20f);
		transmitter.TransmitterSoundFX = SequenceScenes.Clip("TransmitterUnfold", 1.5f);
		Scenes.Wake(WorldObjects.Wire(go));
		float folded = antenna.position.y;
		Watch.Add("Transmitter antenna", () => antenna.position.y < folded + 0.1f ? "folded" : antenna.position.y < folded + 1.4f ? "moving"
			: (bool)CreatureObjects.Own(transmitter, "isTransmitterOpen") ? "out, turning" : "out");
		WorldObjects.WatchHudText("Left HUD", "LeftHUDText1");
	}

	// The atmosphere analyzer drone on its pad, with the survey area it flies over (30 units across, 20 up):
	// its landing control launches it 5 s in, calls it down 10 s after and sends it up again once docked.
	static void BuildAnalyzer(Vector3 at)
	{
		GameObject pad = WorldObjects.Make("AnalyzerLandingPad", null, at);
		GameObject area = WorldObjects.Make("AnalyzerArea", null, at + new Vector3(0f, 20f, -20f));
		WorldObjects.Box(area, new Vector3(30f, 10f, 30f)).isTrigger = true;
		area.layer = LayerMask.NameToLayer("Ignore Raycast");
		GameObject drone = WorldObjects.Make("AtmosphereAnalyzer1", null, at + Vector3.up * 0.5f, typeof(Rigidbody), typeof(PowerConsumer),
			typeof(GameDataSerializable), typeof(AtmosphereAnalyzer));
		WorldObjects.Box(drone, new Vector3(1f, 0.4f, 1f));
		// Its air resistance: the hover force lifts it to about 20 units over the ground without shooting past.
		drone.GetComponent<Rigidbody>().drag = 1f;
		drone.GetComponent<Rigidbody>().angularDrag = 2f;
		drone.GetComponent<GameDataSerializable>().GUID = "landingsite-atmosphere-analyzer";
		WorldObjects.Make("Point light", drone.transform, drone.transform.position + Vector3.up * 0.3f, typeof(Light));
		WorldObjects.Make("RightWing", drone.transform, drone.transform.position + Vector3.right * 0.6f);
		AtmosphereAnalyzer analyzer = drone.GetComponent<AtmosphereAnalyzer>();
		analyzer.LandingPad = pad.transform;
		analyzer.AnalyzerArea = area.GetComponent<Collider>();
		analyzer.RaycastLayer = LayerMask.GetMask("TerrainLayer");
		GameObject control = WorldObjects.Make("AtmosphereAnalyzerLanding1", null, at, typeof(GameDataSerializable), typeof(AtmosphereAnalyzerLanding));
		control.GetComponent<GameDataSerializable>().GUID = "landingsite-atmosphere-analyzer-landing";
		control.GetComponent<AtmosphereAnalyzerLanding>().AtmosDevice = analyzer;
		Scenes.Wake(pad);
		Scenes.Wake(area);
		Scenes.Wake(CreatureObjects.Wire(drone));
		Scenes.Wake(control);
		Transform t = drone.transform;
		Watch.Add("Analyzer drone", () =>
		{
			if (!analyzer.IsBusy())
				return "docked on its pad";
			float up = Mathf.Round((t.position.y - at.y) / 5f) * 5f + 0f;
			float off = Mathf.Round(Vector3.Distance(new Vector3(t.position.x, at.y, t.position.z), at) / 5f) * 5f;
			return ((bool)CreatureObjects.Own(analyzer, "activated") ? analyzer.isLanding ? "called down" : "flying" : "docking")
				+ string.Format(", {0:0} units up, {1:0} from its pad", up, off);
		});
	}

	// The canyon: the triangulation device on its base station half right, and ahead to the left the zone
	// (TriangulationDeviceZone) where it must be let go. Armed and let go there, it lands, hovers 2.5 s later
	// and beeps (triangulation_device_worked); landed elsewhere it stays down (triangulation_device_failed).
	// The base's meter blinks while the device is away from it.
	static void BuildTriangulation()
	{
		GameObject zone = WorldObjects.Make("TriangulationDeviceZone", null, LevelScenes.NearSpawn("Canyon", -100f, 4f));
		WorldObjects.Box(zone, new Vector3(6f, 6f, 6f)).isTrigger = true;
		zone.layer = LayerMask.NameToLayer("Ignore Raycast");
		Scenes.Wake(zone);
		Vector3 at = LevelScenes.NearSpawn("Canyon", 60f, 2.5f);
		GameObject device = Place(Orb("TriangulationDevice1", at, typeof(TriangulationDevice)));
		FloatingOrb orb = device.GetComponent<FloatingOrb>();
		GameObject station = WorldObjects.Make("TriangulationBase1", null, at, typeof(TriangulationBase));
		GameObject trigger = WorldObjects.Make("DeviceTrigger", station.transform, at);
		WorldObjects.Box(trigger, new Vector3(1f, 4f, 1f)).isTrigger = true;
		trigger.layer = LayerMask.NameToLayer("Ignore Raycast");
		ImageMeter meter = CreatureObjects.Child(CreatureObjects.Child(station.transform, "Canvas", typeof(RectTransform), typeof(Canvas)), "ImageMeter",
			typeof(RectTransform), typeof(Image), typeof(ImageMeter)).GetComponent<ImageMeter>();
		meter.OnlyBlink = true;
		meter.BlinkPause = 0.5f;
		station.GetComponent<TriangulationBase>().TriangulationDevice = device.transform;
		Scenes.Wake(WorldObjects.Wire(station));
		Watch.Add("Triangulation device", () => (orb.IsHovering() ? Hover(orb) : orb.IsPlayerActivated() ? "armed" : "off")
			+ (Data.HasPlayerDataKey("triangulation_device_worked") ? "; worked" : Data.HasPlayerDataKey("triangulation_device_failed") ? "; failed" : ""));
		Watch.Add("Triangulation base meter", () => (bool)CreatureObjects.Own(meter, "_doBlink") ? "blinking" : "steady");
	}

	// A floating orb the player takes up, arms (its status light waits) and lets go: on landing it counts down
	// and rises to hover, with the given scripts on it (inactive: Place wakes it).
	static GameObject Orb(string name, Vector3 at, params Type[] scripts)
	{
		Type[] all = new Type[scripts.Length + 1];
		all[0] = typeof(FloatingOrb);
		scripts.CopyTo(all, 1);
		GameObject go = CreatureObjects.Throwable(name, at, all);
		WorldObjects.Make("StatusLight", go.transform, at, typeof(DoorStatusLight), typeof(MeshRenderer));
		// Its lift (a force of LaunchForce times gravity, whatever its mass) five times its 10 kg weight.
		go.GetComponent<FloatingOrb>().LaunchForce = 5f * go.GetComponent<Rigidbody>().mass;
		return go;
	}

	// A thing to take up, wired and woken on a stand.
	static GameObject Place(GameObject go)
	{
		Scenes.Wake(Ready(go));
		LevelScenes.Stand(go);
		return go;
	}

	// CreatureObjects.Wire, leaving unset what the player says on a first look at it.
	static GameObject Ready(GameObject go)
	{
		CreatureObjects.Wire(go);
		go.GetComponent<RigidbodyAudio>().OnExamineSebDialogue = null;
		return go;
	}

	// A hovering orb, as high as it has risen from where it began to hover.
	static string Hover(FloatingOrb orb)
	{
		return orb.transform.position.y - ((Vector3)CreatureObjects.Own(orb, "detonatePosition")).y > 2f ? "hovering in the air" : "hovering, rising";
	}

	// The cave: a sonic grenade on a stand behind to the right where the player stops short of the critter. Armed and
	// let go, it lands, rises, and after hovering 2.5 s bursts: a critter within 8 units is stunned for 10 s (the
	// grenade finds its Health through its Cullee), the player within them loses a little stamina.
	static void BuildCave()
	{
		Vector3 at = LevelScenes.SpawnPosition("CaveMain", "SpawnPointIntroduction") + new Vector3(1.5f, 0f, 55f);
		FloatingOrb orb = Place(SonicGrenade("SonicGrenade1", at)).GetComponent<FloatingOrb>();
		orb.GetComponent<GameDataSerializable>().GUID = "cavemain-sonic-grenade-1";
		Health critter = WorldObjects.Find<Health>("Critter1");
		Watch.Add("SonicGrenade1", () => (Data.GetData("cavemain-sonic-grenade-1_exploded", false) ? "burst" : orb.IsHovering() ? Hover(orb)
			: orb.IsPlayerActivated() ? "armed" : "safe") + "; Critter1 " + (critter.IsStunned() ? "stunned" : "not stunned"));
	}

	// A sonic grenade (inactive): an orb with its burst's particles, its sound wave, and the force shield (fog,
	// light, shield) that swells as it bursts.
	static GameObject SonicGrenade(string name, Vector3 at)
	{
		GameObject go = Orb(name, at, typeof(ParticleSystem), typeof(SonicGrenade));
		WorldObjects.Make("Sonic Grenade Particle System", go.transform, at, typeof(ParticleSystem));
		Transform shield = WorldObjects.Make("ForceShield", go.transform, at).transform;
		WorldObjects.Make("Fog", shield, at, typeof(ParticleSystem));
		WorldObjects.Make("Light", shield, at, typeof(Light));
		WorldObjects.Make("Shield", shield, at, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material();
		return go;
	}

	// The bioreserve, beyond the ring of items round the spawn point: a hard drive half right, a video camera half
	// left (each taken up and used, adds its pictures and a film to the helmet's gallery; the camera then opens
	// the gallery), and a supply box further right whose use puts a food pack into the inventory, once.
	static void BuildBioreserve()
	{
		Media(Place(CreatureObjects.Throwable("HardDrive1", LevelScenes.NearSpawn("Bioreserve1", 15f, 4.5f), typeof(HardDrive))), "ResearchLog", "SurveyFilm");
		Media(Place(CreatureObjects.Throwable("VideoCamera1", LevelScenes.NearSpawn("Bioreserve1", -15f, 4.5f), typeof(VideoCamera))), "FieldPhoto", "FieldFilm");
		Watch.Add("Gallery", () => string.Join(", ", WorldObjects.PlayerPart<PlayerCamera>().GetCurrentPhotographNames())
			+ (WorldObjects.PlayerPart<PlayerCamera>().IsMenuOpen() ? " (open)" : ""));

		GameObject box = WorldObjects.Make("SupplyBox1", null, LevelScenes.NearSpawn("Bioreserve1", 45f, 4.5f), typeof(Activatable), typeof(GameDataSerializable),
			typeof(InventoryActivatable));
		WorldObjects.Box(box, new Vector3(0.6f, 4f, 0.6f));
		box.GetComponent<GameDataSerializable>().GUID = "bioreserve1-supply-box-1";
		box.GetComponent<InventoryActivatable>().InventoryItemPrefabName = "FoodPack1";
		Scenes.Wake(WorldObjects.Wire(box));
		Watch.Add("Supply box", () => box.activeSelf ? "full" : "emptied");
	}

	// The pictures (two) and the film a hard drive or camera holds.
	static void Media(GameObject go, string pictures, string film)
	{
		MovieTexture movie = new MovieTexture() { name = film };
		Texture2D[] images = Array.ConvertAll(Textures(pictures, 2), t => (Texture2D)t);
		if (go.GetComponent<HardDrive>())
		{
			go.GetComponent<HardDrive>().MediaImages = images;
			go.GetComponent<HardDrive>().MediaMovies = new MovieTexture[] { movie };
		}
		else
		{
			go.GetComponent<VideoCamera>().MediaImages = images;
			go.GetComponent<VideoCamera>().MediaMovies = new MovieTexture[] { movie };
		}
	}
}
