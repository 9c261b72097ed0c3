/*
 * Fixture kinds; None is declared last, so the zero default is Ceiling.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum LightFixtureType {Ceiling, Wall, Door, Clamp, Lamp, Hanging, None}
