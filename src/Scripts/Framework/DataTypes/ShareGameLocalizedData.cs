/*
 * Holds localized titles and texts for sharing attack damage, destruction, shield and steal
 * results, plus the promo popup's title and text.
 */
namespace PirateKings.Framework.DataTypes
{
    public class ShareGameLocalizedData
    {
        public string AttackDamageTitle;
        public string AttackDamageShareText;

        public string AttackDestroyTitle;
        public string AttackDestroyText;

        public string AttackShieldTitle;
        public string AttackShieldText;

        public string StealTitle;
        public string StealText;

        public string PromoPopupTitle;

        public string PromoPopupText;
    }
}
