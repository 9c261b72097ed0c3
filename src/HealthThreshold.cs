/*
 * Twelve health thresholds, from injured through hyperthermic; injured is the zero default.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum HealthThreshold {injured, anxious, panicking, choking, passing_out, tired, exhausted, hungry, starving, dehydrated, hypothermic, hyperthermic}
