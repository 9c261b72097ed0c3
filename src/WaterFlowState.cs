/// <summary>
/// Serializable water flow direction: receiving is 0, sending is 1.
/// </summary>
[System.Serializable]
public enum WaterFlowState
{
    Receive = 0,
    Send = 1,
}
