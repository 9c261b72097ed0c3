/*
 * Menu screens Main, Resolution and Options; Main is the zero default.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum MenuState { Main, Resolution, Options}
