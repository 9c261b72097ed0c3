/*
 * Twelve item types; the Medicine_ entries sit at values 6, 7, 10 and 11, so they do not form one
 * consecutive range.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum ItemType { Item, Helmet, LeftShoe, RightShoe, Suit, CautionLaser, Medicine_Zenilex, Medicine_Poxilin, BionicArm, Tablet, Medicine_CZPentacid, Medicine_Oxygen  }
