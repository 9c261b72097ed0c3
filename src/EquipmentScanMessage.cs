/*
 * Holds one scan message value, ForYourSafetyYouShouldEquip, which is also zero.
 */
using System;

[Serializable]
public enum EquipmentScanMessage
{
	ForYourSafetyYouShouldEquip
}
