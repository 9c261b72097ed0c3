/// <summary>
/// Serializable choice between black and white, stored as 0 and 1.
/// </summary>
[System.Serializable]
public enum VisualTransitionColor
{
    Black = 0,
    White = 1,
}
