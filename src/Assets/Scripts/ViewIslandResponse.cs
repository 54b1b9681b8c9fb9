public class ViewIslandResponse : BaseServerResponse
{
    public PlayerIsland WantedIsland;
    public int PlayerRankPoints;
}
