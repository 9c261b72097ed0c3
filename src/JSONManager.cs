/*
 * Loads a fixed set of localized JSON text assets for one language from Resources and feeds each
 * parsed tree to registered listeners. Awake fills the enum-to-asset-name map, and Start or the
 * first AddJSONListener call triggers LoadJSON with the language from game settings. LoadJSON
 * resets every listener, parses each file in a fixed order into jsonMap and hands it to every
 * listener as soon as it is parsed. Listeners registered after a load get their requested files
 * from jsonMap, and ResendJSONListenerEvents replays all stored trees to listeners that ask for a
 * given file.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using SimpleJSON;

[Serializable]
public class JSONManager : MonoBehaviour {

	/// <summary>
	/// Only gates the load in Start; AddJSONListener still loads when no pass has run.
	/// </summary>
	public bool DoLoadJSON = true;

	/// <summary>
	/// Holds asset base names; LoadJSON builds "JSON/&lt;lang&gt;_&lt;name&gt;", e.g. "ja" with
	/// ObjectDescriptions gives "JSON/ja_DatagraphObjects_localized". Every file LoadJSON requests
	/// must be added in Awake, or the lookup throws KeyNotFoundException.
	/// </summary>
	private Dictionary<JSONFilename, string> enumFilenameMap = new Dictionary<JSONFilename, string>();
	private List<JSONListener> JSONListeners = new List<JSONListener>();
	private string lastLanguage;
	/// <summary>
	/// Counts completed LoadJSON calls; zero means nothing has been loaded yet.
	/// </summary>
	private int loadJSONPasses = 0;
	private bool initialized = false;

	public static string[] SupportedLanguages = new string[] {"en", "ja", "it", "de", "fr", "ca", "es", "zh-CN", "ru", "ko"};
	/// <summary>
	/// Static, so other code can read the language of the most recent load.
	/// </summary>
	public static string language = "en";
	private Dictionary<JSONFilename, JSONNode> jsonMap = new Dictionary<JSONFilename, JSONNode>();

	public void Awake()
	{
		enumFilenameMap.Add(JSONFilename.ComputerInterfaceOptions, "ComputerInterfaceOptions");
		enumFilenameMap.Add(JSONFilename.ComputerInterfaceDialogue, "ComputerInterfaceDialogue");
		enumFilenameMap.Add(JSONFilename.HealthMenuDescriptions, "HealthMenuDescriptions");

		enumFilenameMap.Add(JSONFilename.ObjectDescriptions, "DatagraphObjects_localized");
		enumFilenameMap.Add(JSONFilename.RoboticVoiceSubtitles, "robotspeech");
		enumFilenameMap.Add(JSONFilename.NewsDescriptions, "NewsDescriptions");
		enumFilenameMap.Add(JSONFilename.Acuity, "Acuity_localized");
		enumFilenameMap.Add(JSONFilename.PlaybackAudioSubtitles, "subtitles_localized");
		enumFilenameMap.Add(JSONFilename.InteractiveCharacterDialogue, "InteractiveCharacterDialogue_localized");
		enumFilenameMap.Add(JSONFilename.UIElements, "UIElements");
		enumFilenameMap.Add(JSONFilename.SebastianCharacterDialogue, "SebastianCharacterDialogue_localized");
	}

	// Use this for initialization
	public void Start()
	{
		GameDataManager gameDataManager = GameDataManager.GetInstance();
		string json_language = gameDataManager.GetGameSettings("settings_localization", "en");
		
		// Checking the pass counter stops a second load when a listener added earlier has already
		// caused one.
		if (DoLoadJSON && loadJSONPasses == 0) LoadJSON(json_language);
	}

	public void AddJSONListener(JSONListener jw)
	{
		// Duplicate registrations are ignored, so a listener receives each file only once per
		// load.
		if (!JSONListeners.Contains(jw)) {
			JSONListeners.Add(jw);

			// The listener was added just above, so this first load already delivers every file to
			// it.
			if (loadJSONPasses == 0) {
				GameDataManager gameDataManager = GameDataManager.GetInstance();
				string json_language = gameDataManager.GetGameSettings("settings_localization", "en");
				
				LoadJSON(json_language);
			}

			// A late listener that is not yet set up gets only the files it names, read from
			// jsonMap; naming a file that is not loaded throws.
			if (initialized && !jw.IsInitialized()) {
				jw.Reset();

				for(int i = 0, ilen = jw.GetJSONFilenames().Length; i < ilen; i++) jw.HandleLoadJSON(jw.GetJSONFilenames()[i], jsonMap[jw.GetJSONFilenames()[i]]);
			}
		}
	}

	public void RemoveJSONListener(JSONListener jw)
	{
		if (JSONListeners.Contains(jw)) { 
			// Reset runs before removal so the listener drops data it got from this manager.
			jw.Reset();
			JSONListeners.Remove(jw);
		}
	}

	public bool IsInitialized()
	{
		return initialized;
	}

	public void LoadJSON(string lang)
	{
		// Stays false until every file is parsed; if an asset is missing, `as` yields null,
		// `.text` throws, and both this flag and the pass counter stay unchanged.
		initialized = false;
		// The "none" setting falls back to English.
		if (lang == "none") lang = "en";
		DebugLogging.Log("JSONManager: loading json for language " + lang, DebugLevel.DEBUG);
		language = lang;

		lastLanguage = lang;

		JSONFilename[] jsonFilenames = new JSONFilename[] {
			JSONFilename.ComputerInterfaceOptions,
			JSONFilename.ComputerInterfaceDialogue,
			JSONFilename.HealthMenuDescriptions,
			JSONFilename.ObjectDescriptions,
			JSONFilename.RoboticVoiceSubtitles,
			JSONFilename.NewsDescriptions,
			JSONFilename.Acuity,
			JSONFilename.PlaybackAudioSubtitles,
			JSONFilename.InteractiveCharacterDialogue,
			JSONFilename.UIElements,
			JSONFilename.SebastianCharacterDialogue
		};

		// Clearing is required on a reload because Dictionary.Add throws on a duplicate key.
		jsonMap.Clear();

		// All listeners are reset before any new file arrives, so none mixes old-language and
		// new-language data.
		foreach (JSONListener jw in JSONListeners) {
			jw.Reset();
		}



		for(int i = 0, ilen = jsonFilenames.Length; i < ilen; i++) {
			string filename = "JSON/" + lang + "_" + enumFilenameMap[jsonFilenames[i]];
			DebugLogging.Log("JSONManager: loading json " + filename + "...", DebugLevel.DEBUG);
			TextAsset jsonTextAsset = Resources.Load(filename) as TextAsset;
			JSONNode jsonNode = JSON.Parse(jsonTextAsset.text);

			jsonMap.Add(jsonFilenames[i], jsonNode);

			// Delivery is per file in array order, so a listener may see early files before later
			// ones are parsed.
			foreach (JSONListener jw in JSONListeners) {
				jw.HandleLoadJSON(jsonFilenames[i], jsonNode);
			}
		}

		loadJSONPasses++;
		initialized = true;
	}

	public void ResendJSONListenerEvents(JSONFilename filename)
	{
		DebugLogging.Log("JSONManager: resending json listener events for " + filename, DebugLevel.DEBUG);

		// Throws KeyNotFoundException if no load has stored this file.
		JSONNode jsonNode = jsonMap[filename];

		foreach (JSONListener jw in JSONListeners) {
			if (jw.GetJSONFilenames() != null) {
				for(int i = 0, ilen = jw.GetJSONFilenames().Length; i < ilen; i++) {
					if (jw.GetJSONFilenames()[i] == filename) {
						// Reset clears everything the listener holds, so every loaded file is
						// sent again from jsonMap after it, as LoadJSON sends them.
						jw.Reset();
						foreach (KeyValuePair<JSONFilename, JSONNode> pair in jsonMap) jw.HandleLoadJSON(pair.Key, pair.Value);
						// Stops scanning this listener's names so it is replayed only once, even
						// if it lists the file twice.
						break;
					}
				}
			}
		}
	}
}
