/*
 * Serializable plain data holding a glare type and two strengths.
 */
using System;
using UnityEngine;

[Serializable]
public struct LensGlareEffect
{
	public int glareType;

	public float intensity;

	public float streakIntensity;
}
