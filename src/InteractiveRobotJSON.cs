/*
 * Hands the robotic-voice subtitle JSON to the robot handler and reports readiness once it has
 * loaded. Only that one file is requested.
 */
using System;
using UnityEngine;
using SimpleJSON;

[Serializable]
public class InteractiveRobotJSON : JSONListener
{
    public InteractiveRobotHandler interactiveRobotHandler;
    private bool init = false;

    public virtual void HandleLoadJSON(JSONFilename jsonFilename, 
                                       JSONNode jsonNode)
    {
        if ( jsonFilename == JSONFilename.RoboticVoiceSubtitles )
        {
            interactiveRobotHandler.LoadFromJSON(jsonNode);

            // init stays true after Reset, which only clears the handler's data.
            init = true;
        }
    }


    public virtual void Reset()
    {
        interactiveRobotHandler.ResetJSON();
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
