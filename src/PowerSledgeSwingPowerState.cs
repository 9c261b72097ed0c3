/*
 * Swing power levels: NoSwing, then Light, Normal and Heavy in ascending order.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum PowerSledgeSwingPowerState {NoSwing, Light, Normal, Heavy}
