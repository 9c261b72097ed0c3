using Action = RewiredConsts.Action;

/// <summary>
/// Action ids under the names the quick inventory menu and the item hints use.
/// </summary>
public partial class InputHandler
{
	/// <summary>
	/// The quick inventory menu's keys: LookLeft equips or sets the throwable, Examine closes the
	/// menu (the key its prompt shows as Exit; the quick menu button toggles it through PlayerManager,
	/// so it is not that button, which would close the menu on the press that opens it), Up/Down/Left/Right are the keyboard's arrows
	/// and Look/LookVertical the controller's stick; Heal and InspectItem put the held item back
	/// in the inventory and Reset and Drop drop it.
	/// </summary>
	public static class Inputs
	{
		public const int LookLeft = Action.Interact;
		public const int Examine = Action.SlotDown;
		public const int Up = Action.MenuUp;
		public const int Down = Action.MenuDown;
		public const int Left = Action.MenuLeft;
		public const int Right = Action.MenuRight;
		public const int Look = Action.LookHorizontal;
		public const int LookVertical = Action.LookVertical;
		public const int Heal = Action.SlotRight;
		public const int InspectItem = Action.SlotRight;
		public const int Reset = Action.SlotDown;
		public const int Drop = Action.SlotDown;
	}

	/// <summary>
	/// A held tool's buttons: primary uses it, secondary opens its options.
	/// </summary>
	public static class InputType
	{
		public const int buttonPrimary = Action.Fire;
		public const int buttonSecondary = Action.Interact;
	}
}
