/*
 * Mining modes: None, constant mining, or impact mining.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum MiningState {
    None,
    MiningConstant,
    MiningImpact
}
