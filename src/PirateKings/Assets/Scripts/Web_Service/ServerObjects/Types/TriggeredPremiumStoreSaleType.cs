namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Types
{
    public enum TriggeredPremiumStoreSaleType
    {
        None,
        Store,
        Native
    }
}
