using Action = RewiredConsts.Action;

/// <summary>
/// Action ids of the player's menu keys as the controls help names them (PlayerManager).
/// </summary>
public static class PlayerKeyInputAction
{
	public const int QuickMenu = Action.QuickMenu;
	public const int ExitMenu = Action.Cancel;
}
