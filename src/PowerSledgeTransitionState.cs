/*
 * Power sledge animation transitions, with Idle as the zero default.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum PowerSledgeTransitionState { Idle, TitledIdle, PrepareSwing, Poke, FwdSwing, DwdSwing}
