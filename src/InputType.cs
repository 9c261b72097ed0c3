using Action = RewiredConsts.Action;

/// <summary>
/// Action ids used by dialogue puzzles, vending machines and terminal items: Move steps
/// left/right, Activate/Action1/ACTION choose, Help backs out.
/// </summary>
public static class InputType
{
	public const int Move = Action.MoveHorizontal;
	public const int Activate = Action.Interact;
	public const int Action1 = Action.Interact;
	public const int ACTION = Action.Interact;
	public const int Help = Action.Cancel;
}
