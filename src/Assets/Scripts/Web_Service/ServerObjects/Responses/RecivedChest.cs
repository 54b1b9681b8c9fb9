namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class RecivedChest
    {
        public AnalyticsManager.PrizeType PrizeType;
        public long? PrizeAmount;
        public long ChestID;
        public string ChestType;
        public long? ChestPrice;
        public AnalyticsManager.ChestTrigger ChestTrigger;
        public string AvatarName;
        public bool IsAvatarDuplicate;
        public long AvatarCreditsGained;
        public long AvatarCreditsClaimed;
        public long TotalAvatarCredits;
    }
}
