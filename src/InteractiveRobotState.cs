/*
 * An interactive robot is either Idle, the default, or ShowingQuestions.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum InteractiveRobotState {
    Idle, ShowingQuestions
}
