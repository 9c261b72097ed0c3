/*
 * Serializable data holder grouping a list of inventory slots with one image.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class QInventoryPanel
{
	public List<QInventorySlot> slots = new List<QInventorySlot>();
	public Image image;
}
