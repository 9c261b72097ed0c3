/*
 * Gives this NPC type a fixed strength of 1.5 at construction.
 */
using UnityEngine;

public class Weak : NPC {
		public Weak() {
			SetStrength(1.5f);
		}
}
