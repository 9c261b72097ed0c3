/// <summary>
/// The player's movement state: made on demand by GetPlayerDirection and updated each frame.
/// </summary>
public partial class PhysicsFPSWalker
{
	private PlayerDirection playerDirection;
}
