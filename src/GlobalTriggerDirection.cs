/*
 * Four sweep directions for a global trigger: the horizontal pair first, then the vertical pair.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum GlobalTriggerDirection {
    RightToLeft, LeftToRight, BottomToTop, TopToBottom
}
