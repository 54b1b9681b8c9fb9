using MideRel.Facebook.DataTypes.Permissions;
using Newtonsoft.Json;

namespace MideRel.Facebook.DataTypes.Json
{
    public class FacebookPermission
    {
        [JsonProperty(PropertyName = "permission")]
        public FacebookPermissionName PermissionName { get; set; }
        [JsonProperty(PropertyName = "status")]
        public FacebookPermissionStatus Status { get; set; }
    }
}
