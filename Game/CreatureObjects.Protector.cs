using System;
using UnityEngine;

// What the start registers for the protector bot.
public static partial class CreatureObjects
{
	static void RegisterProtector()
	{
	}
}
