/*
 * Tells analytics whether a gift was opened from a popup or from a nav button.
 */
namespace PirateKings.Managers.Analytics
{
    public enum GiftOpenTriggerType
    {
        PopUp,
        NavButtonGift
    }
}
