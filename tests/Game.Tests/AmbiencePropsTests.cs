using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Job 13, the levels' sky, water and effects and the labs' and caves' working props, as the start puts them into the
// levels (Game/AmbienceProps.cs). Where the player walks somewhere, the test stands him there.
public class AmbiencePropsTests
{
	static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	static object Own(object o, string field)
	{
		return CreatureObjects.Own(o, field);
	}

	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	// The player standing at OFFSET from the spawn point of LEVEL, on his feet.
	static void StandAt(string level, Vector3 offset)
	{
		Player.transform.position = LevelScenes.SpawnPosition(level, "SpawnPointIntroduction") + offset;
		GameRun.Frames(2);
	}

	static AudioSource Sound(Component c, string field)
	{
		return (AudioSource)Own(c, field);
	}

	// The landing site's sky over 5 s: the cloud layer scrolls by its offset modifier from the time it has run, the
	// cloud shadows ease (a unit a second) toward the direction the sun pivot's afternoon angle gives, the insects
	// turn 5 degrees a second and their buzz plays on.
	[Fact]
	public void SkyScrollsItsCloudsTurnsTheirShadowsToTheSunAndTheInsectsBuzz()
	{
		GameRun.Begin("LandingSite");
		GameRun.Frames(300);
		FlatClouds clouds = Find<FlatClouds>("FlatClouds1");
		float run = (float)Own(clouds, "timeCounter");
		Assert.InRange(run, 4.9f, 5.1f);
		Assert.Equal(run * 0.05f, clouds.GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_MainTex").x, 3);

		CloudShadowsHandler handler = Find<CloudShadowsHandler>("CloudShadows");
		Assert.Equal(30f, (float)Own(handler, "targetDirectionModifier"));
		Assert.InRange(handler.GetComponent<EntroPi.CloudShadows>().DirectionModifier, 4.8f, 5.1f);

		InsectParticleSystem insects = Find<InsectParticleSystem>("InsectSwarm1");
		Assert.InRange(insects.transform.eulerAngles.y, 24f, 26f);
		Assert.True(Sound(insects, "insectAudio").isPlaying);
	}

	// The fog bank, 22 units off, stays hidden (renderer and emission off) while the player is farther than 20
	// units, and shows at its next check (within 5 s) once he comes nearer.
	[Fact]
	public void GroundFogShowsOnlyOnceThePlayerIsNear()
	{
		GameRun.Begin("LandingSite");
		GameRun.Frames(60);
		ParticleSystem fog = Find<ParticleSystem>("GroundFog1");
		Assert.False(fog.GetComponent<Renderer>().enabled);
		Assert.False(fog.enableEmission);
		Assert.True(fog.isPlaying);

		StandAt("LandingSite", new Vector3(10f, 0f, 0f));
		int frames = GameRun.Until(() => fog.GetComponent<Renderer>().enabled, 320);
		Assert.True(fog.GetComponent<Renderer>().enabled);
		Assert.True(fog.enableEmission);
		Assert.True(frames > 30);
	}

	// The force field flashes its particles where a thrown box strikes it; a second strike while its impact sound
	// still plays (a second) sets off nothing, as CollisionTrigger drops it, listeners and all.
	[Fact]
	public void ForceFieldFlashesWhereStruckButNotWhileItsImpactSounds()
	{
		GameRun.Begin("LandingSite");
		GameRun.Frames(30);
		Transform field = GameObject.Find("ForceField1").transform;
		ParticleSystem flash = Find<ParticleSystem>("ForceField1/ForceFieldParticles");
		Drop(field.position + new Vector3(1f, 0f, 1f)).GetComponent<Rigidbody>().velocity = Vector3.left * 10f;
		Assert.True(GameRun.Until(() => flash.isPlaying, 30) < 30);
		Assert.True(Vector3.Distance(flash.transform.position, field.position + new Vector3(0.1f, 0f, 1f)) < 0.3f);
		flash.Stop();
		Drop(field.position + new Vector3(1f, 0f, -1f)).GetComponent<Rigidbody>().velocity = Vector3.left * 10f;
		GameRun.Frames(10);
		Assert.False(flash.isPlaying);
	}

	// The cave's sphere lever, off as the level starts, winds the two sphere machines down; pulled on, it spins them
	// up again (6.7 s) to a degree a frame, sets the coolant flowing and the panel's bars rise high.
	[Fact]
	public void SphereLeverSpinsTheMachinesUpAndSetsTheCoolantFlowing()
	{
		GameRun.Begin("CaveSmall");
		SphereRotator sphere = Find<SphereRotator>("SphereMachine1");
		TextureOffset coolant = Find<TextureOffset>("CoolantPipe1");
		GameRun.Frames(480);
		Assert.False((bool)Own(sphere, "isOn"));
		Assert.False((bool)Own(sphere, "isBusy"));
		Assert.False(coolant.DoOffset);
		ImageMeter[] bars = Find<ImageMeterPanel>("SphereMeterPanel1").LeverHandlerImages;
		Assert.True(bars[0].GetComponent<RectTransform>().sizeDelta.y < 15f);

		WorldTests.Activate("SphereLever1/Lever");
		GameRun.Frames(520);
		LeverHandler lever = Find<LeverHandler>("SphereLever1/Lever");
		Assert.True(lever.IsOn());
		Assert.True((bool)Own(sphere, "isOn"));
		Quaternion was = sphere.transform.rotation;
		GameRun.Frames(10);
		Assert.InRange(Quaternion.Angle(was, sphere.transform.rotation), 9.9f, 10.1f);
		Assert.True(coolant.DoOffset);
		Assert.NotEqual(Vector2.zero, coolant.GetComponent<Renderer>().material.GetTextureOffset("_MainTex"));
		foreach (ImageMeter bar in bars)
			Assert.True(bar.GetComponent<RectTransform>().sizeDelta.y > 60f);
	}

	// Under the canyon's overhang the player's eyes adapt to its maximum exposure (2); out in the light, back to 8.
	// He walks there as Game/Inputs/overhang.txt has him, round the powered door. The terraformer's sphere turns 6
	// degrees a second all along.
	[Fact]
	public void EyesAdaptUnderTheOverhangAndTheTerraformerTurns()
	{
		GameRun.Begin("Canyon", GameRun.Input("overhang.txt"));
		GameRun.Frames(119);
		DeluxeEyeAdaptation eyes = WorldObjects.PlayerPart<DeluxeEyeAdaptation>();
		Assert.Equal(8f, eyes.m_Logic.m_MaximumExposure, 2);
		// Round the door and under the overhang by frame 312; back out at 500.
		GameRun.Frames(380);
		Assert.Equal(2f, eyes.m_Logic.m_MaximumExposure, 2);
		GameRun.Frames(113);
		Assert.Equal(8f, eyes.m_Logic.m_MaximumExposure, 2);

		Transform terraformer = GameObject.Find("TerraformerSphere1").transform;
		Assert.InRange(Vector3.Angle(Vector3.forward, terraformer.forward), 6f * Time.time - 2f, 6f * Time.time);
	}

	// The cave lab's terminal: "Scanner" switches the scanner on (its spotlight, and its beam's particles over the
	// specimen lying in it) and again off; "O2 Extraction" starts the extractor spinning up through its stages.
	[Fact]
	public void CaveLabTerminalSwitchesTheScannerAndTheExtractor()
	{
		GameRun.Begin("CaveSmall");
		GameRun.Frames(120);
		Activate_oldlabequipment3 scanner = Find<Activate_oldlabequipment3>("CaveLabScanner1");
		ParticleSystem beam = Find<ParticleSystem>("CaveLabScanner1/ScanBeam");
		WorldTests.Activate("CaveLabTerminal1");
		GameRun.Frames(90);
		GameRun.Press("Interact");
		GameRun.Frames(60);
		Assert.True(scanner.IsActive());
		Assert.True(Find<Light>("CaveLabScanner1/Spotlight").enabled);
		Assert.True(beam.enableEmission);
		float x = Find<Light>("CaveLabScanner1/Spotlight").transform.position.x;
		GameRun.Frames(30);
		Assert.True(Find<Light>("CaveLabScanner1/Spotlight").transform.position.x > x);

		GameRun.Press("Interact");
		GameRun.Frames(40);
		GameRun.Press("MenuDown");
		GameRun.Frames(40);
		GameRun.Press("Interact");
		GameRun.Frames(200);
		Animate_oldlabequipment1 extractor = Find<Animate_oldlabequipment1>("O2Extractor1");
		Assert.Equal("Analyzing content...", extractor.getCurrentOperation());

		GameRun.Press("Interact");
		GameRun.Frames(40);
		GameRun.Press("MenuUp");
		GameRun.Frames(40);
		GameRun.Press("Interact");
		GameRun.Frames(60);
		Assert.False(scanner.IsActive());
		GameRun.Frames(40);
		Assert.False(beam.enableEmission);
	}

	// The lamp, off as it starts, switches on and off again; the record player, operated, plays a song as its vinyl
	// winds up to 8 degrees a frame, and its state is saved.
	[Fact]
	public void TableLampSwitchesAndTheRecordPlayerPlays()
	{
		GameRun.Begin("CaveSmall");
		GameRun.Frames(60);
		ShadowRenderCheck lamp = Find<ShadowRenderCheck>("TableLamp1/Light");
		Assert.False((bool)Own(lamp, "isOn"));
		WorldTests.Activate("TableLamp1");
		GameRun.Frames(10);
		Assert.True((bool)Own(lamp, "isOn"));
		GameRun.Frames(60);
		WorldTests.Activate("TableLamp1");
		GameRun.Frames(10);
		Assert.False((bool)Own(lamp, "isOn"));

		Activate_oldlabrecorddisplay1 record = Find<Activate_oldlabrecorddisplay1>("RecordPlayer1");
		WorldTests.Activate("RecordPlayer1");
		GameRun.Frames(600);
		Assert.True(Sound(record, "playerAudio").isPlaying);
		Assert.StartsWith("OldSong", Sound(record, "playerAudio").clip.name);
		Transform vinyl = record.transform.Find("Vinyl");
		Quaternion was = vinyl.rotation;
		GameRun.Frames(1);
		Assert.Equal(8f, Quaternion.Angle(was, vinyl.rotation), 1);
		Assert.True(Data.GetData(record.GetGUID(), false));
	}

	// The cave lab's clock shows the game's hour by its hand; the security camera sweeps 60 degrees, pausing with
	// its spotlight off; the server hums; the hologram turns 50 degrees a second; the wall marking shows its
	// investigate material only while the player investigates.
	[Fact]
	public void CaveLabClockCameraServerHologramAndMarkingWork()
	{
		GameRun.Begin("CaveSmall");
		GameRun.Frames(90);
		Assert.Equal(7, GameTime.GetInstance().GetHours());
		Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(15f + GameTime.GetInstance().GetMinutes() * 0.25f, 270f, 90f), Find<Transform>("MasterClock1/Hand").localRotation), 1);
		Assert.True(Find<AudioSource>("ComputerServer1/AudioManager_Default_server").isPlaying);

