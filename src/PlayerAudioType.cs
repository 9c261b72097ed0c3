/*
 * Player audio kinds: Inhale, Exhale, Preferred and Speech.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum PlayerAudioType {Inhale, Exhale, Preferred, Speech}
