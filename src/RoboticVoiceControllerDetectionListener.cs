/*
 * Whenever the controller type changes, refreshes the RoboticVoice instruction texts, passing true
 * and ignoring the new type.
 */
using System;
using Boo.Lang;
using Rewired;
using UnityEngine;

[Serializable]
public class RoboticVoiceControllerDetectionListener : ControllerDetectionListener
{
    public RoboticVoice roboticVoice;
    public virtual void HandleControllerChange(ControllerType nct)
    {
        roboticVoice.UpdateInstructionTexts(true);
    }
}
