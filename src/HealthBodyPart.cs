/*
 * Six body parts; the order differs from HealthLimb, so casting an integer between the two enums
 * maps every part except the head to a different one.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum HealthBodyPart { Head, Torso, LeftArm, RightArm, LeftLeg, RightLeg }
