using UnityEngine;

/// <summary>
/// This class holds the rotation, position and color of a UI item slot.
/// </summary>
[System.Serializable]
public class UIItemSlotTransform
{
    /// <summary>
    /// This holds a plain value set for one slot and does no work of its own.
    /// </summary>
    public Quaternion itemSlotRotation;
    public Vector3 itemSlotPosition;
    public Color itemSlotColor;

    public UIItemSlotTransform()
    {
        // do nothing
    }
}
