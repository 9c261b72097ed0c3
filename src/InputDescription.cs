using Action = RewiredConsts.Action;

/// <summary>
/// Action ids for the key prompts on terminals (ComputerInterface): Fire is the terminal's select
/// (interact) button; the control-module names are the keyboard keys and the flow and general
/// names the controller stick.
/// </summary>
public static class InputDescription
{
	public const int Fire = Action.Interact;
	public const int ControlModule_LeftRight = Action.ControlModule_LeftRight;
	public const int ControlModule_UpDown = Action.ControlModule_UpDown;
	public const int ControlModule_Select = Action.MenuLeft;
	public const int ControlModule_Back = Action.MenuRight;
	public const int ControlFlow_UpDown = Action.LookVertical;
	public const int GeneralInput_UpDown = Action.GeneralInput_UpDown;
}
