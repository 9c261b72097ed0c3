/*
 * Names idle, forward, backward and left or right rotation transition states.
 */
using System;

[Serializable]
public enum AnimContainerTransitionState
{
	Idle,
	Forward,
	Backward,
	RotLeft,
	RotRight
}
