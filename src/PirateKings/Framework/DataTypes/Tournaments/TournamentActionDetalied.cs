namespace PirateKings.Framework.DataTypes.Tournaments
{
    public enum TournamentActionDetalied
    {
        AttackDamage,
        AttackShield,
        StealCash,
        StealFromCashKing,
        GoldenWedge
    }
}
