using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// What the start registers for the sequences and games: the scenes of their own that the scripts load
// by name (Credits, Dream, and the VR helmet's games VR1 and VR2), each with its script and the parts
// it finds, and the managers and player that a scene started on its own makes (LoadPlayerTest).
public static class SequenceScenes
{
	public static readonly string[] CreditLines = { "Made by a small team", "Music\\nby friends", "Thank you for testing" };

	public static void Register()
	{
		Scenes.Register("Credits", BuildCredits);
		Scenes.Register("VR1", BuildFootball);
		Scenes.Register("VR2", BuildNines);
		Scenes.Register("Dream", BuildDream);
		Scenes.AddTo("Storage2", BuildBombPuzzle);
		Scenes.AddTo("Storage2", BuildApparition);
	}

	// An apparition in the storage: a button on the wall to the player's left wakes it; it shows
	// (her body, her light, her particles) for a few seconds ten units ahead, then is gone for good.
	static void BuildApparition()
	{
		GameObject button = WorldObjects.Make("WallButton", null, LevelScenes.NearSpawn("Storage2", -90f, 2f), typeof(BoxCollider), typeof(Activatable),
			typeof(GameDataSerializable), typeof(AnimateButton));
		button.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
		button.GetComponent<GameDataSerializable>().GUID = "storage2-wall-button";
		AnimateButton press = button.GetComponent<AnimateButton>();
		press.SetPDKOnPress = "pressed_storage_button";
		press.PressDownSound = Clip("ButtonPress", 0.3f);
		press.DownPosition = WorldObjects.Make("DownPosition", button.transform, button.transform.position + Vector3.left * 0.05f).transform;
		Scenes.Wake(CreatureObjects.Wire(button));

		GameObject go = WorldObjects.Make("Apparition1", null, LevelScenes.NearSpawn("Storage2", 0f, 10f), typeof(GameDataSerializable), typeof(ApparitionEvent));
		go.GetComponent<GameDataSerializable>().GUID = "storage2-apparition-1";
		WorldObjects.Make("Body", go.transform, go.transform.position, typeof(SkinnedMeshRenderer), typeof(CapsuleCollider));
		WorldObjects.Make("Mist", go.transform, go.transform.position, typeof(ParticleSystem));
		WorldObjects.Make("SovitenLight", go.transform, go.transform.position + Vector3.up * 2f, typeof(Light));
		ApparitionEvent apparition = go.GetComponent<ApparitionEvent>();
		apparition.OnTriggerPDK = "pressed_storage_button";
		apparition.OnDisappearPDK = "saw_storage_apparition";
		apparition.ShowApparitionPhrase = PlayerVocalAudioType.None;
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			t.gameObject.SetActive(true);
		go.SetActive(false);
		Scenes.Wake(CreatureObjects.Wire(go));
		apparition.ShowApparitionSebDialogue = null;
		apparition.Respawn = null;
		apparition.MaintRadio = null;
		SkinnedMeshRenderer body = go.GetComponentInChildren<SkinnedMeshRenderer>();
		Watch.Add("Apparition1", () => body.enabled ? "she is there" : GameDataManager.GetInstance().GetPlayerData("saw_storage_apparition", false) ? "gone" : "unseen");
	}

