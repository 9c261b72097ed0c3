/*
 * Relays put events from the reboot panel's triggers: after an object is put down, each trigger
 * holding an object hands it to the panel.
 */
using UnityEngine;

[System.Serializable]
public class CommTowerRebootPanelObjectInteractionTriggerListener : ObjectInteractionTriggerListener
{
	public CommTowerRebootPanel commTowerRebootPanel;
	
	public virtual void StartPutObject()
	{
		
	}
	
	public virtual void StartGrabObject()
	{
		
	}
	
	public virtual void EndPutObject()
	{
		ObjectInteractionTrigger[] tgs = commTowerRebootPanel.GetObjectInteractionTriggers();
		
		// A null or empty trigger list does nothing. Each occupied trigger is reported again on
		// every put, including objects placed earlier.
		if(tgs != null && tgs.Length > 0) {
			foreach (var item in tgs)
			{
				if(item.HasObject())
				{
					commTowerRebootPanel.HandleCommBoardPut(item.GetCurrentObject());
				}
			}
		}
	}
	
	public virtual void EndGrabObject()
	{
		
	}
	
	public virtual InventoryItem FilterBestInventoryItem(InventoryItem[] inventoryItems)
	{
		// Returns the first item, or null when the array is empty.
		foreach (var item in inventoryItems)
		{
			return item;
		}
		
		return null;
	}
}
