using UnityEngine;

// What the start registers for this part of the game.
public static class CreatureObjects
{
	public static void Register()
	{
	}
}
