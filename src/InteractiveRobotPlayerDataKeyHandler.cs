using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InteractiveRobotPlayerDataKeyHandler : PlayerDataKeyListener
{
    private GameDataManager gameDataManager;
    /// <summary>
    /// Null until SetTriggeredPlayerDataKeys is called; the key methods throw before that.
    /// </summary>
    private List<string> triggeredKeys;
    private string jsonKeyName;
    private List<string> askedKeys = new List<string>();
    public PlayerInteractiveRobot playerInteractiveRobot;


    /// <summary>
    /// Returns the live list, not a copy; changes by the caller are seen here.
    /// </summary>
    public virtual List<string> GetTriggeredKeys()
    {
        return triggeredKeys;
    }


    public virtual List<string> GetAskedKeys()
    {
        return askedKeys;
    }


    public virtual void SetJSONKeyName(string n)
    {
        jsonKeyName = n;
    }


    /**
     * Some PDKs will toggle on and off. Remove this key from the list
     * when it is locked again
     */
    public virtual void RemoveTriggeredKey(string key)
    {
        if ( triggeredKeys.Contains(key) )
        {
            DebugLogging.Log("InteractiveRobot: removing triggered key=" + key,
                             DebugLevel.INFO);

            triggeredKeys.Remove(key);
            gameDataManager.SetPlayerData("triggered_player_data_keys_" + jsonKeyName,
                                          triggeredKeys);
        }
    }


    public virtual void HandleKey(string key, 
                                  bool v)
    {
        bool trueValue = true;

        // Keys starting with "entered" are never stored but are still passed to the robot.
        if ( key.StartsWith("entered") == false )
        {
            if ( triggeredKeys.Contains(key) )
            {
                /*
                 * if false remove it from the list. True do nothing because
                 * it should be on already
                 */
                if ( v == false )
                    triggeredKeys.Remove(key);
            }
            else if ( v == trueValue )
            {
                /*
                 * if true add it to the list. False, don't do anything
                 * because it doesn't exist yet
                 */
                if ( triggeredKeys.Contains(key) == false )
                    triggeredKeys.Add(key);
            }

            // Saved on every call, even when the list did not change.
            gameDataManager.SetPlayerData("triggered_player_data_keys_" + jsonKeyName, 
                                          triggeredKeys);
        }

        /*
         * send this to the robot as well as long as it is not null
         */
        if ( playerInteractiveRobot )
            playerInteractiveRobot.HandleKey(key, v);
    }


    public virtual bool AlreadyAskedPDK(string key)
    {
        return askedKeys.Contains(key);
    }


    public virtual void HandleAskedKey(string key)
    {
        if ( !askedKeys.Contains(key) )
        {
            askedKeys.Add(key);
            gameDataManager.SetPlayerData("asked_player_data_keys_" + jsonKeyName,
                                          askedKeys);
        }
    }


    /// <summary>
    /// Any int value counts as unlocked; this overload never removes a key.
    /// </summary>
    public virtual void HandleKey(string key, 
                                  int v)
    {
        if ( key.StartsWith("entered") == false )
            if ( !triggeredKeys.Contains(key) )
            {
                triggeredKeys.Add(key);

                gameDataManager.SetPlayerData("triggered_player_data_keys_" + jsonKeyName, 
                                              triggeredKeys);
            }

        /*
         * send this to the robot as well as long as it is not null
         */
        if ( playerInteractiveRobot )
            playerInteractiveRobot.HandleKey(key, v);
    }


    public virtual void SetGameDataManager(GameDataManager gdm)
    {
        gameDataManager = gdm;

        // jsonKeyName must be set first, or the saved key lacks its suffix; the current list is
        // the default when nothing is stored.
        askedKeys = gameDataManager.GetPlayerData("asked_player_data_keys_" + jsonKeyName, askedKeys);
    }


    public virtual void SetTriggeredPlayerDataKeys(List<string> l)
    {
        triggeredKeys = l;
    }


    public virtual PlayerInteractiveRobot GetPlayerInteractiveRobot()
    {
        return playerInteractiveRobot;
    }
}
