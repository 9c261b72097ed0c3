/// <summary>
/// The player's movement state that MiningDroidTurret reads (fetched from PhysicsFPSWalker).
/// </summary>
public partial class MiningDroidTurret
{
	private PlayerDirection playerDirection;
}
