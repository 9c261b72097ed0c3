/*
 * Board states for a comm radio, ending with an Invalid marker.
 */
using System;

[Serializable]
public enum CommRadioBoardState
{
	Virus,
	Main,
	MainAlt,
	DON,
	Invalid
}
