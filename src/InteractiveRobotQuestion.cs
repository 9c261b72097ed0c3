/*
 * Holds one robot dialogue question and its answer, and decorates the question text with an icon
 * sprite tag at construction. Fields not set by the constructor keep their default values.
 */
using System;
using UnityEngine;
using System.Text;

[Serializable]
public class InteractiveRobotQuestion
{
    public string question;
    public string answer;
    public int rank;
    public string audioName;
    public string playerDataKey;
    public string askedDataKey;
    public bool important;
    public bool horizontalRuleAbove;
    public bool horizontalRuleBelow;
    public bool isBye;
    public bool isAskForMoreQuestions;


    public InteractiveRobotQuestion(string q,
                                    string a,
                                    int r,
                                    string aud,
                                    string key,
                                    string askedPDK)
    {
        // add the icon for upgrades
        if ( q.Contains("Geo Tag") )
        {
            q = q.Replace("Geo Tag",
                          "Geo Tag <sprite=\"Icon_Atlas\" name=\"geotag\" color=#00D5FF>");
        }
        else
        {
            // The icon is picked from the audio name. For example, "buy_upgrade_helmet_2" yields a
            // buy_helmet_upgrade sprite that goes before the question text.
            string upSpr = GetUpgradeSprite(aud);
            if ( !String.IsNullOrEmpty(upSpr) )
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(upSpr);
                sb.Append(q);
                q = sb.ToString();
            }
        }

        question = q;
        answer = a;
        rank = r;
        audioName = aud;
        playerDataKey = key;
        askedDataKey = askedPDK;
    }


    /// <summary>
    /// Maps known purchase audio names to an atlas sprite name and returns null for any other name.
    /// Helmet, suit and shoe upgrades match by prefix, and the rest match only exactly.
    /// </summary>
    private string GetUpgradeSprite(string audioName)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<sprite=\"Icon_Atlas\" name=\"");

        if ( audioName.StartsWith("buy_upgrade_helmet") )
            sb.Append("buy_helmet_upgrade");
        else if ( audioName.StartsWith("buy_upgrade_suit") )
            sb.Append("buy_suit_upgrade");
        else if ( audioName.StartsWith("buy_upgrade_shoe") )
            sb.Append("buy_shoe_upgrade");
        else if ( audioName == "buy_tru_token" )
            sb.Append("buy_item");
        else if ( audioName == "buy_cargo_insurance" )
            sb.Append("buy_item");
        else if ( audioName == "buy_confusion_grenade" )
            sb.Append("buy_confusion_grenade");
        else if ( audioName == "buy_ion_emulsifier" )
            sb.Append("buy_ion_emulsifier");
        else
            return null;

        // This closes the tag and adds a space, so the question text follows the icon.
        sb.Append("\"> ");

        return sb.ToString();
    }
}
