/*
 * Pull bar states: None, Grab, Pull.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum PullBarState {None, Grab, Pull}
