using Action = RewiredConsts.Action;

/// <summary>
/// The main menu's navigation keys as action ids: the arrow keys on a keyboard, the left stick on
/// a controller, Action1 to choose and Cancel to back out.
/// </summary>
public enum StandardInputManagerKeys
{
	Action1 = Action.Interact,
	VerticalMinus = Action.MenuUp,
	VerticalPlus = Action.MenuDown,
	HorizontalMinus = Action.MenuLeft,
	HorizontalPlus = Action.MenuRight,
	LeftStickX = Action.MoveHorizontal,
	LeftStickY = Action.MoveVertical,
	Cancel = Action.Cancel
}
