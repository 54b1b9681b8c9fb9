using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Requests;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel.Extensions;
using Newtonsoft.Json;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Types;
using PirateKings.Framework.Services;
using PirateKings.Web_Service.ServerObjects.Requests;
using PirateKings.Web_Service.ServerObjects.Responses;
using RSG;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Provides concrete implementation for the client - server communication protocol, by using JSON classes and a
/// JsonConnector service.
/// </summary>
public class CKMClient : IDisposable
{
    #region Constants
    public const int MAX_TIMEOUT_RETRIES = 2;
    public const float REQUEST_TIMEOUT = 5f; // in seconds
    public const float RETRY_MIN_DELAY = 1.5f;
    #endregion

    #region Private Members

    private bool _isInit;

    private int _storedCacheIndex = -1;

    #endregion

    #region Public Events
    public event Action OnServerChange;
    public event Action OnOutOfSync;
    public event Action<BaseServerResponse> OnServerResponse;
    public event Action OnCompleteConnectionFailure;
    public event Action<Player> OnPlayerStateChanged;
    public event Action<PlayerIsland> OnPlayerIslandChanged;
    public event Action OnPlayerIslandLevelChanged;
    public event Action OnTimeout;
    public event Action<AttackResponse> AttackResponse;
    public event Action<StealResponse> StealResponse;
    public event Action<SpinWheelResponse> SpinWheelResponse;

    #endregion

    #region Private Logic
    public CKMClient()
    {
    }
    #endregion

    #region Public Members
    /// <summary>
    /// Checks if the client is calling the web service.
    /// </summary>
    public bool IsCallingWebService
    {
        get
        {
            return ServerCommunicator.IsCallingWebService;
        }
    }

    #endregion

    #region Injectables
    [Inject]
    public ICoroutineService CoroutineService { get; set; }

    [Inject]
    public ServerCommunicator ServerCommunicator { get; set; }
    #endregion

    #region Secrets and Tokens

    /// <summary>
    /// Gets a Secret key for web service communication.
    /// </summary>
    public string SecretKey { get; private set; }

    /// <summary>
    /// Gets a Session Token for web service communication.
    /// </summary>
    public string SessionToken { get; private set; }

    /// <summary>
    /// Gets a Business token for web service communication.
    /// </summary>
    public string BusinessToken { get; private set; }

    /// <summary>
    /// Returns the latest player state sent by the server.
    /// </summary>
    public Player LatestPlayerImage { get; private set; }

    /// <summary>
    /// Returns the latest player island state sent by the server.
    /// </summary>
    public PlayerIsland LatestPlayerIslandImage { get; private set; }
    #endregion

    #region Public Methods
    public void Initialize()
    {
        ServerCommunicator.OnTimeout += OnTimeoutCalled;
        ServerCommunicator.OnCompleteConnectionFailure += OnCompleteConnectionFailureCalled;
        ServerCommunicator.OnOutOfSync += OnOutOfSyncCalled;
    }

