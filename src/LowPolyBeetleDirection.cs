/*
 * Five beetle movement directions, with Forward as the zero default.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum LowPolyBeetleDirection { Forward, Right, Left, Up, Down }
