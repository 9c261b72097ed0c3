/*
 * Audio layers that a low-pass filter can target, with Default at zero.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum LowPassFilterLayer {Default, Player, Helmet, Narration, Ambient, Door}
