/*
 * Pushes the inspector logging switch and level into the static DebugLogging settings on Awake;
 * Update re-pushes only the level about every half second, so level edits made while running take
 * effect.
 */
using System;
using UnityEngine;

[Serializable]
public class DebugUtility : MonoBehaviour
{
	public bool EnableDebugLogging;
	public DebugLevel DebuggingLevel;
	float counter;

	public DebugUtility()
	{
		EnableDebugLogging = true;
		DebuggingLevel = DebugLevel.All;
	}
	public virtual void Awake()
	{
		DebugLogging.EnableLogging = EnableDebugLogging;
		DebugLogging.DebuggingLevel = DebuggingLevel;
	}
	public virtual void Update()
	{
		if (counter >= 0.5f)
		{
			counter = 0;
			DebugLogging.DebuggingLevel = DebuggingLevel;
		}
		counter += Time.deltaTime;
	}
	public virtual void Main()
	{ }
}
