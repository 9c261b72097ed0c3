/*
 * Contract for handling a combat particle hit and recognising the listener's own object.
 */
using UnityEngine;

public interface CombatParticleHitListener
{
	void HandleHit(GameObject target);
	bool IsSelf(GameObject target);
}
