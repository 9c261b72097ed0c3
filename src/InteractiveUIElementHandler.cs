/*
 * Holds UI text descriptions keyed by element name, filled from the menu_items array under the
 * section named by the key given at construction. LoadFromJSON adds entries and then closes any
 * open player UI state. ResetJSON empties the map, and GetUIElementDescription reads from it, so a
 * reload needs ResetJSON first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Loads a Dictionary of UI elements from JSONFilename.UIElements. This is used to pull key/value text descriptions from the text presented in the UIs.
/// </summary>
[System.Serializable]
public class InteractiveUIElementHandler
{
    // internal
    private string jsonKeyName;
    private Dictionary<string, string> uiElements;

    // refs
    private JSONManager jsonManager;
    private GameDataManager gameDataManager;
    private PlayerManager playerManager;
    private PlayerUI playerUI;

    public InteractiveUIElementHandler(string keyName, JSONManager jsonM, GameDataManager gdm, PlayerManager pm, PlayerUI pui)
    {
        uiElements = new Dictionary<string, string>();
        jsonKeyName = keyName;
        jsonManager = jsonM;
        gameDataManager = gdm;
        playerManager = pm;
        playerUI = pui;
    }

    public virtual string GetUIElementDescription(string key)
    {
        // A missing key is logged with the current entry count, and the indexer below then throws
        // KeyNotFoundException.
        if (!uiElements.ContainsKey(key)) Debug.Log("PlayerUI: missing key from uiElements " + key + ", size = " + uiElements.Count);
        return this.uiElements[key];
    }

    public virtual void ResetJSON()
    {
        uiElements.Clear();
    }

    public virtual void LoadFromJSON(JSONNode jsonData)
    {
        JSONNode menuItems = jsonData[jsonKeyName]["menu_items"];
        if (menuItems != null)
        {
            foreach (JSONNode menuItem in menuItems)
            {
                // Dictionary.Add throws ArgumentException on a repeated name, including names left
                // over from an earlier load that was not cleared.
                uiElements.Add(menuItem["name"], menuItem["description"]);
            }
        }

        playerUI.ResetIsFromOption();
        if (playerManager.HasExamineObject()) playerManager.ReleaseExamineObject(false);
        if (playerUI.IsShowing()) playerUI.Hide();
    }
}
