/*
 * Names the idle, walk, reverse-walk and stomp states for a fly transition.
 */
using System;

[Serializable]
public enum AlienBossFlyTransitionState
{
	Idle,
	Walk,
	ReverseWalk,
	Stomp
}
