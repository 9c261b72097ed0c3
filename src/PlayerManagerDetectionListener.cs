/*
 * Forwards each controller-type change to PlayerManager, which reapplies the sensitivity
 * adjustments for that type.
 */
using System;
using Rewired;

[Serializable]
public class PlayerManagerDetectionListener : ControllerDetectionListener
{
    public PlayerManager playerManager;

    public virtual void HandleControllerChange(ControllerType nct)
    {
        playerManager.ApplySensitivityAdjustments(nct);
    }
}
