/*
 * Twelve behavior states for a companion robot, from resting at home through attacking and
 * patrolling.
 */
using System;

[Serializable]
public enum CompanionRobotState
{
	AtHome,
	MovingTowardsHome,
	SearchingForNavMesh,
	MovingTowardsPlayer,
	ConversingWithPlayer,
	AttackingPlayer,
	RecoveringFromAttack,
	DisengagingAttack,
	Confused,
	HeardSomething,
	Investigating,
	MovingTowardsPatrolPoint
}
