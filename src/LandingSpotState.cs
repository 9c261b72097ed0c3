/*
 * Landing spot phases: Landing, which is the default, then TakingOff and Flying.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum LandingSpotState {Landing, TakingOff, Flying}
