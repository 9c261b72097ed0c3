/*
 * Callbacks for entering and leaving a zone, plus the collider tag name that the listener reports.
 */
using UnityEngine;

public interface LocalTriggerZoneListener {
    void HandleZoneEnter(LocalTriggerZone ltz);
    void HandleZoneExit(LocalTriggerZone ltz);
    string GetColliderTagName();
}
