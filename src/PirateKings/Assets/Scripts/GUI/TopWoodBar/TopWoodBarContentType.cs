namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    public enum TopWoodBarContentType
    {
        Leaderboard,
        Gifting,
        PremiumStore,
        FriendsConnect,
        Attack,
        Steal
    }
}