    private Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType CalculatePlatformType()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WebGLPlayer:
                return Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType.Facebook;
            case RuntimePlatform.WindowsPlayer:
                return Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType.Facebook;
            case RuntimePlatform.IPhonePlayer:
                return Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType.IPhonePlayer;
            case RuntimePlatform.Android:
                return Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType.Android;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsEditor:
                {
                    Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType platform = GetEditorPlatformType();
                    return platform;
                }
            default:
                return Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType.Unknown;
        }
    }

    private Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType GetEditorPlatformType()
    {
#if UNITY_EDITOR
        return (Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType)UnityEditor.EditorPrefs.GetInt("EDIT_PlatformType");
#else
        return Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType.Unknown;
#endif
    }

    /// <summary>
    /// Sends the AppsFlyer attribution data to the server.
    /// </summary>
    /// <param name="appsFlyerId"></param>
    /// <param name="gameVersion"></param>
    /// <param name="rawAttributionData"> Is a JSon string of attribution data that was passed from AppsFlyer.</param>
    public void SetAttributionData(int gameVersion, string appsFlyerId, string rawAttributionData, Action<SetAttributionDataResponse> callback = null)
    {
        const string urlSuffix = "v3.3/change/attributiondata";
        Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType platformType = CalculatePlatformType();
        var request = new SetAttributionDataRequest(SecretKey,
            SessionToken,
            BusinessToken,
            appsFlyerId,
            rawAttributionData,
            gameVersion,
            platformType);
        byte[] rawData = SerializeRequest(request);

        List<Action<SetAttributionDataResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        IEnumerator enumerator = ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions, 0);
        CoroutineService.StartCoroutine(enumerator);
    }

    public void Login(string UID, string GCID, string DeviceToken, string FBID, string FBName, string email, string language, string[] FriendFBIDs, string gameVersion, string businessToken, Action<LoginResponse> callback = null)
    {
        MideRel.Logs.JellyLog.Log("Started Login on: {0} with device token {1}", MideRel.Logs.LogLevelType.Log, Time.time, DeviceToken);
        _storedCacheIndex = -1;

        Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType platformType = CalculatePlatformType();
        if (!string.IsNullOrEmpty(GCID))
        {
            GCID = GCID.Replace(":", string.Empty);
        }
        string AccessToken = MideRel.JellyServiceLocator.PirateKingsFacebook.AccessTokenString;
        Debug.Log("[CKMCLIENT]::Login> FBID=" + FBID + " DeviceToken=" + DeviceToken);
        var request = new Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest(
            UID,
            GCID,
            FBID,
            DeviceToken,
            FBName,
            System.Convert.ToInt32(gameVersion),
            platformType,
            FriendFBIDs,
            email,
            language,
            businessToken,
            AccessToken);

        byte[] rawData = SerializeRequest(request);

        List<Action<LoginResponse>> callbackActions = GenerateCallbacksList<LoginResponse>(OnLoginResponseHandler, callback, LoginResponsePirateAvatarHandler);

        const string urlSuffix = "v5.0/login";

        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions, 1));
    }
    #region SpinWheel

    public void SpinWheel(int multiplier, BetWheelCampaignType campaignType, int expectedResult = -1, Action<SpinWheelResponse> callback = null)
    {
        var request = new SpinWheelRequest(
            multiplier,
            SecretKey,
            SessionToken,
            BusinessToken,
            expectedResult,
            campaignType
            );
        byte[] rawData = SerializeRequest(request);

        List<Action<SpinWheelResponse>> callbackActions = GenerateCallbacksList<SpinWheelResponse>(
            SpinWheelResponsePirateAvatarHandler,
            SpinWheelResponseHandler,
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v5.0/spin/wheel";

        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(
            urlSuffix,
            rawData,
            callbackActions,
            1));
    }
    #endregion
    #region player Statistics

    public void GetStatistics(Action<GetStatisticsResponse> callback = null)
    {
        var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<GetStatisticsResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/stats/get";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion player Statistics

    #region Pirate Avatars

    public void SetCurrentPlayerPirateAvatar(string avatarId, Action<SetCurrentPlayerPirateAvatarResponse> callback = null)
    {
        if (string.IsNullOrEmpty(avatarId))
        {
            string stackTrace = Environment.StackTrace;
            Debugger.Log("CKMClient::SetCurrentPlayerPirateAvatar() pirateAvatarId == null\n" + stackTrace, Debugger.LogLevelType.Error);
            SetCurrentPlayerPirateAvatarResponse errorResponse = new SetCurrentPlayerPirateAvatarResponse();
            errorResponse.ErrorCode = ErrorCodeType.InvalidRequest;
            callback.SafeInvoke(errorResponse);
            return;
        }

        var request = new SetCurrentPlayerPirateAvatarRequest(SecretKey, SessionToken, BusinessToken, avatarId);
        byte[] rawData = SerializeRequest(request);

        List<Action<SetCurrentPlayerPirateAvatarResponse>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v3.4/mypirates/set";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void ReportSpecialWheelTutorialEnd()
    {

    }

    public void GetAvailablePirateAvatarsList(Action<GetAvailablePirateAvatarsListResponse> callback = null)
    {
        var request = new GetAvailablePirateAvatarsListRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<GetAvailablePirateAvatarsListResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.4/mypirates/get";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void BuyPirateAvatar(Action<BuyPirateAvatarResponse> callback = null)
    {
        var request = new BuyPirateAvatarRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<BuyPirateAvatarResponse>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            BuyPirateAvatarResponseHandler,
            callback);

        const string urlSuffix = "v3.4/mypirates/buychest";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Pirate Avatars

    #region Leaderboard

    public void GetLeaderboardData(Action<LeaderboardData> callback = null)
    {
        var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<LeaderboardData>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/leaderboards/get";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Leaderboard

    #region Island Items
    public void UpgradeIslandItem(IslandItemType toUpgrade, Action<BuildResponse> callback = null)
    {
        var request = new IslandItemRequest(SecretKey, SessionToken, BusinessToken, toUpgrade.ToString());
        byte[] rawData = SerializeRequest(request);

        List<Action<BuildResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/island/upgrade";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Island Items

    #region Loyalty

    public void SetReferral(string referral, string deepLink, string subPublisher, Action<BaseServerResponse> callback = null)
    {
        string platformTypeValue = "0";
        switch (Application.platform)
        {
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
                {
                    platformTypeValue = "Facebook";
                    break;
                }
            case RuntimePlatform.IPhonePlayer:
                {
                    platformTypeValue = "IPhonePlayer";
                    break;
                }
            case RuntimePlatform.Android:
                {
                    platformTypeValue = "Android";
                    break;
                }
        }

        var request = new SetReferralRequest(SecretKey, SessionToken, BusinessToken, referral, deepLink, subPublisher, platformTypeValue);
        byte[] rawData = SerializeRequest(request);

        List<Action<BaseServerResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/change/referral";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion

    #region Push Notifications

    public void SetPushNotifications(bool isEnabled, Action<BaseServerResponse> callback = null)
    {
        var request = new SetPushRequest(SecretKey, SessionToken, BusinessToken, isEnabled.ToString());
        byte[] rawData = SerializeRequest(request);

        List<Action<BaseServerResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/change/notification";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Push Notifications

    #region Facebook Purchases

    public void InitFacebookPurchase(string premiumItemId, Action<FacebookPrePurchaseResponse> callback = null)
    {
        var request = new FBPremiumInitRequest(SecretKey, SessionToken, BusinessToken, premiumItemId);
        byte[] rawData = SerializeRequest(request);

        List<Action<FacebookPrePurchaseResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/facebook/purchase/init";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void GetFacebookPurchaseStatus(string purchaseRequestId, bool isLongPoll, Action<InAppPurchaseResponse> callback = null)
    {
        var request = new FBPremiumStatusRequest(SecretKey, SessionToken, BusinessToken, purchaseRequestId);
        byte[] rawData = SerializeRequest(request);

        List<Action<InAppPurchaseResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/facebook/purchase/status";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Facebook Purchases

    #region Close Island

    public IPromise<FinishIslandResponse> CompleteIslandRequest(string[] friendsIds)
    {
        Promise<FinishIslandResponse> result = new Promise<FinishIslandResponse>();

        var request = new FriendsListRequest(SecretKey, SessionToken, BusinessToken, friendsIds);
        byte[] rawData = SerializeRequest(request);

        List<Action<FinishIslandResponse>> callbackActions = GenerateCallbacksList<FinishIslandResponse>(
            OnFinishIslandResponseHandler,
            (response) =>
            {
                result.Resolve(response);
            });

        const string urlSuffix = "v5.1/island/finish";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));

        return result;
    }

    public void RepairIslandItem(IslandItemType toRepair, Action<BuildResponse> callback = null)
    {
        var request = new IslandItemRequest(SecretKey, SessionToken, BusinessToken, toRepair.ToString());
        byte[] rawData = SerializeRequest(request);

        List<Action<BuildResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v5.0/island/repair";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion Close Island

    #region Attack

    public void AttackRandom(IslandItemType toAttack, Action<AttackResponse> callback = null)
    {
        var request = new IslandItemRequest(SecretKey, SessionToken, BusinessToken, toAttack.ToString());
        byte[] rawData = SerializeRequest(request);

        List<Action<AttackResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, OnAttackResponse, callback);

        const string urlSuffix = "v3.2/attack/random";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void AttackFriend(string friendSecretKey, IslandItemType toAttack, Action<AttackResponse> callback = null)
    {
        var request = new AttackFriendRequest(SecretKey, SessionToken, BusinessToken, friendSecretKey, toAttack.ToString());
        byte[] rawData = SerializeRequest(request);

        List<Action<AttackResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, OnAttackResponse, callback);

        const string urlSuffix = "v4.0/attack/friend";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void AttackRevenge(int RevengeIndex, IslandItemType toAttack, Action<AttackResponse> callback = null)
    {
        var request = new AttackRevengeRequest(SecretKey, SessionToken, BusinessToken, RevengeIndex.ToString(), toAttack.ToString());
        byte[] rawData = SerializeRequest(request);

        List<Action<AttackResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, OnAttackResponse, callback);

        const string urlSuffix = "v3.2/attack/revenge";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    private void OnAttackResponse(AttackResponse response)
    {
        AttackResponse.SafeInvoke(response);
    }

    #endregion Attack

    #region Steal

    public void Steal(byte StealIndex, string[] friendFBIDs, Action<StealResponse> callback = null)
    {
        var request = new StealRequest(SecretKey, SessionToken, BusinessToken, StealIndex, friendFBIDs);
        byte[] rawData = SerializeRequest(request);

        List<Action<StealResponse>> callbackActions = GenerateCallbacksList(
            StealResponsePirateAvatarHandler,
            GenericResponseHandler,
            OnStealResponse,
            callback);

        const string urlSuffix = "v3.2/attack/steal";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    private void OnStealResponse(StealResponse response)
    {
        StealResponse.SafeInvoke(response);
    }

    #endregion Steal

    #region View Islands

    public void ViewRevengeIsland(int RevengeIndex, Action<ViewIslandResponse> callback = null)
    {
        var request = new ViewRevengeIslandRequest(SecretKey, SessionToken, BusinessToken, RevengeIndex.ToString());
        byte[] rawData = SerializeRequest(request);

        List<Action<ViewIslandResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/island/view/revenge";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void ViewPlayerIsland(string playerSecretKey, Action<ViewIslandResponse> callback = null)
    {
        var request = new ViewPlayerIslandRequest(SecretKey, SessionToken, BusinessToken, playerSecretKey);
        byte[] rawData = SerializeRequest(request);

        List<Action<ViewIslandResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/island/view";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void ViewNewsPlayerIsland(int newsIndex, Action<ViewIslandResponse> callback = null)
    {
        var request = new ViewNewsIslandRequest(SecretKey, SessionToken, BusinessToken, newsIndex.ToString());
        byte[] rawData = SerializeRequest(request);

        List<Action<ViewIslandResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/island/view/news";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion View Islands

    #region Slot Machine

    public void GetSlotMachineSpinsAmount(Action<GetSlotSpinsAmountResponse> callback = null)
    {
        var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<GetSlotSpinsAmountResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/spin/slot/get";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void SpinSlotMachine(Action<SlotSpinResponse> callback = null, SlotMachineResultType expectedResult = SlotMachineResultType.None, bool isSlotCampaign = false)
    {
        var request = new SlotSpinRequest(SecretKey, SessionToken, BusinessToken, expectedResult, isSlotCampaign);
        byte[] rawData = SerializeRequest(request);

        List<Action<SlotSpinResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/spin/slot";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void OpenChest(Action<OpenChestResponse> callback = null)
    {
        var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<OpenChestResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/slot/chest";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Slot Machine

    #region Promo Popup
    public void GetPromoPopupsList(int daysSinceLastLogin, int clientVersion, Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.GetPromoPopupsResponse> callback)
    {
        const string urlSuffix = "v1.0/promoPopups/get";
        Assets.Scripts.Web_Service.ServerObjects.Requests.LoginRequest.PlatformType platformType = CalculatePlatformType();
        var request = new PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.GetPromoPopupsListRequest(daysSinceLastLogin, clientVersion, platformType, SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);
        List<Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.GetPromoPopupsResponse>>
            callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion promo Popup

    #region App Store Bucks
    public void HandleAppStorePurchase(string itemId, string transactionId, TriggeredPremiumStoreSaleType saleType, Action<InAppPurchaseResponse> callback = null)
    {
        var request = new AppStorePurchaseRequest(SecretKey, SessionToken, BusinessToken, itemId, transactionId, saleType);
        byte[] rawData = SerializeRequest(request);

        List<Action<InAppPurchaseResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/appstore";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void HandleGoogleStorePurchase(string itemId, string receipt, string signature, TriggeredPremiumStoreSaleType saleType, Action<InAppPurchaseResponse> callback = null)
    {
        var request = new GooglePlayPurchaseRequest(SecretKey, SessionToken, BusinessToken, itemId, string.Format("{0}-!-!-!{1}", receipt, signature), saleType);
        byte[] rawData = SerializeRequest(request);

        List<Action<InAppPurchaseResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/googlestore";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void GetPremiumItemInfo(string itemId, Action<InAppPurchaseResponse> callback = null, float callDelay = 0f)
    {
        var request = new PremiumItemInfoRequest(SecretKey, SessionToken, BusinessToken, itemId);
        byte[] rawData = SerializeRequest(request);

        List<Action<InAppPurchaseResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/shop/info";

        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCallWithDelay(urlSuffix, rawData, callbackActions, 0, RETRY_MIN_DELAY));
    }

    #endregion App Store Bucks

    #region Settings

    public void ChangePlayerSettings(byte newFlag, byte newAvatar, Action<BaseServerResponse> callback = null)
    {
        var request = new ChangeSettingsRequest(SecretKey, SessionToken, BusinessToken, newFlag.ToString(), newAvatar.ToString());
        byte[] rawData = SerializeRequest(request);

        List<Action<BaseServerResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/change/settings";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void ChangePlayerName(string newName, byte newAvatar, Action<EnterNameResponse> callback = null)
    {
        var request = new ChangeNameRequest(SecretKey, SessionToken, BusinessToken, newName, newAvatar.ToString());
        byte[] rawData = SerializeRequest(request);

        List<Action<EnterNameResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/change/name";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion Settings

    #region Promo Code
    public void UsePromoCode(string promoCode, Action<PromoCodeResponse> callback = null)
    {
        const string urlSuffix = "promo/use";

        List<Action<PromoCodeResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        CoroutineService.StartCoroutine(
            ServerCommunicator.WebServiceCall<PromoCodeResponse>(
                urlSuffix,
                null,
                callbackActions,
                0,
                0,
                SecretKey, promoCode));
    }
    #endregion Promo Code

    #region Cheat

    public void Cheat(Action<BaseServerResponse> callback = null)
    {
        var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<BaseServerResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/cheat";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Cheat

    #region Invite

    public void ReceiveFullInviteBonus(Action<BaseServerResponse> callback = null)
    {
        var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<BaseServerResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/invite/complete";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Invite

    #region Video Offer

    public void ReceiveVideoOfferChest(int retryCount, RewardedVideoPlacementType placementType,
        Action<VideoBonusClaimResponse> callback = null, int? outOfSpinsFunnelIndex = null)
    {
        VideoBonusClaimRequest request = new VideoBonusClaimRequest(SecretKey, SessionToken, BusinessToken, retryCount, placementType, outOfSpinsFunnelIndex);
        byte[] rawData = SerializeRequest(request);

        List<Action<VideoBonusClaimResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.5/incentivized/video/claimbonus";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void ReceiveVideoOfferStealIslandHint(Action<VideoStealIslandHintResponse> callback = null)
    {
        BasePlayerRequest request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<VideoStealIslandHintResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.5/incentivized/video/getStealHint";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void ReceiveVideoOfferDoubleHitPowerup(Action<BaseServerResponse> callback = null)
    {
        BasePlayerRequest request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<BaseServerResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.3/powerups/DoubleHit";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Video Offer

    #region Island Points

    public void UpgradeCompletedIsland(byte islandIndex, Action<UpgradeCompleteIslandResponse> callback = null)
    {
        var request = new UpgradeCompletedIslandRequest(SecretKey, SessionToken, BusinessToken, islandIndex);
        byte[] rawData = SerializeRequest(request);

        List<Action<UpgradeCompleteIslandResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/island/completed/upgrade";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void ClaimCompletedIsland(Action<ClaimCompleteIslandsBucketResponse> callback = null)
    {
        var request = new BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<ClaimCompleteIslandsBucketResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.2/island/completed/claim";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion Island Points

    #region Set Chat Language
    public void SetLanguage(string language, Action<SetLanguageResponse> callback = null)
    {
        var request = new SetLanguageRequest(language, SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);
        List<Action<SetLanguageResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);
        const string UrlSuffix = "v3.5/set/language";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(UrlSuffix, rawData, callbackActions));
    }

    public void GetLanguage(Action<GetLanguageResponse> callback = null)
    {
        var request = new GetLanguageRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);
        List<Action<GetLanguageResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);
        const string UrlSuffix = "v3.5/get/language";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(UrlSuffix, rawData, callbackActions));
    }
    #endregion Set Chat Language

    #region Blue Logic
    #region Friends Connector
    public void GetFriends(long unixTimeStamp, Action<GetFriendsResponse> callback = null)
    {
        var request = new GetFriendsRequest(SecretKey, SessionToken, BusinessToken, unixTimeStamp);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/friendsConnector/getFriends";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void GetPlayerByCode(string playerCode, Action<GetPlayerByCodeResponse> callback = null)
    {
        var request = new GetPlayerByCodeRequest(SecretKey, SessionToken, BusinessToken, playerCode);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/friendsConnector/getPlayerByCode";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }


    public void GetFriendRequests(Action<GetFriendRequestsResponse> callback)
    {
        var request = new GetFriendRequests(SecretKey, SessionToken, BusinessToken);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/friendsConnector/getFriendRequests";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }


    public void SendFriendRequest(string inviteeSecretKey, Action<BaseServerResponse> callback = null)
    {
        var request = new Web_Service.ServerObjects.Requests.SendFriendInviteRequest(SecretKey, SessionToken, BusinessToken, inviteeSecretKey);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/friendsConnector/sendFriendRequest";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void DeclineFriendRequest(string friendSecretKey, Action<DeclineFriendResponse> callback)
    {
        var request = new DeclineFriendRequest(SecretKey, SessionToken, BusinessToken, friendSecretKey);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/friendsConnector/DeclineFriendRequest";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void RemoveFriend(string friendSecretKey, Action<RemovePlayerResponse> callback)
    {
        var request = new RemovePlayerRequest(SecretKey, SessionToken, BusinessToken, friendSecretKey);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/friendsConnector/removeFriend";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void ApproveFriendRequest(string friendSecretKey, Action<ApproveFriendResponse> callback)
    {
        var request = new AprovedFriendRequest(SecretKey, SessionToken, BusinessToken, friendSecretKey);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/friendsConnector/approveFriendRequest";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Friends Connector

    #region Player Share Link
    public void GetPlayerShareLink(PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.GetPlayerShareLinkRequest.ShareLinkType linkType,
        Action<GetPlayerShareLinkResponse> callback = null)
    {
        var request = new PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.GetPlayerShareLinkRequest(SecretKey, SessionToken, BusinessToken, linkType);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.0/links/getShareURL";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion Player Share Link

    #region Island Shop

    public void GetIslandShopSaleItems(Action<GetIslandShopSaleItemsResponse> callback = null)
    {
        var request = new Assets.Scripts.Web_Service.ServerObjects.Requests.BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v4.1/island/sale/items";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Island Shop

    #region Tournament

    public void GetTournaments(Action<GetTournamentsResponse> callback)
    {
        var request = new GetTournamentsRequest(SecretKey, SessionToken, BusinessToken);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v6.0/tournaments/tournaments/get";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void GetTournamentLeaderboard(string tournamentId, Action<GetTournamentLeaderboardResponse> callback)
    {
        var request = new GetTournamentLeaderboardRequest(SecretKey, SessionToken, BusinessToken, tournamentId);
        byte[] rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v5.0/tournaments/leaderboard/get";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Tournament

    #region Tournament Claim

    public void ClaimTournament(string tournamentId, Action<BaseServerResponse> callback)
    {
        var request = new GetTournamentLeaderboardRequest(SecretKey, SessionToken, BusinessToken, tournamentId);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v5.0/tournaments/claim";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Tournament Claim

    #region Tutorial

    public void ClaimTutorial(Action<BaseServerResponse> callback)
    {
        var request = new Assets.Scripts.Web_Service.ServerObjects.Requests.BasePlayerRequest(SecretKey, SessionToken, BusinessToken);
        var rawData = SerializeRequest(request);

        var callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v5.0/end/wheelTutorial";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Tutorial

    #region Pirate Powerups
    public void GetPowerups(Action<PowerupsDataResponse> callback = null)
    {
        var request = new PowerupsDataRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<PowerupsDataResponse>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v3.6/powerups/getItems";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion

    #region Gifting

    public void GetGiftData(Action<GetGiftDataResponse> callback)
    {
        var request = new Web_Service.ServerObjects.Requests.GetGiftDataRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<GetGiftDataResponse>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v3.6/gifting/getGiftData";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion

    #region Pirate Gifts

    public void GetGifts(Action<Web_Service.ServerObjects.Responses.GetGiftsResponse> callback)
    {
        var request = new Web_Service.ServerObjects.Requests.GetGiftsRequest(SecretKey, SessionToken, BusinessToken);
        byte[] rawData = SerializeRequest(request);

        List<Action<Web_Service.ServerObjects.Responses.GetGiftsResponse>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v3.6/gifting/getGifts";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Pirate Gifts

    #region Quests

    public void GetPirateQuests(Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.GetPirateQuestsRespose> callback)
    {
        PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.GetPirateQuestsRequest request = new PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.GetPirateQuestsRequest(SecretKey, SessionToken, BusinessToken);

        byte[] rawData = SerializeRequest(request);

        List<Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.GetPirateQuestsRespose>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v4.2/quests/get";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void SkipPirateQuest(string questId, Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.SkipPirateQuestResponse> callback)
    {
        PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.SkipPirateQuestRequest request
            = new PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.SkipPirateQuestRequest(SecretKey, SessionToken, BusinessToken, questId);

        byte[] rawData = SerializeRequest(request);

        List<Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.SkipPirateQuestResponse>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v4.2/quests/skip";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    public void ClaimPirateQuest(string questId, Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.ClaimPirateQuestResponse> callback)
    {
        PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.SkipPirateQuestRequest request
            = new PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.SkipPirateQuestRequest(SecretKey, SessionToken, BusinessToken, questId);

        byte[] rawData = SerializeRequest(request);

        List<Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.ClaimPirateQuestResponse>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v4.2/quests/claim";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion Quests

    #region Send Gift Box
    public void SendGiftBox(string giftId, List<Web_Service.ServerObjects.DataObjects.GiftPlayer> players, Action<PirateKings.Web_Service.ServerObjects.Responses.SendGiftBoxResponse> callback)
    {
        Web_Service.ServerObjects.Requests.SendGiftBoxRequest request = new Web_Service.ServerObjects.Requests.SendGiftBoxRequest(
            giftId,
            players,
            SecretKey,
            SessionToken,
            BusinessToken);

        byte[] rawData = SerializeRequest(request);

        List<Action<PirateKings.Web_Service.ServerObjects.Responses.SendGiftBoxResponse>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v3.6/gifting/sendGiftBox";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion Send Gift Box

    #region Claim Gift
    public void ClaimGift(string giftId, Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.ClaimGiftResponse> callback)
    {
        PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.ClaimGiftRequest request = new PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.ClaimGiftRequest(
            giftId,
            SecretKey,
            SessionToken,
            BusinessToken);

        byte[] rawData = SerializeRequest(request);

        List<Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.ClaimGiftResponse>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v3.6/gifting/claimGift";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion Claim Gift

    #region Send Fourth Shield

    public void SendFourthShield(string friendSecretKey, Action<BaseServerResponse> callback = null)
    {
        PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.SendFourthShieldRequest request = new PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.SendFourthShieldRequest(
            friendSecretKey,
            SecretKey,
            SessionToken,
            BusinessToken);

        byte[] rawData = SerializeRequest(request);

        List<Action<BaseServerResponse>> callbackActions = GenerateCallbacksList(GenericResponseHandler, callback);

        const string urlSuffix = "v3.6/gifting/sendFourthShield";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }
    #endregion Send Fourth Shield

    #region Shop - Sales

    public void ReportSalesShown(PirateKings.Assets.Scripts.Web_Service.ServerObjects.Types.TriggeredPremiumStoreSaleType saleType, Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.ReportSalesShownResponse> callback = null)
    {
        PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.ReportSalesShownRequest request = new PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests.ReportSalesShownRequest(
            saleType,
            SecretKey,
            SessionToken,
            BusinessToken);

        byte[] rawData = SerializeRequest(request);

        List<Action<PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses.ReportSalesShownResponse>> callbackActions = GenerateCallbacksList(
            GenericResponseHandler,
            callback);

        const string urlSuffix = "v4.0/shop/saleshown";
        CoroutineService.StartCoroutine(ServerCommunicator.WebServiceCall(urlSuffix, rawData, callbackActions));
    }

    #endregion Shop - Sales

    #region Utilities

    /// <summary>
    /// Serializes the request object and returns the binary data.
    /// </summary>
    private static byte[] SerializeRequest(object request)
    {
        string rawRequest = JsonConvert.SerializeObject(request);
        Debugger.Log("Sending request:\n" + rawRequest, Debugger.LogLevelType.Log);
        return Encoding.UTF8.GetBytes(rawRequest);
    }

    public void FakeResponse<T>(T response) where T : BaseServerResponse
    {
        GenericResponseHandler(response);
    }
    #endregion Utilities
    #endregion Blue Logic
    #endregion Public Methods

    #region Response Handlers

    private void SpinWheelResponsePirateAvatarHandler(SpinWheelResponse spinWheelResponse)
    {
        MideRel.JellyServiceLocator.PirateAvatarResponseHandler.HandleSpinWheelResponse(spinWheelResponse);
    }

    private void SpinWheelResponseHandler(SpinWheelResponse response)
    {
        SpinWheelResponse.SafeInvoke(response);
    }

    private void StealResponsePirateAvatarHandler(StealResponse stealResponse)
    {
        MideRel.JellyServiceLocator.PirateAvatarResponseHandler.HandleStealResponse(stealResponse);
    }

    private void LoginResponsePirateAvatarHandler(LoginResponse response)
    {
        MideRel.JellyServiceLocator.PirateAvatarResponseHandler.HandleLoginResponse(response);
    }

    private void BuyPirateAvatarResponseHandler(BuyPirateAvatarResponse response)
    {
        MideRel.JellyServiceLocator.PirateAvatarResponseHandler.HandleBuyPirateAvatarResponse(response);
    }

    private void GenericResponseHandler<T>(T response) where T : BaseServerResponse
    {
        MideRel.JellyServiceLocator.PirateAvatarResponseHandler.HandleGenericResponse(response);
        RaiseResponse(response);
    }

    private void OnFinishIslandResponseHandler(FinishIslandResponse response)
    {
        if (!response.IsValid)
        {
            MideRel.JellyServiceLocator.TraceLogManager.WriteEntry("Received null economy on finish-island.", "Main");
        }
        else
        {
            MideRel.JellyServiceLocator.TraceLogManager.WriteEntry("Got new wheel economy", "Main");
        }

        // Send notifications.

        OnPlayerIslandLevelChanged.SafeInvoke();

        // Handle callback with standard response flow.
        RaiseResponse(response);
    }

    /// <summary>
    /// This gets only called from the login hanlder of the ckmclient so we know for certain this is the login
    /// response.
    /// </summary>
    /// <param name="loginResponse"></param>
    private void OnLoginResponseHandler(LoginResponse loginResponse)
    {
        if (loginResponse == null)
        {
            Debugger.Log("Received null login response!!!", Debugger.LogLevelType.Error);
            return;
        }

        List<string> errors = loginResponse.GetErrors();
        if (errors.IsNullOrEmpty())
        {
            loginResponse.RecalculateCreateDate();

            SecretKey = loginResponse.Key;
            SessionToken = loginResponse.SessionToken;
            BusinessToken = MideRel.JellyServiceLocator.PirateKingsFacebook.BusinesToken;

            if (loginResponse.IsValid)
            {
                _storedCacheIndex = loginResponse.PlayerState.CacheIndex;
                Debugger.Log("New stored cache index received: " + _storedCacheIndex, Debugger.LogLevelType.Log);
                Debugger.Log("User Data: secret key and session token received", Debugger.LogLevelType.Log);

                LogAttributionData(loginResponse.AttributionData);
            }
        }
        else
        {
            string formattedErrors = "Login erros:\n";
            foreach (string error in errors)
            {
                formattedErrors = formattedErrors + "\t" + error;
            }
            MideRel.JellyServiceLocator.TraceLogManager.WriteEntry(formattedErrors, "Main");
        }

        ValidatePremiumPackages(loginResponse);

        // Handle callback with standard response flow.
        RaiseResponse(loginResponse);
    }

    private void ValidatePremiumPackages(LoginResponse loginResponse)
    {
        PremiumItemIdToLower(loginResponse.CashStorePremiumPackage);
        PremiumItemIdToLower(loginResponse.SpinStorePremiumPackage);
        PremiumItemIdToLower(loginResponse.OutOfCashPremiumPackage);
        PremiumItemIdToLower(loginResponse.OutOfSpinsPremiumPackage);
        PremiumItemIdToLower(loginResponse.SlotTokensPremiumPackage);

        if (loginResponse.CashStorePremiumPackage != null)
        {
            loginResponse.CashStorePremiumPackage.PopulateExtraData();
        }

        if (loginResponse.SpinStorePremiumPackage != null)
        {
            loginResponse.SpinStorePremiumPackage.PopulateExtraData();
        }
    }

    private static void PremiumItemIdToLower(ClientPremiumPackage premiumPackage)
    {
        if (premiumPackage == null || premiumPackage.Items.IsNullOrEmpty())
        {
            return;
        }

        foreach (PremiumItem item in premiumPackage.Items)
        {
            item.ID = item.ID.ToLowerInvariant();
        }
    }

    private static void LogAttributionData(DynamicParameter[] parameters)
    {
        if (parameters.IsNullOrEmpty())
        {
            return;
        }

        StringBuilder builder = new StringBuilder();
        builder.AppendLine("Attribution Data:");

        foreach (DynamicParameter parameter in parameters)
        {
            if (parameter == null)
            {
                continue;
            }

            builder.AppendLine(string.Format("{0} : {1}", parameter.Name, parameter.Value));
        }

        Debugger.Log(builder.ToString(), Debugger.LogLevelType.Log);
    }

    #region Error Handling

    private void RaiseResponse(BaseServerResponse response)
    {
        if (response == null)
        {
            return;
        }

        if (!response.IsConnectionFailure)
        {
            if (response.ErrorCode == ErrorCodeType.SessionExpired && GUIManager.Instance != null)
            {
                response.ErrorCode = ErrorCodeType.SessionExpired;
                GUIManager.Instance.ShowMessagePopup(MessagePopup.PopupType.SessionExpired, false);
            }

            if (response.PlayerState != null)
            {
                LatestPlayerImage = response.PlayerState;
                _storedCacheIndex = response.PlayerState.CacheIndex;
                if (OnPlayerStateChanged != null)
                {
                    OnPlayerStateChanged(LatestPlayerImage);
                }
            }

            if (response.Island != null)
            {
                LatestPlayerIslandImage = response.Island;
                if (OnPlayerIslandChanged != null)
                {
                    OnPlayerIslandChanged(response.Island);
                }
            }

            if (!response.IsValid)
            {
                Debugger.Log(string.Format("Received error from server: {0}", response.ErrorCode),
                    Debugger.LogLevelType.Warn);
            }
        }

        if (OnServerResponse != null)
        {
            OnServerResponse(response);
        }
    }

    #endregion Error Handling

    #endregion Response Handlers

    #region Generic Methods

    private List<Action<T>> GenerateCallbacksList<T>(params Action<T>[] callbacks) where T : BaseServerResponse
    {
        List<Action<T>> callbacksList = new List<Action<T>>();
        foreach (Action<T> callback in callbacks)
        {
            if (callback != null)
            {
                callbacksList.Add(callback);
            }
        }

        return callbacksList;
    }

    #endregion Generic Methods

    #region Event Handling

    private void OnTimeoutCalled()
    {
        if (OnTimeout != null)
        {
            OnTimeout();
        }
    }

    private void OnOutOfSyncCalled()
    {
        if (OnOutOfSync != null)
        {
            OnOutOfSync();
        }
    }

    private void OnCompleteConnectionFailureCalled()
    {
        if (OnCompleteConnectionFailure != null)
        {
            OnCompleteConnectionFailure();
        }
    }

    private void OnLevelWasLoaded()
    {
        OnServerResponse = null;
        OnCompleteConnectionFailure = null;
        OnPlayerStateChanged = null;
        OnPlayerIslandChanged = null;
        OnServerChange = null;
        OnOutOfSync = null;
        OnTimeout = null;
    }

    #endregion Event Handling

    #region IDisposable

    public void Dispose()
    {
        OnLevelWasLoaded();
    }

    #endregion IDisposable
}
