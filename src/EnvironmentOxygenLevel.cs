/*
 * Oxygen levels ordered None to High, so values compare by rank.
 */
using System;

[Serializable]
public enum EnvironmentOxygenLevel
{
	None,
	Low,
	Medium,
	High
}
