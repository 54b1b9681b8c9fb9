/*
 * Records which part of the game started an in-app purchase; None is zero and the default.
 */
namespace PirateKings.InAppPurchase
{
    public enum PurchaseTriggerType
    {
        None,
        Store,
        PromoPopup,
        Popup,
        SlotMachine,
        WebPage,
        MyIslands,
        PowerupNavButton,
        PromotionUpsell,
        PromotionStore
    }
}
