using System.Linq;

namespace MideRel.Facebook.DataTypes.Permissions
{
    public class FacebookRequestedPermission
    {
        public FacebookRequestedPermission(FacebookPermissionName name, FacebookPermissionPriority priority)
        {
            Name = name;
            Priority = priority;
        }

        public FacebookPermissionName Name { get; private set; }

        public FacebookPermissionPriority Priority { get; private set; }

        public bool IsPublish { get { return FacebookPermissions.PublishPermissions.Contains(Name); } }
    }
}
