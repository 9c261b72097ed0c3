/*
 * Links JSON loading to a NarrativeGeoTagTrigger: it requests only the playback-audio-subtitles
 * file, forwards that node and resets to the trigger, and reports the public init flag.
 */
using System;
using UnityEngine;
using SimpleJSON;

[Serializable]
public class NarrativeGeoTagJSON : JSONListener
{
	public bool init;
	public NarrativeGeoTagTrigger narrativeGeoTagTrigger;

	public virtual void HandleLoadJSON(JSONFilename jsonFilename, JSONNode jsonNode)
	{
		if (jsonFilename == JSONFilename.PlaybackAudioSubtitles)
		{
			narrativeGeoTagTrigger.LoadFromJSONPlaybackAudio(jsonNode);
		}
	}

	public virtual void Reset()
	{
		narrativeGeoTagTrigger.ResetJSON();
	}

	public virtual bool IsInitialized()
	{
		return init;
	}

	public virtual JSONFilename[] GetJSONFilenames()
	{
		return new JSONFilename[1] { JSONFilename.PlaybackAudioSubtitles };
	}
}
