public class SpinWheelResponse : BaseServerResponse
{
    public int SlotId;
    public int Multiplier;
    public SimplePlayer RandomAttackTarget;
    public PlayerIsland RandomAttackIsland;
    public SimplePlayer[] RevengeList;
    public PlayerIsland[] StealIslands;
    public bool DidReceiveFBBonus;
}
