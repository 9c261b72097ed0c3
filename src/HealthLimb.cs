/*
 * Six limbs with snake_case names, declared in a different order from HealthBodyPart.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum HealthLimb {head, right_arm, left_arm, torso, right_leg, left_leg}
