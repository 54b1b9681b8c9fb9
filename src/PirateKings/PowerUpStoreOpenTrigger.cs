namespace PirateKings
{
    public enum PowerUpStoreOpenTrigger
    {
        NavButton,
        PromoPopup
    }
}
