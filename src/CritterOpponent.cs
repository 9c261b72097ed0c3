/// <summary>
/// Holds a critter opponent's Critter and Health, plus a last-encounter time value.
/// </summary>
[System.Serializable]
public class CritterOpponent
{
    public Critter OpponentCritter;
    public Health OpponentHealth;
    public float LastEncounter;

    public CritterOpponent(Critter c, Health h)
    {
        OpponentCritter = c;
        OpponentHealth = h;
    }
}
