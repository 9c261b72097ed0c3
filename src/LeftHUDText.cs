/*
 * One left-HUD message with a display duration and start time, checked for expiry against Unity's
 * game clock.
 */
using System;
using TMPro;
using UnityEngine;

[System.Serializable]
public class LeftHUDText
{
    public string text;
    public float duration;
    public float startTime;
    public bool displaying;
    public TextMeshProUGUI leftHUDText;

    public virtual bool IsExpired()
    {
        // Expires only when text is set, duration is positive and more than duration seconds have
        // passed since startTime. For example, start 10, duration 3 and time 13.5 give true.
        bool retValue = (text != null);
        if (retValue) retValue = (duration > 0);
        if (retValue) retValue = (Time.time - startTime) > duration;
        return retValue;
    }
}
