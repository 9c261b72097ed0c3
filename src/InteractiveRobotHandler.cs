using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

/**
* Description: Serves as handler for Interactive Robots to access its PDKs and receive them once they are met
**/

[System.Serializable]
public class InteractiveRobotHandler {

	// class objects that hold the following details
	private string jsonKeyName;
	private JSONManager jsonManager;
	private InteractiveRobotPlayerDataKeyHandler keyHandler;
	private GameDataManager gameDataManager;
	private PlayerTalkParticipant playerTalkParticipant = new PlayerTalkParticipant ();
	private Dictionary<string, InteractiveRobotQuestion> questions = new Dictionary<string, InteractiveRobotQuestion> ();
	private Dictionary<string, RobotSpeechData> dialogue = new Dictionary<string, RobotSpeechData>();
	private List<string> greetingsHello = new List<string> ();
	private List<string> greetingsGoodbye = new List<string> ();

	public InteractiveRobotHandler (string keyName, string language, JSONManager jsonM, InteractiveRobotPlayerDataKeyHandler kh, GameDataManager gdm) {
		jsonKeyName = keyName;
		jsonManager = jsonM;
		keyHandler = kh;
		gameDataManager = gdm;
	}

	// return robot's jsone key name
	public virtual string GetJsonKeyName () {
		return this.jsonKeyName;
	}

	public virtual PlayerTalkParticipant GetPlayerTalkParticipant () {
		return this.playerTalkParticipant;
	}

	public virtual RobotSpeechData GetRandomCollisionStatement () {
		foreach (KeyValuePair<string, RobotSpeechData> data in dialogue) {
			if (data.Key.StartsWith ("CollisionMessage")) {
				// Each CollisionMessage entry has a 50% chance of being returned; on failure the
				// next matching entry is tried.
				if (!(Random.value <= 0.5f)) {
					return data.Value;
				}
			}
		}
		// Reached when no CollisionMessage entry passes its coin flip, and also when there are
		// none at all, so "CollisionMessage1" must exist or this throws. Earlier entries in
		// enumeration order get more chances to be picked.
		return dialogue ["CollisionMessage1"];
	}

	public virtual bool HasDialogue (string audioFilename) {
		return dialogue.ContainsKey (audioFilename);
	}

	public virtual Dictionary<string, RobotSpeechData> GetDialogue () {
		return this.dialogue;
	}

	// return requested PDK
	public virtual InteractiveRobotQuestion GetInteractiveRobotQuestion (string key) {
		return questions [key];
	}

	// return if robot has registered pdk
	public virtual bool HasInteractiveRobotQuestion (string key) {
		return questions.ContainsKey (key);
	}

	// load dialogue dictionary for this robot
	private void LoadRobotSpeechData (string language, JSONNode jsonData) {
		
		// clear any existing questions and statements
		dialogue.Clear ();
		greetingsHello.Clear ();
		greetingsGoodbye.Clear ();

		// load up list of audio that can be accessed as an answer in the robot's questions
		foreach (InteractiveRobotQuestion q in questions.Values) {
			// Two questions that share one audio name make Add throw. The same goes for a
			// statement key that repeats a question audio name or "BroadcastBeep".
			dialogue.Add (q.audioName, GetRobotSpeechData (q.audioName, q.answer));
		}

		// add on beep sound
		dialogue.Add ("BroadcastBeep", GetRobotSpeechData("BroadcastBeep", "[Message Complete]"));

		// add robot statement to list
		JSONNode js = jsonData [jsonKeyName] ["statements"];
		if (js != null) {
			foreach(string statementKey in js.Keys) {
				dialogue.Add (statementKey, GetRobotSpeechData(statementKey, js[statementKey][language]));
			}
		}

		// add robot greetings and goodbyes to list
		JSONNode greetingList = jsonData [jsonKeyName] ["greetings"];
		if (greetingList != null) {
			foreach (JSONNode greeting in greetingList) {
				string txt = greeting ["txt"].Value;
				string aud= greeting ["audio"].Value;
				// Greetings whose audio already exists are skipped, so a duplicate is neither
				// stored nor counted as hello or goodbye.
				if (!dialogue.ContainsKey (aud)) {
					dialogue.Add (aud, GetRobotSpeechData (aud, txt));
					// The list a greeting joins depends only on its audio name prefix, "<key>_h"
					// for hello and "<key>_g" for goodbye. Other names are stored but never picked
					// at random.
					if (aud.StartsWith (jsonKeyName + "_h")) {
						greetingsHello.Add (aud);
					} else if (aud.StartsWith (jsonKeyName + "_g")) {
						greetingsGoodbye.Add (aud);
					}
				}
			}
		} else {
			throw new UnityException("No greetings key found in JSON");
		}

		// sanity check for robots
		if (greetingsHello.Count == 0) {
			throw new UnityException ("Missing JSON greetings for " + jsonKeyName);
		}
		// Exception for Frederick Rothskind as he has no event related goodbye statement yet
		if (greetingsGoodbye.Count == 0 && jsonKeyName != "Rothskind") {
			throw new UnityException ("Missing JSON goodbye for " + jsonKeyName);
		}
	}

