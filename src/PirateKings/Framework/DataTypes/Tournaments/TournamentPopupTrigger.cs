namespace PirateKings.Framework.DataTypes.Tournaments
{
    public enum TournamentPopupTrigger
    {
        CounterBar,
        PromoPopup
    }
}
