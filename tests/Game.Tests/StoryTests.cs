using System;
using TMPro;
using UnityEngine;
using Xunit;

// Job 10, conversations and story: the home messages (Conversations, Storyline), MQ's conversation at the
// landing site (LocalTriggerZone, InteractiveRobot, PlayerInteractiveRobot, PlayerTalk), the Central AI's and
// MQ's subtitles (RoboticVoice) and the landing site's geotag (NarrativeGeoTagTrigger).
public class StoryTests
{
	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static PlayerManager Player { get { return GameObject.FindWithTag("Player").GetComponent<PlayerManager>(); } }

	static JSONManager Json { get { return GameObject.FindWithTag("GameDataManager").GetComponent<JSONManager>(); } }

	// A text of the helmet's HUD, by name.
	static TextMeshProUGUI Hud(string name)
	{
		foreach (TextMeshProUGUI t in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>(true))
			if (t.name == name)
				return t;
		return null;
	}

	static RoboticVoice Voice { get { return GameObject.FindWithTag("PlayerDataManager").GetComponent<RoboticVoice>(); } }

	// The home messages come from the dialogue JSON through JSONManager into the player's Conversations (its
	// ConversationJSON listener); answering one brings the next once its delay has passed, and switching the
	// language reloads them in that language.
	[Fact]
	public void HomeMessagesLoadThroughJsonAndAdvanceOnAReply()
	{
		GameRun.Begin(StoryObjects.Level);
		GameRun.Frames(10);
		Conversations conversations = Player.GetConversations();
		Assert.True(conversations.HasMainStorylines());
		Storyline first = conversations.GetCurrentMainStoryline();
		Assert.Equal("Sebastian, are you safe? Write when you can.", first.GetIncomingText());
		Assert.Equal("gemma@home", first.GetFromAddress());
		Assert.Equal(new[] { "I'm fine, don't worry.", "Things are bad here." }, first.GetPresetResponses());
		Assert.Equal("The kids ask about you every day.", conversations.GetCurrentFamilyStoryline().GetIncomingText());

		GameTime time = Data.GetComponent<GameTime>();
		first.SaveSelectedResponseIndex(0, time.GetGameDateTime(), (int)time.GetTotalTime());
		Assert.True(first.DidReply());
		Assert.Same(first, conversations.GetCurrentMainStoryline());
		GameRun.Frames(60 * 7);
		Assert.Equal("Good to hear from you. Stay safe out there.", conversations.GetCurrentMainStoryline().GetIncomingText());

		Json.LoadJSON("de");
		Assert.Equal("Schön, von dir zu hören. Pass auf dich auf.", Player.GetConversations().GetCurrentMainStoryline().GetIncomingText());
	}

	// The Central AI speaks with its subtitle (robot speech JSON), in the language loaded.
	[Fact]
	public void CentralAISpeechShowsItsSubtitle()
	{
		// In the storage: at the landing site MQ's talk menu opens as he arrives.
		GameRun.Begin("Storage1");
		GameRun.Frames(30);
		AudioSource speaker = Player.GetPlayerHelmet().GetInEarRightAudioSpeaker();
		Voice.PlaySpeech("AccessDenied", speaker, true);
		GameRun.Frames(5);
		Assert.Contains("Access denied.", Voice.GetSubtitleText());
		Assert.Contains("Central AI", Voice.GetSubtitleText());

		// The placeholder clip has no length of its own; it is stopped where the real one would have ended.
		speaker.Stop();
		Json.LoadJSON("de");
		Voice.PlaySpeech("AccessDenied", speaker, true);
		GameRun.Frames(5);
		Assert.Contains("Zugriff verweigert.", Voice.GetSubtitleText());
	}

	// At the landing site MQ opens a conversation: the talk menu offers its question, choosing it plays MQ's
	// answer with its subtitle (MQ's speech light on while it speaks) and offers the follow-up; after that one the conversation ends and the zone's
	// exit keys are set.
	[Fact]
	public void MQConversationAtTheLandingSite()
	{
		GameRun.Begin(StoryObjects.Level);
		GameRun.Frames(180);
		PlayerInteractiveRobot pir = Player.GetPlayerInteractiveRobot();
		PlayerTalk talk = pir.GetPlayerTalk();
		Assert.True(talk.IsShowing());
		Assert.Contains("MQ, can you hear me out here?", talk.TalkText.text);

		Light speechLight = GameObject.Find("InteractiveRobotMainQuartersRemote").GetComponentInChildren<RobotSpeechLight>().GetComponent<Light>();
		Assert.False(speechLight.enabled);
		GameRun.Press("Cancel");
		GameRun.Frames(10);
		Assert.Contains("Loud and clear, Sebastian.", Hud("Answer Text").text);
		Assert.True(speechLight.enabled);
		GameRun.Frames(240);
		Assert.False(speechLight.enabled);
		Assert.Contains("Where do I find shelter?", talk.TalkText.text);
		Assert.True(Data.HasPlayerDataValue("mq_landing_shelter"));

		GameRun.Press("Cancel");
		GameRun.Frames(10);
		Assert.Contains("The storage annex is north of the landing site.", Hud("Answer Text").text);
		GameRun.Frames(300);
		Assert.False(talk.IsShowing());
		Assert.Equal(InteractiveRobotState.Idle, pir.GetInteractiveRobotState());
		Assert.True(Data.HasPlayerDataValue("talked_to_mq_at_landing"));
	}

