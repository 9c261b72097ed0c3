/*
 * Dispenser contents: Poxilin, which is the default, or CZPentacid.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum MedicineDispenserType { Poxilin, CZPentacid }
