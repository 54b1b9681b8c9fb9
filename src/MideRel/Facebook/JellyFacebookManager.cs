using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using MideRel.Extensions;
using MideRel.Facebook.DataTypes.Permissions;
using MideRel.Facebook.DataTypes.Requests;
using MideRel.Facebook.DataTypes.SdkCallResults;

namespace MideRel.Facebook
{
    public class JellyFacebookManager : IFacebookManager
    {
        public const string NOT_INITIALIZED_ERROR = "Facebook SDK is not initialized";
        private const string PERMISSIONS_API_REQUEST = "me/permissions";

        private readonly FacebookWebManager _web = new FacebookWebManager();

        public bool IsInitialized { get { return FB.IsInitialized; } }

        public bool IsLoggedIn { get { return FB.IsInitialized && FB.IsLoggedIn; } }

        public FacebookWebManager Web { get { return _web; } }

        public void Initialize(Action<FacebookSdkInitializedResult> successCallback, Action<FacebookSdkCallFailReason> failCallback, string applicationId, bool cookie, bool logging,
            bool status, bool xfbml, bool frictionlessRequests, string authResponse, string javascriptSdkLocale, HideUnityDelegate onHideUnity)
        {
            InitDelegate onInitComplete = () =>
            {
                if (!FB.IsInitialized)
                {
                    failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized);
                    return;
                }

                FB.ActivateApp();
                successCallback.SafeInvoke(new FacebookSdkInitializedResult());
            };

            if (FB.IsInitialized)
                onInitComplete();
            else
                FB.Init(applicationId, cookie, logging, status, xfbml, frictionlessRequests, authResponse, javascriptSdkLocale, onHideUnity, onInitComplete);
        }

        public void Login(IEnumerable<FacebookRequestedPermission> permissions, Action<FacebookSdkLoginResult> successCallback, Action<FacebookSdkCallFailReason> failCallback)
        {
            if (!FB.IsInitialized)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized);
                return;
            }

            var requested = permissions.ToArray();
            var names = requested.Select(permission => FacebookPermissions.PermissionNameToPermissionNameString[permission.Name]).ToArray();
            FacebookDelegate<ILoginResult> callback = result => successCallback.SafeInvoke(new FacebookSdkLoginResult(result));

            if (requested.Any(permission => permission.IsPublish))
                FB.LogInWithPublishPermissions(names, callback);
            else
                FB.LogInWithReadPermissions(names, callback);
        }

        public void Login(AccessToken accessToken, Action<FacebookSdkLoginResult> successCallback, Action<FacebookSdkCallFailReason> failCallback)
        {
            if (!FB.IsInitialized)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized);
                return;
            }

            if (accessToken == null || accessToken.ExpirationTime <= DateTime.UtcNow)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.LoginResultIsInvalid);
                return;
            }

            successCallback.SafeInvoke(new FacebookSdkLoginResult(accessToken));
        }

        public void LogOut(Action successCallback, Action<FacebookSdkCallFailReason, string> failCallback)
        {
            if (!FB.IsInitialized)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized, NOT_INITIALIZED_ERROR);
                return;
            }

            FB.LogOut();
            successCallback.SafeInvoke();
        }

        public void RevokeLogin(Action<FacebookSdkApiCallResult> callback)
        {
            ApiCall(PERMISSIONS_API_REQUEST, HttpMethod.DELETE, callback, (failReason, errorMessage) => callback.SafeInvoke(new FacebookSdkApiCallResult(null)));
        }

        public void ApiCall(string query, HttpMethod method, Action<FacebookSdkApiCallResult> successCallback, Action<FacebookSdkCallFailReason, string> failCallback)
        {
            ApiCall(query, method, null, successCallback, failCallback);
        }

        public void SendOGActionInvite(FacebookOGActionInviteRequest request, Action<FacebookSdkAppRequestResult> successCallback, Action<FacebookSdkCallFailReason, string> failCallback)
        {
            if (!FB.IsInitialized)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized, NOT_INITIALIZED_ERROR);
                return;
            }

            FB.AppRequest(request.Message, request.ActionType, request.ObjectId, request.To, request.Data, request.Title,
                result => successCallback.SafeInvoke(new FacebookSdkAppRequestResult(result)));
        }

        public void LogAppEvent(string eventName, float? value, Dictionary<string, object> parameters, Action<FacebookSdkCallFailReason, string> failCallback)
        {
            if (!FB.IsInitialized)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized, NOT_INITIALIZED_ERROR);
                return;
            }

            FB.LogAppEvent(eventName, value, parameters);
        }

        public void LogPurchaseEvent(float value, string currency, Dictionary<string, object> parameters, Action<FacebookSdkCallFailReason, string> failCallback)
        {
            if (!FB.IsInitialized)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized, NOT_INITIALIZED_ERROR);
                return;
            }

            FB.LogPurchase(value, currency, parameters);
        }

        public void PostToWall(FacebookPostToWallRequest request, Action<FacebookSdkShareCallResult> successCallback, Action<FacebookSdkCallFailReason, string> failCallback)
        {
            if (!FB.IsInitialized)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized, NOT_INITIALIZED_ERROR);
                return;
            }

            FB.FeedShare(request.FriendId ?? string.Empty, ToUri(request.Link), request.LinkName, request.LinkCaption, request.LinkDescription, ToUri(request.ImageUrl), string.Empty,
                result => successCallback.SafeInvoke(new FacebookSdkShareCallResult(result)));
        }

        public void PostOpenGraph(FacebookPostOpenGraphRequest request, Action<FacebookSdkApiCallResult> successCallback, Action<FacebookSdkCallFailReason, string> failCallback)
        {
            ApiCall(request.GraphPath, HttpMethod.POST, request.Parameters, successCallback, failCallback);
        }

        private void ApiCall(string query, HttpMethod method, IDictionary<string, string> formData, Action<FacebookSdkApiCallResult> successCallback, Action<FacebookSdkCallFailReason, string> failCallback)
        {
            if (!FB.IsInitialized)
            {
                failCallback.SafeInvoke(FacebookSdkCallFailReason.SdkIsNotInitialized, NOT_INITIALIZED_ERROR);
                return;
            }

            FB.API(query, method, result => successCallback.SafeInvoke(new FacebookSdkApiCallResult(result)), formData);
        }

        private static Uri ToUri(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri : null;
        }
    }
}
