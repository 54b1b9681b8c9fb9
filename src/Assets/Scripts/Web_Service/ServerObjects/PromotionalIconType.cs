namespace Assets.Scripts.Web_Service.ServerObjects
{
    public enum PromotionalIconType
    {
        None,
        Image,
        CashStore,
        SpinStore,
        SpecialOffer,
        WheelCampaign,
        SlotCampaign
    }
}
