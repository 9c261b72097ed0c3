/*
 * Contract that receives the new Rewired ControllerType when the controller changes.
 */
using Rewired;

public interface ControllerDetectionListener
{
	void HandleControllerChange(ControllerType newControllerType);
}
