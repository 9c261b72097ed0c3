/// <summary>
/// The player's movement state that OutdoorStorm reads (fetched from PhysicsFPSWalker).
/// </summary>
public partial class OutdoorStorm
{
	private PlayerDirection playerDirection;
}
