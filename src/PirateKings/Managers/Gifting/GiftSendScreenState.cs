namespace PirateKings.Managers.Gifting
{
    public enum GiftSendScreenState
    {
        Friends,
        NoFriends
    }
}
