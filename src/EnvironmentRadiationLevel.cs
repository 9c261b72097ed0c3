/*
 * Radiation levels ordered None to High, so values compare by rank.
 */
using System;

[Serializable]
public enum EnvironmentRadiationLevel
{
	None,
	Low,
	Medium,
	High
}
