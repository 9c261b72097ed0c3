using Action = RewiredConsts.Action;

/// <summary>
/// Action ids of the first-person keys (PlayerManager): AltFire is the controller's target assist,
/// QuickMenu the controller's menu button, ExitMenu leaves a terminal.
/// </summary>
public static class FirstPersonKeyInputAction
{
	public const int AltFire = Action.TargetAssist;
	public const int Examine = Action.Interact;
	public const int QuickMenu = Action.Menu;
	public const int ExitMenu = Action.Cancel;
}
