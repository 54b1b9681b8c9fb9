using PirateKings.Framework.DataTypes.PirateQuests;

public class Player
{
    public int Spins;
    public long Cash;
    public int Shields;
    public int TotalSpins;
    public int RankPoints;
    public SimplePlayer CashKing;
    public long CashKingCash;
    public int CacheIndex;
    public bool HasNewGifts;
    public bool HasNewFriendRequest;
    public TournamentsUpdateData[] TournamentsData;
    public PirateQuestProgressInfo[] QuestsStatus;

    public override string ToString()
    {
        return string.Format("Spins = {0}, Cash = {1}, Shields = {2}, RankPoints = {3}, CacheIndex = {4}", Spins, Cash, Shields, RankPoints, CacheIndex);
    }
}
