using System;
using System.Collections.Generic;
using Facebook.Unity;
using MideRel.Facebook.DataTypes.Permissions;
using MideRel.Facebook.DataTypes.Requests;
using MideRel.Facebook.DataTypes.SdkCallResults;

namespace MideRel.Facebook
{
    public interface IFacebookManager
    {
        bool IsInitialized { get; }

        bool IsLoggedIn { get; }

        FacebookWebManager Web { get; }

        void Initialize(Action<FacebookSdkInitializedResult> successCallback, Action<FacebookSdkCallFailReason> failCallback, string applicationId, bool cookie, bool logging,
            bool status, bool xfbml, bool frictionlessRequests, string authResponse, string javascriptSdkLocale, HideUnityDelegate onHideUnity);

        void Login(IEnumerable<FacebookRequestedPermission> permissions, Action<FacebookSdkLoginResult> successCallback, Action<FacebookSdkCallFailReason> failCallback);

        void Login(AccessToken accessToken, Action<FacebookSdkLoginResult> successCallback, Action<FacebookSdkCallFailReason> failCallback);

        void LogOut(Action successCallback, Action<FacebookSdkCallFailReason, string> failCallback);

        void RevokeLogin(Action<FacebookSdkApiCallResult> callback);

        void ApiCall(string query, HttpMethod method, Action<FacebookSdkApiCallResult> successCallback, Action<FacebookSdkCallFailReason, string> failCallback);

        void SendOGActionInvite(FacebookOGActionInviteRequest request, Action<FacebookSdkAppRequestResult> successCallback, Action<FacebookSdkCallFailReason, string> failCallback);

        void LogAppEvent(string eventName, float? value, Dictionary<string, object> parameters, Action<FacebookSdkCallFailReason, string> failCallback);

        void LogPurchaseEvent(float value, string currency, Dictionary<string, object> parameters, Action<FacebookSdkCallFailReason, string> failCallback);

        void PostToWall(FacebookPostToWallRequest request, Action<FacebookSdkShareCallResult> successCallback, Action<FacebookSdkCallFailReason, string> failCallback);

        void PostOpenGraph(FacebookPostOpenGraphRequest request, Action<FacebookSdkApiCallResult> successCallback, Action<FacebookSdkCallFailReason, string> failCallback);
    }
}
