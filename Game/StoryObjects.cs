using System;
using System.IO;
using UnityEngine;

// What the start registers for the conversations and the story: the main quarters robot (MQ) that every
// playable level holds (PlayerInteractiveRobot finds it by name: the robot itself in Hibernation, its remote
// voice elsewhere), and at the landing site, around the spawn point of a new game, the zone where MQ starts a
// conversation, and in the canyon a narrative geotag.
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
		}
		Scenes.AddTo(Level, BuildLandingSite);
		Scenes.AddTo(GeotagLevel, BuildGeotag);
	}

	static void BuildLandingSite()
	{
		Vector3 spawn = LevelScenes.SpawnPosition(Level, "SpawnPointIntroduction");

		// MQ's first question out here (rank 1 in its speech) opens the player talk menu.
		GameObject zone = WorldObjects.Make("LocalTriggerZoneMQLanding", null, spawn, typeof(LocalTriggerZone), typeof(GameDataSerializable));
		WorldObjects.Box(zone, new Vector3(6f, 6f, 6f)).isTrigger = true;
		zone.GetComponent<GameDataSerializable>().GUID = "landing-mq-zone";
		LocalTriggerZone ltz = zone.GetComponent<LocalTriggerZone>();
		ltz.PlayerDataKey = "mq_landing_welcome";
		ltz.PlayerTalkMenuName = "MQ";
		ltz.CheckForMQsHeadInInventory = false;
		ltz.PlayerTalkExitPDKs = new string[] { "talked_to_mq_at_landing" };
		WorldObjects.Wire(zone);
		ltz.PreInteractiveBotStatementSebDialogue = null;
		ltz.PostInteractiveBotStatementSebDialogue = null;
		ltz.SebDialoguePromptStatement = null;
		ltz.SebDialogueConclusionStatement = null;
		ltz.SebDialoguePostCentralAI = null;
		ltz.ExamineCameraFocus = null;
		ltz.FollowTransform = null;
		Scenes.Wake(zone);

		WorldObjects.WatchHudText("Talk menu", "TalkText");
		WorldObjects.WatchHudText("MQ says", "Answer Text");
	}

	// A recording left in the canyon, around the spawn point (its subtitle in the playback subtitles).
	static void BuildGeotag()
	{
		Vector3 spawn = LevelScenes.SpawnPosition(GeotagLevel, "SpawnPointIntroduction");
		GameObject geotag = WorldObjects.Make("NarrativeGeoTagTriggerCanyon", null, spawn, typeof(NarrativeGeoTagTrigger));
		WorldObjects.Box(geotag, new Vector3(6f, 6f, 6f)).isTrigger = true;
		geotag.GetComponent<GameDataSerializable>().GUID = "canyon-geotag";
		NarrativeGeoTagTrigger ngt = geotag.GetComponent<NarrativeGeoTagTrigger>();
		GeoTagAudio recording = new GeoTagAudio();
		recording.assetName = "EN001";
		ngt.GeoTags = new GeoTagAudio[] { recording };
		ngt.SetPDKOnVisit = "heard_canyon_geotag";
		Scenes.Wake(WorldObjects.Wire(geotag));
		WorldObjects.WatchHudText("Subtitle", "SubtitleText");
	}

	// The recordings these parts' speech plays (MQ's lines, the geotag's recording): clips of a few seconds,
	// so that the subtitles shown with them stay up while they play.
	static void RegisterSpeech()
	{
		string[] mq = { "MainQuartersRobot_h1", "MainQuartersRobot_g1", "MainQuartersRobot_MoreQuestions", "CollisionMessage1",
			"BuyCargoInsurance", "HatchRequiresMagLockKey", "mq_landing_welcome", "mq_landing_shelter" };
		foreach (string key in mq)
			Clip("Audio/Dialogue/MainQuartersRobot/" + key, 3f);
		Clip("Audio/NarrativeGeoTags/EN001", 4f);
	}

	// A recording of SECONDS the scripts load from PATH.
	public static void Clip(string path, float seconds)
	{
		Resources.RegisterAsset(path, () => SequenceScenes.Clip(Path.GetFileName(path), seconds));
	}

	// The MQ robot beside the spawn point of a new game, with its head (the speech light) and lens.
	static GameObject BuildMQ(string level)
	{
		string name = level == "Hibernation" ? "InteractiveRobotMainQuarters" : "InteractiveRobotMainQuartersRemote";
		GameObject mq = Scenes.Make(name, null, typeof(InteractiveRobot), typeof(BoxCollider));
		mq.transform.position = LevelScenes.SpawnPosition(level, "SpawnPointIntroduction") + new Vector3(-3f, 0f, 3f);
		mq.GetComponent<InteractiveRobot>().JSONKeyName = "MainQuartersRobot";
		GameObject head = Scenes.Make("Head", mq.transform, typeof(Light), typeof(RobotSpeechLight));
		head.transform.localPosition = new Vector3(0f, 1f, 0f);
		Scenes.Make("Lens", head.transform, typeof(InteractiveRobotAperture));
		return Scenes.Wake(WorldObjects.Wire(mq));
	}
}
