/*
 * Models an incoming message thread and the player's reply, keeping progress in GameDataManager
 * under keys built from the storyline's key name and id. StorylineMapper attaches optional dynamic
 * responses to each Storyline. DynamicResponseMapper links each DynamicResponse back to the
 * DynamicStorylines it leads to. Both keep their links in static dictionaries shared by all
 * instances. A reply is saved through SaveSelectedResponseIndex, where indices from 2 up select a
 * dynamic response. ConversationJSON passes the dialogue JSON to Conversations when that file
 * loads.
 */
using Boo.Lang.Runtime;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

public static class StorylineMapper 
{
    /// <summary>
    /// Keyed by Storyline instance; Storyline does not override equality, so two objects with the
    /// same key name and id get separate lists.
    /// </summary>
    [System.NonSerialized]
    private static Dictionary<Storyline, List<DynamicResponse>> storylines = new Dictionary<Storyline, List<DynamicResponse>>();

    public static void AddDynamicResponse(Storyline s, DynamicResponse dr)
    {
        // A response already in the list is skipped, so repeated calls leave one entry per
        // response.
        if (storylines.ContainsKey(s))
        {
            if (!storylines[s].Contains(dr))
            {
                storylines[s].Add(dr);
            }
        }
        else
        {
            List<DynamicResponse> list = new List<DynamicResponse>();
            list.Add(dr);
            storylines.Add(s, list);
        }
    }

    public static DynamicResponse GetDynamicResponse(Storyline s, int index)
    {
        if (!storylines.ContainsKey(s))
        {
            return null;
        }
        else
        {
            // Indices 2 and up are shifted to list positions, so index 3 reads the second dynamic
            // response; 0 and 1 are used as they are. An index past the end of the list throws
            // ArgumentOutOfRangeException.
            if (index > 1) {
                index -= 2;
            }
            return storylines[s][index];
        }
    }

    public static List<DynamicResponse> GetDynamicResponses(Storyline s)
    {
        // Returns null, not an empty list, for a storyline with no dynamic responses, so callers
        // must check for null.
        return (!storylines.ContainsKey(s)) ? null : storylines[s];
    }
}

[System.Serializable]
public class Storyline
{
    private int id;
    private GameDataManager gameDataManager;
    private string incoming;
    private string segue;
    private string[] responses;
    private int timeDelaySecs;
    private string storylineKeyName;
    private PlayerManager playerManager;
    /// <summary>
    /// Read from the store once in the constructor; HasIncomingDatetime tests this copy, while
    /// GetIncomingDatetime reads the store again on each call.
    /// </summary>
    private string incomingDatetime;
    private string responseDatetime;
    private string fromAddress;
    /// <summary>
    /// Held in memory only and never written to player data.
    /// </summary>
    private bool useSegue;
    private Conversations _conversations;
    private string prerequisitePDK;
    private bool isVisibleInHUD;
    private GameTime gameTime;

    public Storyline(string plyrDataId, int i, string inc, string[] res, int delay, GameDataManager gdm, PlayerManager pm, string seg,
        Conversations con, string prereqPDK)
    {
        storylineKeyName = plyrDataId;
        id = i;
        // Text of the form "<sender> message" is split in two. With inc "<a> hi", '>' is at 2, so
        // fromAddress is Substring(1, 1) = "a" and incoming is "hi". Without '>', the whole text
        // is the message and the sender is "N/A".
        if (inc.IndexOf(">") >= 0)
        {
            incoming = inc.Substring(inc.IndexOf(">") + 1).Trim();
            fromAddress = inc.Substring(inc.IndexOf("<") + 1, inc.IndexOf(">") - 1).Trim();
        }
        else
        {
            incoming = inc.Trim();
            fromAddress = "N/A";
        }
        responses = res;
        timeDelaySecs = delay;
        gameDataManager = gdm;
        playerManager = pm;
        // GameTime must sit on the same object as GameDataManager; WasDisplayed and SetDisplayed
        // depend on it.
        gameTime = (GameTime)@gameDataManager.transform.GetComponent(typeof(GameTime));
        segue = seg;
        _conversations = con;
        // "N/A" is the default that means no datetime is stored; HasIncomingDatetime tests for it.
        incomingDatetime = gameDataManager.GetPlayerData(GetDateTimeKey(), "N/A");
        responseDatetime = gameDataManager.GetPlayerData(GetStorylineKey() + "_response_datetime", "N/A");
        prerequisitePDK = prereqPDK;
    }

