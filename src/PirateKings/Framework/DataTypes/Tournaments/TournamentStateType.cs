namespace PirateKings.Framework.DataTypes.Tournaments
{
    public enum TournamentStateType
    {
        None,
        Running,
        FinishedNotClaimed,
        FinishedAndClaimed
    }
}
