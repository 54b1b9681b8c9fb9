namespace PirateKings.Framework.Signals.ShareGame
{
    public enum ShareGameEvent
    {
        MainMenuClick,
        PromoPopupClick,
        AttackDamage,
        AttackDestroy,
        AttackShield,
        Steal
    }
}
