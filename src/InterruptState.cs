/*
 * Seventeen interrupt conditions, from NoInterrupt (0) to ShouldEvade (16); because NoInterrupt is
 * zero, both default(InterruptState) and any unset serialized field mean no interrupt.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum InterruptState
{
    NoInterrupt,
    ShouldRetreat,
    ShouldFlee,
    HeardSomething,
    ShouldInspectSomething,
    ShouldDefend,
    IsUpsideDown,
    IsConfused,
    IsElectrocuted,
    ShouldLandAndRecover,
    ShouldReposition,
    ShouldRepositionWithTarget,
    IsDead,
    ShouldMoveToHighGround,
    IsOnOffMeshLink,
    ShouldDoAttackCharge,
    ShouldEvade
}