	// A puzzle: the bomb's control panel with two dials before the player, each to be turned (a quarter
	// turn each time he uses it) to the position of its code; both dialed in, the bomb is defused.
	static void BuildBombPuzzle()
	{
		GameObject panelGo = WorldObjects.Make("BombControlPanel", null, LevelScenes.NearSpawn("Storage2", 0f, 4f), typeof(BombControlPanel));
		BombControlPanel panel = panelGo.GetComponent<BombControlPanel>();
		panel.DefusedPDK = "defused_storage_bomb";
		WorldObjects.Make("CountdownLabel", WorldObjects.Make("Canvas", panelGo.transform, panelGo.transform.position, typeof(RectTransform)).transform,
			panelGo.transform.position, typeof(RectTransform), typeof(TextMeshProUGUI));
		foreach (Transform t in panelGo.GetComponentsInChildren<Transform>(true))
			t.gameObject.SetActive(true);
		panelGo.SetActive(false);
		Scenes.Wake(CreatureObjects.Wire(panelGo));
		foreach (string side in new[] { "Left", "Right" })
		{
			float degrees = side == "Left" ? -30f : 30f;
			GameObject dialGo = WorldObjects.Make(side + "Dial", null, LevelScenes.NearSpawn("Storage2", degrees, 2f), typeof(BoxCollider), typeof(Activatable),
				typeof(GameDataSerializable), typeof(BombControlPanelDial));
			dialGo.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
			dialGo.GetComponent<GameDataSerializable>().GUID = "storage2-bomb-" + side.ToLowerInvariant() + "-dial";
			BombControlPanelDial dial = dialGo.GetComponent<BombControlPanelDial>();
			dial.ControlPanel = panel;
			dial.DialCodeName = "StorageBomb" + side;
			dial.RotateAxis = new Vector3(0f, 0f, 1f);
			dial.RotateDegrees = 90f;
			dial.Duration = 0.5f;
			dial.TextLabel = WorldObjects.Make("Label", dialGo.transform, dialGo.transform.position, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			dial.TextLabel.gameObject.SetActive(true);
			Scenes.Wake(CreatureObjects.Wire(dialGo));
			string at = "";
			Watch.Add(side + "Dial", () =>
			{
				int z = Mathf.RoundToInt(dial.transform.localEulerAngles.z) % 360;
				if (z % 90 == 0)
					at = ", turned to " + z;
				return dial.TextLabel.text + at;
			});
		}
		Watch.Add("Bomb", () => GameDataManager.GetInstance().GetPlayerData("defused_storage_bomb", false) ? "defused" : "armed");
	}

	// The managers and the player (when the scene is started on its own), the spawn points the culling
	// manager puts the player at, and the culling manager that scripts find by name.
	static GameObject Stage(string scene, Vector3 spawn)
	{
		return Stage(scene, spawn, scene);
	}

	// LAST: the scene the player is taken to have come from (where a dream returns him). Gives the floor,
	// where the player (standing at the spawn point) has his feet and what falls comes to rest.
	static GameObject Stage(string scene, Vector3 spawn, string last)
	{
		LevelScenes.Loader(last);
		GameObject floor = LevelScenes.Ground("Floor", new Bounds(spawn + new Vector3(0f, -1.5f, 40f), new Vector3(120f, 1f, 160f)));
		foreach (string name in new[] { "SpawnPointIntroduction", "SpawnPointVR" })
			Scenes.SpawnPoint(name, spawn);
		Scenes.Wake(CreatureObjects.Wire(Scenes.Make("CullingManager", null, typeof(CullingManager), typeof(ShadowRenderManager))));
		// The time scale the scene starts with, which the player's menus restore.
		Scenes.Wake(CreatureObjects.Wire(Scenes.Make("TimeUtility", null, typeof(TimeUtility))));

		// What every playable scene holds: its water and energy, and the main quarters robot's remote
		// (PlayerInteractiveRobot).
		LevelScenes.BuildResources(spawn);
		MenuScenes.MainQuartersRemote(spawn + new Vector3(-3f, 0f, -3f));
		return floor;
	}

	// A VR game's stage, its floor the field: a throw at full power carries the ball up to about 480 units, so the field
	// reaches 500 units every way from the spawn point, and every throw lands on it.
	static GameObject Field(string scene)
	{
		GameObject floor = Stage(scene, Vector3.zero);
		floor.transform.position = new Vector3(0f, -1.5f, 0f);
		floor.GetComponent<BoxCollider>().size = new Vector3(1000f, 1f, 1000f);
		return floor;
	}

	// The credits: a tunnel, the music playlist and the credits fading one after another.
	static void BuildCredits()
	{
		Stage("Credits", Vector3.zero);
		// No gravity here: the player and the things around him drift (GravityManager sets it as it wakes).
		Scenes.Wake(CreatureObjects.Wire(WorldObjects.Make("GravityManager", null, Vector3.zero, typeof(GravityManager))));
		GameObject tunnel = Scenes.Wake(CreatureObjects.Wire(WorldObjects.Make("Tunnel", null, new Vector3(0f, 2f, 3f), typeof(TunnelEffect.TunnelFX2))));
		GameObject go = WorldObjects.Make("CreditsText", null, new Vector3(0f, 2f, 2f), typeof(RectTransform), typeof(TextMeshProUGUI), typeof(CreditsSequence));
		CreditsSequence credits = go.GetComponent<CreditsSequence>();
		credits.Tunnel = tunnel.GetComponent<TunnelEffect.TunnelFX2>();
		credits.CreditsScroll = (string[])CreditLines.Clone();
		credits.CreditsMusicPlaylist = new AudioClip[] { Clip("CreditsTheme1", 8f), Clip("CreditsTheme2", 8f) };
		Scenes.Wake(CreatureObjects.Wire(go));
		TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI>();
		Watch.Add("Credits", () => text.color.a < 0.5f ? "" : text.text.Replace("\n", " / "));
		Watch.Add("Credits music", () => credits.PlaylistSpeaker.isPlaying ? credits.PlaylistSpeaker.clip.name : "");
	}

	// The dream: the room with its monitor, floating things and the door's bell; ringing it ends the
	// dream (explosion, float up, fall) and brings the player back to the level he came from.
	static void BuildDream()
	{
		Stage("Dream", Vector3.zero, "LandingSite");
		Material sky = new Material();
		sky.shader = Shader.Find("Skybox/Blended");
		sky.name = "DreamSky";
		sky.SetFloat("_Blend", 0f);
		RenderSettings.skybox = sky;

		GameObject bell = WorldObjects.Make("DreamDoorBell", null, new Vector3(0f, 0f, 2f), typeof(BoxCollider), typeof(Activatable),
			typeof(GameDataSerializable), typeof(AnimateButton));
		bell.GetComponent<GameDataSerializable>().GUID = "dream-door-bell";
		AnimateButton button = bell.GetComponent<AnimateButton>();
		button.SetPDKOnPress = "finished_dream";
		button.PressDownSound = Clip("DoorBell", 0.5f);
		button.DownPosition = WorldObjects.Make("DownPosition", bell.transform, bell.transform.position + Vector3.forward * 0.05f).transform;
		Scenes.Wake(CreatureObjects.Wire(bell));

		for (int i = 0; i < 4; i++)
		{
			GameObject thing = WorldObjects.Make("FloatingThing" + (i + 1), null, new Vector3(-3f + 2f * i, 0f, 6f), typeof(Rigidbody), typeof(BoxCollider), typeof(AntiGravityRigidbody));
			Scenes.Wake(CreatureObjects.Wire(thing)).GetComponent<AntiGravityRigidbody>().EnableAntiGravityAudio = null;
		}

		GameObject monitor = WorldObjects.Make("DreamMonitor", null, new Vector3(3f, 1f, 4f), typeof(RectTransform), typeof(TextMeshProUGUI), typeof(SideScrollText));
		Scenes.Wake(CreatureObjects.Wire(monitor));
		GameObject go = WorldObjects.Make("DreamSequence", null, Vector3.zero, typeof(DreamSequence));
		DreamSequence dream = go.GetComponent<DreamSequence>();
		dream.IsDemo = false;
		dream.TextSideScroll = monitor.GetComponent<SideScrollText>();
		dream.SceneAudioTransition = Scenes.Wake(CreatureObjects.Wire(WorldObjects.Make("SceneAudioTransition", null, Vector3.zero, typeof(AudioSource), typeof(SceneChangeAudio)))).GetComponent<SceneChangeAudio>();
		dream.ExplosionCenter = WorldObjects.Make("ExplosionCenter", null, new Vector3(0f, 0f, 8f)).transform;
		Scenes.Wake(CreatureObjects.Wire(go));
		dream.RocketShip.gameObject.SetActive(false);
		Watch.Add("Dream", () =>
		{
			GameDataManager gdm = GameDataManager.GetInstance();
			if (!gdm.HasPlayerDataValue("starting_dream_scene"))
				return "";
			if (!gdm.HasPlayerDataValue("finished_dream"))
				return "the monitor scrolls its text, the door waits";
			if (dream.OniMaskDecalTransform.gameObject.activeSelf)
				return "the bell rang: explosion, the room floats up" + (dream.RocketShip.gameObject.activeSelf ? ", a rocket ship" : "");
			if (gdm.HasPlayerDataValue("handled_dream"))
				return "black, falling; back to the level";
			Image screen = GameObject.Find("Canvas/FullScreenColorImage").GetComponent<Image>();
			return screen.enabled && screen.color == Color.black ? "black, falling" : "the bell rang";
		});
	}

	public static AudioClip Clip(string name, float seconds)
	{
		AudioClip c = new AudioClip();
		c.name = name;
		c.length = seconds;
		return c;
	}

	// Two Minute QB: the field with the line, two receivers and a defender, and the ball on its spawn.
	static void BuildFootball()
	{
		// The field is the floor: the ball landing on it is an incomplete pass.
		Transform field = Field("VR1").transform;
		field.name = "Field";
		Collider wall = Scenes.Wake(CreatureObjects.Wire(WorldObjects.Make("PlayerWall", null, new Vector3(0f, 1f, 2f), typeof(BoxCollider)))).GetComponent<Collider>();
		Transform endZone = WorldObjects.Make("EndZone", null, new Vector3(0f, 0f, 100f)).transform;
		Transform homeEndZone = WorldObjects.Make("HomeEndZone", null, new Vector3(0f, 0f, -10f)).transform;

		GameObject gameGo = WorldObjects.Make("VR_QBGame", null, Vector3.zero, typeof(VR_QBGame));
		VR_QBGame game = gameGo.GetComponent<VR_QBGame>();
		game.Field = field;
		game.PlayerWall = wall;
		game.OL = new VR_OL[] { Player<VR_OL>("OL1", new Vector3(0f, -0.5f, 5f)) };
		game.OL[0].PlayerWall = wall;
		game.WR = new VR_WR[] { Receiver("WR1", -15f, endZone, wall), Receiver("WR2", 15f, endZone, wall) };
		VR_DB db = Player<VR_DB>("DB1", new Vector3(0f, -0.5f, 20f));
		db.WR = game.WR[0].transform;
		db.PlayerWall = wall;
		db.HomeEndZonePoint = homeEndZone;
		db.VisitorEndZonePoint = endZone;
		db.MaxSpeed = 6f;
		game.DB = new VR_DB[] { db };

		Transform spawn = WorldObjects.Make("BallSpawn", null, new Vector3(0f, 0f, 2f)).transform;
		GameObject ball = Ball("Football", spawn.position, typeof(VR_QBBall));
		ball.tag = "VRBall";
		VR_QBBall qb = ball.GetComponent<VR_QBBall>();
		qb.Field = field;
		qb.OL = game.OL;
		qb.WR = game.WR;
		qb.DB = game.DB;
		qb.QBGame = game;
		qb.BallSpawn = spawn;
		qb.PlayerWall = wall;

		foreach (MonoBehaviour p in new MonoBehaviour[] { game.OL[0], game.WR[0], game.WR[1], db })
			Scenes.Wake(CreatureObjects.Wire(p.gameObject));
		Scenes.Wake(CreatureObjects.Wire(ball));
		LevelScenes.Stand(ball);
		Scenes.Wake(CreatureObjects.Wire(gameGo));
		// The scoreboard: the clock every half minute, the score when it changes.
		string clock = "";
		Watch.Add("Two Minute QB clock", () =>
		{
			string first = game.ScoreText.text.Split('\n')[0];
			if (first.Length == 5 && first[2] == ':' && (first.EndsWith("00") || first.EndsWith("30")))
				clock = first;
			return clock;
		});
		Watch.Add("Two Minute QB", () =>
		{
			string[] lines = game.ScoreText.text.Split('\n');
			if (lines.Length < 7)
				return lines[0];
			return lines[1] + ", " + lines[3].Replace("\t", " ") + ", " + lines[4] + ", " + lines[5] + (game.IsPlaying() ? "" : ", game over");
		});
		Watch.Add("Two Minute QB best", () => game.HighScoreText.text.Replace("\n", " ").Replace("\t", " "));
	}

	// A ball the player picks up (examines) and throws: a throwable body on the Clues layer, as the items are.
	static GameObject Ball(string name, Vector3 at, Type script)
	{
		GameObject ball = WorldObjects.Make(name, null, at, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer),
			typeof(GameDataSerializable), typeof(RigidbodyAudio), typeof(Cullee), script);
		ball.layer = LayerMask.NameToLayer("Clues");
		ball.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
		ball.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		ball.GetComponent<RigidbodyAudio>().Throwable = true;
		return ball;
	}

