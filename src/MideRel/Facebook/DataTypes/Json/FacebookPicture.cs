using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    public class FacebookPicture
    {
        [JsonProperty(PropertyName = "data")]
        public FacebookPictureData Data { get; set; }
    }
}
