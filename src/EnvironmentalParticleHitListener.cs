/*
 * Contract for environmental particle hits, with the same two methods as the combat listener.
 */
using UnityEngine;

public interface EnvironmentalParticleHitListener
{
	void HandleHit(GameObject target);
	bool IsSelf(GameObject target);
}
