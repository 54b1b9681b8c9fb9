public class SimplePlayer : System.IComparable<SimplePlayer>
{
    public enum SimplePlayerType
    {
        Me,
        Friend,
        Random,
        Revenge,
        News
    }

    public string Name;
    public string SecretKey;
    public string PublicId;
    public long FBID;
    public byte Avatar;
    public byte Flag;
    public int RankPoints;
    public int IslandLevel;
    public string PirateAvatar;
    public int PirateAvatarVer;
    public SimplePlayerType PlayerType;

    /// <summary>Leaderboard order: more rank points first.</summary>
    public int CompareTo(SimplePlayer other)
    {
        return other == null ? -1 : other.RankPoints.CompareTo(RankPoints);
    }

    /// <summary>The same player: the same public id.</summary>
    public override bool Equals(object obj)
    {
        var other = obj as SimplePlayer;
        return other != null && other.PublicId == PublicId;
    }

    public override int GetHashCode()
    {
        return PublicId == null ? 0 : PublicId.GetHashCode();
    }
}
