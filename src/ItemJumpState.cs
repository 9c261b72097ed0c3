/*
 * Jump phases in sequence order: None, JumpStart, JumpApex, JumpLand.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum ItemJumpState { None, JumpStart, JumpApex, JumpLand}