    public virtual string GetDateTimeKey()
    {
        return GetStorylineKey() + "_datetime";
    }

    public virtual bool RequiresPrerequisites()
    {
        return (string.IsNullOrEmpty(prerequisitePDK)) ? false : true;
    }

    public virtual string GetPrerequisitePDK()
    {
        return prerequisitePDK;
    }

    public virtual bool HasPrerequisites()
    {
        // With no prerequisite key the storyline is always available; otherwise availability is
        // the stored bool flag, which is false if it was never set.
        if (!string.IsNullOrEmpty(prerequisitePDK))
        {
            bool pDKValue = gameDataManager.GetPlayerData(prerequisitePDK, false);
            return pDKValue;
        }
        else
        {
            return true;
        }
    }

    public virtual string GetFromAddress()
    {
        return fromAddress;
    }

    public virtual string GetIncomingDatetime()
    {
        return gameDataManager.GetPlayerData(GetDateTimeKey(), "N/A");
    }

    public virtual string GetResponseDatetime()
    {
        return gameDataManager.GetPlayerData(GetStorylineKey() + "_response_datetime", "N/A");
    }

    public virtual bool HasIncomingDatetime()
    {
        bool hasDatetime = incomingDatetime != null;
        if (hasDatetime)
        {
            hasDatetime = !incomingDatetime.Equals("N/A");
        }
        return hasDatetime;
    }

    public virtual void SetIncomingDatetime(string dt)
    {
        incomingDatetime = dt;
        gameDataManager.SetPlayerData(GetDateTimeKey(), incomingDatetime);
    }

    public virtual void SetResponseDatetime(string dt)
    {
        responseDatetime = dt;
        gameDataManager.SetPlayerData(GetStorylineKey() + "_response_datetime", responseDatetime);
    }

    public virtual void SetUseSegue(bool s)
    {
        useSegue = s;
    }

    public virtual bool DoUseSegue()
    {
        return useSegue;
    }

    public virtual int GetId()
    {
        return id;
    }

    public virtual bool IsDynamicStoryline()
    {
        // The kind is judged from the key name prefix, not from the subclass, so any storyline
        // whose key starts with "dynamic" reports as dynamic.
        return storylineKeyName.StartsWith("dynamic");
    }

    public virtual bool IsMainStoryline()
    {
        return storylineKeyName.StartsWith("main");
    }

    public virtual bool IsFamilyStoryline()
    {
        return storylineKeyName.StartsWith("family");
    }

    public virtual int GetTimeDelaySecs()
    {
        return timeDelaySecs;
    }

    public virtual string[] GetPresetResponses()
    {
        return responses;
    }

    public virtual GameDataManager GetGameDataManager()
    {
        return gameDataManager;
    }

    public virtual string GetStorylineKeyName()
    {
        return storylineKeyName;
    }

    public virtual string GetStorylineKey()
    {
        // Base for every per-storyline player data key: key name "main" and id 3 give "main_3",
        // and then "main_3_datetime", "main_3_displayed" and so on.
        return storylineKeyName + "_" + id;
    }

    public virtual string GetIncomingText()
    {
        return incoming;
    }

    public virtual string GetSegueText()
    {
        return segue;
    }

    public virtual string GetResponseText(int pos)
    {
        return responses[pos];
    }

    public virtual bool DidReply()
    {
        // True as soon as the index key exists, even if the stored index is negative;
        // DidSaveResponse also checks the value.
        return gameDataManager.HasPlayerDataKey(GetStorylineKey() + "_selected_response_index");
    }

    public virtual void SetIsVisibleInHUD(bool visible)
    {
        isVisibleInHUD = visible;
    }

    public virtual bool IsVisibleInHUD()
    {
        return isVisibleInHUD;
    }

    public virtual bool WasDisplayed()
    {
        // A stored value of -1 means never displayed. The storyline counts as displayed only once
        // more than one second of game time has passed since it was first shown: a stored 10 with
        // total time 10.5 gives false, and 12 gives true.
        float displayedTime = gameDataManager.GetPlayerData(GetStorylineKey() + "_displayed", -1f);
        return (displayedTime <= -1f || gameTime.GetTotalTime() - displayedTime <= 1f) ? false : true;
    }

