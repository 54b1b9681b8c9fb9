using System.Linq;
using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    public class FacebookFriendCollection
    {
        [JsonProperty(PropertyName = "data")]
        public FacebookFriend[] Friends;

        public FacebookFriend GetFriendById(string scopedId)
        {
            return Friends == null ? null : Friends.FirstOrDefault(friend => friend != null && friend.ScopedId == scopedId);
        }

        public bool ContainsFriendWithId(string scopedId)
        {
            return GetFriendById(scopedId) != null;
        }
    }
}