	// The Central AI announces the main quarters' low energy through the level's facility speaker, with its subtitle.
	[Fact]
	public void CentralAIAnnouncesLowEnergyThroughTheLevelsSpeaker()
	{
		GameRun.Begin("Hibernation");
		SpeakerUnit speaker = UnityEngine.Object.FindObjectOfType<SpeakerUnit>();
		Assert.True(GameRun.Until(() => Voice.HasSubtitles() && Voice.GetSubtitleText().Contains("Main quarters energy reserves are low."), 900) < 900);
		GameRun.Frames(2);
		Assert.Equal("MainQuartersLowEnergy", speaker.GetSpeakerAudio().clip.name);
	}

	// The zone round MQ in the main quarters, as the player comes into it.
	internal static void EnterMQsZone()
	{
		foreach (LocalTriggerZone zone in UnityEngine.Object.FindObjectsOfType<LocalTriggerZone>())
			if (zone.PlayerDataKey == "mq_main_quarters_purpose")
				zone.OnTriggerEnter(Player.GetPlayerCollider());
	}

	// In the main quarters MQ's first question opens the talk as the player comes up to it; after MQ's answer the
	// menu offers several choices to navigate (the follow-ups, More and Bye), and Bye ends the talk.
	[Fact]
	public void MQsTalkInTheMainQuartersOffersFollowUpsMoreAndBye()
	{
		GameRun.Begin("Hibernation");
		GameRun.Frames(60);
		PlayerTalk talk = Player.GetPlayerInteractiveRobot().GetPlayerTalk();
		EnterMQsZone();
		Assert.True(GameRun.Until(() => talk.IsShowing(), 300) < 300);
		Assert.Contains("MQ, what does NAIC-29 want from me?", talk.TalkText.text);

		GameRun.Press("Cancel");
		Assert.True(GameRun.Until(() => talk.IsShowing() && talk.TalkText.text.Contains("Bye"), 600) < 600);
		Assert.Contains("Where are the data packets kept?", talk.TalkText.text);
		Assert.Contains("Why is the power out?", talk.TalkText.text);
		Assert.Contains("Navigate", talk.TalkTextInstructions.text);
		// (A choice is taken 0.6 s after MQ's last answer at the soonest.)
		GameRun.Frames(40);
		for (int i = 0; i < 3; i++)
		{
			InputFeed.Add(Time.frameCount + 1, "MoveVertical", -1f);
			InputFeed.Add(Time.frameCount + 2, "MoveVertical", 0f);
			GameRun.Frames(5);
		}
		Assert.Equal(3, talk.GetQuestionIndex());
		GameRun.Press("Cancel");
		Assert.True(GameRun.Until(() => Data.HasPlayerDataValue("talked_to_mq_in_main_quarters"), 600) < 600);
		Assert.False(talk.IsShowing());
	}

	// In the laboratory Interact on Edna's dialogue zone opens it: her question and the letters of the codes, then
	// Exit. Move steps along them, Interact puts a letter into the code, and Exit closes it.
	[Fact]
	public void EdnasDialogueOpensByInteract()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(120);
		PlayerDialogueZone edna = GameObject.Find("EdnaPlayerDialogueZone").GetComponent<PlayerDialogueZone>();
		// He turns right to it (45 frames at 5 make 60 degrees).
		InputFeed.Add(Time.frameCount + 1, "LookHorizontal", 5f);
		InputFeed.Add(Time.frameCount + 46, "LookHorizontal", 0f);
		GameRun.Frames(100);
		GameRun.Press("Interact");
		GameRun.Frames(60);
		Assert.True(edna.QuestionText.enabled);
		Assert.Equal("Exit", edna.AnswerTextOptions[8].text);

		InputFeed.Add(Time.frameCount + 1, "MoveHorizontal", 1f);
		InputFeed.Add(Time.frameCount + 2, "MoveHorizontal", 0f);
		GameRun.Frames(5);
		GameRun.Press("Interact");
		GameRun.Frames(5);
		Assert.Equal("A-------", edna.SelectAnswersText.text);
		for (int i = 0; i < 2; i++)
		{
			InputFeed.Add(Time.frameCount + 1, "MoveHorizontal", -1f);
			InputFeed.Add(Time.frameCount + 2, "MoveHorizontal", 0f);
			GameRun.Frames(5);
		}
		GameRun.Press("Interact");
		GameRun.Frames(60);
		Assert.False(edna.QuestionText.enabled);
	}

	// Walking into the geotag's zone and holding View for a second and a half there plays its recording with the
	// subtitle from the playback subtitles, and marks the visit (unmarked before).
	[Fact]
	public void GeotagPlaysItsRecordingWithSubtitle()
	{
		GameRun.Begin(StoryObjects.GeotagLevel);
		GameRun.Frames(30);
		NarrativeGeoTagTrigger geotag = GameObject.Find("NarrativeGeoTagTriggerCanyon").GetComponent<NarrativeGeoTagTrigger>();
		Assert.False(geotag.IsVisited());
		// He slides on a little once he stops: 90 frames' walk leaves him inside the zone, which its trigger checks
		// every second or so.
		PlayerTests.Hold("MoveVertical", 1f, 90);
		InputFeed.Add(Time.frameCount + 1, "Interact", 1f);
		InputFeed.Add(Time.frameCount + 120, "Interact", 0f);
		GameRun.Frames(130);
		Assert.True(Data.HasPlayerDataValue("heard_canyon_geotag"));
		Assert.Contains("Log entry one. The pumps are failing again.", Voice.GetSubtitleText());
		Assert.True(geotag.IsVisited());
	}
}
