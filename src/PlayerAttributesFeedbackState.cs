/*
 * Feedback states: Normal, which is the default, then Anxious and Dead.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum PlayerAttributesFeedbackState { Normal, Anxious, Dead }
