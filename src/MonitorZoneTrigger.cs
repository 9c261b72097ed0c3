/*
 * Forwards the player entering or leaving this trigger to every registered MonitorZoneWatcher, as
 * HandlePlayerNear and HandlePlayerFar, but only while this component is enabled. Any collider
 * tagged Player counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MonitorZoneTrigger : MonoBehaviour
{

	private Transform _transform;
	
	private List<MonitorZoneWatcher> zoneWatchers;
	
	/// <summary>
	/// The list is created in the constructor, so AddZoneWatcher works even if it is called before
	/// Awake.
	/// </summary>
	public MonitorZoneTrigger() {
		
		zoneWatchers = new List<MonitorZoneWatcher>();
	}
	
	public virtual void Awake ()
	{
		_transform = transform;
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}
	
	public virtual void AddZoneWatcher(MonitorZoneWatcher mzw) {
		zoneWatchers.Add(mzw);
	}
					
	public virtual void OnTriggerEnter(Collider col) {
		
		if (enabled) {
			
			bool isPlayer = col.CompareTag("Player");
			
			foreach(MonitorZoneWatcher mzw in zoneWatchers) {
				if (isPlayer) mzw.HandlePlayerNear();
			}
		}
		
	}
	
	public virtual void OnTriggerExit(Collider col) {
		
		if (enabled) {
			
			bool isPlayer = col.CompareTag("Player");
		
			foreach(MonitorZoneWatcher mzw in zoneWatchers) {
				if (isPlayer) mzw.HandlePlayerFar();
			}
		}		
	}

}
