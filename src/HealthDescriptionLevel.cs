/*
 * Three description levels, low through high, in ascending integer order.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum HealthDescriptionLevel { low, medium, high }
