namespace PirateKings.Assets.Scripts.Framework.Views.Gifting
{
    public enum SendGiftsViewState
    {
        GiftSelection,
        FriendSelection,
        NoFriends
    }
}
