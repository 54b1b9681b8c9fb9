public class SimplePlayer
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
}
