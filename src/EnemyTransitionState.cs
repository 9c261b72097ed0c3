/*
 * Enemy transition states numbered explicitly 0 to 11, with SpringJump set apart at 99.
 */
using System;

[Serializable]
public enum EnemyTransitionState
{
	Loop = 0,
	Idle = 1,
	Walk = 2,
	Fight = 3,
	Squirm = 4,
	Dead = 5,
	Flight = 6,
	PrepareAttack = 7,
	Attack = 8,
	JumpAttack = 9,
	StandingFight = 10,
	FlyingAttack = 11,
    SpringJump = 99
}
