/*
 * Bundles per-stat and per-body-part float amounts, a console flag and a source position into one
 * serializable value; nothing here applies them.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public struct HealthModification {
    public float health;
    public float oxygen;
    public float stamina;
    public float radiation;
    public float headHealth;
    public float torsoHealth;
    public float leftArmHealth;
    public float rightArmHealth;
    public float leftLegHealth;
    public float rightLegHealth;
    public bool showInConsole;
    public Vector3 sourceDamagePosition;
}
