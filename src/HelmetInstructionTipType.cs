/*
 * Helmet tip kinds: Crouch, which is the default, or Climb.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum HelmetInstructionTipType {Crouch, Climb}