	// returna a random greeting
	public virtual RobotSpeechData GetRandomHello() {
		int rand = Random.Range (0, greetingsHello.Count);
		string key = greetingsHello [rand];
		return dialogue [key];
	}

	// return a random goodbye
	public virtual InteractiveRobotQuestion GetRandomGoodbye() {
		int rand = Random.Range (0, greetingsGoodbye.Count);
		string key = greetingsGoodbye [rand];
		RobotSpeechData data = dialogue [key];
		// (data.speech).name throws when the goodbye clip failed to load.
		InteractiveRobotQuestion question = new InteractiveRobotQuestion ("<i><b>Bye</b></i>", data.subtitle, 3, (data.speech).name, "goodbye", string.Empty);
		question.isBye = true;
		return question;
	}

	// return more questions for iteractive robots
	public virtual InteractiveRobotQuestion GetMoreQuestion () {
		// Every robot needs a "<key>_MoreQuestions" statement, or this lookup throws.
		string key = jsonKeyName + "_MoreQuestions";
		RobotSpeechData data = dialogue [key];
		string[] randomQuestions = new string[] { "I have a different question in mind...",
			"I have another question for you...",
			"Can I ask you another question?",
			"Can I ask you something else?" };
		InteractiveRobotQuestion question = new InteractiveRobotQuestion ("<i>" + randomQuestions [Random.Range (0, randomQuestions.Length)] + "</i>",
			data.subtitle, 3, (data.speech).name, "more_questions", string.Empty);
		question.horizontalRuleAbove = true;
		question.isAskForMoreQuestions = true;
		return question;
	}

	// pass robot speech data throughout the game
	private RobotSpeechData GetRobotSpeechData (string key, string subtitle) {
		RobotSpeechData data = new RobotSpeechData();
		// The clip is null when no resource exists at this path; the entry is still stored.
		data.speech =  Resources.Load("Audio/Dialogue/" + jsonKeyName + "/" + key) as AudioClip;
		data.subtitle = subtitle;
		data.actor = InteractiveRobot.GetActorName (jsonKeyName);
		data.key = key;
		return data;
	}

	// get a sebastian audio clip
	public virtual AudioClip GetSebastianDialogue (string key) {
		return Resources.Load("Audio/Dialogue/Sebastian/" + key) as AudioClip;
	}

	// reset the questions list for the robot
	// this is important for doing language changes midgame in order to reset stored questions
	public virtual void ResetJSON () {
		// clear any existing data
		questions.Clear ();
	}

	// load up json information for Interactive Robots related dialogue and questions
	// @important the JSON has previously been loaded into the JSONData object
	public virtual void LoadFromJSON (JSONNode jsonData) {
		
		// get a list of questions the player has already answered
		List<string> asked = keyHandler.GetAskedKeys ();

		// get question and answer set
		JSONNode quests = jsonData [jsonKeyName]["question_answer"];

		foreach (string key in quests.Keys) {
			string questionText = quests [key]["question_text"].Value;
			string answerText = quests [key]["answer_text"].Value;

			// audio might have a variation so we need to remove them from string
			string audio = quests [key]["audio"].Value;

			// rank for questions are used to identify which questions are raised throughout the game
			int rank = quests [key]["rank"].AsInt;

			// asked PDK used to identify which PDK can appear in order to provide special dialogue
			string asked_pdk = string.Empty;
			if (quests [key]["asked_pdk"] != null) {
				asked_pdk = quests [key]["asked_pdk"].Value;
			}

			// remove variation from audio string in order to be a literal audio name
			if (audio.Contains (".")) {
				audio = audio.Substring (0, audio.IndexOf (".")); 
			}

			// add to the list of questions
			InteractiveRobotQuestion robotQuestion = new InteractiveRobotQuestion (questionText, answerText, rank, audio, key, asked_pdk);

			robotQuestion.important = true;

			// add question if player has not already asked it
			if (!asked.Contains (key)) {
				
				questions.Add (key, robotQuestion);

			}

		}

		// load general dialogue for the robot
		LoadRobotSpeechData (JSONManager.language, jsonData);
	}

	// check if a string has been added to list of questions due to a narrative event
	public virtual bool IsNarrativeTriggeredKey (string key) {
	
		return questions.ContainsKey (key);

	}

