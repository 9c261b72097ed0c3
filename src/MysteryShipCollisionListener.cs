/// <summary>
/// Collision listener linked to a MysteryShip; its collision handler does nothing.
/// </summary>
[System.Serializable]
public class MysteryShipCollisionListener : CollisionListener
{
    public MysteryShip mysteryShip;
    public virtual void handleCollision(UnityEngine.Collision col)
    {
    }
}
