namespace PirateKings.Managers.Analytics
{
    public class PremiumStoreAnalytics
    {
        public enum OpenStoreButton
        {
            MenuButton,
            MenuCash,
            MenuSpins,
            SpinBar,
            PromoIcon,
            PromoPopup
        }

        public string OpeningTrigger { get; private set; }
        public string ExtraData { get; private set; }
        public string SpecialOfferId { get; private set; }
        public string SpecialOfferTimer { get; private set; }

        public PremiumStoreAnalytics(string openingTrigger, string extraData, string specialOfferId, string specialOfferTimer)
        {
            OpeningTrigger = openingTrigger;
            ExtraData = extraData;
            SpecialOfferId = specialOfferId;
            SpecialOfferTimer = specialOfferTimer;
        }
    }
}
