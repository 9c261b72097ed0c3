/*
 * Nine monitor display modes; FacilityState is zero, so any unset serialized field holds
 * FacilityState.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum MonitorDisplayType {
    FacilityState,
    AtmosphereState,
    GameIntroState,
    CommonAreaState,
    SurveillanceState,
    LabConferenceState,
    OrientationState,
    MonitorEmployees,
    QuadrantStatuses
}
