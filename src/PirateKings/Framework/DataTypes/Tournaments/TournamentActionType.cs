namespace PirateKings.Framework.DataTypes.Tournaments
{
    public enum TournamentActionType
    {
        Attack,
        Steal,
        Golden
    }
}
