/*
 * Refreshes the player UI's instruction texts on every controller type change, ignoring which type
 * became active.
 */
using Rewired;

[System.Serializable]
public class HelmetUseControllerDetectionListener : ControllerDetectionListener
{
    public PlayerUI playerUI;

    public virtual void HandleControllerChange(ControllerType nct)
    {
        playerUI.UpdateInstructionTexts();
    }
}
