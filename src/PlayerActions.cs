using Action = RewiredConsts.Action;

/// <summary>
/// Action ids the power sledge reads: swing with the tool's fire button, power up with the
/// controller modifier or, on a keyboard, by holding run.
/// </summary>
public static class PlayerActions
{
	public const int FireItemTool = Action.Fire;
	public const int PowerSwingModifier = Action.TargetAssist;
	public const int RunForward = Action.Run;
}
