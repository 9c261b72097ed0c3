/*
 * Player audio stops either by distance or by sight.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum PlayerAudioTriggerType {StopOnDistance, StopOnSight}
