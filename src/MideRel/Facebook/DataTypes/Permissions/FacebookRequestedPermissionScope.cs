using System.Collections.Generic;
using System.Linq;

namespace MideRel.Facebook.DataTypes.Permissions
{
    public class FacebookRequestedPermissionScope
    {
        private readonly FacebookRequestedPermission[] _permissions;

        public FacebookRequestedPermissionScope(IEnumerable<FacebookRequestedPermission> permissions)
        {
            _permissions = permissions.ToArray();
        }

        public FacebookRequestedPermission[] GetReadPermissions()
        {
            return _permissions.Where(permission => !permission.IsPublish).ToArray();
        }

        public FacebookRequestedPermission[] GetPublishPermissions()
        {
            return _permissions.Where(permission => permission.IsPublish).ToArray();
        }

        public FacebookRequestedPermission[] GetCriticalReadPermissionScope()
        {
            return GetReadPermissions().Where(permission => permission.Priority == FacebookPermissionPriority.Critical).ToArray();
        }
    }
}