    public virtual void SetDisplayed()
    {
        // Only the first display is recorded, so later calls do not move the timestamp forward.
        if (!gameDataManager.HasPlayerDataKey(GetStorylineKey() + "_displayed"))
        {
            gameDataManager.SetPlayerData(GetStorylineKey() + "_displayed", gameTime.GetTotalTime());
        }
    }

    public virtual bool DidSaveResponse()
    {
        if (DidReply())
        {
            int resposneIndex = gameDataManager.GetPlayerData(GetStorylineKey() + "_selected_response_index", -1);
            return resposneIndex >= 0;
        }
        return false;
    }

    public virtual void SaveSelectedResponseIndex(int i, string timestamp, int time)
    {
        // Stores the index, the delay and the replied flag, then the response datetime and
        // last_storyline_key, so the storyline last replied to can be found later.
        gameDataManager.SetPlayerData(GetStorylineKey() + "_selected_response_index", i);
        gameDataManager.SetPlayerData(GetStorylineKey() + "_time_delay_secs", time);
        gameDataManager.SetPlayerData(GetStorylineKey() + "_player_replied", true);
        SetResponseDatetime(timestamp);
        gameDataManager.SetPlayerData("last_storyline_key", GetStorylineKey());
        // Indices from 2 up select a dynamic response, whose id is stored so that
        // GetDynamicResponseId can return it later; without a stored id that method returns -1.
        if (i >= 2)
        {
            DynamicResponse response = GetDynamicResponse(i);
            if (response != null)
            {
                gameDataManager.SetPlayerData(GetStorylineKey() + "_dynamic", response.GetId() );
            }
        }
    }

    public virtual int GetSelectedResponseIndex()
    {
        return gameDataManager.GetPlayerData(GetStorylineKey() + "_selected_response_index", -1);
    }

    public virtual void AddDynamicResponse(DynamicResponse dr)
    {
        StorylineMapper.AddDynamicResponse(this, dr);
    }

    public virtual DynamicResponse GetDynamicResponse(int index)
    {
        return StorylineMapper.GetDynamicResponse(this, index);
    }

    public virtual List<DynamicResponse> GetDynamicResponses()
    {
        return StorylineMapper.GetDynamicResponses(this);
    }

    public virtual int GetDynamicResponseId()
    {
        return GetGameDataManager().GetPlayerData(GetStorylineKey() + "_dynamic", -1);
    }

    public virtual bool IsAutoResponse()
    {
        // A reply counts as automatic when the first preset response contains "Message Queue:"; a
        // null or empty response array gives false.
        if (responses != null && responses.Length > 0 && (responses[0].Contains("Message Queue:")))
        {
            return true;
        }

        return false;
    }

    public virtual int GetResponseCount()
    {
        List<DynamicResponse> dynamicResponses = GetDynamicResponses();
        // Preset count plus dynamic count: 2 presets and 1 dynamic response give 3.
        return (dynamicResponses == null || dynamicResponses.Count <= 0) ? responses.Length : responses.Length + dynamicResponses.Count;
    }
}

[System.Serializable]
public class MainStoryline : Storyline
{
    public MainStoryline(string desc, int i, string inc, string[] res, int delay, GameDataManager gdm, PlayerManager pm, string seg,
        Conversations con, string prereqPDK) : base(desc, i, inc, res, delay, gdm, pm, seg, con, prereqPDK)
    {
    }
}

[System.Serializable]
public class FamilyStoryline : Storyline
{
    public FamilyStoryline(string desc, int i, string inc, string[] res, int delay, GameDataManager gdm, PlayerManager pm, string seg,
        Conversations con, string prereqPDK) : base(desc, i, inc, res, delay, gdm, pm, seg, con, prereqPDK)
    {
    }
}

[System.Serializable]
public class DynamicStoryline : Storyline
{
    public DynamicStoryline(string desc, int i, string inc, string[] res, int delay, GameDataManager gdm, PlayerManager pm, string seg,
        Conversations con, string prereqPDK) : base(desc, i, inc, res, delay, gdm, pm, seg, con, prereqPDK)
    {
    }
}

