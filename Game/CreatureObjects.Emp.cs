using System;
using UnityEngine;

// What the start registers for the EMP bomb.
public static partial class CreatureObjects
{
	static void RegisterEmp()
	{
	}
}
