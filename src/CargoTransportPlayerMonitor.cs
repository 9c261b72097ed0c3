using System;
using UnityEngine;

/// <summary>
/// A trigger volume on the cargo vehicle that knows whether the player stands in it. The player
/// entering or leaving is passed on to the watcher set with SetPlayerMonitorWatcher (the vehicle's
/// controls); the earthquake asks IsPlayerInCollider so as not to shake a rider.
/// </summary>
[Serializable]
public class CargoTransportPlayerMonitor : MonoBehaviour
{
	private PlayerMonitorWatcher watcher;

	private bool playerInside;

	public virtual void SetPlayerMonitorWatcher(PlayerMonitorWatcher w)
	{
		watcher = w;
	}

	public virtual bool IsPlayerInCollider()
	{
		return playerInside;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (playerInside || !IsPlayer(other))
			return;
		playerInside = true;
		if (watcher != null)
			watcher.HandlePlayerInside();
	}

	public virtual void OnTriggerExit(Collider other)
	{
		if (!playerInside || !IsPlayer(other))
			return;
		playerInside = false;
		if (watcher != null)
			watcher.HandlePlayerOutside();
	}

	// The player's collider may sit on a child of the object tagged Player, so the tag is looked for on
	// the body it belongs to; what he holds has a body of its own and does not count.
	private static bool IsPlayer(Collider other)
	{
		Rigidbody body = other.attachedRigidbody;
		return body && body.CompareTag("Player");
	}
}
