/*
 * Eleven animation transition states, with Loop as the zero default.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum TransitionState {Loop, Idle, Walk, Fight, Squirm, Dead, Flight, PrepareAttack, Attack, JumpAttack, StandingFight}
