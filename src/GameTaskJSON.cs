/*
 * Connects the JSON loader to a GameTaskHandler. It requests only the RoboticVoiceSubtitles file
 * and hands that file's node to the handler.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using SimpleJSON;
using Random = UnityEngine.Random;
[Serializable]
public class GameTaskJSON: JSONListener
{
	public GameTaskHandler gameTaskHandler = default(GameTaskHandler);
	private bool init = false;
	public GameTaskJSON()
	{
	}

	public virtual void HandleLoadJSON(JSONFilename jsonFilename, JSONNode jsonNode)
	{
		if (jsonFilename == JSONFilename.RoboticVoiceSubtitles)
		{
			gameTaskHandler.LoadFromJSON(jsonNode);
			// init stays true after Reset, because Reset only clears the handler's statements.
			init = true;
		}
	}

	public virtual void Reset()
	{
		gameTaskHandler.ResetJSON();
	}

	public virtual bool IsInitialized()
	{
		return init;
	}

	public virtual JSONFilename[] GetJSONFilenames()
	{
		return new JSONFilename[] { JSONFilename.RoboticVoiceSubtitles };
	}
}
