/*
 * Gravity modes: Normal, which is the zero default, then Zero and Anti.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum GravityType {Normal, Zero, Anti}    
