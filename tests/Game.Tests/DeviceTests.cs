using System;
using TMPro;
using UnityEngine;
using Xunit;

// The devices and media as the start puts them into the levels (Game/DeviceObjects.cs).
public class DeviceTests
{
	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static PlayerManager Player { get { return PlayerTests.Player; } }

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	static object Own(object o, string field)
	{
		return CreatureObjects.Own(o, field);
	}

	static void Press(string name, int frames)
	{
		GameRun.Press(name);
		GameRun.Frames(frames);
	}

	// A new game in LEVEL, the player landed (focussing on a terminal waits for that) and turned to DEGREES,
	// with NAME in his sight.
	static void BeginFacing(string level, float degrees, string name, int landed = 60)
	{
		GameRun.Begin(level);
		GameRun.Frames(landed);
		GameRun.WakeUp();
		Face(degrees, name);
	}

	// Feeds the input as an input file would, its frames counted from now.
	static void Feed(params object[] lines)
	{
		for (int i = 0; i < lines.Length; i += 3)
			InputFeed.Add(Time.frameCount + (int)lines[i], (string)lines[i + 1], (float)lines[i + 2]);
	}

	// A new game in LEVEL, the thing NAME at DEGREES taken up and its first action used (SlotLeft), FRAMES
	// frames ago.
	static void TakeAndUse(string level, float degrees, string name, int frames)
	{
		BeginFacing(level, degrees, name);
		Press("Interact", 40);
		Press("SlotLeft", frames);
	}

	static void Face(float degrees, string name)
	{
		PlayerTests.Face(degrees);
		Assert.Equal(name, Player.GetDisplayKeyOption().GetTransform().name);
	}

	static string Subtitle { get { return WorldObjects.Plain(WorldObjects.HudText("SubtitleText").text); } }

	// Focusses on the briefing terminal and chooses Mission Briefing: its screen shows FRAMES later.
	static TMP_Text StartBriefing(int frames)
	{
		BeginFacing("Hibernation", 67f, "BriefingTerminal1", 120);
		Press("Interact", 100);
		Press("Interact", frames);
		TMP_Text screen = Find<TMP_Text>("BriefingScreen/ScreenText");
		Assert.True(screen.enabled);
		return screen;
	}

	// The briefing terminal's menu plays the slideshow on its screen: the captions come line by line, the
	// second segment names the player's tablet code, and its end sets finish_watching_briefing_video.
	[Fact]
	public void BriefingPlaysTheSlideshowWithTheTabletCodeAndSetsItsKey()
	{
		TMP_Text screen = StartBriefing(130);
		Assert.Contains("Welcome back, Sebastian", screen.text);
		Assert.Contains("The main quarters are short of power.", screen.text);
		Assert.True(GameRun.Until(() => screen.text.StartsWith("Your tablet"), 150) < 150);
		Assert.Contains(KeyCodeManager.GetPinCode("sebastian_tablet", Data), screen.text);
		Assert.False(Data.HasPlayerDataKey("finish_watching_briefing_video"));
		Assert.True(GameRun.Until(() => Data.HasPlayerDataKey("finish_watching_briefing_video"), 150) < 150);
		GameRun.Frames(10);
		Assert.False(screen.enabled);
	}

	// Logging out of the terminal stops the briefing: what is left of it is skipped, and its key stays unset.
	[Fact]
	public void LoggingOutMidBriefingSkipsTheRestOfIt()
	{
		TMP_Text screen = StartBriefing(60);
		Press("Esc", 300);
		Assert.False(screen.enabled);
		Assert.False(Data.HasPlayerDataKey("finish_watching_briefing_video"));
	}

