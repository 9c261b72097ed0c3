/*
 * Critter attack modes: aggressive toward the player, toward critters, or passive.
 */
using System;

[Serializable]
public enum CritterAttackBehavior
{
	AggressivePlayer,
	AggressiveCritter,
	Passive
}
