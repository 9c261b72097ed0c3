/*
 * Three panel colors; Blue, Green and Orange have the same integer values as in LightGroupColor.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum LightPanelColor {Blue, Green, Orange}
