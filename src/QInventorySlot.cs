/*
 * Serializable UI slot that pairs an image, a label and a selection indicator with an inventory
 * item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[Serializable]
public class QInventorySlot
{
	public RectTransform rectTransform;
	public RawImage rawImage;
	public TextMeshProUGUI text;
	public Image selectionIndicator;
    public InventoryItem inventoryItem;
	
	/// <summary>
	/// Drops the texture and the item and sets the alpha of the indicator, image and text to zero,
	/// keeping their RGB values.
	/// </summary>
	public virtual void Clear(){
		rawImage.texture = null;
        inventoryItem = null;
		Color imageColor = selectionIndicator.color;
		imageColor.a = 0;
		selectionIndicator.color = imageColor;
		
		Color rawImageColor = rawImage.color;
		rawImageColor.a = 0;
		rawImage.color = rawImageColor;
		
		Color textColor = text.color;
		textColor.a = 0;
		text.color = textColor;
	}
}
