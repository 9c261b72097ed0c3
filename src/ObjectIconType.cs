/*
 * Thirteen interaction icon kinds, with Food as the zero default.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum ObjectIconType {Food, Health, Interact, Floating, Lightning, Document, Timer, Hand, Money, ReadingGlasses, EmptyHand, Explore, Enemy}
