using System;
using System.Collections.Generic;
using System.Linq;

namespace MideRel.Facebook.DataTypes.Permissions
{
    public static class FacebookPermissions
    {
        public static readonly Dictionary<string, FacebookPermissionName> PermissionStringNamesToEnum =
            Enum.GetValues(typeof(FacebookPermissionName)).Cast<FacebookPermissionName>().ToDictionary(name => name.ToString());

        public static readonly Dictionary<FacebookPermissionName, string> PermissionNameToPermissionNameString =
            PermissionStringNamesToEnum.ToDictionary(pair => pair.Value, pair => pair.Key);

        public static readonly FacebookPermissionName[] PublishPermissions = { FacebookPermissionName.publish_actions };
    }
}
