/*
 * Forwards player trigger events to a ReverbZoneModifier: entering or a last-known position inside
 * selects dead-zone handling, and leaving restores reverb-zone handling.
 */
using UnityEngine;

[System.Serializable]
public class ReverbPlayerTriggerEvent : PlayerTriggerEvent {

	public ReverbZoneModifier reverbZoneModifier;

	public virtual void HandlePlayerEnter() {
		reverbZoneModifier.HandleInDeadZone ();
	}

	public virtual void HandlePlayerExit() {
		reverbZoneModifier.HandleInReverbZone ();
	}

	public virtual void HandleLastKnownPlayerPosition (Vector3 pos) {
		reverbZoneModifier.HandleInDeadZone ();
	}
}
