/*
 * Storm intensity: Heavy, which is the zero default, or Light.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum StormState {Heavy, Light}
