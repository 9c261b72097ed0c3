namespace RewiredConsts
{
	/// <summary>
	/// The ids of the game's input actions, as the input manager exports them. Scripts pass them
	/// to Rewired (GetButton, GetAxis) and to InputHandler.GetInputTypeDescription for the key
	/// prompt. The other action-name classes (InputAction, InputHandlerTypes, ...) give these same
	/// ids under the names their scripts use.
	/// </summary>
	public static class Action
	{
		public const int Menu = 0;
		public const int Interact = 1;
		public const int MoveVertical = 2;
		public const int MoveHorizontal = 3;
		// The four item slot buttons (up, down, left, right): helmet, drop, flashlight, inventory.
		public const int SlotUp = 4;
		public const int SlotDown = 5;
		public const int SlotLeft = 6;
		public const int SlotRight = 7;
		public const int Esc = 8;
		public const int Fire = 9;
		public const int Jump = 10;
		public const int Crouch = 11;
		public const int Run = 12;
		public const int MenuTab = 13;
		public const int LookVertical = 14;
		public const int LookHorizontal = 15;
		public const int Investigate = 17;
		public const int Cancel = 18;
		public const int InventoryMenu = 22;
		public const int HealthMenu = 23;
		public const int MediaMenu = 24;
		public const int QuickMenu = 26;
		public const int AltThrow = 28;
		public const int TargetAssist = 29;
		public const int MenuUp = 30;
		public const int MenuDown = 31;
		public const int MenuLeft = 32;
		public const int MenuRight = 33;

		// Names the terminals and the hacking device use.
		public const int XboxStyle_B = Cancel;
		public const int Activate_Left = Fire;
		public const int ControlModule_LeftRight = MenuUp;
		public const int ControlModule_UpDown = MenuDown;
		public const int GeneralInput_UpDown = LookVertical;
	}
}
