using PirateKings.Managers.Friends;

namespace PirateKings.Framework.Views.FriendsConnect
{
    public class MatiesRequestViewData
    {
        public FriendRequest FriendRequest { get; private set; }

        public bool IsAnswered { get; set; }

        public MatiesRequestViewData(FriendRequest friendRequest) {
            FriendRequest = friendRequest;
        }
    }
}
