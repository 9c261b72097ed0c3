/*
 * Modes for carrying movement over into a jump, from None, the default, through PermaLocked.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum MovementTransferOnJump {None, InitTransfer, PermaTransfer, PermaLocked}
