/*
 * Two food pack kinds; Nutritious is zero, so it is the default value.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum FoodPackableType { Nutritious, Junk }
