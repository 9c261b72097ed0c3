/*
 * Damage sizes are declared Large, Small, Medium, so comparing their integer values does not rank
 * them by size.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum HealthDamageSize { Large, Small, Medium }
