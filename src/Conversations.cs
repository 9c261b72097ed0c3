/*
 * Keeps the player's main and family storylines, built from JSON, and decides which one is current
 * and what message text it should show. DoAwake must run first. It gathers the components it
 * needs, hands the JSONManager a ConversationJSON that points back to this object, and subscribes
 * to scene loads. LoadFromJSON and ParseDialogues fill the two ordered lists, and each storyline
 * takes its list position as its index. Progress is stored as player data in GameDataManager under
 * keys built from each storyline's keys, plus a shared "last_storyline_key". The selection methods
 * scan each list in order and depend on that order.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::Boo.Lang.Runtime;
using global::UnityEngine.Events;
using global::UnityEngine.SceneManagement;
using global::UnityEngine;
using global::UnityScript.Lang;

[Serializable]
public class Conversations : MonoBehaviour
{
    /// <summary>
    /// A positive value replaces every entry's time_delay_secs when the storylines are built; zero
    /// or the default of -1 keeps the per-entry delays. It is read only while parsing, so changing
    /// it afterwards has no effect on storylines already loaded.
    /// </summary>
    public int BypassTimeDelaySecs;
        
        private SimpleJSON.JSONNode convData;
        
        private PlayerAttributes playerAttributes;
        
        private Transform _transform;
        
        private ObjectiveManager objectiveManager;
        
        private Person person;
        
        private GameDataManager gameDataManager;
        
        private PlayerManager playerManager;
        
        private GameTime gameTime;
        
        private System.Collections.Generic.List<MainStoryline> main;
        
        private System.Collections.Generic.List<FamilyStoryline> family;
        
        /// <summary>
        /// GetDynamicResponse indexes this list by position, and FindDynamicResponses and
        /// PruneDynamicResponse scan it.
        /// </summary>
        private List<DynamicResponse> dynamicResponses;
        
        private ConversationJSON conversationJSON;
        
        public Conversations()
        {
            BypassTimeDelaySecs = -1;
            main = new System.Collections.Generic.List<MainStoryline>();
            family = new System.Collections.Generic.List<FamilyStoryline>();
            dynamicResponses = new System.Collections.Generic.List<DynamicResponse>();
            conversationJSON = new ConversationJSON();
        }
        
        /// <summary>
        /// Clearing matters before a reload because the loaders use the list's Count as each new
        /// storyline's index. Without it, a second parse would append duplicates whose indices
        /// continue from the old count.
        /// </summary>
        public virtual void ResetJSON()
        {
            main.Clear();
            family.Clear();
            dynamicResponses.Clear();
        }
        
        public virtual void LoadFromJSON(SimpleJSON.JSONNode jsonNode)
        {
            ParseDialogues(jsonNode);
        }
        
        /// <summary>
        /// Only the three named scenes remove the handler; loading any other scene leaves the
        /// subscription made in DoAwake in place.
        /// </summary>
        public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
        {
            if (((((loadedScene.name == "Death") 
                        || (loadedScene.name == "ExitGame")) 
                        || (loadedScene.name == "EscapeLoadGame")) 
                        == true))
            {
                SceneManager.sceneLoaded -= ((UnityAction<Scene, LoadSceneMode>)(OnSceneLoaded));
            }
        }
        
        /// <summary>
        /// Run as a coroutine. After timeDelay seconds of WaitForSeconds time, it stores the
        /// current game date-time under "&lt;DateTimeKey&gt;_incoming". IsIncomingReady becomes
        /// true only after that write.
        /// </summary>
        public virtual IEnumerator WaitSetIncomingDatetime(Storyline storyline, int timeDelay)
        {
            yield return new WaitForSeconds(((float)(timeDelay)));
            gameDataManager.SetPlayerData((RuntimeServices.Coerce(storyline.GetDateTimeKey(), typeof(string)) + "_incoming"), gameTime.GetGameDateTime());
        }
        
        public virtual bool IsIncomingReady(Storyline storyline)
        {
            // "N/A" is the default returned when the key is missing, so a stored value that is
            // literally "N/A" also counts as not ready.
            return ("N/A" != gameDataManager.GetPlayerData((RuntimeServices.Coerce(storyline.GetDateTimeKey(), typeof(string)) + "_incoming"), "N/A"));
        }
        
        /// <summary>
        /// Dynamic storylines always show their incoming text. Others show segue text when the last
        /// storyline key starts with "dynamic" or the storyline is already flagged to use a segue,
        /// and fall back to incoming text when the segue is null or empty. For example, with
        /// last_storyline_key "dynamic_3", the segue is chosen and the storyline is flagged, so
        /// later calls keep choosing the segue even after the key changes.
        /// </summary>
        public virtual string GetBestMessageText(Storyline storyline)
        {
            if (storyline.IsDynamicStoryline())
            {
                return storyline.GetIncomingText();
            }
            else
            {
                bool checkForSegue;
                checkForSegue = default(bool);
                if (storyline.IsMainStoryline())
                {
                    checkForSegue = IsLastMainStorylineDynamic();
                }
                else
                {
                    // Both branches read the same "last_storyline_key" value, through the two
                    // IsLast*StorylineDynamic methods.
                    checkForSegue = IsLastFamilyStorylineDynamic();
                }
                if ((((checkForSegue || storyline.DoUseSegue())) 
                            == true))
                {
                    string s;
                    s = storyline.GetSegueText();
                    if (string.IsNullOrEmpty(s))
                    {
                        s = storyline.GetIncomingText();
                    }
                    storyline.SetUseSegue(true);
                    return s;
                }
                else
                {
                    return storyline.GetIncomingText();
                }
            }
        }
        
        /// <summary>
        /// Must run before any JSON is parsed, because every storyline is built with
        /// gameDataManager and playerManager and would otherwise receive null. GameTime is taken
        /// from GameDataManager's object, and the other components from this object. If the
        /// "Neck/PlayerCamera/MenuUICamera" child or the object tagged "GameDataManager" is
        /// missing, the GetComponent call on the null result throws.
        /// </summary>
        public virtual void DoAwake()
        {
            _transform = transform;
            gameDataManager = GameDataManager.GetInstance();
            gameTime = ((GameTime)(((Component)(((Component)(gameDataManager)).transform)).GetComponent(typeof(GameTime))));
            playerAttributes = ((PlayerAttributes)(((Component)(_transform)).GetComponent(typeof(PlayerAttributes))));
            playerManager = ((PlayerManager)(((Component)(_transform)).GetComponent(typeof(PlayerManager))));
            objectiveManager = ((ObjectiveManager)(((Component)(_transform.Find("Neck/PlayerCamera/MenuUICamera"))).GetComponent(typeof(ObjectiveManager))));
            person = ((Person)(((Component)(_transform)).GetComponent(typeof(Person))));
            JSONManager jsonManager;
            jsonManager = ((JSONManager)(GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager))));
            // The back-reference is set before the listener is registered, so the listener already
            // points at this object once JSONManager holds it.
            conversationJSON.conversations = this;
            jsonManager.AddJSONListener(conversationJSON);
            SceneManager.sceneLoaded += ((UnityAction<Scene, LoadSceneMode>)(OnSceneLoaded));
        }
        
        public virtual void OnDestroy()
        {
        }
        
        /// <summary>
        /// Each entry's responses become strings through SimpleJSON's implicit conversion. The
        /// optional prerequisite_pdk, incoming and segue fields stay null when reading them throws.
        /// If building the storyline throws, that entry is skipped. Because the index is
        /// main.Count, no gap is left: if entry 1 of three fails, the survivors get indices 0 and
        /// 1.
        /// </summary>
        private void LoadMainStorylines(SimpleJSON.JSONNode data)
        {
            // If "main_storyline" does not hold a JSONArray, this cast throws, and ParseDialogues
            // stops before the family storylines are read.
            foreach (SimpleJSON.JSONNode _storyline_ in ((SimpleJSON.JSONArray)(data["main_storyline"])))
            {
                SimpleJSON.JSONArray resps;
                resps = _storyline_["responses"].AsArray;
                System.Collections.Generic.List<string> responses;
                responses = new System.Collections.Generic.List<string>();
                foreach (SimpleJSON.JSONNode item in resps)
                {
                    responses.Add(item);
                }
                int timelimit;
                timelimit = ((int)(default(int)));
                if ((((BypassTimeDelaySecs > 0)) 
                            == true))
                {
                    timelimit = BypassTimeDelaySecs;
                }
                else
                {
                    timelimit = _storyline_["time_delay_secs"].AsInt;
                }
                string pdk;
                pdk = null;
                try
                {
                    if ((((_storyline_["prerequisite_pdk"] != null)) 
                                == true))
                    {
                        pdk = ((string)(_storyline_["prerequisite_pdk"]));
                    }
                }
                catch (Exception ) {}
                string incoming;
                incoming = null;
                try
                {
                    if ((((_storyline_["incoming"] != null)) 
                                == true))
                    {
                        incoming = ((string)(_storyline_["incoming"]));
                    }
                }
                catch (Exception ) {}
                string segue;
                segue = null;
                try
                {
                    if ((((_storyline_["segue"] != null)) 
                                == true))
                    {
                        segue = ((string)(_storyline_["segue"]));
                    }
                }
                catch (Exception ) {}
                try
                {
                    MainStoryline storyline;
                    storyline = new MainStoryline("main_storyline", main.Count, incoming, responses.ToArray(), timelimit, gameDataManager, playerManager, segue, this, pdk);
                    main.Add(storyline);
                }
                catch (Exception ) {}
            }
        }
        
        /// <summary>
        /// Mirrors LoadMainStorylines, but only prerequisite_pdk is read defensively. Indices again
        /// come from family.Count, so they match list positions.
        /// </summary>
        private void LoadFamilyStorylines(SimpleJSON.JSONNode data)
        {
            foreach (SimpleJSON.JSONNode _storyline_ in ((SimpleJSON.JSONArray)(data["family_storyline"])))
            {
                SimpleJSON.JSONArray resps;
                resps = _storyline_["responses"].AsArray;
                System.Collections.Generic.List<string> responses;
                responses = new System.Collections.Generic.List<string>();
                foreach (SimpleJSON.JSONNode item in resps)
                {
                    responses.Add(item);
                }
                int timelimit;
                timelimit = ((int)(default(int)));
                if ((((BypassTimeDelaySecs > 0)) 
                            == true))
                {
                    timelimit = BypassTimeDelaySecs;
                }
                else
                {
                    timelimit = _storyline_["time_delay_secs"].AsInt;
                }
                string pdk;
                pdk = null;
                try
                {
                    if ((((_storyline_["prerequisite_pdk"] != null)) 
                                == true))
                    {
                        pdk = ((string)(_storyline_["prerequisite_pdk"]));
                    }
                }
                catch (Exception ) {}
                FamilyStoryline storyline;
                // Unlike the main loader, this has no try/catch around incoming and segue, and any
                // exception here stops the load of all remaining family entries.
                storyline = new FamilyStoryline("family_storyline", family.Count, _storyline_["incoming"].Value, responses.ToArray(), timelimit, gameDataManager, playerManager, _storyline_["segue"].Value, this, pdk);
                family.Add(storyline);
            }
        }
        
        /// <summary>
        /// Appends to the existing lists without clearing them; call ResetJSON first when
        /// reloading. Main storylines load first, so a failure there also leaves the family list
        /// unloaded.
        /// </summary>
        public virtual void ParseDialogues(SimpleJSON.JSONNode data)
        {
            LoadMainStorylines(data);
            LoadFamilyStorylines(data);
        }
        
        /// <summary>
        /// id is a position in dynamicResponses, and an out-of-range id throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public virtual DynamicResponse GetDynamicResponse(int id)
        {
            return dynamicResponses[id];
        }
        
        /// <summary>
        /// Skips responses that are complete or whose key has been pruned. The key is first read as
        /// an int with -1 as the default. When that gives a negative value and the same key read as
        /// a bool is true, the value becomes 1, so a flag set to true meets a threshold as 1. Only
        /// responses whose threshold check passes on that value are returned.
        /// </summary>
        public virtual List<DynamicResponse> FindDynamicResponses()
        {
            const bool TRUE = true;
            List<DynamicResponse> responses;
            responses = new List<DynamicResponse>();
            int value;
            value = ((int)(default(int)));
            foreach (DynamicResponse dr in dynamicResponses)
            {
                if (dr.IsComplete() == false && gameDataManager.HasPrunedStorylineKey(dr.GetPlayerDataKey()) == false)
                {
                    value = gameDataManager.GetPlayerData(dr.GetPlayerDataKey(), -1);
                    if ((((value < 0 && gameDataManager.GetPlayerData(dr.GetPlayerDataKey(), false) == TRUE)) 
                                == true))
                    {
                        value = 1;
                    }
                    if (dr.CompareToThresholdValue(value))
                    {
                        responses.Add(dr);
                    }
                }
            }
            return responses;
        }
        
        /// <summary>
        /// Calls AddPrunedStorylineKey once for each incomplete response whose key matches, so
        /// FindDynamicResponses will skip those keys from then on.
        /// </summary>
        public virtual void PruneDynamicResponse(string storylineKey)
        {
            foreach (DynamicResponse dr in dynamicResponses)
            {
                if (dr.IsComplete() == false && dr.GetPlayerDataKey() == storylineKey)
                {
                    gameDataManager.AddPrunedStorylineKey(dr.GetPlayerDataKey());
                }
            }
        }
        
        /// <summary>
        /// A stored timestamp of 0 (also the default when none exists) means no wait has started,
        /// so the result is false. Example: lastTime 1000, total time 1400, delay 30 s, 10 game
        /// seconds per real second gives a limit of 300; 400 &gt; 300 returns true.
        /// </summary>
        public virtual bool HasTimeWaitSecsPassed(Storyline storyline)
        {
            int lastTime;
            lastTime = gameDataManager.GetPlayerData((RuntimeServices.Coerce(storyline.GetStorylineKey(), typeof(string)) + "_time_delay_secs"), 0);
            return (lastTime > 0) && (gameTime.GetTotalTime() - lastTime) > (storyline.GetTimeDelaySecs()*UnityBuiltins.parseInt(gameTime.GetGameSecondsPerRealSecond()));
        }
        
        public virtual bool IsLastMainStorylineDynamic()
        {
            return gameDataManager.GetPlayerData("last_storyline_key", "main_storyline_0").StartsWith("dynamic");
        }
        
        public virtual bool IsLastFamilyStorylineDynamic()
        {
            return gameDataManager.GetPlayerData("last_storyline_key", "main_storyline_0").StartsWith("dynamic");
        }
        
        /// <summary>
        /// The GetCurrent* methods read index 0 of their list and throw on an empty list, so this
        /// check (and HasFamilyStorylines) belongs before them.
        /// </summary>
        public virtual bool HasMainStorylines()
        {
            bool flag;
            flag = !RuntimeServices.EqualityOperator(main, null);
            if (flag)
            {
                flag = main.Count > 0;
            }
            return flag;
        }
        
        public virtual bool HasFamilyStorylines()
        {
            bool flag;
            flag = !RuntimeServices.EqualityOperator(family, null);
            if (flag)
            {
                flag = family.Count > 0;
            }
            return flag;
        }
        
        /// <summary>
        /// Counts the storylines that follow currentStoryline, stopping before the first one whose
        /// prerequisite requirement starts with "complete_quest". Example: [A(current), B, C,
        /// D("complete_quest_2")] gives 2. Returns 0 when currentStoryline is last or not in the
        /// list.
        /// </summary>
        public virtual int GetNumRemainingFamilyStorylinesForCurrentQuest(Storyline currentStoryline)
        {
            int result;
            result = ((int)(default(int)));
            bool found;
            found = ((bool)(default(bool)));
            foreach (FamilyStoryline storyline in family)
            {
                if (found)
                {
                    if (((storyline as Storyline).RequiresPrerequisites() && (storyline as Storyline).GetPrerequisitePDK().StartsWith("complete_quest") == true))
                    {
                        break;
                    }
                    result++;
                    continue;
                }
                if (RuntimeServices.EqualityOperator(storyline, currentStoryline))
                {
                    found = true;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Same counting rule as the family version, applied to the main list.
        /// </summary>
        public virtual int GetNumRemainingMainStorylinesForCurrentQuest(Storyline currentStoryline)
        {
            int result;
            result = ((int)(default(int)));
            bool found;
            found = ((bool)(default(bool)));
            foreach (MainStoryline storyline in main)
            {
                if (found)
                {
                    if (((storyline as Storyline).RequiresPrerequisites() && (storyline as Storyline).GetPrerequisitePDK().StartsWith("complete_quest") == true))
                    {
                        break;
                    }
                    result++;
                    continue;
                }
                if (RuntimeServices.EqualityOperator(storyline, currentStoryline))
                {
                    found = true;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Looks only at the storyline directly after currentStoryline. Returns false when the
        /// current one is last or not found.
        /// </summary>
        public virtual bool NextFamilyStorylineRequiresPrerequisites(Storyline currentStoryline)
        {
            bool found;
            found = ((bool)(default(bool)));
            foreach (FamilyStoryline storyline in family)
            {
                if (found)
                {
                    return (storyline as Storyline).RequiresPrerequisites();
                }
                if (RuntimeServices.EqualityOperator(storyline, currentStoryline))
                {
                    found = true;
                }
            }
            return false;
        }
        
        public virtual bool NextMainStorylineRequiresPrerequisites(Storyline currentStoryline)
        {
            bool found;
            found = ((bool)(default(bool)));
            foreach (MainStoryline storyline in main)
            {
                if (found)
                {
                    return (storyline as Storyline).RequiresPrerequisites();
                }
                if (RuntimeServices.EqualityOperator(storyline, currentStoryline))
                {
                    found = true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// The first scan covers the leading run of storylines whose HasPrerequisites is true. It
        /// returns the first one without a selected response (index below 0), stamping its incoming
        /// date-time the first time it is picked. It also returns one answered with response 0 or 1
        /// whose time wait has not yet passed. Storylines with response index 2 or more, or whose
        /// wait has passed, are stepped over.
        /// </summary>
        public virtual Storyline GetCurrentFamilyStoryline()
        {
            foreach (FamilyStoryline storyline in family)
            {
                if ((storyline as Storyline).HasPrerequisites())
                {
                    int response;
                    response = (storyline as Storyline).GetSelectedResponseIndex();
                    if ((((response < 0)) 
                                == true))
                    {
                        if (((((storyline as Storyline).HasIncomingDatetime() == false)) 
                                    == true))
                        {
                            (storyline as Storyline).SetIncomingDatetime(gameTime.GetGameDateTime());
                        }
                        return storyline as Storyline;
                    }
                    else
                    {
                        if ((((response < 2 && HasTimeWaitSecsPassed((storyline as Storyline) as Storyline) == false)) 
                                    == true))
                        {
                            return storyline as Storyline;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
            Storyline last;
            // Fallback: the last storyline in the unbroken run of replied storylines from the
            // start, or the first storyline if it has no reply. An empty list throws here.
            last = family[0] as Storyline;
            foreach (FamilyStoryline storyline in family)
            {
                if ((storyline as Storyline).DidReply())
                {
                    last = storyline as Storyline;
                }
                else
                {
                    break;
                }
            }
            return (Storyline) last;
        }
        
        /// <summary>
        /// Same selection and fallback rules as GetCurrentFamilyStoryline, applied to the main
        /// list.
        /// </summary>
        public virtual Storyline GetCurrentMainStoryline()
        {
            foreach (MainStoryline storyline in main)
            {
                if ((storyline as Storyline).HasPrerequisites())
                {
                    int response;
                    response = (storyline as Storyline).GetSelectedResponseIndex();
                    if ((((response < 0)) 
                                == true))
                    {
                        if (((((storyline as Storyline).HasIncomingDatetime() == false)) 
                                    == true))
                        {
                            (storyline as Storyline).SetIncomingDatetime(gameTime.GetGameDateTime());
                        }
                        return storyline as Storyline;
                    }
                    else
                    {
                        if ((((response < 2 && HasTimeWaitSecsPassed((storyline as Storyline) as Storyline) == false)) 
                                    == true))
                        {
                            return storyline as Storyline;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
            Storyline last;
            last = main[0] as Storyline;
            foreach (MainStoryline storyline in main)
            {
                if ((storyline as Storyline).DidReply())
                {
                    last = storyline as Storyline;
                }
                else
                {
                    break;
                }
            }
            return (Storyline) last;
        }
    public virtual void Main() {}
}
