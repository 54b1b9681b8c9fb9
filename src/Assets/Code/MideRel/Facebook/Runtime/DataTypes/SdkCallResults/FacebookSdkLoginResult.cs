using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using MideRel.Facebook.DataTypes.Json;
using MideRel.Facebook.DataTypes.Permissions;
using MideRel.Facebook.Extentions;
using JetBrains.Annotations;
using UnityEngine;
using Object = System.Object;

namespace MideRel.Facebook.DataTypes.SdkCallResults
{
    public class FacebookSdkLoginResult : FacebookSdkResult
    {
        private const string DECLINED_PERMISIONS_KEY = "declined_permissions";
        private const char DECLINED_PERMISSIONS_DEVIDER = ',';

        private readonly ILoginResult _loginResult;

        public FacebookSdkLoginResult(ILoginResult loginResult) : base(loginResult)
        {
            _loginResult = loginResult;
            if (_loginResult != null)
                AccessToken = _loginResult.AccessToken;
            DeclinedPermissions = CreateDeclinedPermissions(this);
            GrantedPermissions = FacebookGrantedPermissionScope.FromFacebookLoginResult(this);
        }

        public FacebookSdkLoginResult(AccessToken accessToken) : this(accessToken, new string[0])
        {
        }

        public FacebookSdkLoginResult(AccessToken accessToken, string[] declinedPermissions): base(null)
        {
            _loginResult = BuildLoginResultFromAccessToken(accessToken);
            if (_loginResult!=null)
                AccessToken = _loginResult.AccessToken;
            DeclinedPermissions = CreateDeclinedPermissions(declinedPermissions);
            GrantedPermissions = FacebookGrantedPermissionScope.FromFacebookLoginResult(this);
        }

        public FacebookSdkLoginResult() : base(null)
        {
            AccessToken = null;
            DeclinedPermissions = CreateDeclinedPermissions(this);
            GrantedPermissions = FacebookGrantedPermissionScope.FromFacebookLoginResult(this);
        }

        public ILoginResult LoginResult { get { return _loginResult; } }

        public override bool IsValid { get { return AccessToken != null; } }

        public string AccessTokenString { get { return AccessToken == null ? String.Empty : AccessToken.TokenString; } }

        public override bool Canceled { get { return _loginResult == null || _loginResult.Cancelled; } }

        public AccessToken AccessToken { get; private set; }

        public FacebookGrantedPermissionScope GrantedPermissions { get; private set; }

        public IList<FacebookPermission> DeclinedPermissions { get; private set; }

        public bool HasDeclinedPermissions { get { return DeclinedPermissions != null && DeclinedPermissions.Count > 0; } }

        private IList<FacebookPermission> CreateDeclinedPermissions(FacebookSdkLoginResult loginResult)
        {
            var declinedPermissions = new List<FacebookPermission>();
            if (loginResult == null || String.IsNullOrEmpty(loginResult.RawResult))
                return declinedPermissions;
            var rawResultString = loginResult.RawResult;
            var jsonResult = (IDictionary<string, Object>)global::Facebook.MiniJSON.Json.Deserialize(rawResultString);
            if (jsonResult == null) return declinedPermissions;

            Object declinedPermissionsObject;
            if (!jsonResult.TryGetValue(DECLINED_PERMISIONS_KEY, out declinedPermissionsObject)) return declinedPermissions;
            var declinedPermissionsString = declinedPermissionsObject as string;
            if (String.IsNullOrEmpty(declinedPermissionsString)) return declinedPermissions;
            foreach (var declinedPermission in declinedPermissionsString.Split(DECLINED_PERMISSIONS_DEVIDER))
            {
                var permissionName = FacebookPermissions.PermissionStringNamesToEnum[declinedPermission];
                var fbPermission = new FacebookPermission
                {
                    PermissionName = permissionName,
                    Status = FacebookPermissionStatus.declined
                };
                declinedPermissions.Add(fbPermission);
            }
            return declinedPermissions;
        }

        private IList<FacebookPermission> CreateDeclinedPermissions(string[] declinedPermissions)
        {
            var declinedFacebookPermissions = new List<FacebookPermission>();
            foreach (var declinedPermission in declinedPermissions)
            {
                var permissionName = FacebookPermissions.PermissionStringNamesToEnum[declinedPermission];
                var fbPermission = new FacebookPermission
                {
                    PermissionName = permissionName,
                    Status = FacebookPermissionStatus.declined
                };
                declinedFacebookPermissions.Add(fbPermission);
            }
            return declinedFacebookPermissions;
        }

        private LoginResult BuildLoginResultFromAccessToken(AccessToken accessToken)
        {
            var jsonResult = (IDictionary<string, Object>)global::Facebook.MiniJSON.Json.Deserialize(accessToken.ToJson());
            var syntheticLoginResult = new LoginResult(new ResultContainer(global::Facebook.MiniJSON.Json.Serialize(jsonResult)));
            return syntheticLoginResult;
        }
    }
}
