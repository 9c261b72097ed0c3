/*
 * Connects the scanner's interaction trigger to HandScanner. Grabbing an object turns the status
 * light off, and finishing a put starts a scan on the trigger's current object. handscanner must
 * be set before any callback; HandScanner.Start sets it.
 */
using System;
using UnityEngine;

[Serializable]
public class HandScrannerObjectInteractionTriggerListener : ObjectInteractionTriggerListener
{
	public HandScanner handscanner;

	public virtual void StartPutObject()
	{
	}

	public virtual void StartGrabObject()
	{
		handscanner.DeactivateScanner();
	}

	public virtual void EndPutObject()
	{
		if (handscanner.GetObjectInteractionTrigger().HasObject())
		{
			handscanner.HandleHandScanner(handscanner.GetObjectInteractionTrigger().GetCurrentObject());
		}
	}

	public virtual void EndGrabObject()
	{
	}

	/// <summary>
	/// Returns the first item, in array order, whose transform name starts with any of the
	/// trigger's prefab names; an empty array or no match gives null.
	/// </summary>
	public virtual InventoryItem FilterBestInventoryItem(InventoryItem[] inventoryItems)
	{
		for (int i = 0; i < inventoryItems.Length; i++)
		{
			for (int j = 0; j < handscanner.GetObjectInteractionTrigger().ObjectPrefabNames.Length; j++)
			{
				if (inventoryItems[i].GetTransformName().StartsWith(handscanner.GetObjectInteractionTrigger().ObjectPrefabNames[j]))
				{
					return inventoryItems[i];
				}
			}
		}
		return null;
	}
}
