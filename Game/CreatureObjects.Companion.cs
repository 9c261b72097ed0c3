using System;
using UnityEngine;

// What the start registers for the companion robot.
public static partial class CreatureObjects
{
	static void RegisterCompanion()
	{
	}
}
