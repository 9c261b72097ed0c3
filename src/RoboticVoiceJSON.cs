/*
 * Sends the loaded RoboticVoiceSubtitles JSON to RoboticVoice and reports itself initialized after
 * that file has loaded. Any other filename is ignored.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class RoboticVoiceJSON : JSONListener
{
    public RoboticVoice roboticVoice;
    private bool init = false;
    public virtual void HandleLoadJSON(JSONFilename jsonFilename, SimpleJSON.JSONNode jsonNode)
    {
        if (jsonFilename == JSONFilename.RoboticVoiceSubtitles)
        {
            roboticVoice.LoadFromJSON(jsonNode);
            init = true;
        }
    }

    /// <summary>
    /// Clears the voice's JSON data but leaves init true.
    /// </summary>
    public virtual void Reset()
    {
        roboticVoice.ResetJSON();
    }

    public virtual bool IsInitialized()
    {
        return init;
    }

    public virtual JSONFilename[] GetJSONFilenames()
    {
        // This is the only file this listener asks for.
        return new JSONFilename[]{JSONFilename.RoboticVoiceSubtitles};
    }
}
