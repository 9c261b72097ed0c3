/*
 * Item upgrades with None at zero, followed by the helmet, suit and shoe upgrades, each group kept
 * together.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum InventoryItemUpgrade { None, HelmetBattery, HelmetFilter, SuitAltitude, SuitSubsurface, SuitRadiation, ShoeSpeed, ShoeTraction }
