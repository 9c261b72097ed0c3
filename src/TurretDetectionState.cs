/// <summary>
/// Serializable set of three turret detection states, stored as 0, 1, 2.
/// </summary>
[System.Serializable]
public enum TurretDetectionState
{
    Inactive = 0,
    Targeting = 1,
    Firing = 2,
}
