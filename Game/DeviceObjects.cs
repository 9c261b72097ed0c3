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
	public static void Register()
	{
		Scenes.AddTo("Hibernation", BuildMainQuarters);
		Scenes.AddTo("Lab1", BuildLab);
		Scenes.AddTo("Storage2", BuildStorage);
		// The cave's scanning booths, one behind the other behind the spawn point.
		Scenes.AddTo("CaveSmall", () => Scanner("HealthScanBooth", typeof(HealthScan), LevelScenes.NearSpawn("CaveSmall", 180f, 3f)));
		Scenes.AddTo("CaveSmall", () => Scanner("EquipmentScanBooth", typeof(EquipmentScan), LevelScenes.NearSpawn("CaveSmall", 180f, 6f)));
	}

	// The laboratory: the electron microscope's two dials half left, the drawer holding the magazine tablet
	// further left, a monitor behind to the right, the datagraph's query pulse flying off ahead.
	static void BuildLab()
	{
		BuildMicroscope(LevelScenes.NearSpawn("Lab1", -25f, 2f), LevelScenes.NearSpawn("Lab1", -40f, 2f));
		BuildMagazineDrawer(LevelScenes.NearSpawn("Lab1", -60f, 2f));
		BuildMonitor(LevelScenes.NearSpawn("Lab1", 115f, 2f));
		GameObject query = WorldObjects.Make("DatagraphQuery", null, LevelScenes.NearSpawn("Lab1", 0f, 1f) + Vector3.up, typeof(DatagraphQuery));
		Scenes.Wake(query);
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
		GameDataManager data = GameDataManager.GetInstance();
		Watch.Add("Electron microscope", () => dials[0].IsBusy() || dials[1].IsBusy() ? "turning" : string.Format("image at x {0:0.00}, y {1:0.00}", CreatureObjects.Own(dials[0], "xOffset"),
			CreatureObjects.Own(dials[1], "yOffset")) + (data.HasData("lab-electron-microscope-x_electron_microscope_mystery")
			|| data.HasData("lab-electron-microscope-y_electron_microscope_mystery") ? "; the find seen" : ""));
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
		playback.PlaybackClip = SequenceScenes.Clip("StorageMaintenanceLog", 4f);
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

	// A monitor whose input trigger (Interact) shows its text while its power lasts.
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

	// The main quarters: the briefing terminal half right (its slideshow on the screen behind it), a movie
	// on the wall above, and the VR helmet on a stand behind to the left.
	static void BuildMainQuarters()
	{
		BuildBriefing(LevelScenes.NearSpawn("Hibernation", 67f, 2f));
		BuildMovie(LevelScenes.NearSpawn("Hibernation", 67f, 3f) + new Vector3(0f, 2f, 0f));
		PlayerPrefab.Place("VRHelmet1", LevelScenes.NearSpawn("Hibernation", -112f, 2f), "hibernation-vrhelmet1");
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
			Segment("Welcome back, Sebastian", "Your hibernation is over.\nThe main quarters are short of power.\nRestore it with a battery cell.", 6f, null),
			Segment("Your tablet: [PIN]", "Keep this code.", 4f, "finish_watching_briefing_video")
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
}
