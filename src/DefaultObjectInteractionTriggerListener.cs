/*
 * Default listener whose put and grab start and end hooks are all empty virtual methods that
 * subclasses can override.
 */
using UnityEngine;

[System.Serializable]
public class DefaultObjectInteractionTriggerListener : ObjectInteractionTriggerListener {
	
	public DefaultObjectInteractionTriggerListener () {
	
	}

	virtual public void StartPutObject()
	{
		
	}

	virtual public void StartGrabObject()
	{
		
	}

	virtual public void EndPutObject()
	{
		
	}

	virtual public void EndGrabObject()
	{
		
	}

	virtual public InventoryItem FilterBestInventoryItem(InventoryItem[] inventoryItems)
	{
		// The loop returns the first item, or null when the array is empty.
		foreach (InventoryItem item in inventoryItems) {
			return item;
		}
		return null;
	}
}
