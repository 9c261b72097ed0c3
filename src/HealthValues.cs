using System;
using UnityEngine;

/// <summary>
/// An asset of how many health points (of 100) one hit of each HealthDamageType takes. Health
/// reads it in Decrease; with none assigned it loads Resources "HealthValues/default_health_values".
/// </summary>
[Serializable]
public class HealthValues : ScriptableObject
{
	public float ElectrocuteDamage = 10f;

	public float CollisionDamage = 5f;

	public float FireDamage = 8f;

	public float ColdDamage = 2f;

	public float IonDamage = 15f;

	public float StunDamage = 1f;

	public float MinPowersledgeDamage = 10f;

	public float MedPowersledgeDamage = 25f;

	public float MaxPowersledgeDamage = 50f;

	public float DrillDamage = 20f;

	public float ExplosionDamage = 50f;

	public float HackingDamage = 10f;
}
