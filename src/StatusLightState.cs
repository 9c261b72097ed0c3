/*
 * Status light states, from Inactive through Invalid, with Inactive as the default.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum StatusLightState {Inactive, Waiting, Active, Closing, Invalid}
