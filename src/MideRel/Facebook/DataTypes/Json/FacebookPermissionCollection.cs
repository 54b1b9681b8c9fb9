using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    public class FacebookPermissionCollection
    {
        [JsonProperty(PropertyName = "data")]
        public FacebookPermission[] Permissions;
    }
}
