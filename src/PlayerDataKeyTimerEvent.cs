using System;

/// <summary>
/// Pairs a player-data key with the time at which it should be triggered.
/// </summary>
[Serializable]
public class PlayerDataKeyTimerEvent
{
    public string triggerPDK;
    public float triggerPDKAtDuration;
}
