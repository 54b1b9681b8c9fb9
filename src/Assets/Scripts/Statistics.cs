public class Statistics
{
    public int Attacks;
    public int Defends;
    public int TimesStolen;
    public int TimesStolenFrom;
    public int TimesChestUnlocked;
    public int TotalSlotSpins;
    public int FriendsAttackedAmount;
    public int FoundCashKing;
    public long GlobalCashSum;
    public long DamageCausedSum;
    public long CashStolenSum;
    public long CashStolenFromSum;
    public long CashFromSlotSum;
    public long CashFromChestSum;
}
