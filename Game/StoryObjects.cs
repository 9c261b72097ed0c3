using System;
using System.IO;
using UnityEngine;

// What the start registers for the conversations and the story: the main quarters robot (MQ) that every
// playable level holds (PlayerInteractiveRobot finds it by name: the robot itself in Hibernation, its remote
// voice elsewhere) and the facility speaker the Central AI's announcements play through; the zones where MQ
// starts a conversation, at the landing site around the spawn point of a new game and in the main quarters
// around the robot; and in the canyon a narrative geotag.
public static class StoryObjects
{
	public const string Level = "LandingSite";

	// The geotag is in the canyon.
	public const string GeotagLevel = "Canyon";

	public static void Register()
	{
		RegisterSpeech();
		foreach (string level in MenuScenes.LevelNames)
		{
			string l = level;
			Scenes.AddTo(l, () => BuildMQ(l));
			Scenes.AddTo(l, () => BuildSpeaker(l));
		}
		Scenes.AddTo(Level, BuildLandingSite);
		Scenes.AddTo("Hibernation", () => MQZone("LocalTriggerZoneMQMainQuarters", MainQuartersMQ, 5f, "mq_main_quarters_purpose",
			"talked_to_mq_in_main_quarters"));
		Scenes.AddTo(GeotagLevel, BuildGeotag);
	}

	// Where the robot itself stands in the main quarters: 5 units to the player's left, past the battery insert.
	static Vector3 MainQuartersMQ { get { return LevelScenes.NearSpawn("Hibernation", -90f, 5f); } }

	// MQ's first question out here (rank 1 in its speech) opens the player talk menu.
	static void BuildLandingSite()
	{
		MQZone("LocalTriggerZoneMQLanding", LevelScenes.SpawnPosition(Level, "SpawnPointIntroduction"), 6f, "mq_landing_welcome",
			"talked_to_mq_at_landing");
	}

	// A zone of SIZE round AT where MQ opens a conversation with its question KEY (rank 1 in its speech) as the
	// player comes into it; its answer may bring follow-up questions, with More and Bye. EXIT is set once done.
	public static LocalTriggerZone MQZone(string name, Vector3 at, float size, string key, string exit)
	{
		GameObject zone = WorldObjects.Make(name, null, at, typeof(LocalTriggerZone), typeof(GameDataSerializable));
		WorldObjects.Box(zone, new Vector3(size, 6f, size)).isTrigger = true;
		zone.GetComponent<GameDataSerializable>().GUID = name;
		LocalTriggerZone ltz = zone.GetComponent<LocalTriggerZone>();
		ltz.PlayerDataKey = key;
		ltz.PlayerTalkMenuName = "MQ";
		ltz.CheckForMQsHeadInInventory = false;
		ltz.PlayerTalkExitPDKs = new string[] { exit };
		WorldObjects.Wire(zone);
		ltz.PreInteractiveBotStatementSebDialogue = null;
		ltz.PostInteractiveBotStatementSebDialogue = null;
		ltz.SebDialoguePromptStatement = null;
		ltz.SebDialogueConclusionStatement = null;
		ltz.SebDialoguePostCentralAI = null;
		ltz.ExamineCameraFocus = null;
		ltz.FollowTransform = null;
		Scenes.Wake(zone);
		return ltz;
	}

	// The level's facility speaker, on the ceiling above the spawn point of a new game: ResourceManager plays
	// the Central AI's announcements (low energy or water) through the speaker nearest the player, with their
	// subtitles.
	static void BuildSpeaker(string level)
	{
		GameObject speaker = Scenes.Make("SpeakerUnit", null, typeof(SpeakerUnit));
		speaker.transform.position = LevelScenes.SpawnPosition(level, "SpawnPointIntroduction") + new Vector3(0f, 3f, 0f);
		speaker.SetActive(true);
		WorldObjects.WatchHudText("Subtitle", "SubtitleText");
	}

	// A recording left in the canyon, its zone 8 units ahead of the spawn point (its subtitle in the playback subtitles); the
	// helmet's left HUD offers it while the player stands in the zone.
	static void BuildGeotag()
	{
		GameObject geotag = WorldObjects.Make("NarrativeGeoTagTriggerCanyon", null, LevelScenes.NearSpawn(GeotagLevel, 0f, 8f), typeof(NarrativeGeoTagTrigger));
		WorldObjects.Box(geotag, new Vector3(6f, 6f, 6f)).isTrigger = true;
		geotag.GetComponent<GameDataSerializable>().GUID = "canyon-geotag";
		NarrativeGeoTagTrigger ngt = geotag.GetComponent<NarrativeGeoTagTrigger>();
		GeoTagAudio recording = new GeoTagAudio();
		recording.assetName = "EN001";
		ngt.GeoTags = new GeoTagAudio[] { recording };
		ngt.SetPDKOnVisit = "heard_canyon_geotag";
		Scenes.Wake(WorldObjects.Wire(geotag));
		WorldObjects.WatchHudText("Left HUD", "LeftHUDText1");
	}

	// The recordings these parts' speech plays (MQ's lines, the geotag's recording): clips of a few seconds,
	// so that the subtitles shown with them stay up while they play.
	static void RegisterSpeech()
	{
		string[] mq = { "MainQuartersRobot_h1", "MainQuartersRobot_g1", "MainQuartersRobot_MoreQuestions", "CollisionMessage1", "NoMoreQuestions",
			"BuyCargoInsurance", "HatchRequiresMagLockKey", "mq_landing_welcome", "mq_landing_shelter", "IonStormApproaching",
			"mq_main_quarters_purpose", "informed_of_data_packets", "mq_main_quarters_power" };
		foreach (string key in mq)
			Clip("Audio/Dialogue/MainQuartersRobot/" + key, 3f);
		Clip("Audio/NarrativeGeoTags/EN001", 4f);
	}

	// A recording of SECONDS the scripts load from PATH.
	public static void Clip(string path, float seconds)
	{
		Resources.RegisterAsset(path, () => SequenceScenes.Clip(Path.GetFileName(path), seconds));
	}

	// The MQ robot beside the spawn point of a new game (the robot itself in the main quarters stands apart),
	// with its head (the speech light) and lens. The level's sky (TimeOfDay) has it warn of an ion storm. Its
	// talk menu and answers show in the output.
	static GameObject BuildMQ(string level)
	{
		string name = level == "Hibernation" ? "InteractiveRobotMainQuarters" : "InteractiveRobotMainQuartersRemote";
		GameObject mq = Scenes.Make(name, null, typeof(InteractiveRobot), typeof(BoxCollider));
		mq.transform.position = LevelScenes.SpawnPosition(level, "SpawnPointIntroduction") + new Vector3(-3f, 0f, 3f);
		mq.GetComponent<InteractiveRobot>().JSONKeyName = "MainQuartersRobot";
		if (level == "Hibernation")
			mq.transform.position = MainQuartersMQ;
		GameObject head = Scenes.Make("Head", mq.transform, typeof(Light), typeof(RobotSpeechLight));
		head.transform.localPosition = new Vector3(0f, 1f, 0f);
		Scenes.Make("Lens", head.transform, typeof(InteractiveRobotAperture));
		TimeOfDay sky = UnityEngine.Object.FindObjectOfType<TimeOfDay>();
		if (sky)
			sky.InteractiveBot = mq.GetComponent<InteractiveRobot>();
		WorldObjects.WatchHudText("Talk menu", "TalkText");
		WorldObjects.WatchHudText("MQ says", "Answer Text");
		return Scenes.Wake(WorldObjects.Wire(mq));
	}
}
