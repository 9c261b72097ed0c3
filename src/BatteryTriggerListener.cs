using System;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class BatteryTriggerListener : ObjectInteractionTriggerListener
{
	public BatteryInsert batteryInsert;
	
	public virtual void StartPutObject()
	{	
		if (batteryInsert) // might be null in Level2_1
		{
			if (!batteryInsert.IsOpen())
			{
				batteryInsert.OpenDoors();
			}
		}
	}
	
	public virtual void EndPutObject()
	{
		if (batteryInsert) // might be null in Level2_1
		{
			// HACK: don't close insert if anything has power
			if (batteryInsert.IsOpen() && !batteryInsert.HasPower())
			{
				batteryInsert.CloseDoors();
			}
		}
	}
	
	public virtual void StartGrabObject()
	{
		if (batteryInsert) // might be null in Level2_1
		{
			if (!batteryInsert.IsOpen())
			{
				if (!batteryInsert.HasPower())
				{
					batteryInsert.OpenDoors();
				}
			}
		}
	}
	
	public virtual void EndGrabObject()
	{
		if (batteryInsert) // might be null in Level2_1
		{
			if (batteryInsert.IsOpen())
			{
				if (!batteryInsert.HasPower())
				{
					batteryInsert.CloseDoors();
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first charged battery, otherwise the last item; null for an empty array. Every
	/// item must carry a Battery.
	/// </summary>
	public virtual InventoryItem FilterBestInventoryItem(InventoryItem[] inventoryItems)
	{
		InventoryItem item = null;
		Battery battery;
		foreach (InventoryItem inventoryItem in inventoryItems)
		{
			battery = (Battery) inventoryItem.GetComponent(typeof(Battery));
			
			if (battery.GetBatteryState() == BatteryState.Charged)
			{
				return inventoryItem;
			}
			item = inventoryItem;
		}
		
		return item;
	}
}
