/*
 * Ranks attack readiness from Idle up to ShouldAttack, plus an Invalid marker.
 */
using System;

[Serializable]
public enum AttackDistanceState
{
	Idle,
	ShouldBeWary,
	ShouldStalk,
	ShouldMoveToAttack,
	ShouldAttack,
	Invalid
}
