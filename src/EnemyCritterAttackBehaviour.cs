/*
 * Critter attack modes matching CritterAttackBehavior's three, plus an added Charge member.
 */
using System;

[Serializable]
public enum EnemyCritterAttackBehaviour
{
	AggressivePlayer,
	AggressiveCritter,
	Passive,
	Charge
}
