/*
 * Detection levels in rising order: Hidden, Caution, Danger.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum PlayerDetectionState {Hidden, Caution, Danger}
