/// <summary>
/// Action ids for the key hint of a held object (PlayerManager): Action throws or carries it.
/// </summary>
public static class KeyOptionType
{
	public const int Action = RewiredConsts.Action.Fire;
}