	static T Player<T>(string name, Vector3 at) where T : MonoBehaviour
	{
		return WorldObjects.Make(name, null, at, typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(T)).GetComponent<T>();
	}

	// A receiver lined up X units aside, with his short, medium and deep route ends and the end zone.
	static VR_WR Receiver(string name, float x, Transform endZone, Collider wall)
	{
		VR_WR wr = Player<VR_WR>(name, new Vector3(x, -0.5f, 4f));
		wr.ShortRouteEndPoint = WorldObjects.Make(name + "Short", null, new Vector3(x * 0.5f, 0f, 15f)).transform;
		wr.MediumRouteEndPoint = WorldObjects.Make(name + "Medium", null, new Vector3(x * 1.5f, 0f, 35f)).transform;
		wr.DeepRouteEndPoint = WorldObjects.Make(name + "Deep", null, new Vector3(x, 0f, 70f)).transform;
		wr.EndZonePoint = endZone;
		wr.PlayerWall = wall;
		wr.AccelerationSpeed = 4f;
		wr.PlantFoodSpeed = 2f;
		wr.SprintSpeed = 8f;
		return wr;
	}

	// Nines: nine flag poles, each with its score sign, and the ball on its stand.
	static void BuildNines()
	{
		Field("VR2");
		Transform spawn = WorldObjects.Make("NinesBallSpawn", null, new Vector3(0f, 0f, 2f)).transform;
		GameObject ball = Ball("NinesBall", spawn.position, typeof(NinesBall));
		GameObject managerGo = WorldObjects.Make("NinesGameManager", null, Vector3.zero, typeof(NinesGameManager));
		NinesGameManager nines = managerGo.GetComponent<NinesGameManager>();
		nines.Flags = new Transform[9];
		for (int i = 0; i < 9; i++)
		{
			GameObject flag = WorldObjects.Make("Flag" + (i + 1), null, new Vector3((i % 3 - 1) * 20f, 0f, 20f + (i / 3) * 20f));
			WorldObjects.Make("Score", flag.transform, flag.transform.position + Vector3.up * 3f, typeof(RectTransform), typeof(Text)).SetActive(true);
			flag.SetActive(true);
			nines.Flags[i] = flag.transform;
		}
		nines.NinesBall = ball.transform;
		nines.NinesBallSpawn = spawn;
		Scenes.Wake(CreatureObjects.Wire(ball));
		LevelScenes.Stand(ball);
		Scenes.Wake(CreatureObjects.Wire(managerGo));
		Watch.Add("Nines", () => nines.ScoreText.text.Replace("\n", " / "));
	}
}
