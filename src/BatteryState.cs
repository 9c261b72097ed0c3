/*
 * Three battery conditions; Empty is zero, so it is the default.
 */
using System;

[Serializable]
public enum BatteryState
{
	Empty,
	Charged,
	Dead
}
