using TMPro;

/// <summary>
/// An item slot object is the generic object that helps fulfill a UI item.
/// </summary>
[System.Serializable]
public class ItemSlotObject
{
    // not always used items
    public TextMeshProUGUI textMeshPro;
    public string inputInstruction;
    public UIAction uiAction;

    public ItemSlotObject()
    {
        // do nothing
    }

    public virtual void Reset()
    {
        // textMeshPro is optional; it is only cleared when assigned.
        if (textMeshPro != null)
            textMeshPro.text = string.Empty;
        inputInstruction = null;
        uiAction = UIAction.None;
    }
}
