/*
 * Relays player trigger callbacks to a ProtectorBot: the last known position is passed on, exit
 * reports Vector3.zero, and enter does nothing.
 */
using UnityEngine;

[System.Serializable]
public class ProtectorMonitorPlayerEvent:PlayerTriggerEvent
{
	private ProtectorBot protectorBot;
	
	public ProtectorMonitorPlayerEvent(ProtectorBot sb)
	{
		protectorBot=sb;
	}
	
	public virtual void HandleLastKnownPlayerPosition(Vector3 pos)
	{
		protectorBot.UpdatePlayerPosition(pos);
	}

	public virtual void HandlePlayerExit()
	{
		protectorBot.UpdatePlayerPosition(Vector3.zero);
	}
	
	public virtual void HandlePlayerEnter()
	{
	}
}
