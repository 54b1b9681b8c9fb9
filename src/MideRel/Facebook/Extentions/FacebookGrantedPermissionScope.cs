using System.Collections.Generic;
using MideRel.Facebook.DataTypes.Permissions;
using MideRel.Facebook.DataTypes.SdkCallResults;

namespace MideRel.Facebook.Extentions
{
    public class FacebookGrantedPermissionScope
    {
        private readonly List<FacebookPermissionName> _grantedPermissions = new List<FacebookPermissionName>();

        public static FacebookGrantedPermissionScope FromFacebookLoginResult(FacebookSdkLoginResult loginResult)
        {
            var scope = new FacebookGrantedPermissionScope();
            if (loginResult == null || loginResult.AccessToken == null)
                return scope;
            foreach (var permission in loginResult.AccessToken.Permissions)
            {
                FacebookPermissionName permissionName;
                if (FacebookPermissions.PermissionStringNamesToEnum.TryGetValue(permission, out permissionName))
                    scope._grantedPermissions.Add(permissionName);
            }
            return scope;
        }

        public bool IsPermissionGranted(FacebookPermissionName permissionName)
        {
            return _grantedPermissions.Contains(permissionName);
        }
    }
}