	// The movie screen is black a moment, then shows its movie, playing with its sound.
	[Fact]
	public void MovieScreenShowsItsMovieAfterABlackPause()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(30);
		UnityEngine.UI.RawImage image = Find<UnityEngine.UI.RawImage>("MovieScreen");
		PlayMovie movie = image.GetComponent<PlayMovie>();
		Assert.Equal(Color.black, image.color);
		GameRun.Frames(90);
		Assert.Same(movie.VideoTexture, image.texture);
		Assert.True(movie.VideoTexture.isPlaying);
		Assert.True(image.GetComponent<AudioSource>().isPlaying);
	}

	// Worn, the VR helmet's menu picks Nines; Interact held loads VR2, and held again there brings the player back.
	[Fact]
	public void VRHelmetWornPicksAGameAndTakesThePlayerThereAndBack()
	{
		BeginFacing("Hibernation", -112f, "VRHelmet1");
		Press("Interact", 40);
		Press("SlotRight", 120);
		VRHelmet vr = WorldObjects.PlayerPart<VRHelmet>();
		Assert.Contains(">Two Minute QB", WorldObjects.Plain(vr.VRMenuText.text));
		Press("Menu", 20);
		Assert.Contains(">Nines", WorldObjects.Plain(vr.VRMenuText.text));
		PlayerTests.Hold("Interact", 1f, 80);
		Assert.True(GameRun.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "VR2", 60) < 60);
		Assert.True(GameRun.Until(() => (bool)Own(vr, "inVR"), 400) < 400);
		PlayerTests.Hold("Interact", 1f, 80);
		Assert.True(GameRun.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hibernation", 60) < 60);
	}

	// Each turn of a dial pans the microscope's image a little along its axis, and the pair keeps the offsets
	// saved under each other's keys.
	[Fact]
	public void MicroscopeDialsPanTheImageOneAxisEach()
	{
		BeginFacing("Lab1", 30f, "ElectronMicroscopeDialX");
		ElectronMicroscopeDial x = Find<ElectronMicroscopeDial>("ElectronMicroscopeDialX");
		Press("Interact", 100);
		Assert.InRange((float)Own(x, "xOffset"), 0.07f, 0.08f);
		Assert.InRange(Data.GetData("lab-electron-microscope-y_x", 0f), 0.07f, 0.08f);
		Face(42f, "ElectronMicroscopeDialY");
		Press("Interact", 100);
		Assert.InRange(Data.GetData("lab-electron-microscope-x_y", 0f), 0.07f, 0.08f);
		Assert.InRange((float)Own(x, "xOffset"), 0.07f, 0.08f);
	}

	// The x dial's turn is kept when the lab loads again, and the y dial turned then pans on from it.
	[Fact]
	public void MicroscopeKeepsTheXDialsTurnWhenTheLabLoadsAgain()
	{
		BeginFacing("Lab1", 30f, "ElectronMicroscopeDialX");
		ElectronMicroscopeDial before = Find<ElectronMicroscopeDial>("ElectronMicroscopeDialX");
		Vector3 at = Player.transform.position;
		Press("Interact", 100);
		foreach (string level in new[] { "Storage1", "Lab1" })
		{
			Player.GetComponent<SceneManagerHelper>().LoadLevel(level);
			Assert.True(GameRun.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == level, 300) < 300);
			GameRun.Frames(60);
		}
		GameRun.WakeUp();
		ElectronMicroscopeDial x = Find<ElectronMicroscopeDial>("ElectronMicroscopeDialX");
		Assert.NotSame(before, x);
		Assert.InRange((float)Own(x, "xOffset"), 0.07f, 0.08f);
		Player.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Player.transform.position = at;
		Face(42f, "ElectronMicroscopeDialY");
		Press("Interact", 100);
		Assert.InRange((float)Own(x, "xOffset"), 0.07f, 0.08f);
		Assert.InRange((float)Own(x, "yOffset"), 0.07f, 0.08f);
	}

	// The find shows only with the image at x 2.3 to 2.7 and y 0.45 up to 0.75.
	[Fact]
	public void MicroscopeFindIsSeenOnlyInItsWindow()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(5);
		ElectronMicroscopeDial y = Find<ElectronMicroscopeDial>("ElectronMicroscopeDialY");
		string key = "lab-electron-microscope-y_electron_microscope_mystery";
		y.SetCurrentTextureOffset(2.5f, 0.75f);
		y.SetCurrentTextureOffset(2.2f, 0.6f);
		Assert.False(Data.HasData(key));
		y.SetCurrentTextureOffset(2.5f, 0.6f);
		Assert.True(Data.HasData(key));
	}

	// The drawer slides the tablet out into the player's hands, once; there it turns to face him, and its
	// action swipes to the next page.
	[Fact]
	public void DrawerSlidesTheMagazineIntoHandsWhereItSwipesPages()
	{
		BeginFacing("Lab1", -60f, "MagazineDrawer");
		MagazineTablet magazine = Find<MagazineTablet>("SpacetimeMagazineTablet");
		Press("Interact", 100);
		Assert.Same(magazine.transform, Player.GetExamineObject().GetTransform());
		Assert.True(Data.HasPlayerDataKey("lab-magazine-drawer_examine_object"));
		Transform camera = Player.GetPlayerCamera().transform;
		Assert.True(GameRun.Until(() => Vector3.Angle(magazine.transform.forward, camera.position - magazine.transform.position) < 10f, 300) < 300);
		Press("SlotLeft", 40);
		Assert.Equal("SpacetimePage2", magazine.RawPages[1].texture.name);
	}

	// Page 15 of the Spacetime magazine, once Edna has given her code, records that the player saw her highlight;
	// after the last page the magazine starts again.
	[Fact]
	public void SpacetimeMagazinePage15MarksEdnasHighlight()
	{
		BeginFacing("Lab1", -60f, "MagazineDrawer");
		MagazineTablet magazine = Find<MagazineTablet>("SpacetimeMagazineTablet");
		Press("Interact", 150);
		Data.SetPlayerData("edna_gives_seb_code_work", true);
		for (int i = 0; i < 13; i++)
			Press("SlotLeft", 35);
		Assert.False(Data.HasPlayerDataKey("saw_edna_secret_highlight"));
		Press("SlotLeft", 35);
		Assert.Equal("SpacetimePage15", magazine.RawPages[1].texture.name);
		Assert.True(Data.GetPlayerData("saw_edna_secret_highlight", false));
		Press("SlotLeft", 35);
		Assert.Equal("SpacetimePage1", magazine.RawPages[1].texture.name);
	}

	// The monitor's input, on Ignore Raycast where the player's sight passes it, is reached from the lab terminal: its
	// Lab Monitor item activates it by name, and the screen shows its text, as its monitor has power.
	[Fact]
	public void MonitorInputShowsItsTextWhilePowered()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(120);
		UnityEngine.UI.Text text = Find<MonitorInputTrigger>("MonitorInputTrigger").ScreenText;
		Assert.False(text.enabled);
		Press("Interact", 100);
		Press("MenuDown", 40);
		Press("MenuDown", 40);
		Assert.Contains(StringUtility.FormatSelected("Lab Monitor"), GameObject.Find("LabTerminal1/ScreenText").GetComponent<TextMeshPro>().text);
		Press("Interact", 40);
		Assert.True(text.enabled);
	}

	// The datagraph's query pulse flies ahead at 30 units a second and is gone after 2 s.
	[Fact]
	public void DatagraphQueryFliesAheadAndIsGoneAfterTwoSeconds()
	{
		GameRun.Begin("Lab1");
		Transform query = GameObject.Find("DatagraphQuery").transform;
		float z = query.position.z;
		GameRun.Frames(60);
		Assert.InRange(query.position.z - z, 28f, 31f);
		GameRun.Frames(70);
		Assert.Null(GameObject.Find("DatagraphQuery"));
	}

	// Walking into the booths, burnt: the health scan says his health is compromised, the equipment scan that
	// he should put on his helmet, boots and suit.
	[Fact]
	public void ScanningBoothsAnnounceWhatThePlayerLacks()
	{
		GameRun.Begin("CaveSmall");
		GameRun.Frames(60);
		HealthModification burn = new HealthModification();
		burn.headHealth = -60f;
		Player.GetPlayerAttributes().ApplyHealthModification(burn);
		PlayerTests.Hold("MoveVertical", -1f, 120);
		Assert.True(GameRun.Until(() => Subtitle.Contains("For your safety, you should equip your helmet, boots and suit."), 300) < 300);
		Assert.True(GameRun.Until(() => Subtitle.Contains("Your physical health is compromised."), 300) < 300);
	}

	// A healthy player is scanned (the light flashes) but told nothing, and a second visit within 30 s
	// scans nothing.
	[Fact]
	public void HealthScanOfAHealthyPlayerSaysNothingAndWaitsThirtySeconds()
	{
		GameRun.Begin("CaveSmall");
		GameRun.Frames(60);
		HealthScan scan = Find<HealthScan>("HealthScanBooth");
		PlayerTests.Hold("MoveVertical", -1f, 45);
		Assert.True(GameRun.Until(() => (float)Own(scan, "lastScan") > 0f, 120) < 120);
		float first = (float)Own(scan, "lastScan");
		Assert.False((bool)Own(scan, "isPlaying"));
		PlayerTests.Hold("MoveVertical", 1f, 45);
		PlayerTests.Hold("MoveVertical", -1f, 45);
		GameRun.Frames(60);
		Assert.Equal(first, (float)Own(scan, "lastScan"));
	}

	// The radio plays from the start; Interact turns it off and on again, and its state is saved.
	[Fact]
	public void MaintenanceRadioPlaysAndTurnsOffAndOn()
	{
		BeginFacing("Storage2", 60f, "MaintenanceRadio1");
		MaintenanceRadio radio = Find<MaintenanceRadio>("MaintenanceRadio1");
		AudioSource audio = (AudioSource)Own(radio, "radioAudio");
		Assert.True(audio.isPlaying);
		Press("Interact", 30);
		Assert.False(audio.isPlaying);
		Assert.False(Data.GetPlayerData("storage2-maintenance-radio_radio", true));
		Press("Interact", 30);
		Assert.True(audio.isPlaying);
	}

	// The apparition warps the radio while she shows and turns it off as she goes; once she has been seen, the
	// radio turned on warps and stops within a few seconds.
	[Fact]
	public void ApparitionWarpsTheRadioAndAfterHerItStops()
	{
		BeginFacing("Storage2", -90f, "WallButton");
		MaintenanceRadio radio = Find<MaintenanceRadio>("MaintenanceRadio1");
		Press("Interact", 10);
		Assert.True(GameRun.Until(() => (float)Own(radio, "currentPitch") != 1f, 300) < 300);
		Assert.True(GameRun.Until(() => Data.HasPlayerDataKey("saw_storage_apparition"), 600) < 600);
		GameRun.Frames(2);
		Assert.False((bool)Own(radio, "isOn"));
		Face(60f, "MaintenanceRadio1");
		Press("Interact", 30);
		Assert.True((bool)Own(radio, "isOn"));
		Assert.True(GameRun.Until(() => !(bool)Own(radio, "isOn"), 240) < 240);
	}

	// The audio log plays its recording; used again while it plays, it does not start over.
	[Fact]
	public void AudioLogPlaysItsRecordingOnce()
	{
		BeginFacing("Storage2", 90f, "AudioLog1");
		AudioSource audio = (AudioSource)Own(Find<PlaybackAudio>("AudioLog1"), "playbackAudio");
		Press("Interact", 60);
		Assert.True(audio.isPlaying);
		Press("Interact", 40);
		Assert.True(audio.isPlaying);
		GameRun.Frames(30);
		Assert.False(audio.isPlaying);
	}

	// Each use shows the next camera on the next screen, in turn, and a screen's cameras come round again.
	[Fact]
	public void SurveillanceMonitorShowsTheNextCameraOnEachScreenInTurn()
	{
		BeginFacing("Storage2", -60f, "SurveillanceMonitor1");
		SurveillanceMonitor monitor = Find<SurveillanceMonitor>("SurveillanceMonitor1");
		for (int i = 0; i < 4; i++)
			Press("Interact", 65);
		Assert.Equal("StorageCam2", monitor.LeftRawImage.texture.name);
		Assert.Equal("CorridorCam1", monitor.MiddleRawImage.texture.name);
		Assert.Equal("LandingPadCam1", monitor.RightRawImage.texture.name);
	}

	// As MQ starts talking from afar, the transmitter's helmet message shows and its antenna unfolds.
	[Fact]
	public void TransmitterUnfoldsAsMQTalksFromAfar()
	{
		GameRun.Begin("LandingSite");
		Transform antenna = GameObject.Find("AudioLogTransmitter1/AudioLogTransmitter1Antenna").transform;
		Transform end = GameObject.Find("AudioLogTransmitter1/AudioLogTransmitter1AntennaEnd").transform;
		Assert.True(GameRun.Until(() => WorldObjects.HudText("LeftHUDText1").text.Contains("Audio Transmission"), 300) < 300);
		Assert.True(GameRun.Until(() => Vector3.Distance(antenna.position, end.position) < 0.01f, 200) < 200);
	}

	// The landing pad ahead shows on the helmet's headings with its distance, and walking into it marks it visited.
	[Fact]
	public void LandingPadIsOnTheHeadingsAndMarkedVisited()
	{
		GameRun.Begin("LandingSite");
		GameRun.Frames(30);
		PointOfInterestHeading heading = WorldObjects.PlayerPart<PlayerHelmet>().GetPointOfInterestHeadingsInView()[0];
		Assert.True(heading.inView);
		Assert.Equal("Landing Pad", heading.name);
		Assert.InRange(heading.distance, 9f, 11f);
		PlayerTests.Hold("MoveVertical", 1f, 200);
		Assert.True(Find<PointOfInterest>("PointOfInterestLandingPad").WasVisited());
		Assert.True(Data.GetPlayerData("landingsite-poi-landing-pad_visited", false));
	}

	// The analyzer drone launches 5 s in, flies up and over its survey area and is called down 10 s later.
	[Fact]
	public void AnalyzerDroneLaunchesAndIsCalledDown()
	{
		GameRun.Begin("LandingSite");
		AtmosphereAnalyzer drone = Find<AtmosphereAnalyzer>("AtmosphereAnalyzer1");
		float pad = drone.transform.position.y;
		Assert.InRange(GameRun.Until(() => drone.IsBusy(), 400), 300, 400);
		GameRun.Frames(400);
		Assert.True(drone.transform.position.y > pad + 3f);
		Bounds area = drone.AnalyzerArea.bounds;
		Assert.True(area.Contains(new Vector3(drone.transform.position.x, area.center.y, drone.transform.position.z)));
		Assert.False(drone.isLanding);
		Assert.True(GameRun.Until(() => drone.isLanding, 300) < 300);
	}

	// Till its landing control launches it, the drone is held on its pad as placed.
	[Fact]
	public void AnalyzerDroneIsHeldOnItsPadTillItLaunches()
	{
		GameRun.Begin("LandingSite");
		AtmosphereAnalyzer drone = Find<AtmosphereAnalyzer>("AtmosphereAnalyzer1");
		Vector3 pad = drone.transform.position;
		GameRun.Frames(240);
		Assert.False(drone.IsBusy());
		Assert.Equal(pad, drone.transform.position);
	}

	// Left and entered again while it flies, the level puts the drone back in the air, where it keeps to
	// its hover height (about 20 units over the ground) as it flies on.
	[Fact]
	public void AnalyzerDroneBackInTheLevelKeepsToItsHoverHeight()
	{
		GameRun.Begin("LandingSite");
		AtmosphereAnalyzer drone = Find<AtmosphereAnalyzer>("AtmosphereAnalyzer1");
		float pad = drone.transform.position.y;
		GameRun.Until(() => drone.isLanding, 1500);
		foreach (string level in new[] { "Storage1", "LandingSite" })
		{
			Player.GetComponent<SceneManagerHelper>().LoadLevel(level);
			Assert.True(GameRun.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == level, 300) < 300);
		}
		drone = Find<AtmosphereAnalyzer>("AtmosphereAnalyzer1");
		GameRun.Frames(1200);
		Assert.True(drone.IsBusy());
		Assert.InRange(drone.transform.position.y, pad + 10f, pad + 20f);
	}

	// Armed and let go in its zone, the triangulation device lands, records that it worked and hovers; the
	// base's meter blinks while it is away.
	[Fact]
	public void TriangulationDeviceHoversInItsZone()
	{
		TakeAndUse("Canyon", 60f, "TriangulationDevice1", 130);
		FloatingOrb orb = Find<FloatingOrb>("TriangulationDevice1");
		ImageMeter meter = GameObject.Find("TriangulationBase1").GetComponentInChildren<ImageMeter>();
		Assert.True(orb.IsPlayerActivated());
		Assert.True(GameRun.Until(() => (bool)Own(meter, "_doBlink"), 130) < 130);
		PlayerTests.Face(-100f);
		GameRun.Frames(30);
		Press("SlotDown", 1);
		Assert.True(GameRun.Until(() => Data.HasPlayerDataKey("triangulation_device_worked"), 200) < 200);
		Assert.True(GameRun.Until(() => orb.IsHovering(), 200) < 200);
		GameRun.Frames(120);
		Assert.True(orb.transform.position.y > 3f);
	}

	// Landed outside the zone, it records that it failed and stays down.
	[Fact]
	public void TriangulationDeviceOutsideItsZoneStaysDown()
	{
		TakeAndUse("Canyon", 60f, "TriangulationDevice1", 40);
		FloatingOrb orb = Find<FloatingOrb>("TriangulationDevice1");
		Press("SlotDown", 300);
		Assert.True(Data.HasPlayerDataKey("triangulation_device_failed"));
		Assert.False(Data.HasPlayerDataKey("triangulation_device_worked"));
		Assert.False(orb.IsHovering());
	}

	// The sonic grenade, armed and let go with the critter at the player, rises and bursts: the critter within its
	// reach is stunned. He goes as Game/Inputs/sonic-grenade.txt has him: past the grenade toward the critter until
	// it runs at him, back to the grenade, round to it to take and arm it, and back round to drop it.
	[Fact]
	public void SonicGrenadeStunsTheCritterInItsReach()
	{
		GameRun.Begin("CaveMain", GameRun.Input("sonic-grenade.txt"));
		Health critter = Find<Health>("Critter1");
		FloatingOrb grenade = Find<FloatingOrb>("SonicGrenade1");
		// Taken and armed by frame 1100, dropped at 1260.
		GameRun.Frames(1119);
		Assert.True(grenade.IsPlayerActivated());
		GameRun.Frames(141);
		Assert.False(critter.IsStunned());
		Assert.True(GameRun.Until(() => Data.GetData("cavemain-sonic-grenade-1_exploded", false), 400) < 400);
		GameRun.Frames(2);
		Assert.True(critter.IsStunned());
	}

	// The clamp opened lets the extinguisher drop; taken up, equipped and brought back to the clamp, it is hung
	// on the wall again and the clamp closes on it.
	[Fact]
	public void WallClampLetsTheExtinguisherGoAndTakesItBack()
	{
		BeginFacing("Storage1", -45f, "Clamp");
		Activate_WallAttachment wall = Find<Activate_WallAttachment>("WallAttachmentFireExtinguisher");
		Transform extinguisher = wall.AttachmentTransform;
		Vector3 hung = extinguisher.position;
		Press("Interact", 100);
		Assert.False(wall.HasConnectedObject());
		Assert.True(extinguisher.position.y < hung.y - 0.5f);
		// He looks down to it, takes it up, looks up again, equips it and closes the clamp on it.
		PlayerTests.Hold("LookVertical", -3f, 20);
		Press("Interact", 40);
		PlayerTests.Hold("LookVertical", 3f, 20);
		Press("SlotLeft", 200);
		Press("Interact", 150);
		Assert.True(wall.HasConnectedObject());
		Assert.Equal(hung, extinguisher.position);
		Assert.Equal(270, Mathf.RoundToInt(wall.Clamp.localEulerAngles.x));
	}

	// Armed and dropped, the ion emulsifier bomb goes off as it lands; its burst mesh replaces its own.
	[Fact]
	public void IonEmulsifierBombArmedGoesOffAsItLands()
	{
		TakeAndUse("Storage1", 160f, "IonEmulsifierBomb1", 40);
		IonEmulsifierBomb bomb = Find<IonEmulsifierBomb>("IonEmulsifierBomb1");
		Assert.True(Data.GetData("ionemulsifierbomb1_activated", false));
		Press("SlotDown", 100);
		Assert.True(Data.GetData("ionemulsifierbomb1_exploded", false));
		Assert.Same(bomb.ExplodedMesh, bomb.GetComponent<MeshFilter>().sharedMesh);
	}

	// The hard drive and the video camera, taken up and used, add their pictures and films to the gallery; the
	// camera then opens it.
	[Fact]
	public void HardDriveAndCameraFillTheGallery()
	{
		TakeAndUse("Bioreserve1", 15f, "HardDrive1", 80);
		PlayerCamera gallery = WorldObjects.PlayerPart<PlayerCamera>();
		Assert.Equal(new[] { "ResearchLog2", "ResearchLog1", "SurveyFilm" }, gallery.GetCurrentPhotographNames());
		Assert.False(Player.HasExamineObject());
		Face(-15f, "VideoCamera1");
		Press("Interact", 40);
		Press("SlotLeft", 120);
		Assert.Equal(6, gallery.GetCurrentPhotographNames().Count);
		Assert.True(gallery.IsMenuOpen());
	}

	// The supply box puts a food pack into the inventory, once.
	[Fact]
	public void SupplyBoxGivesAFoodPackOnce()
	{
		BeginFacing("Bioreserve1", 45f, "SupplyBox1");
		GameObject box = GameObject.Find("SupplyBox1");
		Press("Interact", 60);
		Assert.True(Player.GetPlayerInventory().HasSimilarItem("FoodPack1"));
		Assert.False(box.activeSelf);
		Assert.True(Data.GetPlayerData("bioreserve1-supply-box-1", false));
	}

	// Set off and dropped at his feet, the smoke grenade's fuse burns and its smoke billows about him: while more
	// than two of its particles are within him, he is hidden; once the cloud has spread past him, while it still
	// plays, he is seen again, and so once it has stopped.
	[Fact]
	public void SmokeDroppedAtHisFeetHidesHimWhileItIsAboutHim()
	{
		TakeAndUse("Lab1", 160f, "SmokeGrenade1", 50);
		ParticleSystem smoke = GameObject.Find("SmokeGrenade1/Fuse/Smoke Particle System").GetComponent<ParticleSystem>();
		Assert.True(smoke.isPlaying);
		// Indoors, no wind drives the smoke.
		Assert.False(smoke.forceOverLifetime.enabled);
		Press("SlotDown", 120);
		Assert.True(Vector3.Distance(smoke.transform.position, Player.transform.position) < 2f);
		Assert.True((bool)Own(Player, "isHidden"));
		Assert.True(GameRun.Until(() => !(bool)Own(Player, "isHidden"), 700) < 700);
		Assert.True(smoke.isPlaying);
		Assert.True(GameRun.Until(() => !smoke.isPlaying, 700) < 700);
		GameRun.Frames(5);
		Assert.False((bool)Own(Player, "isHidden"));
	}
}
