/*
 * The four phases of a door cycle: closed, opening, open, closing.
 */
using System;

[Serializable]
public enum DoorState
{
	Closed,
	Opening,
	Open,
	Closing
}
