/*
 * Forwards each controller-type change to menuUIHandler so the menu's instruction texts are
 * rebuilt for the new controller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;
using RuntimeServices = Boo.Lang.Runtime.RuntimeServices;

[System.Serializable]
public class MenuUIControllerDetectionListener : ControllerDetectionListener
{
    public MenuUIHandler menuUIHandler;

    public virtual void HandleControllerChange(Rewired.ControllerType nct)
    {
        menuUIHandler.UpdateInstructionTexts();
    }
}
