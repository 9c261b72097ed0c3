/// <summary>
/// Told by a CargoTransportPlayerMonitor when the player comes into or leaves the monitored
/// volume (the cargo vehicle's controls stop the vehicle when the player leaves).
/// </summary>
public interface PlayerMonitorWatcher
{
	void HandlePlayerInside();

	void HandlePlayerOutside();
}
