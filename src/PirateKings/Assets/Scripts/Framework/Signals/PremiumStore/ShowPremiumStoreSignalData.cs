namespace PirateKings.Assets.Scripts.Framework.Signals.PremiumStore
{
    public class ShowPremiumStoreSignalData
    {
        public InAppType InAppType { get; set; }
        public string ButtonUsedToOpenStore { get; set; }
        public string PromoPopupExtraData { get; set; }
    }
}
