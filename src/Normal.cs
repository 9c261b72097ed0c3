/*
 * Gives this NPC type a fixed strength of 4 at construction.
 */
using UnityEngine;

public class Normal : NPC {
		public Normal() {
			SetStrength(4);
		}
}
