/*
 * Two fog time-of-day settings: Day, the zero default, and Night.
 */
using System;

[Serializable]
public enum DynamicFogTimeOfDay
{
	Day,
	Night
}
