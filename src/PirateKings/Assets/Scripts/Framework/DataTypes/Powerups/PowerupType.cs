namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups
{
    public enum PowerupType
    {
        MinersSpeed,
        SpinRegeneration,
        SpinCap,
        CashMultiplier,
        DoubleHit
    }
}
