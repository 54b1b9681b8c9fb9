public class StealResponse : BaseServerResponse
{
    public SimplePlayer[] IslandIdentities;
    public long[] CashAmounts;
    public int CashKingIndex;
    public long StolenAmount;
    public long StolenAmountMultiplied;
    public int Multiplier;
    public string PublicID;
}
