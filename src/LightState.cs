/*
 * Light states with Illuminated as the zero default, followed by Dark, Dim, Warning and Alert.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum LightState {Illuminated, Dark, Dim, Warning, Alert}
