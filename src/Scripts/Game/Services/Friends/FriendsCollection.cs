/*
 * JSON snapshot of the friend list plus the timestamp it belongs to, stored in SaveManager as the
 * friends cache.
 */
using Newtonsoft.Json;

namespace PirateKings.Managers.Friends
{
    public class FriendsCollection
    {
        [JsonProperty(PropertyName = "Friends")]
        public SimplePlayer[] Friends;
        [JsonProperty(PropertyName = "TimeStamp")]
        public long TimeStamp;
    }
}
