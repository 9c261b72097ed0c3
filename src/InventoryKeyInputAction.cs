using Action = RewiredConsts.Action;

/// <summary>
/// Action ids of the on-foot and menu keys as the controls help and the examine/throw code name
/// them (PlayerManager).
/// </summary>
public static class InventoryKeyInputAction
{
	public const int Fire = Action.Fire;
	public const int Evade = Action.Run;
	public const int Slide = Action.Crouch;
	public const int Stance = Action.Crouch;
	public const int Jump = Action.Jump;
	public const int Inspect = Action.Investigate;
	public const int QuickUseTrinket = Action.AltThrow;
	public const int InventoryMenu = Action.InventoryMenu;
	public const int HealthMenu = Action.HealthMenu;
	public const int MediaMenu = Action.MediaMenu;
}