		// It pauses where it began, sweeps to the other end for 5 s and pauses there.
		OldLabCamera1 camera = Find<OldLabCamera1>("OldLabCamera1");
		GameRun.Until(() => !camera.spotlight.enabled, 400);
		Assert.InRange(Mathf.DeltaAngle(0f, camera.transform.eulerAngles.z), -0.5f, 0.5f);
		GameRun.Until(() => camera.spotlight.enabled, 80);
		Assert.InRange(GameRun.Until(() => !camera.spotlight.enabled, 400), 290, 310);
		Assert.InRange(camera.transform.eulerAngles.z, 59f, 60.5f);

		Transform hologram = Find<Transform>("HologramEmitter1/Hologram");
		Quaternion was = hologram.rotation;
		GameRun.Frames(30);
		Assert.Equal(25f, Quaternion.Angle(was, hologram.rotation), 1);

		Renderer marking = Find<Renderer>("WallMarking1");
		GameRun.Press("Investigate");
		GameRun.Frames(30);
		Assert.Equal("RevealedMarking", marking.sharedMaterial.name);
		GameRun.Press("Investigate");
		GameRun.Frames(2);
		Assert.StartsWith("RockWall", marking.sharedMaterial.name);
	}

	// The cave's measuring device rises a third of its pipe's height and falls back a unit below where it began; the
	// turning base swings (and its arm with it) only while the player stands in its trigger; the monitor on its track
	// follows him across, no farther than the track's end.
	[Fact]
	public void CaveMeasuringDeviceAndRoboticArmsFollowTheirRules()
	{
		GameRun.Begin("CaveSmall");
		Vector3 spawn = LevelScenes.SpawnPosition("CaveSmall", "SpawnPointIntroduction");
		Transform device = Find<Transform>("Cave1MeasuringDevice1/Device");
		float low = 10f, high = -10f;
		for (int i = 0; i < 900; i++)
		{
			GameRun.Frames(1);
			low = Mathf.Min(low, device.position.y - spawn.y);
			high = Mathf.Max(high, device.position.y - spawn.y);
		}
		Assert.InRange(high, 1.5f, 2f);
		Assert.InRange(low, -1f, -0.5f);

		RotateObjectTrigger turning = Find<RotateObjectTrigger>("TurningBase1");
		RoboticArm arm = Find<RoboticArm>("TurningBase1/RoboticArm1");
		Assert.False(turning.IsRotating());
		StandAt("CaveSmall", new Vector3(-2.5f, 0f, 0f));
		Assert.True(GameRun.Until(turning.IsRotating, 90) < 90);
		Assert.True(GameRun.Until(() => (bool)Own(arm, "isRotating"), 300) < 300);
		StandAt("CaveSmall", new Vector3(1f, 0f, 0f));
		GameRun.Until(() => !turning.IsRotating(), 90);
		GameRun.Frames(150);
		Assert.False(turning.IsRotating());

		Transform monitor = Find<Transform>("StraightTrackMonitor1/Monitor");
		Assert.Equal(1f, monitor.position.x - spawn.x, 1);
		StandAt("CaveSmall", new Vector3(8f, 0f, 0f));
		GameRun.Frames(150);
		Assert.Equal(1f, monitor.position.x - spawn.x, 1);
	}

	// The storage's display panels are dark while the level has no energy; "Storage Power" brings it back and they
	// light with their screen; Interact shows the next screen (its light's colour with it), and the choice is saved.
	[Fact]
	public void DisplayPanelsLightWithTheStoragePowerAndShowTheNextScreen()
	{
		GameRun.Begin("Storage1");
		GameRun.Frames(150);
		Activate_oldlabdisplaypanels1 panels = Find<Activate_oldlabdisplaypanels1>("DisplayPanels1");
		Assert.False(panels.DisplayLight.enabled);

		WorldTests.Activate("TriggerLevelPower1");
		GameRun.Frames(200);
		Assert.True(panels.DisplayLight.enabled);
		Renderer screen = Find<Renderer>("DisplayPanels1/DisplayPanel1");
		Assert.Equal("StatusScreen", screen.material.mainTexture.name);

		WorldTests.Activate("DisplayPanels1");
		GameRun.Frames(10);
		Assert.Equal("MapScreen", screen.material.mainTexture.name);
		Assert.Equal(Color.blue, panels.DisplayLight.color);
		Assert.Equal(1, (int)Data.GetData("storage1-display-panels_saved_index", 0));
	}

	// What drops into the water on the storage floor splashes it (particles and sound) and ripples its surface while
	// the player is within about 7 units; farther off it splashes without ripples.
	[Fact]
	public void FloorWaterSplashesAndRipplesOnlyNearThePlayer()
	{
		GameRun.Begin("Storage1");
		GameRun.Frames(120);
		WaterCollider water = Find<WaterCollider>("FloorWater1");
		ParticleSystem splash = (ParticleSystem)Own(water, "waterParticleSystem");
		Transform surface = water.transform.Find("Surface");
		Func<int> ripples = () =>
		{
			int n = 0;
			foreach (Transform t in surface)
				n += t.name != "Ripple" && t.gameObject.activeSelf ? 1 : 0;
			return n;
		};
		GameObject box = Drop(water.transform.position + Vector3.up * 2f);
		Assert.True(GameRun.Until(() => splash.particleCount > 0, 120) < 120);
		Assert.True(Sound(water, "waterAudio").isPlaying);
		Assert.True(GameRun.Until(() => ripples() > 0, 60) < 60);

		UnityEngine.Object.Destroy(box);
		StandAt("Storage1", new Vector3(0f, 0f, -10f));
		GameRun.Frames(240);
		Drop(water.transform.position + Vector3.up * 2f + Vector3.right * 0.5f);
		Assert.True(GameRun.Until(() => splash.particleCount > 0, 120) < 120);
		GameRun.Frames(30);
		Assert.Equal(0, ripples());
	}

	static GameObject Drop(Vector3 at)
	{
		GameObject box = new GameObject("DroppedBox", typeof(Rigidbody), typeof(BoxCollider));
		box.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		box.transform.position = at;
		return box;
	}

	// Nataliya's bomb taken up undefused: the blast goes off a unit before the player, its roar plays, the crates
	// round him fly up, and he dies.
	[Fact]
	public void BombTakenUpUndefusedBlastsBeforeThePlayer()
	{
		GameRun.Begin("Storage2");
		GameRun.Frames(120);
		Player.FindExamineObject(GameObject.Find("NXT3Bomb1").transform, UIAction.Examine);
		GameRun.Frames(30);
		GameObject blast = GameObject.FindWithTag("PlayerExplosionEffect");
		Assert.True(blast.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(Sound(blast.GetComponent<PlayerExplosionEffect>(), "explosionAudio").isPlaying);
		Assert.InRange(Vector3.Distance(Player.transform.position, blast.transform.position), 0.8f, 1.2f);
		GameRun.Frames(5);
		Assert.True(Find<Rigidbody>("Crate1").velocity.y > 1f);
		GameRun.Frames(60);
		Assert.Equal(0f, Player.GetPlayerAttributes().GetHeadHealth());
	}

	// The main menu's splash viewport fills the camera's view one unit before it and follows it as it moves; the
	// camera's colour grading table is made from its LUT.
	[Fact]
	public void SplashViewportFillsTheMenuCamerasView()
	{
		GameRun.Begin("Introduction");
		GameRun.Frames(5);
		Camera camera = Find<Camera>("MainCamera");
		Transform splash = camera.transform.Find("SplashViewport");
		float height = 2f * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		Assert.Equal(height, splash.localScale.y, 3);
		Assert.Equal(height * camera.aspect, splash.localScale.x, 3);
		camera.transform.position += new Vector3(2f, 1f, 0f);
		camera.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		GameRun.Frames(1);
		Assert.True(Vector3.Distance(camera.transform.position + camera.transform.forward, splash.position) < 0.001f);
		Assert.True(Quaternion.Angle(camera.transform.rotation, splash.rotation) < 0.01f);
		Assert.Equal("Assets/Resources/lut_rgbtable16x1.png", camera.GetComponent<UnityStandardAssets.ImageEffects.ColorCorrectionLookup>().basedOnTempTex);
	}

	// The dream's zone bursts into its explosion the first time the player walks in, and saves it; walking in again
	// sets off nothing. Its display lights its four meters yellow one after another, 1.25 s apart.
	[Fact]
	public void DreamZoneExplodesOnceAndItsMetersLightInTurn()
	{
		GameRun.Begin("Dream");
		GameRun.Frames(60);
		DreamTriggerZone zone = Find<DreamTriggerZone>("DreamTriggerZone1");
		StandAt("Dream", new Vector3(-3f, 0f, 0f));
		Assert.True(zone.ExplosionParticles.isPlaying);
		Assert.True(zone.TriggeredByPlayer());
		Assert.True(Data.GetData(zone.gameObject, false));
		zone.ExplosionParticles.Stop();
		StandAt("Dream", Vector3.zero);
		StandAt("Dream", new Vector3(-3f, 0f, 0f));
		Assert.False(zone.ExplosionParticles.isPlaying);

		ImageMeter[] meters = Find<DreamDisplaySequence>("DreamDisplay1").ImageMeterSequence;
		Color black = Color.black;
		black.a = 0f;
		GameRun.Until(() => meters[0].TargetColor == Color.yellow && meters[1].TargetColor == black, 700);
		Assert.Equal(black, meters[3].TargetColor);
		GameRun.Frames(76);
		Assert.Equal(Color.yellow, meters[1].TargetColor);
		Assert.Equal(black, meters[2].TargetColor);
	}

	// Set off once, the zone stays quiet when the dream is loaded again and he walks in.
	[Fact]
	public void DreamZoneSetOffBeforeStaysQuietWhenTheDreamLoadsAgain()
	{
		GameRun.Begin("Dream");
		GameRun.Frames(60);
		StandAt("Dream", new Vector3(-3f, 0f, 0f));
		Assert.True(Find<DreamTriggerZone>("DreamTriggerZone1").TriggeredByPlayer());
		StandAt("Dream", Vector3.zero);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Dream");
		GameRun.Frames(60);
		DreamTriggerZone zone = Find<DreamTriggerZone>("DreamTriggerZone1");
		StandAt("Dream", new Vector3(-3f, 0f, 0f));
		Assert.False(zone.ExplosionParticles.isPlaying);
	}
}
