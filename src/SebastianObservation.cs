/*
 * Ten observation topics, with None at zero, covering devices, pin entries, movement instructions
 * and putting away an item.
 */
using System;
using UnityEngine;


[Serializable]
public enum SebastianObservation
{
    None,
    Recharger,
    ShockingKeyPad,
    HackingPinEntry,
    PrivateLockerPinEntry,
    JumpInstruction,
    CrouchInstruction,
    ProneInstruction,
    InvestigationInstruction,
    PutAwayItem
}
