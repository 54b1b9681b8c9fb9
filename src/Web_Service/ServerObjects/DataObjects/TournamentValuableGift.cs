namespace Web_Service.ServerObjects.DataObjects
{
    public class TournamentValuableGift
    {
        public GiftValuableType Valuable;
        public long Amount;
    }
}
