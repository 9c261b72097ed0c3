/*
 * Refreshes the main menu's instruction text on any controller type change, whatever the new type
 * is.
 */
using UnityEngine;
using Boo.Lang;
using Rewired;
[System.Serializable]
public class MenuControllerDetectionListener : ControllerDetectionListener
{
    public MainMenu mainMenu;
    public virtual void HandleControllerChange(ControllerType nct) => mainMenu.UpdateInstructionText();
}
