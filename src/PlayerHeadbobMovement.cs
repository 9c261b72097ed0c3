/*
 * Thirteen headbob movements: Still, then vertical, left and right variants for each of prone,
 * crouch, run and walk.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum PlayerHeadbobMovement {
    Still,
    ProneVertical,
    ProneHorizontalLeft,
    ProneHorizontalRight,
    CrouchVertical,
    CrouchHorizontalLeft,
    CrouchHorizontalRight,
    RunVertical,
    RunHorizontalLeft,
    RunHorizontalRight,
    WalkVertical,
    WalkHorizontalLeft,
    WalkHorizontalRight
}
