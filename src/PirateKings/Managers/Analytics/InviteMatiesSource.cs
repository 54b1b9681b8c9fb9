namespace PirateKings.Managers.Analytics
{
    public enum InviteMatiesSource
    {
        Menu,
        MyMaties,
        PromoPopup,
        Leaderboard,
        Gifting,
        Attack,
        FourthShield
    }
}
