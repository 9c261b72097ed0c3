/*
 * Gives this NPC type a fixed strength of 6 at construction.
 */
using UnityEngine;

public class Strong : NPC {
		public Strong() {
			SetStrength(6);
		}
}
