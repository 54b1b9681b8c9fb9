namespace Web_Service.ServerObjects.DataObjects
{
    public class TournamentLeaderboardPosition
    {
        public string PlayerId;
        public string FBID;
        public string Avatar;
        public string PlayerName;
        public long Score;
    }
}
