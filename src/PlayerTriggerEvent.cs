/*
 * Callbacks for the player entering and exiting, plus the player's last known position.
 */
using UnityEngine;

public interface PlayerTriggerEvent {
    void HandlePlayerEnter();
    void HandlePlayerExit();
    void HandleLastKnownPlayerPosition(Vector3 pos);
}