[System.Serializable]
//*********************************************************************
// This class maps the DynamicStoryline objects to their root dynamic
// response array items.
public class DynamicResponseMapper
{

    [System.NonSerialized]
    private static Dictionary<DynamicResponse, List<DynamicStoryline>> responses = new Dictionary<DynamicResponse, List<DynamicStoryline>>();

    public static void SetDynamicStorylines(DynamicResponse response, List<DynamicStoryline> storylines)
    {
        // Dictionary.Add throws ArgumentException if the same response is registered twice.
        responses.Add(response, storylines);
    }

    public static List<DynamicStoryline> GetDynamicStorylines(DynamicResponse response)
    {
        // The indexer throws KeyNotFoundException for a response that was never registered.
        return (List<DynamicStoryline>)responses[response];
    }
}

[System.Serializable]
public class DynamicResponse
{
    private int id;
    private string response;
    private string playerDataKey;
    private string playerDataThreshold;
    private int timeDelaySecs;

    public DynamicResponse(int i, string res, int delay, string pdk, string pkt)
    {
        id = i;
        response = res;
        timeDelaySecs = delay;
        playerDataKey = pdk;
        playerDataThreshold = pkt;
    }

    public virtual int GetTimeDelaySecs()
    {
        return timeDelaySecs;
    }

    public virtual int GetId()
    {
        return id;
    }

    public virtual bool IsComplete()
    {
        // The response is complete once every linked storyline has a selected index of 0 or more,
        // and an empty list counts as complete. Elements that are not already DynamicStoryline are
        // coerced through the Boo runtime.
        System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(GetDynamicStorylines());
        while (enumerator.MoveNext())
        {
            object current = enumerator.Current;
          if (!(current is DynamicStoryline))
              current = RuntimeServices.Coerce(current, typeof (DynamicStoryline));

            DynamicStoryline storyline = (DynamicStoryline)current;
            if (storyline.GetSelectedResponseIndex() < 0)
            {
                return false;
            }
        }

        return true;
    }

    public virtual string GetResponseText()
    {
        // Colours the first word orange with Unity rich text, so "Yes please" becomes
        // "<color=orange>Yes</color> please". The response text must contain a space.
        return 
            "<color=orange>" + 
            response.Substring(0, response.IndexOf(" "))
            + "</color> "
            + response.Substring(response.IndexOf(" ") + 1);
    }

    public virtual List<DynamicStoryline> GetDynamicStorylines()
    {
        return DynamicResponseMapper.GetDynamicStorylines(this);
    }

    public virtual string GetPlayerDataKey()
    {
        return playerDataKey;
    }

    public virtual void SetPlayerDataKey(string keyName)
    {
        playerDataKey = keyName;
    }

    public virtual int GetPlayerDataThresholdValue()
    {
        // A threshold string is one operator character followed by an integer, so ">5" gives 5.
        return int.Parse((((string)(playerDataThreshold)).Substring(1)));
    }

    public virtual bool CompareToThresholdValue(int val)
    {
        // A leading '>' means val >= threshold; any other operator means val < threshold. With
        // ">5", 7 passes; with "<5", 3 passes and 5 fails.
        return (!((((string)(playerDataThreshold)).Substring(0, 1))).Equals(">")) ? 
            (val < GetPlayerDataThresholdValue()) : (val >= GetPlayerDataThresholdValue());
    }
}

[System.Serializable]
public class ConversationJSON : JSONListener
{
    public Conversations conversations;

    private bool init;

    public ConversationJSON()
    {
    }

    public virtual void HandleLoadJSON(JSONFilename jsonFilename, SimpleJSON.JSONNode jsonNode)
    {
        // Only the computer interface dialogue file is handled, and init is set only after
        // Conversations has loaded it, so IsInitialized stays false until then.
        if (jsonFilename == JSONFilename.ComputerInterfaceDialogue)
        {
            conversations.LoadFromJSON(jsonNode);
            init = true;
        }
    }

    public virtual void Reset()
    {
        // Clears the data through Conversations but leaves init unchanged.
        conversations.ResetJSON();
    }

    public virtual bool IsInitialized()
    {
        return init;
    }

    public virtual JSONFilename[] GetJSONFilenames()
    {
        return new[] { JSONFilename.ComputerInterfaceDialogue };
    }
}
