public class VideoBonusClaimResponse : BaseServerResponse
{
    public ChestPrizeResponse Prize;
    public byte RemainingVideoBonuses;
    public int PlacementType;
    public int TotalVideosWatched;
    public string AdProvider;
}
