/// <summary>
/// Action ids of the escape menu (EscapeMenu): up/down keys or the movement stick to move, Action
/// to choose, EscapeMenu to show or hide it and Pause to close it.
/// </summary>
public static class InputHandlerTypes
{
	public const int MenuUp = RewiredConsts.Action.MenuUp;
	public const int MenuDown = RewiredConsts.Action.MenuDown;
	public const int VerticalMovement = RewiredConsts.Action.MoveVertical;
	public const int Action = RewiredConsts.Action.Interact;
	public const int EscapeMenu = RewiredConsts.Action.Esc;
	public const int Pause = RewiredConsts.Action.Cancel;
}
