public class Statistics
{
    public class AttackResults
    {
        public int Blocked;
        public int Damaged;
        public int Destroyed;
    }

    public AttackResults Attacks;
    public AttackResults Defends;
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
