namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class LeaderboardPosition
    {
        public int GlobalPosition;
        public int FriendsPosition;
    }
}
