/*
 * Serializable record pairing a PowerConsumer with a recharge flag and an inventory item.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boo.Lang;

[Serializable]
public class PowerConsumerRecharge
{
	public PowerConsumer powerConsumer;
	public bool isRecharging;
	/// <summary>
	/// Not set by the constructor; it stays null until assigned directly.
	/// </summary>
	public InventoryItem inventoryItem;
	
	public PowerConsumerRecharge(PowerConsumer pc)
	{
		powerConsumer = pc;
	}
	
	public virtual bool IsRecharging()
	{
		return isRecharging;
	}
	
	public virtual PowerConsumer GetPowerConsumer()
	{
		return powerConsumer;
	}
	
	public virtual void SetIsRecharging(bool recharging)
	{
		isRecharging = recharging;
	}
}
