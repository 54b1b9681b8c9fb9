using System.Collections.Generic;

namespace Web_Service.ServerObjects.DataObjects
{
    public class TournamentLeaderboard
    {
        public string LeaderboardId;
        public List<TournamentLeaderboardPosition> Positions;
        public List<TournamentLeaderboardPositionPrize> LeaderBoardPositionPrize;
    }
}
