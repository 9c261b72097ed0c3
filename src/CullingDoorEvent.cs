/// <summary>
/// Four callbacks marking when a door starts and finishes opening and closing.
/// </summary>
public interface CullingDoorEvent
{
	void HandleDoorOpenStart();
	void HandleDoorOpenFinish();
	void HandleDoorCloseStart();
	void HandleDoorCloseFinish();
}