	// get a combination questions that have rank 1 and ones that apply due to new narrative events
	public virtual InteractiveRobotQuestion[] GetActiveQuestions (string[] onlyPDKs) {

		List<InteractiveRobotQuestion> activeQuestions = new List<InteractiveRobotQuestion> ();

		bool specificPDKs = false;

		if (onlyPDKs != null && onlyPDKs.Length > 0) {
			specificPDKs = true;
		}

		if (specificPDKs) {
			foreach (string key in onlyPDKs) {
				Debug.Log ("InteractiveRobotHandler: get active questions for specific pdk: " + key);
			}
		} else {
			Debug.Log ("InteractiveRobotHandler: get active generic questions");
		}

		int count = 3; // how many questions we need to show?
		if (jsonKeyName.StartsWith ("Requisition")) {
			count = 3;
		}

		// actives questions will count clear off standard questions
		bool hasStandardQuestions = true;

		if (specificPDKs) {
			// With specific keys, the number of keys given replaces the default count.
			count = onlyPDKs.Length;
			foreach(string pdk in onlyPDKs) {
				if (IsNarrativeTriggeredKey (pdk)) {
					InteractiveRobotQuestion question = questions [pdk];
					// In the specific-key path the rule is reversed: a rank 1 question is what
					// blocks the more-questions and goodbye entries.
					if (question.rank == 1) {
						hasStandardQuestions = false;
					}
					// GetAskedKeys is fetched again here because the question dictionary only
					// filtered asked keys at load time.
					if (!activeQuestions.Contains (question) && !keyHandler.GetAskedKeys ().Contains (pdk)) {
						Debug.Log ("InteractiveRobot: adding question " + question.playerDataKey);
						activeQuestions.Add (question);
					}
				}
			}
		} else {
			List<string> keys = keyHandler.GetTriggeredKeys ();
			int standardQuestionCount = 0;
			// order is last triggered key first for standardish questions, descending ordere 
			for (int i = keys.Count-1; i > -1; i--) {
				string key = keys [i];

				if (IsNarrativeTriggeredKey (key)) {
					InteractiveRobotQuestion question = questions [key];
					// Only questions whose rank is not 1 are offered here, and any such question
					// blocks the more-questions and goodbye entries below.
					if (question.rank != 1) {
						hasStandardQuestions = false;
						if (!activeQuestions.Contains (question) && !keyHandler.GetAskedKeys ().Contains (key)) {
							Debug.Log ("InteractiveRobot: adding question " + question.playerDataKey);
							activeQuestions.Add (question);
						}
						standardQuestionCount++;
						if (standardQuestionCount > 4) {
							break;
						}
					}
				}

			}
		}
			
		// With nothing unlocked, a fallback "ask anything else" entry is offered once, but only if no
		// question above blocked the standard entries. The result can be empty.
		if (activeQuestions.Count == 0) {
			if (hasStandardQuestions) {
				InteractiveRobotQuestion question = new InteractiveRobotQuestion (
					"<i>Can I ask you anything else?</i>",
					"Can I ask you anything else?",
					3,
					"NoMoreQuestions",
					"more_questions", 
					string.Empty);
				question.horizontalRuleAbove = true;
				question.isAskForMoreQuestions = true;
				if (!activeQuestions.Contains (question) && !keyHandler.GetAskedKeys ().Contains (question.playerDataKey)) {
					Debug.Log ("InteractiveRobot: adding question " + question.playerDataKey);
					activeQuestions.Add (question);
				}
			}
		} else {

			if (hasStandardQuestions) {
				// A single result for a specific key list skips the more-questions and goodbye
				// entries. Generic requests always get both appended.
				if (activeQuestions.Count != 1 || onlyPDKs == null || onlyPDKs.Length == 0) {
					DebugLogging.Log ("InteractiveRobot: adding more and goodbye questions", DebugLevel.ImportantMessage);
					activeQuestions.Add (this.GetMoreQuestion ());
					if (greetingsGoodbye.Count > 0) {
						activeQuestions.Add (this.GetRandomGoodbye ());
					}
				}
			}
		}

		return activeQuestions.ToArray ();
	}

	// split up dialogue keys for a specifiy a key! we support commas
	public virtual string[] HandleThreadedDialogueForKey (string key) {
		// get a list of already asked question keys
		List<string> asked = keyHandler.GetAskedKeys ();

		List<string> pdks = new List<string> ();

		if (questions.ContainsKey (key)) {
			InteractiveRobotQuestion rQuestion = questions [key];

			// askedDataKey may hold several comma-separated keys, and each one is trimmed. Each
			// key not yet asked is returned and also set true in player data.
			if (rQuestion.askedDataKey != string.Empty) {
					if (rQuestion.askedDataKey.Contains (",")) {
						foreach (string key2 in rQuestion.askedDataKey.Split (',')) {
							Debug.Log ("InteractiveRobot: threaded dialogue key next [" + key2 + "] from " + rQuestion.askedDataKey);
							string cleanKey = key2.Trim ();
							if (!asked.Contains (cleanKey)) {
								pdks.Add (cleanKey);
								gameDataManager.SetPlayerData (cleanKey, true);
							}	
						}
					} else if (!asked.Contains (rQuestion.askedDataKey)) {
						Debug.Log ("InteractiveRobot: next asked key is " + rQuestion.askedDataKey);
						pdks.Add (rQuestion.askedDataKey);
						gameDataManager.SetPlayerData (rQuestion.askedDataKey, true);
					}
			}
		}

		return pdks.ToArray ();

	}
}
