/*
 * Five light group colors, with Blue as the zero default.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum LightGroupColor {Blue, Green, Orange, Purple, Red}
