using Action = RewiredConsts.Action;

/// <summary>
/// Action ids for the player's talk menu (PlayerTalk): Navigate moves through the questions,
/// Select skips.
/// </summary>
public static class InputAction
{
	public const int Navigate = Action.MoveVertical;
	public const int Select = Action.Cancel;
}
