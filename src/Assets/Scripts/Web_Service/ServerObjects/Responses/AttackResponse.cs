/// <summary>
/// Server's attack outcome: the result, the updated victim island, a multiplier, and gold gained
/// both plain and multiplied.
/// </summary>
public class AttackResponse : BaseServerResponse
{
    public long GoldGained;
    public AttackResult Result;
    public PlayerIsland UpdatedVictimIsland;
    public string PublicID;
    public int Multiplier;
    public long GoldGainedMultiplied;

    public AttackResponse() { }
}
