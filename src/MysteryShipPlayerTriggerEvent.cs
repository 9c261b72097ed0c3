/// <summary>
/// Tells the linked MysteryShip whether the player is inside. On entry it stops watching the
/// player, and on exit it starts watching again.
/// </summary>
[System.Serializable]
public class MysteryShipPlayerTriggerEvent : PlayerTriggerEvent
{
    public MysteryShip mysteryShip;
    public virtual void HandlePlayerEnter()
    {
        mysteryShip.SetWatchPlayer(false);
        mysteryShip.SetPlayerInside(true);
    }

    public virtual void HandlePlayerExit()
    {
        mysteryShip.SetWatchPlayer(true);
        mysteryShip.SetPlayerInside(false);
    }

    public virtual void HandleLastKnownPlayerPosition(UnityEngine.Vector3 pos)
    {
    }
}
