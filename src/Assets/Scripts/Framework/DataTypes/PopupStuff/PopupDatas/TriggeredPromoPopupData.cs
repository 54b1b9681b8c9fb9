/*
 * Popup data that pairs a premium item with a message text, both fixed at construction.
 */
namespace PirateKings.Framework.DataTypes
{
    public class TriggeredPromoPopupData : PopupData
    {
        public PremiumItem PremiumItem { get; private set; }
        public string MessageText { get; private set; }

        public TriggeredPromoPopupData(PremiumItem premiumItem, string messageText)
        {
            PremiumItem = premiumItem;
            MessageText = messageText;
        }
    }
}
