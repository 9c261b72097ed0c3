/*
 * Monitor zone callbacks for a collision and for the player coming near or moving far.
 */
using UnityEngine;

public interface MonitorZoneWatcher {
    void HandleCollision();
    void HandlePlayerNear();
    void HandlePlayerFar();
}
