using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    public class FacebookAgeRange
    {
        [JsonProperty(PropertyName = "min")]
        public string Min { get; set; }
        [JsonProperty(PropertyName = "max")]
        public string Max { get; set; }
    }
}
