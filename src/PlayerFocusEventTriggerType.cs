/*
 * Focus event triggers: on start, on examine, or by distance.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum PlayerFocusEventTriggerType {OnStart, OnExamine, OnDistance}
