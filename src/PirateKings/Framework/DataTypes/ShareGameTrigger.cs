namespace PirateKings.Framework.DataTypes
{
    public enum ShareGameTrigger
    {
        Attack,
        Steal,
        MenuButton,
        PromoPopup
    }
}
