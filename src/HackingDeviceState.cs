/*
 * Hacking progress: Inactive at zero, four character-choosing steps at values 1 through 4, then
 * Hacked.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum HackingDeviceState {
    Inactive,
    FirstCharChoosing,
    SecondCharChoosing,
    ThirdCharChoosing,
    FourthCharChoosing,
    Hacked
}
