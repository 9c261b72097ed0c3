/*
 * Selects how a facility broadcast is delivered: Speakers, which is the zero default, or InEar.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum FacilityBroadcastMessageType { Speakers, InEar }
