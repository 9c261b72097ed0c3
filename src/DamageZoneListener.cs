/*
 * Contract told when a Transform enters a damage zone and when it leaves.
 */
using UnityEngine;

public interface DamageZoneListener
{
	void EnterDamageZone(Transform t, HealthDamageType dt);
	void ExitDamageZone(Transform t);
}
