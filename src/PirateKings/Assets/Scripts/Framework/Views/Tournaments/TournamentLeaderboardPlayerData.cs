/*
 * One leaderboard row: shown position, server position data, current-player flag.
 */
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Views
{
    public class TournamentLeaderboardPlayerData
    {
        public int PlayerPosition;
        public TournamentLeaderboardPosition PositionData;
        public bool IsCurrentPlayer;
    }
}
