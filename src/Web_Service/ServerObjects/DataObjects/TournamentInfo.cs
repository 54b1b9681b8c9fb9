using System.Collections.Generic;
using PirateKings.Framework.DataTypes.Tournaments;

namespace Web_Service.ServerObjects.DataObjects
{
    public class TournamentInfo
    {
        public class TournamentLeaderboardStatus
        {
            public string LeaderboardId;
            public long PlayerScore;
        }

        public class TournamentDynamicInfo
        {
            public List<TournamentAction> TournamentActions;
            public string AssetBundleId;
            public int AssetBundleVer;
        }

        public string TournamentId;
        public string Description;
        public int MinScoreForEntry;
        public long RemaningTimeInSec;
        public double ShowTimerBeforeTournamentEndedInSec;
        public bool IsTournamentClaimed;
        public TournamentLeaderboardStatus LeaderboardStatus;
        public TournamentDynamicInfo TournamentDynamicData;
    }
}
