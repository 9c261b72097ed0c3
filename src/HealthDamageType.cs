/*
 * Damage causes with None at zero; the Min, Med and Max power sledge levels are consecutive, at
 * values 7 through 9.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum HealthDamageType { None, Electrocute, Collision, Fire, Cold, Ion, Stun, MinPowersledge, MedPowersledge, MaxPowersledge, Drill, Explosion, Death, Hack }
