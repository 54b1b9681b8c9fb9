using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    public class FacebookFriend
    {
        [JsonProperty(PropertyName = "id")]
        public string ScopedId { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "picture")]
        public FacebookPicture PictureData { get; set; }
    }
}
