/*
 * Wraps the Facebook SDK manager for the game: it initializes the SDK, logs the player in, fetches
 * profile, friend and currency data, sends invites and posts, and builds an avatar atlas. Login
 * runs as a chain of callbacks. Login picks the access-token flow or the permission flow, each
 * success handler checks cancellation, validity and critical permissions, and the permission flow
 * may then request publish permissions; both flows end in RequestFullUserData. The cached
 * _lastLoginResult and _lastFullUserData back every profile and friend property; successful steps
 * set them, and login failure and logout clear them. Invites to many friends go out in batches
 * through the shared _currentInvitedUsers and _batchIds fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MideRel;
using MideRel.Extensions;
using MideRel.Facebook;
using MideRel.Facebook.DataTypes.SdkCallResults;
using MideRel.Facebook.DataTypes.Permissions;
using MideRel.Facebook.DataTypes.Json;
using MideRel.Facebook.DataTypes.Requests;
using MideRel.FacebookConnector.Utils;
using MideRel.Textures;
using MideRel.Textures.Composites;
using MideRel.Utils;
using PirateKings;
using PirateKings.CloudAnalytics.EventTypes;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.Services;
using PirateKings.Facebook.Responses.DataTypes;
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// Wrapper for the facebook SDK.
/// </summary>
public class PirateKingsFacebook
{
    /// <summary>
    /// Graph query used when user_friends is granted: besides the profile fields it asks for up to
    /// 5000 playing friends, with name and picture, and invitable friends. RequestFullUserData
    /// chooses between this query and the next one.
    /// </summary>
    private const string ME_FULL_DATA_API_REQUEST = @"me?fields=permissions,id,name,email,age_range,picture,first_name,last_name,gender,birthday,third_party_id,friends.limit(5000).fields(name,picture,id),invitable_friends.limit(5000),token_for_business";
    /// <summary>
    /// Same profile fields without any friend lists, sent when user_friends is not granted.
    /// </summary>
    private const string ME_FULL_DATA_NO_FRIENDS_API_REQUEST = @"me?fields=permissions,id,name,email,age_range,picture,first_name,last_name,gender,birthday,third_party_id,token_for_business";
    private const string CURRENCY_API_REQUEST = "me?fields=currency";
    /// <summary>
    /// LoadProfilePictureForScopedId formats this with a scoped id to address that user's picture.
    /// </summary>
    private const string PROFILE_PICTURE_URL_TEMPLATE = "https://graph.facebook.com/{0}/picture";
    private const string INVITE_REQUEST_TITLE = "Come play Pirate Kings!";
    private const string INVITE_REQUEST_MESSAGE = "needs your help! Could you send me some Spins?";
    private const string INVITE_REQUEST_DATA = "invite";
	/// <summary>
	/// Largest number of ids sent in one invite request; SendInviteToFriends splits longer lists,
	/// so 120 ids go out as 50, 50 and 20.
	/// </summary>
	private const int MAX_INVITE_IDS_AMOUNT = 50;

	private const string ERROR_STRING_FACEBOOK_SDK_CALL_RESULT_IS_NULL = "Facebook SDK call result is null";
	private const string ERROR_STRING_ERROR_PARSE_FACEBOOK_RESPONSE = "Can't parse Facebook response";
	private const string ERROR_STRING_FACEBOOK_LOGIN_FAILED_TEMPLATE = "Facebook login failed. Reason: {0}; Error: {1}; RawResult: {2}";

	private static int[] DISABLE_LOGIN_WITH_PUBLISH_ON_IOS_FROM_VERSION = new int[] { 9, 0 };

    private Texture2D _defaultFacebookProfile = null;

    /// <summary>
    /// Only successful login steps set this, and login failure and logout clear it; IsLoggedIn,
    /// UserId and every permission check read it.
    /// </summary>
    private FacebookSdkLoginResult _lastLoginResult = null; // Stores all the available login results from facebook 
    /// <summary>
    /// Parsed graph response from RequestFullUserData; null until that call succeeds, and the
    /// source of every profile and friend property.
    /// </summary>
    private FacebookFullUserDataResponse _lastFullUserData = null;

    /// <summary>
    /// Invite ids still waiting to be sent after the batch in flight. The recursive
    /// SendInviteToFriends chain shares it, so a second invite started before the first finishes
    /// overwrites it.
    /// </summary>
    private string[] _currentInvitedUsers = null;
    /// <summary>
    /// Ids in the current invite request; on failure they are returned to the caller together with
    /// the remaining ids.
    /// </summary>
    private string[] _batchIds = null;

    private SimplePlayer[] _friendsScores = null;

    /// <summary>
    /// True from the moment Initialize calls the SDK until either init callback runs; while it is
    /// set, further Initialize calls only add handlers and Login waits in a coroutine.
    /// </summary>
    private bool _isInInitializationState = false;
    /// <summary>
    /// AskForWritePermissionsIfNecessary reads this flag; it takes the value of IsIos9OrNewer.
    /// </summary>
    private bool _runOnIos9OrNewer = false;
    /// <summary>
    /// Comes from the prelogin data and is false when that data is missing.
    /// </summary>
    private bool _shouldRequestPublishPermissionOnIos9 = false;

    public PirateKingsFacebook()
    {
    }
    
    /// <summary>
    /// Success handlers from every Initialize call made during one initialization; they are invoked
    /// together once and then cleared.
    /// </summary>
    event Action _endOfInitSuccessHandlers;
    /// <summary>
    /// Failure handlers, collected the same way; OnInitializedFail clears them after invoking them.
    /// </summary>
    event Action<FacebookSdkCallFailReason> _endOfInitFailHandlers;

    public void SetFacebookDefaultProfileTexture(Texture2D texture)
    {
        _defaultFacebookProfile = texture;
    }

    /// <summary>
    /// Registers the callbacks first, so callers that arrive while an initialization is running are
    /// still notified when it ends; only the first caller starts the SDK initialization. Null
    /// callbacks are skipped.
    /// </summary>
    public void Initialize(string applicationId, Action successCallback, Action<FacebookSdkCallFailReason> failedCallback)
    {
        if (successCallback != null)
        {
            _endOfInitSuccessHandlers += successCallback;
        }

        if (failedCallback != null)
        {
            _endOfInitFailHandlers += failedCallback;
        }

        // An initialization is already running: the pending result will call the handlers added
        // above, so the SDK is not initialized twice.
        if (_isInInitializationState)
        {
            return;
        }

        _isInInitializationState = true;
        _runOnIos9OrNewer = IsIos9OrNewer();

        var preloginManager = JellyServiceLocator.PreloginManager;
        _shouldRequestPublishPermissionOnIos9 = preloginManager.Data != null && preloginManager.Data.RequestPublishPermissionsOnIos9;

        // The SDK answers through OnInitializedSuccess or OnInitializedFail; the locale is fixed
        // to en_US.
        Manager.Initialize(OnInitializedSuccess, OnInitializedFail, applicationId, true, true, true, true, true, null, "en_US", null);
    }

    private void OnInitializedSuccess(FacebookSdkInitializedResult initializeResult)
    {
        // Cleared before the handlers run, so a handler that calls Login goes straight to a login
        // flow instead of waiting.
        _isInInitializationState = false;

        if (_endOfInitSuccessHandlers == null)
        {
            return;
        }

        _endOfInitSuccessHandlers();
        // Clearing makes the handlers one-shot; a later Initialize must register its callbacks
        // again.
        _endOfInitSuccessHandlers = null;
    }

    private void OnInitializedFail(FacebookSdkCallFailReason failedReason)
    {
        _isInInitializationState = false;

        if (_endOfInitFailHandlers == null)
        {
            return;
        }

        _endOfInitFailHandlers(failedReason);
        _endOfInitFailHandlers = null;
    }

    /// <summary>
    /// Starts a login whose outcome reaches onLoginCompleteCallback as a success flag, an error
    /// message and a fail reason. The permission set chosen here is kept in LoginPermissions, and
    /// every later permission check uses it, so a call with a different flag changes which
    /// permissions count as critical.
    /// </summary>
    public void Login(Action<bool, string, FacebookSdkCallFailReason> onLoginCompleteCallback, bool isFriendsPermissionsRequired)
    {
        if (isFriendsPermissionsRequired)
        {
            LoginPermissions = LOGIN_PERMISSIONS_FRIENDS_REQUIRED;
        }
        else
        {
            LoginPermissions = LOGIN_PERMISSIONS_FRIENDS_NOT_REQUIRED;
        }

        JellyServiceLocator.CloudAnalytics.SendEvent(new LoginToFacebookEvent());
        // Appends an analytics handler to the caller's delegate; because it is added after the
        // caller's handler, the completion event is sent after the caller has been notified.
        onLoginCompleteCallback += (didSucceed, reason, failReason) =>
        {
            JellyServiceLocator.CloudAnalytics.SendEvent(new FbLoginCompleteEvent(didSucceed, reason));
        };

        // Login cannot go ahead before the SDK is ready; the coroutine polls once per yield and
        // then calls Login again with the wrapped callback.
        if (_isInInitializationState)
        {
            CoroutineService.StartCoroutine(WaitForEndOnInitializationAndCallLogin(onLoginCompleteCallback, isFriendsPermissionsRequired));
            return;
        }

        // A reusable session needs an initialized SDK, a logged-in SDK and a current access token;
        // otherwise the permission dialog flow runs.
        bool hasPreviousSession = Manager.IsInitialized && Manager.IsLoggedIn && AccessToken.CurrentAccessToken != null;

        Debugger.Log("[PirateKingsFacebook]::Login(). Has previous session=" + hasPreviousSession, Debugger.LogLevelType.Log);

        if (hasPreviousSession)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            LoginWithAccessTokenFlow(token, onLoginCompleteCallback);
        }
        else
        {
            LoginWithPermissionsFlow(onLoginCompleteCallback);
        }
    }

    /// <summary>
    /// Only the read permissions from LoginPermissions are requested here;
    /// AskForWritePermissionsIfNecessary asks for publish permissions later.
    /// </summary>
    private void LoginWithPermissionsFlow(Action<bool, string, FacebookSdkCallFailReason> onLoginCompleteCallback)
    {
        Debugger.Log("[PirateKingsFacebook]::LoginWithPermissionsFlow()", Debugger.LogLevelType.Log);

        var readPermissions = GetReadPermissions(LoginPermissions);

        // A transport failure has no login result, so null is passed and the error message is
        // built with empty API and raw parts.
        Manager.Login(readPermissions, successResult => OnSuccessPermissionFlowLogin(successResult, onLoginCompleteCallback), failReason => OnFailedPermissionFlowLogin(null, failReason, onLoginCompleteCallback));
    }

    /// <summary>
    /// Reuses the existing token; any rejection of it falls back to a logout followed by the
    /// permission flow.
    /// </summary>
    private void LoginWithAccessTokenFlow(AccessToken accessToken, Action<bool, string, FacebookSdkCallFailReason> onLoginCompleteCallback)
    {
        Debugger.Log("[PirateKingsFacebook]::LoginWithAccessTokenFlow()", Debugger.LogLevelType.Log);

        Manager.Login(accessToken, result => OnSuccessAccessTokenFlowLogin(result, onLoginCompleteCallback), failReason => OnFailedAccessTokenFlowLogin(failReason, onLoginCompleteCallback));
    }

    /// <summary>
    /// Re-enters Login rather than a flow method, so the session check happens after initialization
    /// has finished.
    /// </summary>
    private IEnumerator WaitForEndOnInitializationAndCallLogin(Action<bool, string, FacebookSdkCallFailReason> onLoginCompleteCallback, bool isFriendsPermissionsRequired)
    {
        while (_isInInitializationState)
        {
            yield return null;
        }

        Login(onLoginCompleteCallback, isFriendsPermissionsRequired);
    }

    /// <summary>
    /// Reports true only after the SDK logout succeeds and IsLoggedIn turns false; reports false
    /// when the SDK signals a failure.
    /// </summary>
    public void Logout(Action<bool> callback)
    {
        Manager.LogOut(() => OnLogoutSuccess(callback), (reason, errorMessage) => OnLogoutFailed(reason, errorMessage, callback));
    }

    /// <summary>
    /// Delivers the parsed currency, or null on any failure.
    /// </summary>
    public void GetCurrencyData(Action<FacebookCurrency> callback)
    {
        Manager.ApiCall(CURRENCY_API_REQUEST, HttpMethod.GET, successResult => OnCurrencyResponseSuccess(successResult, callback), (failReason, errorMessage) => OnCurrencyResponseFailed(failReason, errorMessage, callback));
    }

    /// <summary>
    /// Linear search over an id array rebuilt from the cached full user data on every call; returns
    /// false when no user data has been loaded.
    /// </summary>
    public bool HasPlayingFriendWithId(string scopedId)
    {
        bool result = false;

        foreach (var friendScopedId in PlayingFriendsIds)
        {
            if (friendScopedId.Equals(scopedId))
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Same search over the invitable friend ids; returns false when the data or the list is
    /// missing.
    /// </summary>
    public bool HasInvitableFriendWithId(string scopedId)
    {
        bool result = false;

        foreach (var friendScopedId in InvitableFriendIds)
        {
            if (friendScopedId.Equals(scopedId))
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Sends invites in batches of at most MAX_INVITE_IDS_AMOUNT, and the success callback chains
    /// the next batch. The callback receives success, an empty string, the ids that were not
    /// invited and an error message. Example: 120 ids send 50 with 70 left, then 50 with 20 left,
    /// then 20. If the second batch fails, the callback reports the 20 remaining plus that batch's
    /// 50, so 70 ids.
    /// </summary>
    public void SendInviteToFriends(string[] friendIds, Action<bool, string, string[], string> callback)
    {
        MideRel.Utils.ArgumentValidator.AssertNotNull(callback, "callback");

        if (MideRel.Extensions.CollectionExtensions.IsNullOrEmpty(friendIds))
        {
            callback(false, string.Empty, null, "cannot send invite request - friends ids are null or empty");
            return;
        }

        _currentInvitedUsers = friendIds;

        // Exactly 50 ids also take this branch and leave an empty remainder, which ends the chain
        // once that request succeeds.
        if (_currentInvitedUsers.Length >= MAX_INVITE_IDS_AMOUNT)
        {
            _batchIds = new string[MAX_INVITE_IDS_AMOUNT];
            Array.Copy(_currentInvitedUsers, 0, _batchIds, 0, MAX_INVITE_IDS_AMOUNT);

            var tempFriendIds = new string[_currentInvitedUsers.Length - MAX_INVITE_IDS_AMOUNT];
            Array.Copy(_currentInvitedUsers, MAX_INVITE_IDS_AMOUNT, tempFriendIds, 0, _currentInvitedUsers.Length - MAX_INVITE_IDS_AMOUNT);
            _currentInvitedUsers = tempFriendIds;
        }
        else if (_currentInvitedUsers.Length > 0)
        {
            _batchIds = new string[_currentInvitedUsers.Length];
            Array.Copy(_currentInvitedUsers, 0, _batchIds, 0, _currentInvitedUsers.Length);

            _currentInvitedUsers = new string[0];
        }
        else
        {
            callback(true, string.Empty, new string[0], string.Empty);
        }

        // The invite's open graph object comes from the server login response, so that response
        // must be loaded before invites are sent.
        var gameOpenGraphId = LoginResponseContainer.LoginResponse.Variables.invite_open_graph_object_id;

        var request = new FacebookOGActionInviteRequest(OGActionType.ASKFOR, gameOpenGraphId, INVITE_REQUEST_MESSAGE, _batchIds, INVITE_REQUEST_TITLE, INVITE_REQUEST_DATA);

        LogInviteRequest(request);

        // Both outcomes read the shared batch fields, so those fields must not change until this
        // callback fires.
        Manager.SendOGActionInvite(request, successResult => OnSendInviteToFriendsSuccess(successResult, callback), (failReason, errorMessage) => OnSendInviteToFriendsFailed(failReason, errorMessage, callback));
    }

    /// <summary>
    /// Same as HasPlayingFriendWithId; invitable friends do not count.
    /// </summary>
    public bool IsFriend(string scopedId)
    {
        return HasPlayingFriendWithId(scopedId);
    }

    /// <summary>
    /// Only failures are handled, and only by logging them.
    /// </summary>
    public void ReportFacebookEvent(string eventName, float? value = null, Dictionary<string, object> parameters = null)
    {
        Manager.LogAppEvent(eventName, value, parameters, OnReportAppEventFailed);
    }

    public void ReportFacebookPurchase(float value, string currency, Dictionary<string, object> parameters = null)
    {
        Manager.LogPurchaseEvent(value, currency, parameters, OnReportAppEventFailed);
    }

    /// <summary>
    /// The optional callback receives success, the post id on success, and the error message on
    /// failure.
    /// </summary>
    public void PostOnWall(string friendId, string link, string linkName, string linkCaption, string linkDescription, string picture, string actionName = "", string actionUrl = "", Action<bool, string, string> callback = null)
    {
        var request = new FacebookPostToWallRequest
        {
            FriendId = friendId,
            ActionName = actionName,
            ActionUrl = actionUrl,
            Link = link,
            LinkName = linkName,
            LinkCaption = linkCaption,
            LinkDescription = linkDescription,
            ImageUrl = picture,
        };

        Manager.PostToWall(request, successResult => OnPostOnWallSuccess(successResult, callback), (failReason, errorMessage) => OnPostOnWallFailed(failReason, errorMessage, callback));
    }

    /// <summary>
    /// Posts only when every publish permission in LoginPermissions is granted; otherwise it logs
    /// and returns, and the callback is not invoked.
    /// </summary>
    public void PostToOpenGraph(string actionType, Dictionary<string, string> parameters, Action<bool, string, string> callback = null)
    {
        if (!HasAllPublishPermissions)
        {
            Debugger.Log("[PirateKingsFacebook::PostToOpenGraph()] Can't post to Open Graph. Client has no all publish permissions", Debugger.LogLevelType.Log);
            return;
        }

        Debugger.Log("[PirateKingsFacebook::PostToOpenGraph()]. Parameters: ", Debugger.LogLevelType.Log);
        foreach (var parameter in parameters)
        {
            Debugger.Log("Key=" + parameter.Key + ", Value=" + parameter.Value, Debugger.LogLevelType.Log);
        }

        // The configured open graph namespace qualifies the action type.
        var request = new FacebookPostOpenGraphRequest(Config.OpenGraphNamespace, actionType, parameters);
        Manager.PostOpenGraph(request, result => OnPostOpenGraphSuccess(result, callback), (failReason, errorMessage) => OnPostOpenGraphFail(failReason, errorMessage, callback));
    }

    /// <summary>
    /// The quantity is always 1. resultCallback receives only valid results; every other outcome
    /// goes to failCallback with a reason and a message.
    /// </summary>
    public void BuyWebProduct(string productId, string requestId, Action<FacebookSdkPayApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> failCallback)
    {
        Manager.Web.Pay(productId, 1, requestId, null, null, null, null,
                        result => OnBuyWebProductSuccess(result, resultCallback, failCallback),
                        (failReason, errorMessage) => OnBuyWebProductFail(failReason, errorMessage, failCallback));
    }

    /// <summary>
    /// Requests user_friends on its own. The callback gets false with
    /// FriendsPermissionAlreadyGranted when no request was needed, so false does not always mean
    /// the user refused.
    /// </summary>
    public void AskForFriendsPermission(Action<bool, FacebookSdkCallFailReason> callback)
    {
        if (IsFriendsPermissionGranted)
        {
            callback.SafeInvoke(false, FacebookSdkCallFailReason.FriendsPermissionAlreadyGranted);
            return;
        }

        var permissions = new[] { FRIENDS_PERMISSION };

        Manager.Login(permissions, result => OnAskForFriendsPermissionSuccess(result, callback),
            fail => OnAskForFriendsPermissionFail(fail, callback));
    }

    // Buy web product callbacks

    private void OnBuyWebProductSuccess(FacebookSdkPayApiCallResult result, Action<FacebookSdkPayApiCallResult> resultCallback, Action<FacebookSdkCallFailReason, string> failCallback)
    {
        // A null or invalid pay result is turned into a ResponseIsInvalid failure, so failCallback
        // covers every unsuccessful path.
        if (result == null)
        {
            OnBuyWebProductFail(FacebookSdkCallFailReason.ResponseIsInvalid, ERROR_STRING_FACEBOOK_SDK_CALL_RESULT_IS_NULL, failCallback);
            return;
        }

        if (!result.IsValid)
        {
            OnBuyWebProductFail(FacebookSdkCallFailReason.ResponseIsInvalid, result.ErrorMessage, failCallback);
            return;
        }

        LogSuccess("BuyWebProduct", result);
        resultCallback.SafeInvoke(result);
    }

    private void OnBuyWebProductFail(FacebookSdkCallFailReason reason, string errorMessage, Action<FacebookSdkCallFailReason, string> resultCallback)
    {
        LogFail(errorMessage, reason);
        resultCallback.SafeInvoke(reason, errorMessage);
    }

    // Post open graph callbacks

    private void OnPostOpenGraphSuccess(FacebookSdkApiCallResult result, Action<bool, string, string> callback)
    {
        // The result content is not checked; any SDK success reaches the caller as a post with an
        // empty id.
        LogSuccess("[Post Open Graph]", result);
        callback.SafeInvoke(true, string.Empty, string.Empty);
    }

    private void OnPostOpenGraphFail(FacebookSdkCallFailReason failReason, string errorMessage, Action<bool, string, string> callback)
    {
        LogFail(errorMessage, failReason);
        callback.SafeInvoke(false, string.Empty, errorMessage);
    }

    // Post on wall callbacks

    private void OnPostOnWallSuccess(FacebookSdkShareCallResult result, Action<bool, string, string> callback = null)
    {
        // Null and invalid share results go to the failure handler, so the caller gets false with
        // a message instead of a missing post id.
        if (result == null)
        {
            OnPostOnWallFailed(FacebookSdkCallFailReason.ResponseIsInvalid, ERROR_STRING_FACEBOOK_SDK_CALL_RESULT_IS_NULL, callback);
            return;
        }

        if (!result.IsValid)
        {
            OnPostOnWallFailed(FacebookSdkCallFailReason.ResponseIsInvalid, result.ErrorMessage, callback);
            return;
        }

        LogSuccess("Post On Wall", result);
        callback.SafeInvoke(true, result.PostId, string.Empty);
    }

    private void OnPostOnWallFailed(FacebookSdkCallFailReason failReason, string errorMessage, Action<bool, string, string> callback = null)
    {
        LogFail(errorMessage, failReason);
        callback.SafeInvoke(false, string.Empty, errorMessage);
    }

    // Report app event callbacks

    private void OnReportAppEventFailed(FacebookSdkCallFailReason failReason, string errorMessage)
    {
        // Failures are logged only; there is no caller to notify.
        LogFail(errorMessage, failReason);
    }

    // Send invite

    private void OnSendInviteToFriendsSuccess(FacebookSdkAppRequestResult result, Action<bool, string, string[], string> callback)
    {
        // A canceled dialog or an error string counts as a failure even though the SDK took the
        // success path. The caller then gets every id not yet invited: the remaining ones followed
        // by the current batch.
        if (result == null || result.Canceled || !string.IsNullOrEmpty(result.Error))
        {
            var resultError = GetErrorFromFBResult(result);

            LogFail(resultError, FacebookSdkCallFailReason.None);

            var invitedUsersAsList = new List<string>(_currentInvitedUsers);
            invitedUsersAsList.AddRange(_batchIds);

            callback(false, string.Empty, invitedUsersAsList.ToArray(), resultError);
        }
        else
        {
            // Batch delivered: log it, then either finish or send the next batch from the
            // remainder.
            JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("User invited {0} friends", _batchIds.Length), "Main");
            LogSuccess("OnSendInviteToFriendsSuccess", result);

            if (_currentInvitedUsers.Length == 0)
            {
                callback(true, string.Empty, new string[0], string.Empty);
                return;
            }

            // Recursion drives the next batch; SendInviteToFriends splits the remainder again, so
            // the chain ends when a batch leaves nothing behind.
            SendInviteToFriends(_currentInvitedUsers, callback);
        }
    }

    /// <summary>
    /// Builds a readable reason in the same order as the failure test in
    /// OnSendInviteToFriendsSuccess, so null is checked before any field is read.
    /// </summary>
    private string GetErrorFromFBResult(FacebookSdkAppRequestResult result)
    {
        if (result == null)
        {
            return "FB result is null";
        }

        if (result.Canceled)
        {
            return "FB user canceled the request - raw result:\n" + result.RawResult;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            return "FB error result - " + result.Error + " raw result:\n" + result.RawResult;
        }

        return "FB unknown error";
    }

    /// <summary>
    /// Transport failure: the returned ids are the remaining ones followed by the current batch, so
    /// 20 remaining ids and a 50-id batch give a 70-id array.
    /// </summary>
    private void OnSendInviteToFriendsFailed(FacebookSdkCallFailReason failReason, string errorMessage, Action<bool, string, string[], string> callback)
    {
        var result = "fail reason - " + failReason + " " + errorMessage;

        LogFail(result, failReason);

        var invitedUsersArray = new string[_currentInvitedUsers.Length + _batchIds.Length];
        Array.Copy(_currentInvitedUsers, invitedUsersArray, _currentInvitedUsers.Length);
        Array.Copy(_batchIds, 0, invitedUsersArray, _currentInvitedUsers.Length, _batchIds.Length);

        callback(false, string.Empty, invitedUsersArray, result);
    }

    // Get currency callbacks

    private void OnCurrencyResponseSuccess(FacebookSdkApiCallResult currencyResponseResult, Action<FacebookCurrency> callback)
    {

        // A null result, an invalid result and a missing currency field all report
        // ResponseIsInvalid; only an exception during deserialization reports
        // ErrorParsingFacebookResponse.
        if (currencyResponseResult == null)
        {
            OnCurrencyResponseFailed(FacebookSdkCallFailReason.ResponseIsInvalid, ERROR_STRING_ERROR_PARSE_FACEBOOK_RESPONSE, callback);
            return;
        }

        if (!currencyResponseResult.IsValid)
        {
            OnCurrencyResponseFailed(FacebookSdkCallFailReason.ResponseIsInvalid, currencyResponseResult.ErrorMessage, callback);
            return;
        }

        try
        {
            var userData = JsonUtil.Deserialize<FacebookCurrencyResponse>(currencyResponseResult.RawResult);
            var currency = userData == null ? null : userData.Currency;

            if (currency == null)
            {
                OnCurrencyResponseFailed(FacebookSdkCallFailReason.ResponseIsInvalid, ERROR_STRING_ERROR_PARSE_FACEBOOK_RESPONSE, callback);
                return;
            }

            LogSuccess("Currency", currencyResponseResult);

            callback.SafeInvoke(currency);
        }
        catch (Exception exp)
        {
            OnCurrencyResponseFailed(FacebookSdkCallFailReason.ErrorParsingFacebookResponse, exp.Message, callback);
        }
    }

    /// <summary>
    /// Callers get null for every failure, so null is the only failure signal GetCurrencyData
    /// gives.
    /// </summary>
    private void OnCurrencyResponseFailed(FacebookSdkCallFailReason failReason, string errorMessage, Action<FacebookCurrency> callback)
    {
        LogFail(errorMessage, failReason);

        if (callback != null)
        {
            callback(null);
        }
    }

    /// <summary>
    /// Reads the permissions of the last login result, so it turns true as soon as
    /// AskForFriendsPermission succeeds, even before user data is fetched again.
    /// </summary>
    public bool IsFriendsPermissionGranted { get { return GetIsFriendsPemissionGranted(); } }

	private bool GetIsFriendsPemissionGranted()
	{
		// Without a login there are no granted permissions.
		if (_lastLoginResult == null) return false;

		return _lastLoginResult.GrantedPermissions.IsPermissionGranted(FacebookPermissionName.user_friends);
	}

    // FullUserData callbacks

    private void RequestFullUserData(Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        // The friend lists are queried only when user_friends is granted.
        var me = IsFriendsPermissionGranted ? ME_FULL_DATA_API_REQUEST : ME_FULL_DATA_NO_FRIENDS_API_REQUEST;

        // The success lambda evaluates IsFriendsPermissionGranted again when the response arrives,
        // and that value is stored on the parsed data.
        Manager.ApiCall(me, HttpMethod.GET, successResult => OnFullUserDataResponseSuccess(successResult, IsFriendsPermissionGranted, callback), (failReason, errorMessage) => OnFullUserDataResponseFailed(failReason, errorMessage, callback));
    }

    /// <summary>
    /// Stores the parsed response as _lastFullUserData, which makes the profile and friend
    /// properties return real values, then reports success. A null result is tagged
    /// ErrorParsingFacebookResponse, and an invalid one ResponseIsInvalid.
    /// </summary>
    private void OnFullUserDataResponseSuccess(FacebookSdkApiCallResult fullUserResponseResult, bool friendsPermissionGranted, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        if (fullUserResponseResult == null)
        {
            OnFullUserDataResponseFailed(FacebookSdkCallFailReason.ErrorParsingFacebookResponse, ERROR_STRING_FACEBOOK_SDK_CALL_RESULT_IS_NULL, callback);
            return;
        }

        if (!fullUserResponseResult.IsValid)
        {
            OnFullUserDataResponseFailed(FacebookSdkCallFailReason.ResponseIsInvalid, fullUserResponseResult.ErrorMessage, callback);
            return;
        }

        try
        {
            var userData = JsonUtil.Deserialize<FacebookFullUserDataResponse>(fullUserResponseResult.RawResult);

            if (userData == null)
            {
                // The raw response goes into the message to show what could not be parsed.
                var errorMessage = string.Format("{0} : {1}", ERROR_STRING_ERROR_PARSE_FACEBOOK_RESPONSE, fullUserResponseResult.RawResult);

                OnFullUserDataResponseFailed(FacebookSdkCallFailReason.ErrorParsingFacebookResponse, errorMessage, callback);
                return;
            }

            // The friends-permission state is set on the parsed data before it is cached.
            userData.SetFriendsPermissionGranted(friendsPermissionGranted);

            // Replaced only after a successful parse; a failed fetch leaves any earlier data in
            // place.
            _lastFullUserData = userData;

            LogSuccess("Full User Data", fullUserResponseResult);

            callback.SafeInvoke(true, string.Empty, FacebookSdkCallFailReason.None);
        }
        catch (Exception exp)
        {
            OnFullUserDataResponseFailed(FacebookSdkCallFailReason.ErrorParsingFacebookResponse, exp.Message, callback);
        }
    }

    private void OnFullUserDataResponseFailed(FacebookSdkCallFailReason failReason, string errorMessage, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        LogFail(errorMessage, failReason);
        callback.SafeInvoke(false, errorMessage, failReason);
    }

    /// <summary>
    /// Builds one texture atlas of the player's picture and the playing friends' pictures, keyed by
    /// scoped id, stores it in FriendsAtlas and then calls back. Slot 0 holds the player when full
    /// user data exists and the friends follow, so user data and 3 friends give 4 slots, with
    /// friends at 1 to 3. Without user data the friends start at slot 0.
    /// </summary>
    public void BuildUserAndFriendsAvatarsAtlas(Action callback)
    {
        var playingFriends = PlayingFriends;
        bool fullUserDataValid = _lastFullUserData != null;
        // The player slot counts whenever user data exists, even if its picture data is missing.
        var playerAmount = (playingFriends == null ? 0 : playingFriends.Count) + (fullUserDataValid ? 1 : 0);

        var textureLoadDataAmount = playerAmount;

        var friendIds = new string[playerAmount];
        var friendPicturesUrls = new string[textureLoadDataAmount];
        var friendTexturesNames = new string[textureLoadDataAmount];

        if (fullUserDataValid && _lastFullUserData.PictureData != null && _lastFullUserData.PictureData.Data != null)
        {
            FacebookPictureData pictureData = _lastFullUserData.PictureData.Data;

            ParsePictureDataToAtlasArrays(friendIds, friendPicturesUrls, 0, ScopedUserId, pictureData);
        }

        if (playingFriends != null)
        {
            for (var i = 0; i < playingFriends.Count; i++)
            {
                var playingFriend = playingFriends[i];

                // A null friend leaves the id and url of its slot null.
                if (playingFriend == null)
                {
                    continue;
                }

                // Shifted by one when slot 0 holds the player.
                ParsePictureDataToAtlasArrays(friendIds, friendPicturesUrls, i + (fullUserDataValid ? 1 : 0), playingFriend.ScopedId, playingFriend.PictureData.Data);
            }
        }

        // Each slot gets a texture cache name made from its id.
        for (var i = 0; i < friendIds.Length; i++)
        {
            friendTexturesNames[i] = friendIds[i] + ".png";
        }

        var friendsShader = FacebookSettings.FacebookFriendsShader;
        // The load runs as a coroutine; its completion lambda builds the atlas, replaces
        // FriendsAtlas and only then calls back.
        CoroutineService.StartCoroutine(JellyTextureCacheManager.GetTextures(friendPicturesUrls, friendTexturesNames, texturesLoadData =>
            {
                var atlas = ProcceedLoadedTextures(texturesLoadData, friendIds, friendsShader);
                FriendsAtlas = atlas;

                callback.SafeInvoke();
            },
            10f, DefaultFacebookProfile, true, 1));
    }

    /// <summary>
    /// Pairs each loaded texture with the id at the same index and drops null textures. Ids are
    /// added only when the id array is no longer than the texture array, and empty ids are skipped
    /// while their textures are kept.
    /// </summary>
    private JBTextureAtlas ProcceedLoadedTextures(TexturesLoadData loadedTextures, string[] friendIds, Shader texturesShader)
    {
        var loadedTexturesList = new List<Texture2D>();
        var idList = new List<string>();

        for (var i = 0; i < loadedTextures.Textures.Length; i++)
        {
            if (loadedTextures.Textures[i] != null)
            {
                loadedTexturesList.Add(loadedTextures.Textures[i]);

                if (friendIds != null && friendIds.Length <= loadedTextures.Textures.Length)
                {
                    var id = friendIds[i];
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    idList.Add(friendIds[i]);
                }
            }
        }

        return new JBTextureAtlas(idList.ToArray(), loadedTexturesList.ToArray(), texturesShader);
    }

    /// <summary>
    /// Writes the id and picture url into one slot. The slot is left untouched for a missing array,
    /// an out-of-range index or an empty id. A silhouette or a missing picture stores a null url.
    /// </summary>
    private void ParsePictureDataToAtlasArrays(string[] keys, string[] urls, int index, string id, FacebookPictureData pictureData)
    {
        if (keys == null || urls == null || keys.Length <= index || urls.Length <= index || string.IsNullOrEmpty(id))
        {
            return;
        }

        keys[index] = id;

        if (pictureData == null || pictureData.IsSilhouette)
        {
            urls[index] = null;
        }
        else
        {
            urls[index] = pictureData.Url;
        }
    }

    // Login callbacks

    private void OnSuccessAccessTokenFlowLogin(FacebookSdkLoginResult loginResult, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        // Cancellation and a missing token are both tagged LoginCanceled; all three checks fall
        // back, through OnFailedAccessTokenFlowLogin, to a logout and the permission flow.
        if (loginResult.Canceled)
        {
            OnFailedAccessTokenFlowLogin(FacebookSdkCallFailReason.LoginCanceled, callback);
            return;
        }

        if (loginResult.AccessToken == null)
        {
            OnFailedAccessTokenFlowLogin(FacebookSdkCallFailReason.LoginCanceled, callback);
            return;
        }

        if (!loginResult.IsValid)
        {
            OnFailedAccessTokenFlowLogin(FacebookSdkCallFailReason.LoginResultIsInvalid, callback);
            return;
        }

        // A critical permission declined on the stored session ends the login as a failure instead
        // of falling back.
        if (IsOneOfCriticalPermissionDeclined(loginResult))
        {
            // If any of the critical permission is declined then revoke login and ask for critical permissions
			// this forces the user for the facebook pop-up on login
            UnityEngine.Debug.Log("There is declined permissions. Doing: RevokeLogin -> Logout -> Login");

            // Clears this user's publish-prompt record so a later permission flow may ask again.
            // UserId here reads the previously cached login result, not loginResult, because
            // _lastLoginResult is set only further down.
            ResetWasAskedForPublishPermissions(UserId);

            // Revoke, then log out, then report the failure, so the caller hears of it only after
            // the session is gone.
            Manager.RevokeLogin(revokeResult =>
            {
                Logout(logoutResult =>

                       {
                OnFailedPermissionFlowLogin(null, FacebookSdkCallFailReason.CriticalPermissionNotGranted, callback);
                       });
            });

            return;
        }

        // The token flow skips the publish-permission step and goes straight to the profile fetch.
        _lastLoginResult = loginResult;

        LogSuccess("OnSuccessAccessTokenFlowLogin", loginResult);

        RequestFullUserData(callback);
    }

    /// <summary>
    /// The fail reason is not passed on: a rejected token always leads to a logout and a fresh
    /// permission-flow login, and that login's result reaches the callback.
    /// </summary>
    private void OnFailedAccessTokenFlowLogin(FacebookSdkCallFailReason failReason, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        Logout(result =>
            {
                LoginWithPermissionsFlow(callback);
            });
    }

    /// <summary>
    /// Checks the dialog result, rejects logins that lack a critical read permission, caches the
    /// result, then moves on to the publish-permission step, which ends in the profile fetch.
    /// </summary>
    private void OnSuccessPermissionFlowLogin(FacebookSdkLoginResult loginResult, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        LogSuccess("OnSuccessPermissionFlowLogin", loginResult);

        if (loginResult.Canceled)
        {
            OnFailedPermissionFlowLogin(loginResult, FacebookSdkCallFailReason.LoginCanceled, callback);
            return;
        }

        if (!loginResult.IsValid)
        {
            OnFailedPermissionFlowLogin(loginResult, FacebookSdkCallFailReason.LoginResultIsInvalid, callback);
            return;
        }
        
        // Unlike the token flow, this checks granted critical permissions rather than declined
        // ones, so a critical permission missing from both lists also fails here.
        if (!IsAllCriticalReadPermissionsGranted(loginResult))
        {
            // If any of critical permissions is declined then revoke login and ask for critical permissions
			// this forces the user for the facebook pop-up on login
            Debugger.Log("There is declined permissions. Doing: RevokeLogin -> Logout -> Login", Debugger.LogLevelType.Log);

            Manager.RevokeLogin(revokeResult =>
            {
                Logout(logoutResult =>

                       {
                OnFailedPermissionFlowLogin(null, FacebookSdkCallFailReason.CriticalPermissionNotGranted, callback);
            });
            });

            return;
        }

        _lastLoginResult = loginResult;

        LogSuccess("OnSuccessPermissionFlowLogin", loginResult);

        AskForWritePermissionsIfNecessary(callback);
    }

    /// <summary>
    /// Clears both caches, so after any login failure the profile properties return empty values
    /// and IsLoggedIn is false. The message holds the reason, the API message and the raw result;
    /// the last two are empty when there is no result.
    /// </summary>
    private void OnFailedPermissionFlowLogin(FacebookSdkLoginResult loginResult, FacebookSdkCallFailReason failReason, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        string apiMessage = loginResult == null ? string.Empty : loginResult.ErrorMessage;
        string rawResult = loginResult == null ? string.Empty : loginResult.RawResult;

        var errorMessage = string.Format(ERROR_STRING_FACEBOOK_LOGIN_FAILED_TEMPLATE, failReason, apiMessage, rawResult);

        LogFail(errorMessage, failReason);

        _lastLoginResult = null;
        _lastFullUserData = null;

        callback.SafeInvoke(false, errorMessage, failReason);
    }

    /// <summary>
    /// Collects the string names of declined permissions that match a critical entry; a declined
    /// permission that matches none adds nothing.
    /// </summary>
    private IList<string> GetCriticalDeclinedPermissions(IList<FacebookPermission> declinedPermissions, IList<FacebookRequestedPermission> criticalRequestedPermissions)
	{
		var result = new List<string>();
		
		foreach (var declinedPermission in declinedPermissions)
		{
			foreach (var criticalRequestedPermission in criticalRequestedPermissions)
			{
				if (declinedPermission.PermissionName == criticalRequestedPermission.Name)
				{
					var permissionName = FacebookPermissions.PermissionNameToPermissionNameString[declinedPermission.PermissionName];
					result.Add(permissionName);
				}
			}
		}
		
		return result;
	}

    // Friends Permission

    private void OnAskForFriendsPermissionSuccess(FacebookSdkLoginResult loginResult, Action<bool, FacebookSdkCallFailReason> callback)
    {
        // On success only _lastLoginResult is replaced; the cached full user data, and with it the
        // friend lists, stay as they were until a login runs RequestFullUserData again.
        LogSuccess("OnAskForFriendsPermissionSuccess", loginResult);

        if (loginResult.Canceled)
        {
            callback.SafeInvoke(false, FacebookSdkCallFailReason.LoginCanceled);
            return;
        }

        if (!loginResult.IsValid)
        {
            callback.SafeInvoke(false, FacebookSdkCallFailReason.LoginResultIsInvalid);
            return;
        }

        // A completed dialog without user_friends is reported as FriendsPermissionWasNotGranted,
        // and the previous login result stays cached.
        if (!loginResult.GrantedPermissions.IsPermissionGranted(FacebookPermissionName.user_friends))
        {
            callback.SafeInvoke(false, FacebookSdkCallFailReason.FriendsPermissionWasNotGranted);
            return;
        }

        _lastLoginResult = loginResult;
        callback.SafeInvoke(true, FacebookSdkCallFailReason.None);
    }

    private void OnAskForFriendsPermissionFail(FacebookSdkCallFailReason failReason, Action<bool, FacebookSdkCallFailReason> callback)
    {
        LogFail("[PirateKingsFacebook]::OnAskForFriendsPermissionFail> Fail reason" + failReason, failReason);
        callback.SafeInvoke(false, failReason);
    }

    // Write permissions

    private void AskForWritePermissionsIfNecessary(Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        // Each early exit goes straight to the profile fetch. Publish permissions are requested
        // only when the iOS 9 rule allows it, they are not all granted yet, and the user has not
        // been asked before and refused.
        if (_runOnIos9OrNewer && !_shouldRequestPublishPermissionOnIos9)
        {
            RequestFullUserData(callback);
            return;
        }

        var hasAllWritePermissions = HasAlreadyAllPublishPermissions(_lastLoginResult);
        if (hasAllWritePermissions)
        {
            RequestFullUserData(callback);
			return;
        }

        // A stored refusal from an earlier prompt stops repeated prompts for the same user id.
        if (SaveManager.WasAskedForPublishPermissions(UserId) && !SaveManager.DidUserGivePublishPermissions(UserId))
        {
            RequestFullUserData(callback);
            return;
        }

        // The outcome of this request never stops the login: both handlers continue to
        // RequestFullUserData.
        var writePermissions = GetPublishPermissions(LoginPermissions);
        Manager.Login(writePermissions, successResult => OnWritePermissionsSuccess(successResult, callback), failReason => OnWritePermissionsFailed(failReason, callback));
    }

    private void OnWritePermissionsSuccess(FacebookSdkLoginResult result, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        // Cancellation or a missing token records the prompt as false; a completed dialog records
        // true and replaces the cached login result. An existing record is left unchanged.
        if (result == null || result.Canceled || result.AccessToken == null)
        {
            if (!SaveManager.WasAskedForPublishPermissions(UserId))
            {
                SaveManager.SaveWasAskedForPublishPermissions(UserId, false);
            }
        }
        else
        {
            _lastLoginResult = result;
            
            if (!SaveManager.WasAskedForPublishPermissions(UserId))
            {
                SaveManager.SaveWasAskedForPublishPermissions(UserId, true);
            }
        }

        RequestFullUserData(callback);
    }

    /// <summary>
    /// A failed publish-permission request is ignored and the login carries on.
    /// </summary>
    private void OnWritePermissionsFailed(FacebookSdkCallFailReason failReason, Action<bool, string, FacebookSdkCallFailReason> callback)
    {
        RequestFullUserData(callback);
    }

    // Log out callbacks 

    private void OnLogoutSuccess(Action<bool> callback)
    {
        // The caches are cleared before the wait, so IsLoggedIn, which needs _lastLoginResult, is
        // already false when the loop first checks it.
        LogSuccess("Logout", string.Empty);
        _lastLoginResult = null;
        _lastFullUserData = null;
        CoroutineService.StartCoroutine(WaitForLoggedOut(callback));
    }

    private IEnumerator WaitForLoggedOut(Action<bool> callback)
    {
        while (IsLoggedIn)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback(true);
        }
    }

    /// <summary>
    /// A failed logout keeps the cached login data.
    /// </summary>
    private void OnLogoutFailed(FacebookSdkCallFailReason failReason, string message, Action<bool> callback)
    {
        if (callback != null)
        {
            callback(false);
        }
    }

    /// <summary>
    /// Loads through the memory texture cache and passes the default profile texture along; an
    /// empty id reports a failed load at once, without a request.
    /// </summary>
    public void LoadProfilePictureForScopedId(string scopedId, Action<TextureLoadData> resultCallback)
    {
        if (string.IsNullOrEmpty(scopedId))
        {
            resultCallback.SafeInvoke(new TextureLoadData(false, null));
            return;
        }

        var url = string.Format(PROFILE_PICTURE_URL_TEMPLATE, scopedId);

        JellyTextureMemoryCacheManager.GetTexture(url, resultCallback, 15f, DefaultFacebookProfile, true);
    }

    #region Private

    /// <summary>
    /// Returns false, so _runOnIos9OrNewer stays false and AskForWritePermissionsIfNecessary never
    /// takes the iOS 9 branch.
    /// </summary>
    private bool IsIos9OrNewer()
    {
        return false;
    }

    private void ResetWasAskedForPublishPermissions(string userId)
    {
        SaveManager.ResetWasAskedForPublishPermissions(userId);
    }

    private void LogInviteRequest(FacebookAppInviteRequest request)
    {
        var message = string.Format("[PirateKingsFacebook::Invite] Data: {0}, Message: {1}, Title:{2}", request.Data, request.Message, request.Title);
        Debugger.Log(message, Debugger.LogLevelType.Log);
    }

    private FacebookRequestedPermission[] GetReadPermissions(FacebookRequestedPermission[] permissions)
    {
        var scope = new FacebookRequestedPermissionScope(permissions);
        return scope.GetReadPermissions();
    }

    private FacebookRequestedPermission[] GetPublishPermissions(FacebookRequestedPermission[] permissions)
    {
        var scope = new FacebookRequestedPermissionScope(permissions);
        return scope.GetPublishPermissions();
    }

    /// <summary>
    /// Login results are logged with an empty raw result, so their raw payload is never written to
    /// the log.
    /// </summary>
    private void LogSuccess(string functionName, FacebookSdkResult result)
    {
        LogSuccess(functionName, result is FacebookSdkLoginResult ? string.Empty : result.RawResult);
    }

    private void LogSuccess(string functionName, string apiRawResult)
    {
        string message = string.Format("[PirateKingsFacebook]::Facebook SDK call success. [{0}]::>RawResult={1}", functionName, apiRawResult);
        Debugger.Log(message, Debugger.LogLevelType.Log);
    }

    /// <summary>
    /// Every failure goes both to the error log and, with its reason, to the crash log manager.
    /// </summary>
    private void LogFail(string failMessage, FacebookSdkCallFailReason failReason)
    {
        Debugger.Log(failMessage, Debugger.LogLevelType.Error);
        CrashlyticsCustomLogsManager.LogFacebookFailure(failMessage, failReason);
    }

    /// <summary>
    /// User id from the access token of a valid login; empty otherwise.
    /// </summary>
    private string GetUserId()
    {
        if (IsLoginResultValid())
        {
            return _lastLoginResult.AccessToken.UserId;
        }
        return string.Empty;
    }

    private string GetUserFullName()
    {
        if (IsFullUserDataValid())
        {
            return string.Format("{0} {1}", _lastFullUserData.FirstName, _lastFullUserData.LastName);
        }
        return string.Empty;
    }

    /// <summary>
    /// A valid login means a cached, valid result that carries an access token; UserId and
    /// AccessTokenString both depend on it.
    /// </summary>
    private bool IsLoginResultValid()
    {
        return (_lastLoginResult != null && _lastLoginResult.IsValid && _lastLoginResult.AccessToken != null);
    }

    private bool IsFullUserDataValid()
    {
        return (_lastFullUserData != null);
    }

    private bool IsPlayingFriendsDataValid()
    {
        return IsFullUserDataValid() && _lastFullUserData.PlayingFriends != null && _lastFullUserData.PlayingFriends.Friends != null;
    }

    private bool IsInvitableFriendsDataValid()
    {
        return IsFullUserDataValid() && _lastFullUserData.InvitableFriends != null && _lastFullUserData.InvitableFriends.Friends != null;
    }

    /// <summary>
    /// Returns a new array on each call, empty when the user data or the playing list is missing;
    /// entries follow the order of the cached friend list.
    /// </summary>
    private string[] GetPlayingFriendsIds()
    {
        var result = new string[0];

        if (IsFullUserDataValid() && IsPlayingFriendsDataValid())
        {
            result = new string[_lastFullUserData.PlayingFriends.Friends.Length];

            for (int i = 0; i < _lastFullUserData.PlayingFriends.Friends.Length; i++)
            {
                var playingFriend = _lastFullUserData.PlayingFriends.Friends[i];
                result[i] = playingFriend.ScopedId;
            }
        }

        return result;
    }

    private string[] GetInvitableFriendsIds()
    {
        var result = new string[0];

        if (IsFullUserDataValid() && IsInvitableFriendsDataValid())
        {
            result = new string[_lastFullUserData.InvitableFriends.Friends.Length];

            for (int i = 0; i < _lastFullUserData.InvitableFriends.Friends.Length; i++)
            {
                var invitableFriend = _lastFullUserData.InvitableFriends.Friends[i];
                result[i] = invitableFriend.ScopedId;
            }
        }

        return result;
    }

    /// <summary>
    /// Copies the cached friends into a new list before wrapping it, so callers cannot change the
    /// cache; empty when the data is missing.
    /// </summary>
    private ReadOnlyCollection<FacebookFriend> GetPlayingFriendsReadonly()
    {
        var result = new List<FacebookFriend>();

        if (IsPlayingFriendsDataValid())
        {
            result = new List<FacebookFriend>(_lastFullUserData.PlayingFriends.Friends);
        }

        return result.AsReadOnly();
    }

    /// <summary>
    /// Null when no playing friend data is loaded; otherwise the friend list does the lookup.
    /// </summary>
    public FacebookFriend GetPlayingFriendById(string playerId)
    {
        if (IsPlayingFriendsDataValid())
        {
            return _lastFullUserData.PlayingFriends.GetFriendById(playerId);
        }

        return null;
    }

    private ReadOnlyCollection<FacebookFriend> GetInvitableFriendsReadonly()
    {
        var result = new List<FacebookFriend>();

        if (IsInvitableFriendsDataValid())
        {
            result = new List<FacebookFriend>(_lastFullUserData.InvitableFriends.Friends);
        }

        return result.AsReadOnly();
    }

    /// <summary>
    /// Stored as given and returned by FriendsScores; nothing else in this class reads it.
    /// </summary>
    public void SetFriendsScores(SimplePlayer[] friendsScore)
    {
        _friendsScores = friendsScore;
    }

    /// <summary>
    /// True only when logged in with a cached result that grants every publish permission in
    /// LoginPermissions; an empty publish list yields true.
    /// </summary>
    private bool GetHasAllPublishPermissions()
    {
        if (!IsLoggedIn || _lastLoginResult == null)
        {
            return false;
        }

        bool result = true;

        var grantedPermissions = _lastLoginResult.GrantedPermissions;
        var permissions = GetPublishPermissions(LoginPermissions);

        foreach (var permission in permissions)
        {
            if (!grantedPermissions.IsPermissionGranted(permission.Name))
            {
                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Walks the critical read permissions, stops at the first one not granted and logs its name.
    /// </summary>
    private bool IsAllCriticalReadPermissionsGranted(FacebookSdkLoginResult loginResult)
    {
        var readPermissions = GetReadPermissions(LoginPermissions);
        var readPermissionsScope = new FacebookRequestedPermissionScope(readPermissions);
        var criticalReadPermissions = readPermissionsScope.GetCriticalReadPermissionScope();
        var result = true;
        
        foreach (var criticalReadPermission in criticalReadPermissions)
        {
            if (!loginResult.GrantedPermissions.IsPermissionGranted(criticalReadPermission.Name))
            {
                Debugger.Log("[PirateKingsFacebook]::>Critical permission declined: " + criticalReadPermission.Name, Debugger.LogLevelType.Log);
                result = false;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Used only by the access-token flow; false when the result reports no declined permissions at
    /// all.
    /// </summary>
    private bool IsOneOfCriticalPermissionDeclined(FacebookSdkLoginResult loginResult)
    {
        if (loginResult.HasDeclinedPermissions)
        {
            var permissions = new FacebookRequestedPermissionScope(LoginPermissions);
            var criticalReadPermissions = permissions.GetCriticalReadPermissionScope();
            var declinedCriticalPermissionNames = GetCriticalDeclinedPermissions(loginResult.DeclinedPermissions, criticalReadPermissions);

			return declinedCriticalPermissionNames.Count > 0;
        }

        return false;
    }

    /// <summary>
    /// Same test as GetHasAllPublishPermissions but against the given result, which the permission
    /// flow has just cached.
    /// </summary>
    private bool HasAlreadyAllPublishPermissions(FacebookSdkLoginResult loginResponse)
    {
        if (!IsLoggedIn || loginResponse == null)
        {
            return false;
        }

        bool result = true;

        var grantedPermissions = loginResponse.GrantedPermissions;
        var permissions = GetPublishPermissions(LoginPermissions);

        foreach (var permission in permissions)
        {
            if (!grantedPermissions.IsPermissionGranted(permission.Name))
            {
                result = false;
                break;
            }
        }

        return result;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Used when the caller requires friends: user_friends is critical here, so refusing it fails
    /// the login.
    /// </summary>
    public static readonly FacebookRequestedPermission[] LOGIN_PERMISSIONS_FRIENDS_REQUIRED = new FacebookRequestedPermission[]
    {
        new FacebookRequestedPermission(FacebookPermissionName.email, FacebookPermissionPriority.Optional),
        new FacebookRequestedPermission(FacebookPermissionName.public_profile, FacebookPermissionPriority.Critical),
        new FacebookRequestedPermission(FacebookPermissionName.user_friends, FacebookPermissionPriority.Critical),
        new FacebookRequestedPermission(FacebookPermissionName.publish_actions, FacebookPermissionPriority.Optional)
    };

    /// <summary>
    /// Same set with user_friends optional, so public_profile is the only critical permission.
    /// </summary>
    public static readonly FacebookRequestedPermission[] LOGIN_PERMISSIONS_FRIENDS_NOT_REQUIRED = new FacebookRequestedPermission[]
    {
        new FacebookRequestedPermission(FacebookPermissionName.email, FacebookPermissionPriority.Optional),
        new FacebookRequestedPermission(FacebookPermissionName.public_profile, FacebookPermissionPriority.Critical),
        new FacebookRequestedPermission(FacebookPermissionName.user_friends, FacebookPermissionPriority.Optional),
        new FacebookRequestedPermission(FacebookPermissionName.publish_actions, FacebookPermissionPriority.Optional)
    };

    /// <summary>
    /// The single permission that AskForFriendsPermission requests.
    /// </summary>
    public static readonly FacebookRequestedPermission FRIENDS_PERMISSION = new FacebookRequestedPermission(FacebookPermissionName.user_friends, FacebookPermissionPriority.Optional);

    private readonly FacebookPermission[] EDITOR_REQUIRED_LOGIN_PERMISSIONS = new[]
    {
        new FacebookPermission() { PermissionName = FacebookPermissionName.user_friends }, new FacebookPermission() { PermissionName = FacebookPermissionName.email }, new FacebookPermission() { PermissionName = FacebookPermissionName.public_profile }, new FacebookPermission() { PermissionName = FacebookPermissionName.publish_actions }
    };

    /// <summary>
    /// Each Login call sets this; it is null before the first one.
    /// </summary>
    private FacebookRequestedPermission[] LoginPermissions { get; set; }

    /// <summary>
    /// Injected; supplies the open graph namespace that PostToOpenGraph uses.
    /// </summary>
    [Inject]
    public IPirateKingsConfigurationManager Config { get; set; }

    /// <summary>
    /// Runs the wait loops and the texture-loading coroutine.
    /// </summary>
    [Inject]
    public ICoroutineService CoroutineService { get; set; }

    /// <summary>
    /// Supplies the shader for the friends atlas.
    /// </summary>
    [Inject]
    public IJellyFacebookSettings FacebookSettings { get; set; }

    /// <summary>
    /// Only BuildUserAndFriendsAvatarsAtlas replaces this; it is null until the first build
    /// completes.
    /// </summary>
    public JBTextureAtlas FriendsAtlas { get; private set; } // Don't set this field without rebuilding user data atlas

    /// <summary>
    /// Rect of a scoped id inside FriendsAtlas. Returns an empty Rect when the atlas is missing,
    /// which is also traced, or when the atlas has no entry for the id.
    /// </summary>
    public Rect GetPictureRect(string scopedId)
    {
        if (FriendsAtlas == null)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("PirateKingsFacebook:: Friends Atlas is null", "Main");
            return new Rect();
        }

        var playerPicture = FriendsAtlas.GetRectByKey(scopedId);
        if (playerPicture != null)
        {
            return (Rect)playerPicture;
        }
        return new Rect();
    }

    public Texture2D DefaultFacebookProfile { get { return _defaultFacebookProfile; } }

    /// <summary>
    /// Needs both a cached login result and the SDK session, so it turns false as soon as a login
    /// fails or logout clears the cache.
    /// </summary>
    public bool IsLoggedIn { get { return _lastLoginResult != null && Manager.IsLoggedIn; } }

    public bool IsInitialized
    {
        get { return Manager.IsInitialized; }
    }

    public string UserId { get { return GetUserId(); } }

    /// <summary>
    /// Scoped id from the full user data; it is the key of the player's picture in FriendsAtlas.
    /// </summary>
    public string ScopedUserId { get { if (IsFullUserDataValid()) { return _lastFullUserData.ScopedId; } return string.Empty; } }

    public string UserFullName { get { return GetUserFullName(); } }

    public string Email { get { return IsFullUserDataValid() ? _lastFullUserData.Email : string.Empty; } }

    public string[] PlayingFriendsIds { get { return GetPlayingFriendsIds(); } }

    public string[] InvitableFriendIds { get { return GetInvitableFriendsIds(); } }

    public string BusinesToken { get { return IsFullUserDataValid() ? _lastFullUserData.BusinessToken : string.Empty; } }
    public string AccessTokenString { get { return IsLoginResultValid() ? _lastLoginResult.AccessTokenString : string.Empty; } }
    public string FirstName { get { return IsFullUserDataValid() ? _lastFullUserData.FirstName : string.Empty; } }
    public string LastName { get { return IsFullUserDataValid() ? _lastFullUserData.LastName : string.Empty; } }
    public string ThirdPartyId { get { return IsFullUserDataValid() ? _lastFullUserData.ThirdPartyId : string.Empty; } }

    /// <summary>
    /// Both counts rebuild their id arrays on every read.
    /// </summary>
    public int InvitableFriendsAmount { get { return InvitableFriendIds.Length; } }

    public int PlayingFriendsAmount { get { return PlayingFriendsIds.Length; } }

    public string Gender { get { return IsFullUserDataValid() ? _lastFullUserData.Gender : string.Empty; } }
    public string Birthday { get { return IsFullUserDataValid() ? _lastFullUserData.Birthday : string.Empty; } }
    public string Location { get { return IsFullUserDataValid() ? _lastFullUserData.Location : string.Empty; } }
    /// <summary>
    /// The age bounds are empty when the user data or its age range is missing.
    /// </summary>
    public string MinAge { get { return IsFullUserDataValid() && _lastFullUserData.AgeRangeData != null ? _lastFullUserData.AgeRangeData.Min : string.Empty; } }
    public string MaxAge { get { return IsFullUserDataValid() && _lastFullUserData.AgeRangeData != null ? _lastFullUserData.AgeRangeData.Max : string.Empty; } }

    public ReadOnlyCollection<FacebookFriend> PlayingFriends { get { return GetPlayingFriendsReadonly(); } }

    public ReadOnlyCollection<FacebookFriend> InvitableFriends { get { return GetInvitableFriendsReadonly(); } }

    public int InvitableFriendsCount { get { return InvitableFriends.Count; } }

    public SimplePlayer[] FriendsScores { get { return _friendsScores; } }

    /// <summary>
    /// Looked up in the service locator on every access rather than stored.
    /// </summary>
    private IFacebookManager Manager
    {
        get
        {
            return JellyServiceLocator.FacebookManager;
        }
    }

    private bool HasAllPublishPermissions { get { return GetHasAllPublishPermissions(); } }

    #endregion
}
