/*
 * Three level complexity ratings, ascending from NotComplex at zero.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum LevelComplexityRating { NotComplex, SomewhatComplex, VeryComplex }
