using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class GetTournamentLeaderboardResponse : BaseServerResponse
    {
        public string TournamentId;
        public long RemaningTimeInSec;
        public TournamentLeaderboard Leaderboard;
        public TournamentGiftInformation GiftInformation;
    }
}
