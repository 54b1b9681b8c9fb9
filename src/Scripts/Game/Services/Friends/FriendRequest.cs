/*
 * Holds one pending friend request: the sender, a new flag and a creation timestamp.
 */
namespace PirateKings.Managers.Friends
{
    public class FriendRequest
    {
        public SimplePlayer Friend;
        public bool IsNew;
        public long CreatedDate;
    }
}
