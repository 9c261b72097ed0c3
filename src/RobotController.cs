/// <summary>
/// The robot companion's controls as action ids; View (held) plays a geo tag recording.
/// </summary>
public static class RobotController
{
	public enum Action
	{
		View = RewiredConsts.Action.Interact
	}
}
