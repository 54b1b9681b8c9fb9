namespace Web_Service.ServerObjects.DataObjects
{
    public enum TournamentLeaderboardPositionOperator
    {
        Equal,
        Between,
        GreaterThanOrEqual,
        LesserThanOrEqual
    }
}
