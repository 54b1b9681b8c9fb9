using PirateKings.Framework.DataTypes.Tournaments;

public class TournamentsUpdateData
{
    public string TournamentId;
    public int EarnedPoints;
    public TournamentActionDetalied DetailedAction;
}
