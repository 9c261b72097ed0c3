/*
 * Wraps a UIAction, caching once at construction whether PlayerUI treats it as toggleable, and
 * converts between actions and text. GetDescription gives the enum member name, and GetUIAction
 * reverses it after removing spaces, so spaced labels still parse.
 */
using System;

/// <summary>
/// This class pairs a UIAction with its description and whether the action is toggleable.
/// </summary>
[System.Serializable]
public class ItemSlotAction
{
    public UIAction uiAction;
    private bool _isToggleableUIAction;

    public ItemSlotAction(UIAction action)
    {
        uiAction = action;
        _isToggleableUIAction = PlayerUI.IsToggleableUIAction(action);
    }

    public virtual bool IsToggleableUIAction()
    {
        return _isToggleableUIAction;
    }

    public virtual string GetDescription()
    {
        return GetDescription(uiAction);
    }

    public virtual UIAction GetUIAction()
    {
        return uiAction;
    }

    public static string GetDescription(UIAction action)
    {
        return action.ToString();
    }

    public static UIAction GetUIAction(string desc)
    {
        desc = desc.Replace(" ", string.Empty);
        // Enum.Parse is case-sensitive here and throws ArgumentException when the label names no
        // member.
        return (UIAction) Enum.Parse(typeof (UIAction), desc);
    }
}
