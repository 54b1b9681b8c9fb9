using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    public class FacebookPictureData
    {
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
        [JsonProperty(PropertyName = "is_silhouette")]
        public bool IsSilhouette { get; set; }
    }
}
