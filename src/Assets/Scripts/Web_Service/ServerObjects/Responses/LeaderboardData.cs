namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class LeaderboardData : BaseServerResponse
    {
        public SimplePlayer[] GlobalHighScores;
        public LeaderboardPosition LeaderboardPosition;
    }
}
