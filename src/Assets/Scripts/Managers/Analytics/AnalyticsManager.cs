/*
 * Collects gameplay, store, social and session telemetry as named events and player-profile
 * updates, and passes them to pluggable analytics senders. Init runs on each login. On its first
 * successful run it subscribes OnPreEvent and then every IAnalyticsSender to the static delegates.
 * On every run it rebuilds SuperProperties from the login response and pushes set, set-once and
 * union profile requests. Every public Log method builds a dictionary keyed by enum member names
 * and sends it through LogComplexEvent or LogSimpleEvent, so OnPreEvent refreshes balances and
 * counters in SuperProperties before the senders' handlers see the event. Static fields carry
 * state between paired calls (session start and end, store open and close, attack or steal start
 * and end, daily bonus enter and exit, gift screen open and close), so the opening call must come
 * first.
 */
using System;
using System.Collections.Generic;
using MideRel;
using MideRel.Configuration.BuiltIn;
using MideRel.Configuration.Data;
using MideRel.Extensions;
using PirateKings;
using Web_Service.ServerObjects.DataObjects;
using PirateKings.Assets.Scripts.GameFlow.Shop;
using PirateKings.Assets.Scripts.Managers.Analytics;
using PirateKings.Assets.Scripts.Web_Service;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.PirateQuests;
using PirateKings.Framework.Services;
using PirateKings.InAppPurchase;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.Gifting;
using PirateKings.Managers.IncentiveManager;
using PirateKings.Web_Service.ServerObjects.Responses;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using Assets.Scripts.Web_Service;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups;
using PirateKings.Framework.DataTypes.Tournaments;
using UnityEngine;
using ShieldActionType = PirateKings.Assets.Scripts.Managers.Analytics.ShieldActionType;
using PirateGiftStatus = Web_Service.ServerObjects.DataObjects.GiftData.GiftStatusType;

/// <summary>
/// All state here is static and lives for the whole process. Values survive from one login to the
/// next unless a method below resets them explicitly.
/// </summary>
public static class AnalyticsManager
{
    /// <summary>
    /// Keys of the event parameter dictionaries. GetParamName uses the member name as written, so
    /// renaming a member changes the key every sender receives. That includes odd spellings such as
    /// InAppDiscountPrecent or remainingVideoBonuses.
    /// </summary>
    public enum AnalyticsParams
    {
        UserPlaceInGlobalLeaderboard,
        UserPlaceInFriendsLeaderboard,
        UserPlaceInLeaderboard,
        SeenAllLists,
        InAppTrigger,
        InAppTriggerData,
        VideoOfferRequested,
        VideoOfferAvailable,
        VideoOfferComplete,
        VideoOfferOpportunity,
        VideoOfferOpportunityInSession,
        CoinsBalance,
        DailyBonusSlotMachinePrize,
        DailyBonusChestPrize,
        EventNumber,
        IslandLevel,
        AttackIslandLevel,
        StealIslandLevel,
        IslandItemType,
        AttackItemType,
        IslandItemLevel,
        AttackItemLevel,
        IslandItemId,
        AttackItemId,
        AttackDuration,
        AttackedUserStars,
        AttackOpenFriendsList,
        AttackOpenRevengeList,
        AttackViewIsland,
        StoreItemId,
        InAppItemId,
        FbButtonId,
        Trigger,
        DailyHasFreeSpin,
        DailyCanOpenChest,
        DailyUsedFreeSpin,
        DailyOpenedChest,
        DailyIsFreeCoin,
        DailySpinButtonId,
        DailyLockedChestNumberOfDaysLeft,
        AttackedUserType,
        AttackResult,
        WasAfterDisconnection,
        UserStars,
        StealIslandId,
        StealFromCashKing,
        LeaderboardUserType,
        PlaceInLeaderboard,
        InviteButtonId,
        InviteSent,
        NumberOfInvites,
        ErrorId,
        TotalInAppItemsBought,
        SpinResult,
        SpinId,
        PopupType,
        PopupTrigger,
        Condition,
        StackTrace,
        ErrorType,
        PopupActionTaken,
        InAppItemType,
        InAppData,
        FlagId,
        StoreOpenTrigger,
        StoreEligible,
        SessionLength,
        TotalSpinsInSession,
        AmountStolen,
        StolenFromFriend,
        StealDuration,
        SpinsAmount,
        TotalCashEarned,
        CashEarnedFromSlotMachine,
        CompleteIslandLevel,
        CashLeft,
        RatingValue,
        InvitedAll,
        PlayerHasName,
        InAppItemPrice,
        InAppItemOldPrice,
        InAppItemAmount,
        InAppDiscountPrecent,
        InAppFreeAmount,
        DefaultNameSkipped,
        PromoPopupId,
        PromoActionType,
        PromoTrigger,
        PromoActionTaken,
        PromoTimeInPop,
        SpinAmountStart,
        SrcScene,
        IsItemFix,
        IslandItemPrice,
        IslandAllItemsLevel,
        DefaultNameChanged,
        ShieldAmountStart,
        CashRateStart,
        PirateAmountStart,
        TotalClaimsInSession,
        TotalCashClaimed,
        ClaimAmount,
        CashBucketCapacity,
        IsBucketFullAtClaim,
        PirateIslandLevel,
        PirateLevel,
        PiratePrice,
        PirateCashRate,
        ExtraData,
        PublicID,
        TargetID,
        PromotionalExtraData,
        PredictedAmountStolen,
        StoreTriggerData,
        InAppItemSrc,
        PushNotificationId,
        AutoSpinID,
        TotalAutoSpinUsed,
        AutoSpinStopbyUser,
        ContinuousPress,
        AppLanguage,
        ConnectedToGC,
        PrizeType,
        ChestType,
        ChestTrigger,
        IsAvatarDuplicate,
        AvatarName,
        PreviousAvatarName,
        ChestID,
        PrizeAmount,
        ChestPrice,
        PopupTriggerData,
        PromoFailType,
        AdvertiserID,
        DailyOpenedPayTable,
        AvatarCreditsGained,
        DidFacebookConnection,
        GrantFriendPermissions,
        DisconnectFromFacebook,
        RemoveFriendPermissions,
        AvatarCreditsClaimed,
        IncentiveTrigger,
        Browser,
        FB_FriendPermissions,
        IncentiveProvider,
        RemoteUserID,
        IncentiveComplete,
        FB_MinAge,
        FB_MaxAge,
        UserCashRate,
        IsMine,
        NewsViewed,
        PreLoginMenuDuration,
        PreLoginLoadingDuration,
        VideosWatched,
        VideoAvailable,
        MainVideoCap,
        MainMenuCap,
        OutOfSpinsCap,
        DailyBonusCap,
        StoreType,
        InAppMultiplier,
        InAppPUDuration,
        remainingVideoBonuses,
        GiftOpenTrigger,
        Sendable_IDs,
        Sendable_ID,
        Screen_State,
        GiftableFriends,
        Number_Gifts_Sent,
        Sent_All,
        GiftID,
        Gift_Type_Amount,
        Gift_Amount,
        Sender_Public_ID,
        Total_Claimed_Gifts,
        Total_Sent_Gifts,
        Total_Friend_Sent,
        Gift_Total_spins_claimed,
        Gift_Total_cash_claimed,
        Gift_Total_shields_claimed,
        Gift_Total_coins_claimed,
        sendableID,
        Gift_New,
        Search,
        RecieverPublicID,
        UseRv,
        ShieldActionType,
        LinkID,
        ButtonID,
        MatiesSrc,
        NewRequests,
        PendingRequests,
        ScreenState,
        TotalMaties,
        InAppItemTypeAmount,
        SpecialOfferID,
        SpecialOfferTimer,
        IsOnSale,
        SaleItemID,
        SaleItemTimerLeft,
        SWType,
        SWClicks,
        SWSpins,
        SWResult,
        SWTotalCashEarned,
        IslandSaleCashAmount,
        QuestID,
        QuestRewardType,
        QuestRewardAmount,
        AllQuests,
        AttackType,
        ReDamaged,
        TournamentPointsEarned,
        IsTournament,
        TournamentID,
        IsLBLock,
        TournamentRank,
        TournamentTier,
        TournamentLBID,
        TournamentInformation,
        TournamentPrizeTypeAmount,
        TournamentScore,
        AttributionData,
        Type,
        TotalPromos,
        MultiplierUsed,
        SpinsUsed,
        Result,
        ItemAmount,
        MaxMultiplierAvailable,
        PreviousMultiplier,
        IsMultiplier
    }

    /// <summary>
    /// Operation kinds handed to OnPlayerDataChange handlers together with the changed values.
    /// </summary>
    public enum PlayerDataAction
    {
        Set,
        Set_Once,
        Add,
        Append,
        Union
    }

    /// <summary>
    /// Numbering starts at 1, so Spins is 2 and SpecialAvatar is 7. LogReceivedChest writes the
    /// member name rather than the number and handles Avatar and SpecialAvatar alike.
    /// </summary>
    public enum PrizeType
    {
        Cash = 1,
        Spins,
        Stars,
        Shields,
        Bonus_Coins,
        Avatar,
        SpecialAvatar
    }

    public enum MenuButtonTrigger
    {
        Banner,
        MenuButton
    }

    /// <summary>
    /// GetChestTriggerFromOrigin maps avatar chest origins onto the last four members.
    /// LogReceivedChest reports the chosen member by name.
    /// </summary>
    public enum ChestTrigger
    {
        VideoAd,
        DailyBonusScreen,
        IslandCompleted,
        AvatarChestBought,
        TutorialAvatarChest,
        AvatarChestToken,
        AvatarCreditsClaimed,
    }

    /// <summary>
    /// Reported by member name in the ChestType parameter of the Receive_Chest event.
    /// </summary>
    public enum ChestType
    {
        Wooden,
        Golden,
        Avatar,
        Pearl
    }

    public const string ORGANIC_REFERRAL_VALUE = "Mob :: Brand";
    public const string REFERRAL_ORGANIC_KEY = "af_status";
    public const string REFERRAL_ORGANIC_VALUE = "Organic";

    /// <summary>
    /// OnServerChange assigns this to Mixpanel.Token when the build configuration reports
    /// production, and assigns MIXPANEL_DEV_KEY otherwise.
    /// </summary>
    private const string MIXPANEL_PROD_KEY = "YOUR_MIXPANEL_PROD_TOKEN";
    private const string MIXPANEL_DEV_KEY = "YOUR_MIXPANEL_DEV_TOKEN";
    /// <summary>
    /// Signature of the event fan-out. Parameters is null for simple events. isTimed true marks the
    /// start of a duration that a later OnStopTimedEvent call with the same event id ends.
    /// </summary>
    public delegate void OnEventDelegate(string eventId, bool isTimed, Dictionary<string, object> parameters = null);
    /// <summary>
    /// Ends a timed event. Parameters can attach extra values to the closing call and default to
    /// null.
    /// </summary>
    public delegate void OnStopTimingEventDelegate(string eventId, Dictionary<string, object> parameters = null);
    /// <summary>
    /// Receives a profile operation kind together with the properties it applies to.
    /// </summary>
    public delegate void OnPlayerDataChangeDelegate(PlayerDataAction action, Dictionary<string, object> parameters);
    /// <summary>
    /// Carries a purchase time and price to senders that track revenue.
    /// </summary>
    public delegate void OnPlayerTransactionDelegate(DateTime time, float price);

    /// <summary>
    /// Multicast delegate. Init subscribes OnPreEvent before any sender, and C# invokes handlers in
    /// subscription order, so super properties are current by the time a sender handles the event.
    /// Logging does nothing while no handler is attached.
    /// </summary>
    public static OnEventDelegate OnEvent;
    public static OnStopTimingEventDelegate OnStopTimedEvent;
    public static OnPlayerDataChangeDelegate OnPlayerDataChange;
    /// <summary>
    /// Receives every profile update built with AnalyticsSyncRequestFactory. SyncAnalyticsData is
    /// the only place in this class that invokes it.
    /// </summary>
    public static Action<IAnalyticsSyncRequest> OnDataSyncRequest;
    public static OnPlayerTransactionDelegate OnPlayerTransaction;
    /// <summary>
    /// Shared context that senders can attach to events. Init replaces it, OnPreEvent and its
    /// helpers rewrite it before each event, and the sale setters write into it directly. A key
    /// written here stays until the next Init replaces the dictionary.
    /// </summary>
    public static Dictionary<string, object> SuperProperties = new Dictionary<string, object>();
    /// <summary>
    /// Set only at the end of a successful Init and never cleared. Delegate subscriptions therefore
    /// happen once per process, while super properties are rebuilt on every login.
    /// </summary>
    private static bool _isInitialized;
    private static bool _didSetUserTrackingProperties;
    /// <summary>
    /// Session total of positive earnings from AddEarnings. LogSession resets it and SendEndSession
    /// reports it as TotalCashEarned.
    /// </summary>
    static long _cashEarned = 0;
    /// <summary>
    /// The slot machine share of the session earnings. Unlike the per-visit scene counter,
    /// ResetDailyEarnings does not clear it; only LogSession does.
    /// </summary>
    static long _cashEarnedFromSlotinSession = 0;
    /// <summary>
    /// Set by LogAttackOpenedFriends and reported, then cleared, by the next LogAttackEnded. Each
    /// attack therefore only reports list openings since the previous attack ended.
    /// </summary>
    private static bool _attackOpenFriendsList = false;
    /// <summary>
    /// Works like _attackOpenFriendsList, but for the revenge list.
    /// </summary>
    private static bool _attackOpenRevengeList = false;
    /// <summary>
    /// Set by LogIncentiveEnd when a Steal-triggered video completes. Read and cleared by
    /// LogStealEnded, so the hint counts for exactly one steal.
    /// </summary>
    private static bool _isStealRvHintUsed = false;
    private static String _trackingData;
    /// <summary>
    /// Counts approved in-app purchases since the last LogStoreOpen reset it. Both store close
    /// events report it.
    /// </summary>
    static int _totalInAppItemsBought = 0;
    /// <summary>
    /// Accumulates invites sent while the invite popup is open. LogInvitePopupClosed reports it and
    /// sets it back to zero.
    /// </summary>
    static int _totalInvitesSent = 0;
    /// <summary>
    /// Starts at -1 and Init sets it to 0. OnPreEvent post-increments it, so the first event after
    /// a login carries EventNumber 0, the next 1, and so on.
    /// </summary>
    private static int _sessionSequence = -1;

    // In App Multiplier and Duration
    private static float _inAppMultiplier = 0;
    /// <summary>
    /// Captured together with _inAppMultiplier by LogInAppMultiplierAndDuration before a powerup
    /// purchase. Both are cleared once that purchase is approved, canceled or fails. A value of
    /// zero means the key is left out of in-app events.
    /// </summary>
    private static int _inAppPUDuration = 0;

    /// <summary>
    /// Other code can set this but not read it. LogSession clears it and SendEndSession reports it
    /// as ContinuousPress.
    /// </summary>
    public static bool IsAutoSpinContinuousPress { private get; set; } = false;
    /// <summary>
    /// Taken from loginResponse.Key on every Init. The same key is stored once on the profile as
    /// CKID.
    /// </summary>
    public static string DistinctID { get; private set; }
    /// <summary>
    /// Taken from the login response's IP on every Init.
    /// </summary>
    public static string PublicIP { get; private set; }
    /// <summary>
    /// Seeded from the login island level. OnPreEvent reads it for UserIslandLevel and
    /// RemainingIslands, so those values only move when something updates this property.
    /// </summary>
    public static int CurrentUserIsland { get; set; }
    /// <summary>
    /// Reported as TotalPromos in the end-session event. Nothing in this class resets it.
    /// </summary>
    public static int DisplayedPromoPopupsCount { get; set; }
    /// <summary>
    /// Reported as DailyOpenedPayTable when the daily bonus scene closes, then cleared for the next
    /// visit.
    /// </summary>
    public static bool DailyBounsOpenPayTable { get; set; }
    /// <summary>
    /// Number of completed slot machine videos during the current daily bonus visit.
    /// LogDailyBonusEnter resets it and CheckForDailyBounusVideo increments it.
    /// </summary>
    static int _videosWatchedInDailyBounsSession = 0;
    public static string BrowserTypeVersion { get; set; }

    private static Dictionary<string, string> _referralData = null;

    /// <summary>
    /// Filled by GetPowerUPs. Until that runs the flag is false and PowerUpsSuperProperties skips
    /// every powerup key.
    /// </summary>
    private static bool _powerUpfeatureflag;
    /// <summary>
    /// The timed powerups are cached here so that each event only needs to read RemainingSeconds,
    /// without asking the powerup manager again.
    /// </summary>
    private static TimedPowerup _cashMultiplier;
    private static TimedPowerup _spinRegeneration;
    private static TimedPowerup _spinCap;
    private static PowerupBase _minersSpeed;

    public static bool IsInitialized
    {
        get { return _isInitialized; }
    }

    /// <summary>
    /// Resolved through the service locator on each access. Nothing is cached in this class.
    /// </summary>
    private static CKMClient CkmClient
    {
        get { return JellyServiceLocator.CkmClient; }
    }

    private static IIncentiveManager IncentiveManager { get => JellyServiceLocator.IncentiveManager; }

    /// <summary>
    /// Hooks all five handlers of one sender. There is no matching unregister. Init only calls this
    /// on its first successful run, so senders passed to later Init calls are never attached.
    /// </summary>
    private static void RegisterAnalyticsSender(IAnalyticsSender toRegister)
    {
        OnEvent += toRegister.OnEvent;
        OnStopTimedEvent += toRegister.OnStopTimedEvent;
        OnPlayerDataChange += toRegister.OnPlayerDataChange;
        OnPlayerTransaction += toRegister.OnPlayerTransaction;
        OnDataSyncRequest += toRegister.OnDataSyncRequested;
    }

    /// <summary>
    /// Enum arguments are sent by member name. promoFailReason, extraData and popupGroupType are
    /// stored as given, null included, since the dictionary accepts null values.
    /// </summary>
    public static void LogPromoPopupFailed(string popupId, PromotionalPopupType popupType, PromoPopupTriggerType promoTrigger,
        string promoFailReason, string extraData, string popupGroupType)
    {
        var parameters = new Dictionary<string, object>
        {
            { GetParamName(AnalyticsParams.PromoPopupId), popupId },
            { GetParamName(AnalyticsParams.PromoActionType), popupType.ToString() },
            { GetParamName(AnalyticsParams.PromoTrigger), promoTrigger.ToString() },
            { GetParamName(AnalyticsParams.PromoFailType), promoFailReason },
            { GetParamName(AnalyticsParams.ExtraData), extraData },
            { GetParamName(AnalyticsParams.Type), popupGroupType }
        };

        LogComplexEvent(ComplexEventType.Promo_Popup_Failed, false, parameters);
    }

    /// <summary>
    /// Uses the same keys as the failed event minus PromoFailType. Note that extraData goes under
    /// ExtraData here but under PromotionalExtraData in the closed event.
    /// </summary>
    public static void LogPromoPopupOpened(string popupId, PromotionalPopupType popupType, PromoPopupTriggerType trigger, string extraData, string popupGroupType)
    {
        var parameters = new Dictionary<string, object>
        {
            { GetParamName(AnalyticsParams.PromoPopupId), popupId },
            { GetParamName(AnalyticsParams.PromoActionType), popupType.ToString() },
            { GetParamName(AnalyticsParams.PromoTrigger), trigger.ToString() },
            { GetParamName(AnalyticsParams.ExtraData), extraData },
            { GetParamName(AnalyticsParams.Type), popupGroupType }
        };

        LogComplexEvent(ComplexEventType.Promo_Popup_Opened, false, parameters);
    }

    /// <summary>
    /// showTime is floored to whole seconds for PromoTimeInPop: 7.9 becomes 7, and a negative -0.5
    /// would become -1.
    /// </summary>
    public static void LogPromoPopupClosed(string popupId, PromotionalPopupType popupType, PromoPopupTriggerType trigger,
        PromoPopupActionTakenType actionTaken, float showTime, string extraData, string popupGroupType)
    {
        var parameters = new Dictionary<string, object>
        {
            { GetParamName(AnalyticsParams.PromoPopupId), popupId },
            { GetParamName(AnalyticsParams.PromoActionType), popupType.ToString() },
            { GetParamName(AnalyticsParams.PromoTrigger), trigger.ToString() },
            { GetParamName(AnalyticsParams.PromoActionTaken), actionTaken.ToString() },
            { GetParamName(AnalyticsParams.PromoTimeInPop), Mathf.FloorToInt(showTime) },
            { GetParamName(AnalyticsParams.PromotionalExtraData), extraData },
            { GetParamName(AnalyticsParams.Type), popupGroupType }
        };

        LogComplexEvent(ComplexEventType.Promo_Popup_Closed, false, parameters);
    }

    /// <summary>
    /// Reads the build configuration each time it runs, so the Mixpanel token follows the current
    /// configuration. Init calls it once directly and then subscribes it to every CkmClient server
    /// change.
    /// </summary>
    private static void OnServerChange()
    {
        var configuration = ConfigurationSettings.Instance.Data.GetConfigurable<BuildConfiguration>();
        var isProduction = configuration.IsProduction;

        Mixpanel.Token = isProduction ? MIXPANEL_PROD_KEY : MIXPANEL_DEV_KEY;
    }

    /// <summary>
    /// Must run after login and before gameplay logging. A null response only resets the event
    /// counter and changes nothing else.
    /// </summary>
    public static void Init(LoginResponse loginResponse, IEnumerable<IAnalyticsSender> senders)
    {
        // Reset even when loginResponse is null, so event numbering restarts at 0 with each login
        // attempt.
        _sessionSequence = 0;

        if (loginResponse == null)
        {
            return;
        }

        // Subscriptions happen once. Repeating them would make every sender receive each event
        // twice.
        if (!_isInitialized)
        {
            bool isMixpanelEnabled = "1".Equals(loginResponse.GetDynamicParameterByName(DynamicParameterStrings.IS_MIXPANEL_ENABLED, "1"));
            String trackingUrl = loginResponse.GetDynamicParameterByName(DynamicParameterStrings.SQS_TRACKING_URL, null);
            // Subscribed before the senders so that OnPreEvent runs first for each event.
            OnEvent += OnPreEvent;
            foreach (var sender in senders)
            {
                RegisterAnalyticsSender(sender);
            }

            // Keeps the Mixpanel token in step with later server switches. The direct call below
            // sets it for the current server.
            CkmClient.OnServerChange += OnServerChange;
            OnServerChange();
        }

        // The dictionary is replaced, not cleared, so keys from the previous login (sale item,
        // powerup and tournament entries) disappear. The Add calls below only succeed because the
        // dictionary starts empty; Add throws on a duplicate key.
        SuperProperties = new Dictionary<string, object>();
        DistinctID = loginResponse.Key;
        PublicIP = loginResponse.IP;
        SuperProperties.Add(PlayerData.TestID.ToString(), loginResponse.TestID);
        SuperProperties.Add(PlayerData.Profile.ToString(), loginResponse.ProfileID);
        SuperProperties.Add(PlayerData.Version.ToString(), JellyServiceLocator.GameConfig.BuildGameVersion);
        SuperProperties.Add(PlayerData.Version_Code.ToString(), JellyServiceLocator.GameConfig.BuildBundleVersionCode);
        SuperProperties.Add(PlayerData.ApplicationPlatform.ToString(), Application.platform.ToString());
        SuperProperties.Add(PlayerData.SystemLanguage.ToString(), Application.systemLanguage.ToString());
        SuperProperties.Add(PlayerData.OperatingSystem.ToString(), SystemInfo.operatingSystem);
        SuperProperties.Add(PlayerData.ConnectedToFb.ToString(), JellyServiceLocator.PirateKingsFacebook.IsLoggedIn);
        SuperProperties.Add(PlayerData.UserIslandLevel.ToString(), loginResponse.Island.Level);
        SuperProperties.Add(PlayerData.CashBalance.ToString(), CkmClient.LatestPlayerImage.Cash);
        SuperProperties.Add(PlayerData.SessionNumber.ToString(), loginResponse.SessionNumber);
        SuperProperties.Add(PlayerData.StarBalance.ToString(), CkmClient.LatestPlayerImage.RankPoints);
        SuperProperties.Add(PlayerData.ItemBalance.ToString(), loginResponse.Island.GetItemBalance());
        SuperProperties.Add(PlayerData.JellyId.ToString(), loginResponse.JellyId);

        // UserProfile is left out entirely when the login carries no profile names.
        if (!string.IsNullOrEmpty(loginResponse.UserProfileNames))
        {
            SuperProperties.Add(PlayerData.UserProfile.ToString(), loginResponse.UserProfileNames);
        }

        // SaleLive is true for every sale type except None. With CashSpins both package ids are
        // added; a Cash sale adds only SaleCashPackage and a Spins sale only SaleSpinPackage.
        SuperProperties.Add(PlayerData.SaleLive.ToString(), loginResponse.PremiumStoreSaleType != PremiumStoreSaleType.None);
        if (loginResponse.PremiumStoreSaleType == PremiumStoreSaleType.Cash || loginResponse.PremiumStoreSaleType == PremiumStoreSaleType.CashSpins)
        {
            SuperProperties.Add(PlayerData.SaleCashPackage.ToString(), loginResponse.CashStorePremiumPackage.ID);
        }
        if (loginResponse.PremiumStoreSaleType == PremiumStoreSaleType.Spins || loginResponse.PremiumStoreSaleType == PremiumStoreSaleType.CashSpins)
        {
            SuperProperties.Add(PlayerData.SaleSpinPackage.ToString(), loginResponse.SpinStorePremiumPackage.ID);
        }

        // SaleButtonWithTimer only exists when promotional icon data is present, so its absence
        // means there is no sale button.
        SuperProperties.Add(PlayerData.SaleButtonLive.ToString(), loginResponse.PromotionalIconData != null);
        if (loginResponse.PromotionalIconData != null)
        {
            SuperProperties.Add(PlayerData.SaleButtonWithTimer.ToString(), loginResponse.PromotionalIconData.TimerEnabled);
        }
        // Seeds the island level that OnPreEvent reports until other code updates
        // CurrentUserIsland.
        CurrentUserIsland = loginResponse.Island.Level;
        // Read before the profile requests so that PreloadConnectedToFb records the Facebook state
        // at preload time.
        var beganPlayingAsFacebookUser = GameMidLoad.DidConnectToFacebook;

        // Requests go out in this order: set, set-once, union, then the additional set-once. Each
        // one passes through OnDataSyncRequest to every registered sender.
        var dataRequest = CreatePlayerSessionSetDataRequest(loginResponse);
        SyncAnalyticsData(dataRequest);

        var setOnceRequest = CreatePlayerSessionSetOnceDataRequest();
        SyncAnalyticsData(setOnceRequest);
        var unionRequest = CreateApplicationUnionDataRequest();
        SyncAnalyticsData(unionRequest);
        var additionalRequest = CreateAdditionalDataSetOnceRequest(loginResponse, beganPlayingAsFacebookUser);
        SyncAnalyticsData(additionalRequest);
        // Added after the profile requests. It is in SuperProperties for the first event but not
        // part of the session set request; the union request carries the device model separately.
        SuperProperties.Add(PlayerData.AndroidDevice.ToString(), SystemInfo.deviceModel);
        // Marked initialized only here. If anything above throws, the next Init subscribes
        // OnPreEvent and the senders again.
        _isInitialized = true;
    }

    /// <summary>
    /// Set requests overwrite each value on every login, so these properties reflect the latest
    /// session. IsViral is only written as true. AvatarBalance is skipped while the avatar
    /// inventory has not loaded.
    /// </summary>
    private static IAnalyticsSyncRequest CreatePlayerSessionSetDataRequest(LoginResponse loginResponse)
    {
        var facebook = JellyServiceLocator.PirateKingsFacebook;

        var setDataRequest = AnalyticsSyncRequestFactory.CreateSet()
            .Add(PlayerData.name.ToString(), loginResponse.PlayerMetaData.Name)
            .Add(PlayerData.LatestTest.ToString(), loginResponse.TestID)
            .Add(PlayerData.LatestProfile.ToString(), loginResponse.ProfileID)
            .Add(PlayerData.IslandID.ToString(), loginResponse.Island.Level)
            .Add(PlayerData.LatestVersion.ToString(), JellyServiceLocator.GameConfig.BuildGameVersion)
            .Add(PlayerData.ConnectedToFb.ToString(), facebook.IsLoggedIn)
            .Add(PlayerData.PublicID.ToString(), loginResponse.PlayerMetaData.PublicId)
            .Add(PlayerData.AppLanguage.ToString(), JellyServiceLocator.LanguageManager.CurrentLanguageName)
            .Add(PlayerData.TotalStars.ToString(), loginResponse.PlayerMetaData.RankPoints)
            .Add(PlayerData.JellyId.ToString(), loginResponse.JellyId);

        if (loginResponse.IsViral)
        {
            setDataRequest.Add(PlayerData.IsViral.ToString(), true);
        }

        setDataRequest.Add(PlayerData.PirateCredits.ToString(), JellyServiceLocator.PirateAvatarController.PirateCreditsAmount);

        setDataRequest.Add(PlayerData.AvatarName.ToString(), JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id);

        if (JellyServiceLocator.PirateAvatarsInventory.IsInventoryLoaded)
        {
            setDataRequest.Add(PlayerData.AvatarBalance.ToString(), JellyServiceLocator.PirateAvatarsInventory.OwnedAvatarCount);
        }

        return setDataRequest;
    }

    /// <summary>
    /// The Facebook friend counts need both the saved connection flag and a live login. The in-game
    /// friends count is always added, so the request is never empty.
    /// </summary>
    public static void LogFriendsData()
    {
        var setDataRequest = AnalyticsSyncRequestFactory.CreateSet();
        var facebook = JellyServiceLocator.PirateKingsFacebook;

        if (SaveManager.IsConnectedToFacebook && facebook.IsLoggedIn)
        {
            setDataRequest.Add(PlayerData.T_Friends_FB_Playing.ToString(), facebook.PlayingFriendsAmount);
            setDataRequest.Add(PlayerData.T_Friends_FB_Inviteable.ToString(), facebook.InvitableFriendsAmount);
        }

        setDataRequest.Add(PlayerData.T_Friends_InGame.ToString(), JellyServiceLocator.FriendsManager.Friends.Count);
        SyncAnalyticsData(setDataRequest);
    }

    /// <summary>
    /// Set-once keeps the first value ever stored. Each Facebook field is therefore added only when
    /// it is non-empty, so a blank never becomes the permanent value. FB_FriendPermissions is only
    /// sent as true.
    /// </summary>
    private static IAnalyticsSyncRequest CreatePlayerSessionSetOnceDataRequest()
    {
        var facebook = JellyServiceLocator.PirateKingsFacebook;

        var setOnceRequest = AnalyticsSyncRequestFactory.CreateSetOnce();
        if (!string.IsNullOrEmpty(facebook.Gender))
        {
            setOnceRequest.Add(PlayerData.FB_Gender.ToString(), facebook.Gender);
        }

        if (!string.IsNullOrEmpty(facebook.ThirdPartyId))
        {
            setOnceRequest.Add(PlayerData.FB_ThirdPartyId.ToString(), facebook.ThirdPartyId);
        }

        if (!string.IsNullOrEmpty(facebook.MinAge))
        {
            setOnceRequest.Add(PlayerData.FB_MinAge.ToString(), facebook.MinAge);
        }

        if (!string.IsNullOrEmpty(facebook.MaxAge))
        {
            setOnceRequest.Add(PlayerData.FB_MaxAge.ToString(), facebook.MaxAge);
        }
        if (facebook.IsFriendsPermissionGranted)
        {
            setOnceRequest.Add(PlayerData.FB_FriendPermissions.ToString(), facebook.IsFriendsPermissionGranted);
        }

        return setOnceRequest;
    }

    /// <summary>
    /// Sends platform, system language, operating system, game version and device model as one
    /// union request on every login. Most of the same values also sit in SuperProperties as
    /// per-event context.
    /// </summary>
    private static IAnalyticsSyncRequest CreateApplicationUnionDataRequest()
    {
        var analyticsSyncRequest = AnalyticsSyncRequestFactory.CreateUnion()
            .Add(PlayerData.ApplicationPlatform.ToString(), Application.platform.ToString())
            .Add(PlayerData.SystemLanguage.ToString(), Application.systemLanguage.ToString())
            .Add(PlayerData.OperatingSystem.ToString(), SystemInfo.operatingSystem)
            .Add(PlayerData.PlayedVersions.ToString(), JellyServiceLocator.GameConfig.BuildGameVersion);

        analyticsSyncRequest.Add(PlayerData.AndroidDevice.ToString(), SystemInfo.deviceModel);

        return analyticsSyncRequest;
    }

    /// <summary>
    /// Stores two values once per profile: the login key as CKID, and whether the player was
    /// already connected to Facebook at preload.
    /// </summary>
    private static IAnalyticsSyncRequest CreateAdditionalDataSetOnceRequest(LoginResponse loginResponse,
        bool beganPlayingAsFacebookUser)
    {
        var analyticsSyncRequest = AnalyticsSyncRequestFactory.CreateSetOnce()
                    .Add(AnalyticsManager.PlayerData.CKID.ToString(), loginResponse.Key)
                    .Add(AnalyticsManager.PlayerData.PreloadConnectedToFb.ToString(), beganPlayingAsFacebookUser);
        return analyticsSyncRequest;
    }

    /// <summary>
    /// Every profile update in this class passes through here to the handlers on OnDataSyncRequest.
    /// </summary>
    private static void SyncAnalyticsData(IAnalyticsSyncRequest request)
    {
        OnDataSyncRequest.SafeInvoke(request);
    }

    /// <summary>
    /// Runs as the first OnEvent handler and rewrites SuperProperties in place. It ignores its own
    /// arguments and only refreshes state, so its cost is paid on every logged event, simple or
    /// complex.
    /// </summary>
    private static void OnPreEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
    {
        bool offerWallFeatureFlagEnabled = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
        // True when a player image is available. The balance refresh below and the video offer
        // check both depend on it.
        bool latestPlayerImageInt = CkmClient.LatestPlayerImage != null;
        bool videoOfferOpportunity = false;

        // A video offer opportunity needs a player image, the wooden chest flag, available videos,
        // the main screen cap not yet reached, and spins at or below the configured minimum. For
        // example, a minimum of 5 with 3 spins passes. A missing minimum normalizes to -1, which
        // no non-negative spin count satisfies.
        if (latestPlayerImageInt && offerWallFeatureFlagEnabled)
        {
            var minSpinsAmount = CkmClient.LatestPlayerImage.Spins <= GetOfferMinSpinsAmount();
            videoOfferOpportunity = IncentiveManager.IsVideosAvailable && !IncentiveManager.ReachedMainscreenRVMaxCap && minSpinsAmount;
        }
        
        // Runs before the other writes so that an AppsFlyer id that has become available since the
        // last event is attached to this one.
        SetAppsFlyerId();
        SuperProperties[AnalyticsParams.VideoOfferOpportunity.ToString()] = videoOfferOpportunity;
        // Post-increment: the event receives the current count and the next event gets one more.
        // Three events after Init carry 0, 1 and 2.
        SuperProperties[AnalyticsParams.EventNumber.ToString()] = _sessionSequence++;

        // Without a player image the balance keys keep whatever values they had from earlier
        // events or from Init.
        if (latestPlayerImageInt)
        {
            SuperProperties[PlayerData.UserIslandLevel.ToString()] = CurrentUserIsland;
            SuperProperties[PlayerData.ShieldBalance.ToString()] = CkmClient.LatestPlayerImage.Shields;
            SuperProperties[PlayerData.CashBalance.ToString()] = CkmClient.LatestPlayerImage.Cash;
            SuperProperties[PlayerData.StarBalance.ToString()] = CkmClient.LatestPlayerImage.RankPoints;
            SuperProperties[PlayerData.SpinsBalance.ToString()] = CkmClient.LatestPlayerImage.Spins;
            // Example: with MaxIslandLevel 50 and CurrentUserIsland 12, RemainingIslands is 38.
            SuperProperties[PlayerData.RemainingIslands.ToString()] = Island.MaxIslandLevel - CurrentUserIsland;
            if (JellyServiceLocator.IslandShop != null)
            {
                int tempItemBalance = JellyServiceLocator.IslandShop.GetItemBalance();
                // -1 from the shop is treated as unknown, so the previously stored item balance is
                // kept.
                if (tempItemBalance != -1)
                {
                    SuperProperties[PlayerData.ItemBalance.ToString()] = tempItemBalance;
                }
            }
        }

        // Pirate and bucket balances are refreshed only while the island cash collector exists, is
        // enabled and is unlocked. Otherwise the keys keep their last values.
        if (IslandCashCollector.Instance != null && IslandCashCollector.Instance.IsEnabled && IslandCashCollector.Instance.IsLocked == false)
        {
            SuperProperties[PlayerData.PirateBalance.ToString()] = CompletedIslandsDataManager.GetTotalPirateAmount();
            SuperProperties[PlayerData.BucketBalance.ToString()] = CompletedIslandsDataManager.GetCurrentBucketCashAmount();
        }

        // The remaining sale time is measured against Time.realtimeSinceStartup. For example, 3600
        // seconds minus 120.5 seconds since startup gives floor(3479.5), which is 3479.
        if (LoginResponseContainer.LoginResponse.PromotionalIconData != null && LoginResponseContainer.LoginResponse.PromotionalIconData.TimerEnabled)
        {
            SuperProperties[PlayerData.SaleTimerLeft.ToString()] =
                Mathf.FloorToInt(LoginResponseContainer.LoginResponse.RemainingSaleSecondsV34 - Time.realtimeSinceStartup);
        }
        else
        {
            // Stored as an explicit null, so the key stays present with no value rather than
            // disappearing.
            SuperProperties[PlayerData.SaleTimerLeft.ToString()] = null;
        }

        // Powerup, gifting and tournament values are refreshed last. Each helper returns early
        // when its feature is off or its data is missing.
        PowerUpsSuperProperties();
        GiftingSuperProperties();
        TournamentsSuperProperties();
    }

    /// <summary>
    /// Must be called after login, and again whenever the powerup objects change, for powerup super
    /// properties to appear. It snapshots the flag and the powerup objects. The three direct casts
    /// require those powerups to be TimedPowerup; any other type throws InvalidCastException.
    /// </summary>
    public static void GetPowerUPs()
    {
        _powerUpfeatureflag = LoginResponseContainer.LoginResponse.Variables.powerups_enabled;

        if (!_powerUpfeatureflag)
            return;

        var pm = JellyServiceLocator.PowerupManager;

        _cashMultiplier = (TimedPowerup)pm.GetPowerUp(PowerupType.CashMultiplier);
        _spinRegeneration = (TimedPowerup)pm.GetPowerUp(PowerupType.SpinRegeneration);
        _spinCap = (TimedPowerup)pm.GetPowerUp(PowerupType.SpinCap);
        // Kept as PowerupBase because only IsActive is read from it.
        _minersSpeed = pm.GetPowerUp(PowerupType.MinersSpeed);
    }
    /// <summary>
    /// Each failure path returns quietly: a missing or uninitialized service, no tournaments, a
    /// rejected promise, or any thrown exception. In each case the previous tournament keys stay as
    /// they were. If the promise resolves later, its values are written after the current event has
    /// gone out and show up on later events.
    /// </summary>
    private static void TournamentsSuperProperties()
    {
        try
        {
            var tournamentsService = JellyServiceLocator.GameplayContext.GetInstance<ITournamentsService>();

            if (tournamentsService == null)
            {
                return;
            }

            if (!tournamentsService.IsInitialized)
            {
                return;
            }

            if (!tournamentsService.HasTournaments)
            {
                return;
            }

            tournamentsService.GetFirstTournament().Catch(e =>
            {
                return;
            }).Done(t =>
            {
                if (t == null)
                {
                    return;
                }

                SuperProperties[PlayerData.TournamentPointsBalance.ToString()] = t.CurrentPlayerScore;
                SuperProperties[PlayerData.TournamentTimer.ToString()] = t.RemainingSeconds;
                SuperProperties[PlayerData.TournamentLBID.ToString()] = t.LeaderboardId;
            });
        }
        catch
        {
        }
    }

    /// <summary>
    /// Keeps a non-null id once it has been stored. While the key is missing or null, each event
    /// reads the current AppsFlyer id again, so an id that becomes available later is picked up.
    /// </summary>
    private static void SetAppsFlyerId()
    {
        var appsFlyerIdKey = PlayerData.Ads_AppsFlyerId.ToString();
        // A present but null value does not count as stored, so the id keeps being read until a
        // real value arrives.
        var shouldKeepOriginalValue = SuperProperties.ContainsKey(appsFlyerIdKey) && SuperProperties[appsFlyerIdKey] != null;
        if (shouldKeepOriginalValue)
        {
            return;
        }

        if (SuperProperties.ContainsKey(appsFlyerIdKey))
        {
            SuperProperties[appsFlyerIdKey] = JellyServiceLocator.AppsFlyerManager.AppsflyerId;
        }
        else
        {
            SuperProperties.Add(appsFlyerIdKey, JellyServiceLocator.AppsFlyerManager.AppsflyerId);
        }
    }

    /// <summary>
    /// The timed powerups write their RemainingSeconds on every event. The miners powerup is
    /// written only while it is active, and always as true, so that key appears with the first
    /// event during an active boost and stays until Init replaces the dictionary.
    /// </summary>
    private static void PowerUpsSuperProperties()
    {
        if (!_powerUpfeatureflag)
            return;

        if (_cashMultiplier != null)
            SuperProperties[PlayerData.CashWheelPU.ToString()] = _cashMultiplier.RemainingSeconds;
        if (_spinRegeneration != null)
            SuperProperties[PlayerData.FasterSpinRegPU.ToString()] = _spinRegeneration.RemainingSeconds;
        if (_spinCap != null)
            SuperProperties[PlayerData.SpinBarPU.ToString()] = _spinCap.RemainingSeconds;
        if (_minersSpeed != null && _minersSpeed.IsActive)
            SuperProperties[PlayerData.MinersPU.ToString()] = _minersSpeed.IsActive;
    }

    public static void EnterGameCenter()
    {
        LogComplexEvent(ComplexEventType.Enter_Game_Center, false, null);
    }

    /// <summary>
    /// Normalizes the configured minimum. Missing, non-numeric or negative values all become -1:
    /// "abc" or "-3" gives -1, while "10" gives 10.
    /// </summary>
    private static int GetOfferMinSpinsAmount()
    {
        var minSpinsAmount = LoginResponseContainer.LoginResponse.GetDynamicParameterByName(DynamicParameterStrings.OFFERS_MIN_SPINS_AMOUNT, "-1");
        int minSpins;
        if (!int.TryParse(minSpinsAmount, out minSpins) || minSpins < 0)
        {
            minSpins = -1;
        }

        return minSpins;
    }

    /// <summary>
    /// Clears only the per-visit daily bonus counters. The session-wide slot earnings in
    /// _cashEarnedFromSlotinSession are kept.
    /// </summary>
    public static void ResetDailyEarnings()
    {
        _cashEarnedFromSlotinScene = 0;
        _dailyChestEarnings = 0;
    }

    /// <summary>
    /// Overwrites rather than adds, so the last chest amount set during a daily bonus visit is what
    /// LogDailyBonusExit reports.
    /// </summary>
    public static void SetChestEarningAmount(long amount)
    {
        _dailyChestEarnings = amount;
    }

    /// <summary>
    /// Zero and negative amounts are ignored. Example: AddEarnings(500, true) then AddEarnings(200)
    /// leaves the session total at 700 and both slot counters at 500.
    /// </summary>
    public static void AddEarnings(long amount, bool fromSlotMachine = false)
    {
        if (amount <= 0)
            return;

        if (fromSlotMachine)
        {
            _cashEarnedFromSlotinSession += amount;
            _cashEarnedFromSlotinScene += amount;
        }

        _cashEarned += amount;
    }

    /// <summary>
    /// Only the two notification flags are accepted; any other PlayerData member returns without
    /// sending anything.
    /// </summary>
    public static void UpdateNotificationPrefs(PlayerData notificationType, bool status)
    {
        if (notificationType != PlayerData.NotificationsAttackStealDisabled && notificationType != PlayerData.NotificationsGeneralDisabled)
        {
            return;
        }

        IAnalyticsSyncRequest setDataRequest = AnalyticsSyncRequestFactory.CreateSet(notificationType.ToString(), status);
        SyncAnalyticsData(setDataRequest);
    }

    /// <summary>
    /// Sends a set request, so the profile holds the latest auto-spin preference.
    /// </summary>
    public static void UpdateAutoSpinPrefs(bool isDisabled)
    {
        IAnalyticsSyncRequest setDataRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.AutoSpinDisabled.ToString(), isDisabled);
        SyncAnalyticsData(setDataRequest);
    }

    /// <summary>
    /// A union request with the whole list. Passing avatars already on the profile adds nothing
    /// new.
    /// </summary>
    public static void UpdateAvatarsCollected(List<string> newAvatarsCollected)
    {
        IAnalyticsSyncRequest setDataRequest = AnalyticsSyncRequestFactory.CreateUnion().Add(PlayerData.AvatarCollected.ToString(), newAvatarsCollected);
        SyncAnalyticsData(setDataRequest);
    }

    /// <summary>
    /// Sends the current owned avatar count from the inventory, not a delta.
    /// </summary>
    public static void UpdateUniqueAvatars()
    {
        IAnalyticsSyncRequest setDataRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.AvatarBalance.ToString(), JellyServiceLocator.PirateAvatarsInventory.OwnedAvatarCount);
        SyncAnalyticsData(setDataRequest);
    }

    private static void LogTransaction(DateTime time, float price)
    {
        if (OnPlayerDataChange != null)
        {
            OnPlayerTransaction(time, price);
        }
    }

    /// <summary>
    /// Simple events carry no parameters. OnPreEvent still refreshes super properties because it is
    /// subscribed to the same delegate.
    /// </summary>
    public static void LogSimpleEvent(SimpleEventType eventType, bool isTimed = false)
    {
        string eventId = GetEventName(eventType);
        if (OnEvent != null)
        {
            OnEvent(eventId, isTimed, null);
        }
    }

    /// <summary>
    /// Takes any event id string, for names that are not members of SimpleEventType.
    /// </summary>
    public static void LogSimpleEvent(string eventId, bool isTimed)
    {
        if (OnEvent != null)
        {
            OnEvent(eventId, isTimed, null);
        }
    }

    /// <summary>
    /// Closes a timed simple event by sending the same name that LogSimpleEvent sent with isTimed
    /// true.
    /// </summary>
    public static void EndSimpleTimedEvent(SimpleEventType eventType)
    {
        string eventId = GetEventName(eventType);
        if (OnStopTimedEvent != null)
        {
            OnStopTimedEvent(eventId);
        }
    }

    /// <summary>
    /// String overload for names built at run time, such as the spin milestone names that add a
    /// number suffix.
    /// </summary>
    static void LogComplexEvent(string eventId, bool isTimed, Dictionary<string, object> parameters)
    {
        if (OnEvent != null)
        {
            OnEvent(eventId, isTimed, parameters);
        }
    }

    /// <summary>
    /// Every enum-based complex event goes through here. The event name is the enum member name as
    /// written.
    /// </summary>
    static void LogComplexEvent(ComplexEventType eventType, bool isTimed, Dictionary<string, object> parameters)
    {
        string eventId = GetEventName(eventType);
        if (OnEvent != null)
        {
            OnEvent(eventId, isTimed, parameters);
        }
    }

    /// <summary>
    /// Closes a timed complex event. It only has an effect on events that were started with isTimed
    /// true under the same name.
    /// </summary>
    static void EndComplexTimedEvent(ComplexEventType eventType, Dictionary<string, object> parameters = null)
    {
        string eventId = GetEventName(eventType);
        if (OnStopTimedEvent != null)
        {
            OnStopTimedEvent(eventId, parameters);
        }
    }

    #region Session

    /// <summary>
    /// Wall-clock start of the session, set by LogSession. LogEndSession measures the session
    /// length from it.
    /// </summary>
    private static DateTime _sessionStartDate;
    /// <summary>
    /// Shield balance snapshotted when the session starts and reported at session end as
    /// ShieldAmountStart.
    /// </summary>
    private static int _shieldAmountStart;
    private static bool _isOrganic;
    /// <summary>
    /// Total pirate cash rate when the session starts, reported at session end as CashRateStart.
    /// </summary>
    private static long _cashRateStart;

    /// <summary>
    /// Starts a session. It zeroes the session counters, snapshots starting balances, sends
    /// General_New_Session, adds 1 to TotalSessions, and may log an automatic News_Open. It returns
    /// without logging anything when GameMidLoad has no client.
    /// </summary>
    public static void LogSession()
    {
        if (GameMidLoad.CkmClient == null)
        {
            return;
        }

        // Resets the incentive video counters so that the end-session video numbers cover only
        // this session.
        ResetRemoteAnalyticCounters();
        _totalSpinsInSession = 0;
        _shieldAmountStart = CkmClient.LatestPlayerImage.Shields;
        _cashEarnedFromSlotinSession = 0;
        _cashEarned = 0;
        // Uses DateTime.Now. A device clock change during the session shifts the length that
        // LogEndSession computes.
        _sessionStartDate = DateTime.Now;
        _spinsAtSessionsStart = CkmClient.LatestPlayerImage.Spins;
        _cashRateStart = CompletedIslandsDataManager.GetTotalCashRate();
        // The chained assignment zeroes both the claimed cash total and the claim count.
        _totalClaimAmount = _totalClaims = 0;
        IsAutoSpinContinuousPress = false;
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.SpinsAmount)] = CkmClient.LatestPlayerImage.Spins;
        parameters[GetParamName(AnalyticsParams.StoreEligible)] = IsStoreEligible();
        parameters[GetParamName(AnalyticsParams.PirateAmountStart)] = CountPirates();
        parameters[GetParamName(AnalyticsParams.PreLoginLoadingDuration)] = LoginTimeAnalyticsStampper.TotalPreloginLoadingSecs;
        // PreLoginMenuDuration is left out when the recorded time is approximately zero.
        if (!Mathf.Approximately(LoginTimeAnalyticsStampper.TotalPreloginButtonsShowSecs, default(float)))
        {
            parameters[GetParamName(AnalyticsParams.PreLoginMenuDuration)] = LoginTimeAnalyticsStampper.TotalPreloginButtonsShowSecs;
        }
        parameters[GetParamName(AnalyticsParams.AdvertiserID)] = JellyUniqueIdentifierUtil.GetAdvertiserId();
        parameters[GetParamName(AnalyticsParams.AvatarName)] = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;
        var preLoginManager = JellyServiceLocator.PreloginManager;
        var pushNotificationId = preLoginManager.PushNotificationDeepLinkHandler.DeepLinkNotificationData.Id;
        // PushNotificationId is added only when the session was opened from a notification deep
        // link that carries an id.
        if (!pushNotificationId.IsNullOrEmpty())
        {
            parameters[GetParamName(AnalyticsParams.PushNotificationId)] = pushNotificationId;
        }

        var facebook = JellyServiceLocator.PirateKingsFacebook;
        if (facebook.IsLoggedIn)
        {
            SetNewSessionFaceBookProperties(parameters);
        }

        // The reward video caps are always added, whatever the Facebook state.
        SetNewSessionRewardVideoCaps(parameters);

        LogComplexEvent(ComplexEventType.General_New_Session, false, parameters);
        // An Add request, so the profile counts sessions up by one each time, separately from the
        // event.
        var setDataRequest = AnalyticsSyncRequestFactory.CreateAdd(PlayerData.TotalSessions.ToString(), 1);
        SyncAnalyticsData(setDataRequest);

        // Runs after the session event so that any automatic News_Open comes after
        // General_New_Session.
        CheckIfNewsOpenedOnLogin();
    }

    /// <summary>
    /// Treats any unread news at session start as an automatic open.
    /// </summary>
    private static void CheckIfNewsOpenedOnLogin()
    {
        var unreadNews = NewsManager.Instance.UnreadNewsCount > 0;
        if (unreadNews)
        {
            LogNewsOpendOnStart();
        }
    }

    /// <summary>
    /// The trigger is always "Automatic". The source scene is the transition state at the moment of
    /// logging.
    /// </summary>
    private static void LogNewsOpendOnStart()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Trigger)] = "Automatic";
        parameters[GetParamName(AnalyticsParams.SrcScene)] = TransitionManager.Instance.CurrentState.ToString();
        LogComplexEvent(ComplexEventType.News_Open, false, parameters);
    }

    /// <summary>
    /// The first value comes from the config variables; the other three are the remaining wooden
    /// chest bonus counts from the login response.
    /// </summary>
    private static void SetNewSessionRewardVideoCaps(Dictionary<string, object> parameters)
    {
        parameters[GetParamName(AnalyticsParams.MainVideoCap)] = LoginResponseContainer.LoginResponse.Variables.rewarded_videos_limit;
        parameters[GetParamName(AnalyticsParams.MainMenuCap)] = LoginResponseContainer.LoginResponse.RemainingWoodenChestBonuses;
        parameters[GetParamName(AnalyticsParams.OutOfSpinsCap)] = LoginResponseContainer.LoginResponse.RemainingOutOfSpinsWoodenChestBonuses;
        parameters[GetParamName(AnalyticsParams.DailyBonusCap)] = LoginResponseContainer.LoginResponse.RemainingSlotWoodenChestBonuses;
    }

    /// <summary>
    /// Adds MinAge and MaxAge even when they are empty, unlike the set-once profile request, which
    /// skips empty fields.
    /// </summary>
    private static void SetNewSessionFaceBookProperties(Dictionary<string, object> parameters)
    {
        var facebook = JellyServiceLocator.PirateKingsFacebook;
        parameters[GetParamName(AnalyticsParams.FB_MinAge)] = facebook.MinAge;
        parameters[GetParamName(AnalyticsParams.FB_MaxAge)] = facebook.MaxAge;

        if (facebook.IsFriendsPermissionGranted)
        {
            parameters[GetParamName(AnalyticsParams.FB_FriendPermissions)] = true;
        }
    }

    /// <summary>
    /// The store counts as eligible only when ShopManager has initialized and holds at least one
    /// product.
    /// </summary>
    private static bool IsStoreEligible()
    {
        return ShopManager.Instance.IsInit && ShopManager.Instance.ShopProductsDic.Count > 0;
    }

    private static void ResetRemoteAnalyticCounters()
    {
        IncentiveManager.ResetVideoAnalytics();
    }

    /// <summary>
    /// Sums the upgrade levels of every completed island below the current one. At island level 4
    /// it adds islands 1, 2 and 3; at level 1 the loop never runs and the result is 0.
    /// </summary>
    private static int CountPirates()
    {
        var islandLevel = LoginResponseContainer.LoginResponse.Island.Level;
        var piratesAmount = 0;
        for (var i = 1; i < islandLevel; i++)
        {
            piratesAmount += CompletedIslandsDataManager.GetCompletedIslandUpgradeLevel(i);
        }

        return piratesAmount;
    }

    /// <summary>
    /// Relies on LogSession having set _sessionStartDate earlier. Example: a session started at
    /// 10:00:00 and ended at 10:15:30 reports 930. The spin counter is cleared after sending.
    /// </summary>
    public static void LogEndSession()
    {
        SendEndSession((int)(DateTime.Now - _sessionStartDate).TotalSeconds, _totalSpinsInSession);
        _totalSpinsInSession = 0;
    }

    /// <summary>
    /// Collects the session totals gathered since LogSession, together with balances and counters
    /// read at this moment, into one General_End_Session event.
    /// </summary>
    private static void SendEndSession(int totalSeconds, int totalSpinsInSession)
    {
        var dataToLog = new Dictionary<string, object>();
        dataToLog[GetParamName(AnalyticsParams.CoinsBalance)] = SlotMachine.Instance.CoinCount;
        dataToLog[GetParamName(AnalyticsParams.VideoOfferRequested)] = IncentiveManager.VideosRequested;
        dataToLog[GetParamName(AnalyticsParams.VideoOfferAvailable)] = IncentiveManager.VideosAvailable;
        dataToLog[GetParamName(AnalyticsParams.VideoOfferComplete)] = IncentiveManager.VideosCompleted;
        dataToLog[GetParamName(AnalyticsParams.SessionLength)] = totalSeconds;
        dataToLog[GetParamName(AnalyticsParams.TotalSpinsInSession)] = totalSpinsInSession;
        dataToLog[GetParamName(AnalyticsParams.TotalCashEarned)] = _cashEarned;
        dataToLog[GetParamName(AnalyticsParams.CashEarnedFromSlotMachine)] = _cashEarnedFromSlotinSession;
        dataToLog[GetParamName(AnalyticsParams.SpinAmountStart)] = _spinsAtSessionsStart;
        dataToLog[GetParamName(AnalyticsParams.ShieldAmountStart)] = _shieldAmountStart;
        dataToLog[GetParamName(AnalyticsParams.CashRateStart)] = _cashRateStart;
        dataToLog[GetParamName(AnalyticsParams.TotalClaimsInSession)] = _totalClaims;
        dataToLog[GetParamName(AnalyticsParams.TotalCashClaimed)] = _totalClaimAmount;
        dataToLog[GetParamName(AnalyticsParams.ContinuousPress)] = IsAutoSpinContinuousPress;
        // Holds the quest map from the last LogQuestInSession, or null if no quests were logged
        // during this process.
        dataToLog[GetParamName(AnalyticsParams.AllQuests)] = _allQuests;

        var wheelBetsController = JellyServiceLocator.WheelBetsController;
        // MultiplierUsed is added only when a wheel bets controller is registered.
        if (wheelBetsController != null) dataToLog[GetParamName(AnalyticsParams.MultiplierUsed)] = wheelBetsController.CurrentBetMultiplier;

        dataToLog[GetParamName(AnalyticsParams.TotalPromos)] = DisplayedPromoPopupsCount;

        bool offerWallFeatureFlagEnabled = LoginResponseContainer.LoginResponse.Variables.is_wooden_chest_enabled_v277;
        // Whether a video was available during the session is reported only while the wooden chest
        // flag is on.
        if (offerWallFeatureFlagEnabled)
        {
            dataToLog[GetParamName(AnalyticsParams.VideoOfferOpportunityInSession)] = IncentiveManager.WasVideoAvilableInSession;
        }

        dataToLog[GetParamName(AnalyticsParams.ConnectedToGC)] = SaveManager.IsConnectedToGameCenter;

        dataToLog[GetParamName(AnalyticsParams.AvatarName)] = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;

        // -1 is the unset marker, so IslandSaleCashAmount appears only after
        // SetExpectedCashSpentInSale stores a non-negative amount.
        if (_expectedCashSpentInSale >= 0)
        {
            dataToLog[GetParamName(AnalyticsParams.IslandSaleCashAmount)] = _expectedCashSpentInSale;
        }

        LogComplexEvent(ComplexEventType.General_End_Session, false, dataToLog);
    }

    public static bool AttemptLogStoredEndSession()
    {
        return false;
    }

    #endregion

    #region Gameplay

    /// <summary>
    /// Sums spin costs, not spins. Three spins at cost 2 make 6.
    /// </summary>
    private static int _totalSpinsInSession = 0;
    private static int _totalFriendsToInvite;
    /// <summary>
    /// Spin balance snapshotted by LogSession and reported at session end as SpinAmountStart.
    /// </summary>
    private static int _spinsAtSessionsStart;

    /// <summary>
    /// Updates the profile spin total on every spin and sends a numbered milestone event for early
    /// spins only.
    /// </summary>
    public static void LogSpin(int currentSpinCost, int spinID, WheelSegmentEconomy resultEconomy)
    {
        // Adds the cost of this spin, not 1, so multiplied spins count by their cost.
        _totalSpinsInSession += currentSpinCost;
        // A set, not an add: spinID is stored as the profile total exactly as given.
        IAnalyticsSyncRequest analyticsSyncRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.TotalSpins.ToString(), spinID);
        SyncAnalyticsData(analyticsSyncRequest);
        // Do it only for the first X spins.
        var shouldLog = spinID <= 40 || spinID == 100 || spinID == 1000;
        // Milestones are every id up to 40 (including zero or negative ids), plus 100 and 1000.
        // Ids 40 and 100 log; ids 41 and 99 do not.
        if (shouldLog)
        {
            // The id is appended to the enum name, so spin 7 produces "General_Total_Spins_7".
            // That is why the string overload of LogComplexEvent is used.
            var eventName = $"{GetEventName(ComplexEventType.General_Total_Spins)}_{spinID}";
            var parameters = new Dictionary<string, object>();
            parameters[GetParamName(AnalyticsParams.SpinResult)] = resultEconomy.ToString();
            parameters[GetParamName(AnalyticsParams.PlayerHasName)] = !string.IsNullOrEmpty(LoginResponseContainer.LoginResponse.PlayerMetaData.Name);
            LogComplexEvent(eventName, false, parameters);
        }
    }

    /// <summary>
    /// Time.time at attack start. LogAttackEnded floors the difference into AttackDuration.
    /// </summary>
    private static float _timeStartedAttack;
    /// <summary>
    /// Set by LogAttackViewIsland and reported, then cleared, by LogAttackEnded.
    /// </summary>
    private static bool _attackViewIsland;

    /// <summary>
    /// IsMultiplier is true only above 1. TournamentPointsEarned is added only for a positive
    /// amount on a Golden result; the default of -1 keeps it out.
    /// </summary>
    public static void LogSpinEnd(int multiplierUsed, int spinsCost, WheelEconomyType result, long itemAmount, int maxMultiplierAvailable, int tournamentPointsEarned = -1)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.MultiplierUsed)] = multiplierUsed;
        parameters[GetParamName(AnalyticsParams.SpinsUsed)] = spinsCost;
        parameters[GetParamName(AnalyticsParams.IsMultiplier)] = multiplierUsed > 1;
        parameters[GetParamName(AnalyticsParams.Result)] = result.ToString();
        parameters[GetParamName(AnalyticsParams.ItemAmount)] = itemAmount;
        parameters[GetParamName(AnalyticsParams.MaxMultiplierAvailable)] = maxMultiplierAvailable;

        if(tournamentPointsEarned > 0 && result == WheelEconomyType.Golden)
            parameters[GetParamName(AnalyticsParams.TournamentPointsEarned)] = tournamentPointsEarned;

        LogComplexEvent(ComplexEventType.Spin_End, false, parameters);
    }

    /// <summary>
    /// Records a bet multiplier change together with the highest multiplier available at that
    /// moment.
    /// </summary>
    public static void LogMultiplierChanged(int previousMultiplier, int multiplierUsed, int maxMultiplierAvailable)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PreviousMultiplier)] = previousMultiplier;
        parameters[GetParamName(AnalyticsParams.MultiplierUsed)] = multiplierUsed;
        parameters[GetParamName(AnalyticsParams.MaxMultiplierAvailable)] = maxMultiplierAvailable;

        LogComplexEvent(ComplexEventType.Multiplier_Changed, false, parameters);
    }

    /// <summary>
    /// UnityEngine Time.time at steal start. LogStealEnded floors the elapsed time into
    /// StealDuration.
    /// </summary>
    private static float _stealStartTime;

    /// <summary>
    /// The same parameter set goes to one of two event names depending on inTutorial. IsOnSale
    /// appears only when true.
    /// </summary>
    public static void LogBuyRepairItem(int islandLevel, IslandItemType islandItemType, int islandItemLevel, string islandItemId,
        bool isRepair, bool inTutorial, bool isFirstTime, long amountPaid, string itemsLevel, bool isOnSale)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.IslandItemType)] = islandItemType.ToString();
        parameters[GetParamName(AnalyticsParams.IslandItemLevel)] = islandItemLevel;
        parameters[GetParamName(AnalyticsParams.IslandItemId)] = islandItemId;
        parameters[GetParamName(AnalyticsParams.IsItemFix)] = isRepair;
        parameters[GetParamName(AnalyticsParams.IslandItemPrice)] = amountPaid;
        parameters[GetParamName(AnalyticsParams.IslandAllItemsLevel)] = itemsLevel;
        if (isOnSale)
        {
            parameters[GetParamName(AnalyticsParams.IsOnSale)] = isOnSale;
        }

        var eventName = inTutorial
            ? ComplexEventType.Tutorial_Shop_Item_Bought
            : ComplexEventType.Shop_Item_Bought;

        LogComplexEvent(eventName, false, parameters);
    }

    /// <summary>
    /// DefaultNameChanged is the inverse of savedDefaultName. The chosen name goes only to the
    /// profile set request, not into the event.
    /// </summary>
    public static void LogEnterName(string name, bool changedDefaultAvatar, bool skippedNameEnter, bool savedDefaultName)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.DefaultNameChanged)] = !savedDefaultName;
        parameters[GetParamName(AnalyticsParams.DefaultNameSkipped)] = skippedNameEnter;
        parameters[GetParamName(AnalyticsParams.AvatarName)] = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;

        LogComplexEvent(ComplexEventType.Tutorial_Enter_Name, false, parameters);
        
        var dataRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.name.ToString(), name);
        SyncAnalyticsData(dataRequest);
    }

    public static void LogBuyItemInOutOfSpinsPopup(string storeItemId)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.StoreItemId)] = storeItemId;
        LogComplexEvent(ComplexEventType.Out_Of_Spins_Popup_Buy_Item, false, parameters);
    }

    /// <summary>
    /// The first value is the source scene SetStoreSourceState records when the island map popup is
    /// open. The second is used as InAppItemSrc for purchases approved in MyIslandView.
    /// </summary>
    const string InAppItemSrcShopFromIslandShop = "MyIslands";
    const string InAppItemSrcShop = "ShopItem";

    /// <summary>
    /// Reports one stage of an in-app purchase. Only the Approved stage counts toward
    /// _totalInAppItemsBought, and the Approved, Canceled and Fail stages clear the stored powerup
    /// multiplier and duration after logging.
    /// </summary>
    public static void LogInAppEvent(ComplexEventType eventType,
                                    string inAppItemId,
                                    InAppType inAppType,
                                    float priceTier,
                                    long itemAmount,
                                    PurchaseTriggerType purchaseTrigger,
                                    string purchaseTriggerData = "",
                                    string data = "",
                                    float oldPriceTier = 0,
                                    int discountPrecent = 0,
                                    int freeAmount = 0,
                                    ExtraData trigger = ExtraData.Empty,
                                    string inAppItemTypeAmount = "")
    {
        if (eventType == ComplexEventType.InApp_Purchase_Approved)
        {
            _totalInAppItemsBought++;
        }

        var parameters = new Dictionary<string, object>();

        // An approved purchase made in MyIslandView is tagged with the shop constant. Every other
        // case uses the current transition state name.
        if (eventType == ComplexEventType.InApp_Purchase_Approved &&
            TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.MyIslandView)
        {
            parameters[GetParamName(AnalyticsParams.InAppItemSrc)] = InAppItemSrcShop;
        }
        else
        {
            parameters[GetParamName(AnalyticsParams.InAppItemSrc)] = TransitionManager.Instance.CurrentState.ToString();
        }

        parameters[GetParamName(AnalyticsParams.InAppItemId)] = inAppItemId;

        // Special offer bundles report a combined type-amount string in place of the separate item
        // type and amount.
        if (inAppType == InAppType.SpecialOfferBundle)
        {
            parameters[GetParamName(AnalyticsParams.InAppItemTypeAmount)] = inAppItemTypeAmount;
        }
        else
        {
            parameters[GetParamName(AnalyticsParams.InAppItemType)] = inAppType.ToString();
            parameters[GetParamName(AnalyticsParams.InAppItemAmount)] = itemAmount;
        }
        parameters[GetParamName(AnalyticsParams.InAppData)] = data;
        parameters[GetParamName(AnalyticsParams.InAppItemPrice)] = priceTier;
        parameters[GetParamName(AnalyticsParams.InAppTrigger)] = purchaseTrigger.ToString();
        parameters[GetParamName(AnalyticsParams.InAppTriggerData)] = purchaseTriggerData;
        parameters[GetParamName(AnalyticsParams.AvatarName)] = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;
        // The old price, discount and free amount are added only when positive, so zero means the
        // field is absent.
        if (oldPriceTier > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppItemOldPrice)] = oldPriceTier;
        }
        if (discountPrecent > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppDiscountPrecent)] = discountPrecent;
        }

        if (freeAmount > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppFreeAmount)] = freeAmount;
        }

        // These values come from the last LogInAppMultiplierAndDuration call. They stay attached
        // to every in-app event until a closing stage resets them.
        if (_inAppMultiplier > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppMultiplier)] = _inAppMultiplier;
        }

        if (_inAppPUDuration > 0)
        {
            parameters[GetParamName(AnalyticsParams.InAppPUDuration)] = _inAppPUDuration;
        }

        LogComplexEvent(eventType, false, parameters);
        // Cleared after logging, so the closing event still carries the powerup values.
        ResetInAppMultiplierAndDuration(eventType);
    }

    /// <summary>
    /// Call before the purchase events it should annotate. The stored multiplier depends on the
    /// type: the multiplier for cash and miners, the cap for SpinCap, and the spins to add for
    /// SpinRegeneration. An unknown type logs a debug line and keeps the previous multiplier, while
    /// the duration is still recomputed.
    /// </summary>
    public static void LogInAppMultiplierAndDuration(PowerupBase powerup)
    {
        switch (powerup.Type)
        {
            case PowerupType.CashMultiplier:
                _inAppMultiplier = ((CashMultiplierPowerup)powerup).Multiplier;
                break;
            case PowerupType.SpinCap:
                _inAppMultiplier = ((SpinCapPowerup)powerup).Cap;
                break;
            case PowerupType.SpinRegeneration:
                _inAppMultiplier = ((SpinRegenerationPowerup)powerup).SpinsToAdd;
                break;
            case PowerupType.MinersSpeed:
                _inAppMultiplier = ((MinersSpeedPowerup)powerup).Multiplier;
                break;
            default:
                Debugger.Log("Not Valid PowerUp Type");
                break;
        }

        // Non-timed powerups leave the duration at 0, so LogInAppEvent leaves InAppPUDuration out.
        var timedPowerup = powerup as TimedPowerup;
        _inAppPUDuration = timedPowerup != null ? timedPowerup.DurationInSeconds : 0;
    }

    /// <summary>
    /// Only the three closing stages reset the values. Popup-opened events keep them for the
    /// purchase that follows.
    /// </summary>
    private static void ResetInAppMultiplierAndDuration(ComplexEventType eventType)
    {
        var isApproved = (eventType == ComplexEventType.InApp_Purchase_Approved);
        var isCanceled = (eventType == ComplexEventType.InApp_Purchase_Canceled);
        var isFiled = (eventType == ComplexEventType.InApp_Purchase_Fail);

        if (isApproved || isCanceled || isFiled)
        {
            _inAppMultiplier = 0;
            _inAppPUDuration = 0;
        }
    }

    /// <summary>
    /// Each flag is sent as the string "TRUE" or "NULL" rather than as a boolean.
    /// </summary>
    public static void LogFacebookStatusChangedEvent(bool didFacebookConnection, bool grantFriendsPermission,
        bool disconnectedFromFacebook, bool removedFriendPermission)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.DidFacebookConnection)] = (didFacebookConnection ? "TRUE" : "NULL");
        parameters[GetParamName(AnalyticsParams.GrantFriendPermissions)] = (grantFriendsPermission ? "TRUE" : "NULL");
        parameters[GetParamName(AnalyticsParams.DisconnectFromFacebook)] = (disconnectedFromFacebook ? "TRUE" : "NULL");
        parameters[GetParamName(AnalyticsParams.RemoveFriendPermissions)] = (removedFriendPermission ? "TRUE" : "NULL");

        LogComplexEvent(ComplexEventType.FB_Status_Changed, false, parameters);
    }

    /// <summary>
    /// Remembers which button started the Facebook connect flow. Before any click it holds the enum
    /// default, the first member AttackScreen.
    /// </summary>
    private static ExtraData _latestFbButtonType;

    /// <summary>
    /// Only a button click updates the stored button type. Later permission and error events report
    /// the button from that click, whatever fbButtonType they pass.
    /// </summary>
    public static void LogFbConnectEvent(ComplexEventType eventType, ExtraData fbButtonType, string errorData = null)
    {
        var parameters = new Dictionary<string, object>();
        if (eventType == ComplexEventType.FB_Connect_Button_Clicked)
        {
            _latestFbButtonType = fbButtonType;
        }
        parameters[GetParamName(AnalyticsParams.FbButtonId)] = _latestFbButtonType.ToString();
        // ErrorId is added only when error text is given.
        if (!string.IsNullOrEmpty(errorData))
        {
            parameters[GetParamName(AnalyticsParams.ErrorId)] = errorData;
        }
        LogComplexEvent(eventType, false, parameters);
    }

    #endregion

    #region Error

    /// <summary>
    /// Sends the condition, stack trace and log type by name as one Other_On_Error event.
    /// </summary>
    public static void LogError(string condition, string stackTrace, LogType type)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Condition)] = condition;
        parameters[GetParamName(AnalyticsParams.StackTrace)] = stackTrace;
        parameters[GetParamName(AnalyticsParams.ErrorType)] = type.ToString();
        LogComplexEvent(ComplexEventType.Other_On_Error, false, parameters);
    }

    #endregion

    #region Tutorial

    /// <summary>
    /// Closes the timed Tutorial_Started event before sending the end event with the cash left.
    /// </summary>
    public static void LogTutorialEnded(long playersCash)
    {
        AnalyticsManager.EndSimpleTimedEvent(SimpleEventType.Tutorial_Started);
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.CashLeft)] = playersCash;
        LogComplexEvent(ComplexEventType.Tutorial_Ended, false, parameters);
    }

    #endregion

    #region Avatar

    /// <summary>
    /// Returns without logging when no current avatar exists. Otherwise it sends the change event
    /// and stores the new avatar name on the profile.
    /// </summary>
    public static void LogAvatarChange(string previousPlayerAvatar, string currentPlayerAvatar)
    {
        if (JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar == null)
            return;

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PreviousAvatarName)] = previousPlayerAvatar;
        parameters[GetParamName(AnalyticsParams.AvatarName)] = currentPlayerAvatar;
        LogComplexEvent(ComplexEventType.Avatar_Change.ToString(), false, parameters);
        var setDataRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.AvatarName.ToString(), currentPlayerAvatar);
        SyncAnalyticsData(setDataRequest);
    }

    /// <summary>
    /// AvatarName appears only for the two avatar prize types, but IsAvatarDuplicate is written for
    /// every chest. Duplicates also report credits and push the new credit total to the profile.
    /// </summary>
    public static void LogReceivedChest(RecivedChest recivedChest)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PrizeType)] = recivedChest.PrizeType.ToString();
        parameters[GetParamName(AnalyticsParams.PrizeAmount)] = recivedChest.PrizeAmount;
        parameters[GetParamName(AnalyticsParams.ChestID)] = recivedChest.ChestID;
        parameters[GetParamName(AnalyticsParams.ChestType)] = recivedChest.ChestType;
        parameters[GetParamName(AnalyticsParams.ChestType)] = recivedChest.ChestType.ToString();
        parameters[GetParamName(AnalyticsParams.ChestPrice)] = recivedChest.ChestPrice;
        parameters[GetParamName(AnalyticsParams.ChestTrigger)] = recivedChest.ChestTrigger.ToString();

        if (recivedChest.PrizeType == PrizeType.Avatar ||
            recivedChest.PrizeType == PrizeType.SpecialAvatar)
        {
            parameters[GetParamName(AnalyticsParams.AvatarName)] = recivedChest.AvatarName;
            parameters[GetParamName(AnalyticsParams.IsAvatarDuplicate)] = recivedChest.IsAvatarDuplicate;
        }

        parameters[GetParamName(AnalyticsParams.IsAvatarDuplicate)] = recivedChest.IsAvatarDuplicate;

        if (recivedChest.IsAvatarDuplicate)
        {
            parameters[GetParamName(AnalyticsParams.AvatarCreditsGained)] = recivedChest.AvatarCreditsGained;
            parameters[GetParamName(AnalyticsParams.AvatarCreditsClaimed)] = recivedChest.AvatarCreditsClaimed;
            UpdatePirateCredits(recivedChest);
        }

        LogComplexEvent(ComplexEventType.Receive_Chest, false, parameters);
    }

    /// <summary>
    /// Sends the credit total after this chest. Example: 40 existing credits plus 10 gained stores
    /// 50.
    /// </summary>
    public static void UpdatePirateCredits(RecivedChest recivedChest)
    {
        var setDataRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.PirateCredits.ToString(), recivedChest.TotalAvatarCredits + recivedChest.AvatarCreditsGained);
        SyncAnalyticsData(setDataRequest);
    }

    /// <summary>
    /// Popup and Support both map to AvatarChestToken. Buy and any origin not listed map to
    /// AvatarChestBought.
    /// </summary>
    public static ChestTrigger GetChestTriggerFromOrigin(PirateAvatarChestOrigin origin)
    {
        switch (origin)
        {
            case PirateAvatarChestOrigin.Tutorial:
                return ChestTrigger.TutorialAvatarChest;
            case PirateAvatarChestOrigin.Popup:
                return ChestTrigger.AvatarChestToken;
            case PirateAvatarChestOrigin.Support:
                return ChestTrigger.AvatarChestToken;
            case PirateAvatarChestOrigin.PirateCredit:
                return ChestTrigger.AvatarCreditsClaimed;
            case PirateAvatarChestOrigin.Buy:
                return ChestTrigger.AvatarChestBought;
            default:
                return ChestTrigger.AvatarChestBought;
        }
    }

    #endregion

    #region POPUVS

    /// <summary>
    /// Sends the share trigger by name as a Share event.
    /// </summary>
    public static void LogShareGame(ShareGameTrigger shareGameTrigger)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Trigger)] = shareGameTrigger.ToString();
        LogComplexEvent(ComplexEventType.Share, false, parameters);
    }

    /// <summary>
    /// Passes only the popup data fields, so the tournament and tutorial-prize arguments keep their
    /// defaults.
    /// </summary>
    public static void LogPopupOpened(AnalyticsPopupData analyticsPopupData)
    {
        LogPopupOpened(analyticsPopupData.PopupType, analyticsPopupData.PopupTrigger, analyticsPopupData.TriggerData, analyticsPopupData.InAppItemId, multiplierUsed: analyticsPopupData.BetMultiplierUsed);
    }

    /// <summary>
    /// Starts a timed Popup_Opened that LogPopupClosed ends. StoreEligible is added for
    /// out-of-spins and out-of-cash popups, and MultiplierUsed for out-of-spins only.
    /// </summary>
    public static void LogPopupOpened(MessagePopup.PopupType popupType, PopupTrigger popupTrigger = PopupTrigger.None, int triggerData = -1, string InAppItemId = "", string tournamentPrizeAmount = "", long tournamentScore = -1, string tutorialEndPrizeJson = "", int multiplierUsed = 1)
    {
        var parameters = new Dictionary<string, object>();
        LogPopup(parameters, popupType, popupTrigger, triggerData, InAppItemId);
        if (popupType == MessagePopup.PopupType.OutOfSpins || popupType == MessagePopup.PopupType.OutOfCash)
        {
            parameters[GetParamName(AnalyticsParams.StoreEligible)] = IsStoreEligible();
        }

        if (popupType == MessagePopup.PopupType.OutOfSpins)
        {
            parameters[GetParamName(AnalyticsParams.MultiplierUsed)] = multiplierUsed;
        }

        // IsOnSale needs an out-of-cash popup triggered from the island store after
        // SetIslandShopItemSale(true).
        if (popupType == MessagePopup.PopupType.OutOfCash && popupTrigger == PopupTrigger.IslandStore && _isIslandShopItemOnSaleClicked)
        {
            parameters[GetParamName(AnalyticsParams.IsOnSale)] = true;
        }

        if (!string.IsNullOrEmpty(tournamentPrizeAmount))
        {
            parameters[GetParamName(AnalyticsParams.TournamentPrizeTypeAmount)] = tournamentPrizeAmount;
        }

        // A score of zero or below, including the default -1, is left out.
        if(tournamentScore > 0)
        {
            parameters[GetParamName(AnalyticsParams.TournamentScore)] = tournamentScore;
        }

        // The tutorial end prize reuses the Gift_Type_Amount key.
        if (!tutorialEndPrizeJson.IsNullOrEmpty())
        {
            parameters[GetParamName(AnalyticsParams.Gift_Type_Amount)] = tutorialEndPrizeJson;
        }

        LogComplexEvent(ComplexEventType.Popup_Opened, true, parameters);
    }

    /// <summary>
    /// Keeps its value until SetIslandShopItemSale is called again. Logging the popup does not
    /// clear it.
    /// </summary>
    private static bool _isIslandShopItemOnSaleClicked = false;

    public static void SetIslandShopItemSale(bool isClickedItemOnSale)
    {
        _isIslandShopItemOnSaleClicked = isClickedItemOnSale;
    }
    /// <summary>
    /// Forwards only the popup data fields. Tournament and tutorial-prize values are not taken from
    /// AnalyticsPopupData.
    /// </summary>
    public static void LogPopupClosed(AnalyticsPopupData analyticsPopupData)
    {
        LogPopupClosed(analyticsPopupData.PopupType, analyticsPopupData.ActionTaken, analyticsPopupData.PopupTrigger,
                        analyticsPopupData.TriggerData, analyticsPopupData.InAppItemId);
    }

    /// <summary>
    /// The rank is sent as a string, while the information-open count stays numeric.
    /// </summary>
    public static void LogTournamentLb(string tournamentId, string leaderboardId, TournamentPopupTrigger trigger, bool isLbLocked,
        int tournamentRank, string playerTournamentTierName, int informationOpenedTimes)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.TournamentID)] = tournamentId;
        parameters[GetParamName(AnalyticsParams.Trigger)] = trigger.ToString();
        parameters[GetParamName(AnalyticsParams.IsLBLock)] = isLbLocked;
        parameters[GetParamName(AnalyticsParams.TournamentRank)] = tournamentRank.ToString();
        parameters[GetParamName(AnalyticsParams.TournamentTier)] = playerTournamentTierName;
        parameters[GetParamName(AnalyticsParams.TournamentInformation)] = informationOpenedTimes;
        LogComplexEvent(ComplexEventType.TournamentLB, false, parameters);
    }

    /// <summary>
    /// Adds the optional tournament and tutorial values first and the shared popup keys next, then
    /// sends Popup_Closed and ends the timed Popup_Opened.
    /// </summary>
    public static void LogPopupClosed(MessagePopup.PopupType popupType, ExtraData actionTaken,
        PopupTrigger popupTrigger = PopupTrigger.None, int triggerData = -1,
        string InAppItemId = "", string tournamentPrizeAmount = "", long tournamentScore = -1, string tutorialEndPrizeJson = "")
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PopupActionTaken)] = actionTaken.ToString();
        if (!string.IsNullOrEmpty(tournamentPrizeAmount))
        {
            parameters[GetParamName(AnalyticsParams.TournamentPrizeTypeAmount)] = tournamentPrizeAmount;
        }

        if (tournamentScore > 0)
        {
            parameters[GetParamName(AnalyticsParams.TournamentScore)] = tournamentScore;
        }

        if (!tutorialEndPrizeJson.IsNullOrEmpty())
        {
            parameters[GetParamName(AnalyticsParams.Gift_Type_Amount)] = tutorialEndPrizeJson;
        }

        LogPopup(parameters, popupType, popupTrigger, triggerData, InAppItemId);
        LogComplexEvent(ComplexEventType.Popup_Closed, false, parameters);
        EndComplexTimedEvent(ComplexEventType.Popup_Opened);
    }

    public static void LogAddFriendByCodeClicked()
    {
        LogSimpleEvent(SimpleEventType.Code_Invite_Open, false);
    }

    /// <summary>
    /// Sends the friend's secret key as RemoteUserID.
    /// </summary>
    public static void LogFriendRequestSent(string friendSecretKey)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RemoteUserID)] = friendSecretKey;
        LogComplexEvent(ComplexEventType.FriendByCode_Sent, false, parameters);
    }

    /// <summary>
    /// PopupType is always added and InAppItemId only when non-empty. The trigger is skipped for
    /// None, and trigger data is added only for Chest. For example, a Chest trigger with data 3
    /// adds both keys, while a Bottle trigger adds only PopupTrigger.
    /// </summary>
    private static void LogPopup(Dictionary<string, object> parameters, MessagePopup.PopupType popupType, PopupTrigger popupTrigger, int triggerData, string inAppItemId)
    {
        parameters[GetParamName(AnalyticsParams.PopupType)] = popupType.ToString();
        if (!String.IsNullOrEmpty(inAppItemId))
            parameters[GetParamName(AnalyticsParams.InAppItemId)] = inAppItemId;

        if (popupTrigger == PopupTrigger.None)
            return;

        parameters[GetParamName(AnalyticsParams.PopupTrigger)] = popupTrigger.ToString();
        if (popupTrigger != PopupTrigger.Chest)
            return;

        parameters[GetParamName(AnalyticsParams.PopupTriggerData)] = triggerData;
    }

    #endregion

    #region Islands

    /// <summary>
    /// The profile island id is set one above the completed level: completing level 3 stores 4.
    /// </summary>
    public static void LogMoveToNewIsland(int islandLevel)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.CompleteIslandLevel)] = islandLevel;
        LogComplexEvent(ComplexEventType.General_Move_To_New_Island, false, parameters);
        var setDataRequest = AnalyticsSyncRequestFactory.CreateSet(PlayerData.IslandID.ToString(), islandLevel + 1);
        SyncAnalyticsData(setDataRequest);
    }

    #endregion

    #region Rating

    /// <summary>
    /// Sends the rating value as given, with no range check.
    /// </summary>
    public static void LogRating(int rating)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RatingValue)] = rating;
        LogComplexEvent(ComplexEventType.Rating_User_Rated, false, parameters);
    }

    #endregion

    #region ATTACK

    /// <summary>
    /// Only raises the flag. LogAttackEnded reports it.
    /// </summary>
    public static void LogAttackOpenedFriends()
    {
        _attackOpenFriendsList = true;
    }

    public static void LogAttackOpenedRevenge()
    {
        _attackOpenRevengeList = true;
    }

    /// <summary>
    /// Source scene recorded when a store opens. Both store close events reuse it, so it reflects
    /// the opening moment.
    /// </summary>
    static String _storeSourceState;
    /// <summary>
    /// Trigger of the last power-up store open, reused by LogPowerUpStoreClose.
    /// </summary>
    private static PowerUpStoreOpenTrigger _powerUpStoreOpenTrigger;

    /// <summary>
    /// Records the source scene and trigger for the matching close event, then sends Store_Open
    /// with StoreType PowerUp.
    /// </summary>
    public static void LogPowerUpStoreOpen(PowerUpStoreOpenTrigger trigger)
    {
        SetStoreSourceState();

        _powerUpStoreOpenTrigger = trigger;
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.StoreOpenTrigger)] = trigger.ToString();
        parameters[GetParamName(AnalyticsParams.StoreType)] = StoreType.PowerUp.ToString();
        LogComplexEvent(ComplexEventType.Store_Open, false, parameters);
    }

    /// <summary>
    /// _totalInAppItemsBought is reset only by LogStoreOpen, so this count covers purchases since
    /// the last regular store open.
    /// </summary>
    public static void LogPowerUpStoreClose()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.SrcScene)] = _storeSourceState;
        parameters[GetParamName(AnalyticsParams.StoreOpenTrigger)] = _powerUpStoreOpenTrigger.ToString();
        parameters[GetParamName(AnalyticsParams.TotalInAppItemsBought)] = _totalInAppItemsBought;
        parameters[GetParamName(AnalyticsParams.StoreType)] = StoreType.PowerUp.ToString();
        LogComplexEvent(ComplexEventType.Store_Close, false, parameters);
        EndComplexTimedEvent(ComplexEventType.Store_Open);
    }

    /// <summary>
    /// Starts timing the cash page and stops the spins page timer, so only one store page is timed
    /// at a time.
    /// </summary>
    public static void LogStoreViewCashPage()
    {
        AnalyticsManager.LogSimpleEvent(SimpleEventType.Store_View_Cash_Page, true);
        AnalyticsManager.EndSimpleTimedEvent(SimpleEventType.Store_View_Spins_Page);
    }

    public static void LogStoreViewSpinsPage()
    {
        AnalyticsManager.LogSimpleEvent(SimpleEventType.Store_View_Spins_Page, true);
        AnalyticsManager.EndSimpleTimedEvent(SimpleEventType.Store_View_Cash_Page);
    }

    /// <summary>
    /// Reports "MyIslands" while the island map popup is active; otherwise it reports the current
    /// transition state name.
    /// </summary>
    private static void SetStoreSourceState()
    {
        _storeSourceState = GUIManager.Instance.IslandMapPopup.isActiveAndEnabled
            ? InAppItemSrcShopFromIslandShop : TransitionManager.Instance.CurrentState.ToString();
    }

    #endregion

    #region Daily Bonus

    /// <summary>
    /// Starts a daily bonus visit. It clears the per-visit earnings, the video flag and the video
    /// count, then starts the timed enter event that LogDailyBonusExit ends.
    /// </summary>
    public static void LogDailyBonusEnter(string trigger, bool hasFreeSpin, bool canOpenChest)
    {
        ResetDailyEarnings();
        _videoAvailable = false;
        _videosWatchedInDailyBounsSession = 0;
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Trigger)] = trigger;
        parameters[GetParamName(AnalyticsParams.DailyHasFreeSpin)] = hasFreeSpin;
        parameters[GetParamName(AnalyticsParams.DailyCanOpenChest)] = canOpenChest;
        LogComplexEvent(ComplexEventType.Daily_Bonus_Enter_Scene, true, parameters);
    }

    /// <summary>
    /// Marks that a video was offered during this visit. Only LogDailyBonusEnter clears it.
    /// </summary>
    public static void DailyBonusVideoIsAvailable()
    {
        _videoAvailable = true;
    }

    /// <summary>
    /// Reports the visit totals, ends the timed enter event, then clears the chest, free coin and
    /// pay table flags for the next visit.
    /// </summary>
    public static void LogDailyBonusExit()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.DailyOpenedPayTable)] = DailyBounsOpenPayTable;
        parameters[GetParamName(AnalyticsParams.DailyUsedFreeSpin)] = _usedFreeCoin;
        parameters[GetParamName(AnalyticsParams.DailyOpenedChest)] = _openedChest;
        parameters[GetParamName(AnalyticsParams.DailyBonusChestPrize)] = _dailyChestEarnings;
        parameters[GetParamName(AnalyticsParams.DailyBonusSlotMachinePrize)] = _cashEarnedFromSlotinScene;
        parameters[GetParamName(AnalyticsParams.CashEarnedFromSlotMachine)] = _cashEarnedFromSlotinSession;
        parameters[GetParamName(AnalyticsParams.VideosWatched)] = _videosWatchedInDailyBounsSession;
        parameters[GetParamName(AnalyticsParams.VideoAvailable)] = _videoAvailable;

        LogComplexEvent(ComplexEventType.Daily_Bonus_Exit_Scene, true, parameters);
        EndComplexTimedEvent(ComplexEventType.Daily_Bonus_Enter_Scene);
        _openedChest = false;
        _usedFreeCoin = false;
        DailyBounsOpenPayTable = false;
    }

    /// <summary>
    /// Only completed videos with the SlotMachine trigger count toward the daily bonus visit.
    /// </summary>
    private static void CheckForDailyBounusVideo(IncentiveTrigger trigger)
    {
        if (trigger == IncentiveTrigger.SlotMachine)
        {
            _videosWatchedInDailyBounsSession++;
        }
    }

    /// <summary>
    /// Set by DailyBonusVideoIsAvailable and reported as VideoAvailable on exit.
    /// </summary>
    static bool _videoAvailable = false;
    /// <summary>
    /// This class never clears it, so the locked chest click is logged at most once per process.
    /// </summary>
    static bool _lockedChestClicked = false;
    /// <summary>
    /// Set when a daily chest opens and cleared on daily bonus exit.
    /// </summary>
    static bool _openedChest = false;
    /// <summary>
    /// Set by any free spin during the visit and cleared on daily bonus exit.
    /// </summary>
    static bool _usedFreeCoin = false;

    /// <summary>
    /// Marks the free coin as used for free spins, sends the spin event, and adds 1 to the
    /// profile's daily spin total.
    /// </summary>
    public static void LogDailySpin(ExtraData spinActionBtn, bool isFreeSpin)
    {
        if (isFreeSpin)
        {
            _usedFreeCoin = true;
        }
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.DailySpinButtonId)] = spinActionBtn.ToString();
        parameters[GetParamName(AnalyticsParams.DailyIsFreeCoin)] = isFreeSpin;
        LogComplexEvent(ComplexEventType.Daily_Bonus_Start_Spin, false, parameters);
        var setDataRequest = AnalyticsSyncRequestFactory.CreateAdd(PlayerData.TotalDailySpins.ToString(), 1);
        SyncAnalyticsData(setDataRequest);
    }

    /// <summary>
    /// Only the first click in the process is sent, with the number of days left at that moment.
    /// </summary>
    public static void LogDailyLockedChestClicked(int numberOfDaysLeft)
    {
        if (!_lockedChestClicked)
        {
            _lockedChestClicked = true;
            var parameters = new Dictionary<string, object>();
            parameters[GetParamName(AnalyticsParams.DailyLockedChestNumberOfDaysLeft)] = numberOfDaysLeft;
            LogComplexEvent(ComplexEventType.Daily_Bonus_Locked_Chest_Clicked, false, parameters);
        }
    }

    /// <summary>
    /// Marks the chest as opened for the exit event and adds 1 to the profile's opened chest total.
    /// </summary>
    public static void LogDailyChestOpened(long wonAmount)
    {
        _openedChest = true;
        var parameters = new Dictionary<string, object>();
        var setDataRequest = AnalyticsSyncRequestFactory.CreateAdd(PlayerData.TotalChestsOpened.ToString(), 1);
        SyncAnalyticsData(setDataRequest);
    }

    #endregion

    #region Attack

    /// <summary>
    /// Starts the timed Attack_Start event and records the start time for AttackDuration.
    /// </summary>
    public static void LogAttackStarted(bool wasAfterDisconnection)
    {
        var attackType = GetAttackTypeParamValue();
        _timeStartedAttack = Time.time;
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
        parameters[GetParamName(AnalyticsParams.AttackType)] = attackType;
        LogComplexEvent(ComplexEventType.Attack_Start, true, parameters);
    }

    /// <summary>
    /// Returns "X2" while the DoubleHit powerup exists and is active, otherwise "Regular".
    /// </summary>
    private static string GetAttackTypeParamValue()
    {
        var attackType = "Regular";

        var pm = JellyServiceLocator.PowerupManager;
        var doubleHit = pm.GetPowerUp(PowerupType.DoubleHit);
        if (doubleHit != null && doubleHit.IsActive)
        {
            attackType = "X2";
        }

        return attackType;
    }

    /// <summary>
    /// Sends the attribution data string as given.
    /// </summary>
    public static void LogPlayerAttribution(string attributionData)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.AttributionData)] = attributionData;
        LogComplexEvent(ComplexEventType.Player_Attribution, false, parameters);
    }

    /// <summary>
    /// Duration is the floor of the time since LogAttackStarted: a start at 12.3 and an end at 25.0
    /// give 12. The friends, revenge and view-island flags are reported and cleared, so they apply
    /// to one attack only.
    /// </summary>
    public static void LogAttackEnded(SimplePlayer attackedUser, AttackResult attackResult, int islandLevel, IslandItemType islandItemType, 
        int islandItemLevel, string islandItemId, bool wasAfterDisconnection, string victimPublicId, bool isReDamaged, long cashEarned, int tournamentPoints = 0, int multiplierUsed = 1)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.AttackDuration)] = Mathf.FloorToInt(UnityEngine.Time.time - _timeStartedAttack);
        parameters[GetParamName(AnalyticsParams.AttackedUserStars)] = attackedUser.RankPoints;
        parameters[GetParamName(AnalyticsParams.AttackedUserType)] = attackedUser.PlayerType.ToString();
        parameters[GetParamName(AnalyticsParams.AttackResult)] = attackResult.ToString();
        parameters[GetParamName(AnalyticsParams.MultiplierUsed)] = multiplierUsed;

        // ReDamaged appears only when true.
        if (isReDamaged)
            parameters[GetParamName(AnalyticsParams.ReDamaged)] = true;

        // AttackIslandLevel
        parameters[GetParamName(AnalyticsParams.AttackIslandLevel)] = islandLevel;
        // AttackItemType
        parameters[GetParamName(AnalyticsParams.AttackItemType)] = islandItemType.ToString();
        // AttackItemLevel
        parameters[GetParamName(AnalyticsParams.AttackItemLevel)] = islandItemLevel;
        // AttackItemId
        parameters[GetParamName(AnalyticsParams.AttackItemId)] = islandItemId;

        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
        parameters[GetParamName(AnalyticsParams.AttackOpenFriendsList)] = _attackOpenFriendsList;
        _attackOpenFriendsList = false;
        parameters[GetParamName(AnalyticsParams.AttackOpenRevengeList)] = _attackOpenRevengeList;
        _attackOpenRevengeList = false;
        parameters[GetParamName(AnalyticsParams.AttackViewIsland)] = _attackViewIsland;
        _attackViewIsland = false;

        parameters[GetParamName(AnalyticsParams.TargetID)] = victimPublicId;
        parameters[GetParamName(AnalyticsParams.TotalCashEarned)] = cashEarned;

        // Tournament points are added only when positive.
        if(tournamentPoints > 0)
            parameters[GetParamName(AnalyticsParams.TournamentPointsEarned)] = tournamentPoints;

        // The attack type is read again at the end, so it reflects the DoubleHit state when the
        // attack finishes, not when it started.
        var attackType = GetAttackTypeParamValue();
        parameters[GetParamName(AnalyticsParams.AttackType)] = attackType;
        LogComplexEvent(ComplexEventType.Attack_End, false, parameters);
    }

    /// <summary>
    /// Only raises the flag. LogAttackEnded reports it.
    /// </summary>
    public static void LogAttackViewIsland()
    {
        _attackViewIsland = true;
    }

    #endregion

    #region Steal

    /// <summary>
    /// Starts the timed Steal_Start that LogStealEnded ends, and records the start time.
    /// </summary>
    public static void LogStealStarted(bool wasAfterDisconnection)
    {
        _stealStartTime = UnityEngine.Time.time;
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
        LogComplexEvent(ComplexEventType.Steal_Start, true, parameters);
    }

    /// <summary>
    /// StealDuration is the floor of the time since LogStealStarted: 4.9 seconds reports 4. UseRv
    /// appears only when a steal video completed since the last steal.
    /// </summary>
    public static void LogStealEnded(int stealIslandId, int islandLevel, bool isCashKing, bool wasAfterDisconnection, long stealAmount,
        bool isFriend, string victimPublicId, long predictedAmount, int earnedTournamentPoints = 0, int multiplierUsed = 1)
    {
        var parameters = new Dictionary<string, object>();
        // StealIslandId
        parameters[GetParamName(AnalyticsParams.StealIslandId)] = stealIslandId;
        // StealIslandLevel
        parameters[GetParamName(AnalyticsParams.StealIslandLevel)] = islandLevel;
        // StealFromCashKing
        parameters[GetParamName(AnalyticsParams.StealFromCashKing)] = isCashKing;
        // WasAfterDisconnection
        parameters[GetParamName(AnalyticsParams.WasAfterDisconnection)] = wasAfterDisconnection;
        // AmountStolen 
        parameters[GetParamName(AnalyticsParams.AmountStolen)] = stealAmount;
        // StolenFromFriend
        parameters[GetParamName(AnalyticsParams.StolenFromFriend)] = isFriend;
        // StealDuration
        parameters[GetParamName(AnalyticsParams.StealDuration)] = Mathf.FloorToInt(UnityEngine.Time.time - _stealStartTime);
        parameters[GetParamName(AnalyticsParams.TargetID)] = victimPublicId;
        parameters[GetParamName(AnalyticsParams.PredictedAmountStolen)] = predictedAmount;
        parameters[GetParamName(AnalyticsParams.MultiplierUsed)] = multiplierUsed;
        // Tournament points are added only when positive.
        if(earnedTournamentPoints > 0)
            parameters[GetParamName(AnalyticsParams.TournamentPointsEarned)] = earnedTournamentPoints;

        if (_isStealRvHintUsed)
        {
            parameters[GetParamName(AnalyticsParams.UseRv)] = true;
        }

        // Cleared unconditionally, so a video hint counts for the next steal only.
        _isStealRvHintUsed = false;

        LogComplexEvent(ComplexEventType.Steal_End, false, parameters);
        EndComplexTimedEvent(ComplexEventType.Steal_Start);
    }

    #endregion

    #region Leaderboard

    /// <summary>
    /// Leaderboard places are added only when positive, so 0 or -1 means the place is left out.
    /// </summary>
    public static void LogLeaderboardClose(int placeInGlobalLeaderboard, int placeInFriendsLeaderboard, bool seenAllLists)
    {
        var parameters = new Dictionary<string, object>(3);
        if (placeInGlobalLeaderboard > 0)
        {
            parameters[GetParamName(AnalyticsParams.UserPlaceInGlobalLeaderboard)] = placeInGlobalLeaderboard;
        }

        if (placeInFriendsLeaderboard > 0)
        {
            parameters[GetParamName(AnalyticsParams.UserPlaceInFriendsLeaderboard)] = placeInFriendsLeaderboard;
        }

        parameters[GetParamName(AnalyticsParams.SeenAllLists)] = seenAllLists;

        LogComplexEvent(ComplexEventType.LeaderBoard_Close, false, parameters);
    }

    public static void LogLeaderboardOpen()
    {
        LogSimpleEvent(SimpleEventType.LeaderBoard_Open, false);
    }

    /// <summary>
    /// Friends use the friends position and the Facebook id; everyone else uses the global position
    /// and the public id. Both positions are zero-based and sent plus one; with no leaderboard data
    /// the -1 becomes 0. Example: GlobalPosition 4 is reported as place 5.
    /// </summary>
    public static void LogLeaderboardViewIsland(SimplePlayer player, int usersPlaceInLeaderboards)
    {
        int positionInLb;
        string remoteUserId;

        var leaderboardData = JellyServiceLocator.LeaderboardDataManager.LeaderboardData;

        if (player.PlayerType == SimplePlayer.SimplePlayerType.Friend)
        {
            positionInLb = leaderboardData == null ? -1 : leaderboardData.LeaderboardPosition.FriendsPosition;
            remoteUserId = player.FBID.ToString();
        }
        else
        {
            positionInLb = leaderboardData == null ? -1 : leaderboardData.LeaderboardPosition.GlobalPosition;
            remoteUserId = player.PublicId;
        }

        var parameters = new Dictionary<string, object>(3);
        // LeaderboardUserType
        parameters[GetParamName(AnalyticsParams.LeaderboardUserType)] = player.PlayerType.ToString();
        // UserPlaceInLeaderboard
        parameters[GetParamName(AnalyticsParams.UserPlaceInLeaderboard)] = positionInLb + 1;
        // UserStars
        parameters[GetParamName(AnalyticsParams.UserStars)] = player.RankPoints;
        // PlaceInLeaderboard 
        parameters[GetParamName(AnalyticsParams.PlaceInLeaderboard)] = usersPlaceInLeaderboards + 1;
        // Holds the Facebook id for friends and the public id for other players.
        parameters[GetParamName(AnalyticsParams.RemoteUserID)] = remoteUserId;
        parameters[GetParamName(AnalyticsParams.IsMine)] = player.PlayerType == SimplePlayer.SimplePlayerType.Me;
        LogComplexEvent(ComplexEventType.LeaderBoard_View_Island, false, parameters);
    }

    #endregion

    #region Invite

    /// <summary>
    /// Reports the invites counted since the last close, then zeroes the counter. InviteSent is
    /// true when at least one invite was counted.
    /// </summary>
    public static void LogInvitePopupClosed(bool invitedAll, ExtraData buttonUsedToOpenPopup, PopupTrigger popupTrigger)
    {
        var parameters = new Dictionary<string, object>(3);
        // InviteSent
        parameters[GetParamName(AnalyticsParams.InviteSent)] = _totalInvitesSent > 0;
        // InviteButtonId
        parameters[GetParamName(AnalyticsParams.InviteButtonId)] = buttonUsedToOpenPopup.ToString();
        // NumberOfInvites
        parameters[GetParamName(AnalyticsParams.NumberOfInvites)] = _totalInvitesSent;
        parameters[GetParamName(AnalyticsParams.InvitedAll)] = invitedAll;

        if (popupTrigger != PopupTrigger.None)
        {
            parameters[GetParamName(AnalyticsParams.PopupTrigger)] = popupTrigger.ToString();
        }

        LogComplexEvent(ComplexEventType.Invite_Close, true, parameters);
        _totalInvitesSent = 0;
    }

    /// <summary>
    /// Only the Invite_FB_Invites_Sent event adds to the popup counter and the profile total. For
    /// example, sends of 3 and then 2 invites give a popup count of 5.
    /// </summary>
    public static void LogInviteFbAction(ComplexEventType eventType, int numberOfInvites, ExtraData buttonUsedToOpenPopup)
    {
        if (eventType == ComplexEventType.Invite_FB_Invites_Sent)
        {
            _totalInvitesSent += numberOfInvites;
            var setDataRequest = AnalyticsSyncRequestFactory.CreateAdd(PlayerData.TotalInvitesSent.ToString(), numberOfInvites);
            SyncAnalyticsData(setDataRequest);
        }
        var parameters = new Dictionary<string, object>(1);
        // NumberOfInvites
        parameters[GetParamName(AnalyticsParams.NumberOfInvites)] = numberOfInvites;
        parameters[GetParamName(AnalyticsParams.InviteButtonId)] = buttonUsedToOpenPopup.ToString();
        LogComplexEvent(eventType, true, parameters);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Parameter and event names are enum member names as written, so renaming an enum member
    /// changes what the senders receive.
    /// </summary>
    private static string GetParamName(AnalyticsParams paramId)
    {
        return paramId.ToString();
    }

    static string GetEventName(SimpleEventType eventId)
    {
        return eventId.ToString();
    }

    static string GetEventName(ComplexEventType eventId)
    {
        return eventId.ToString();
    }

    #endregion

    #region Cash Bucket

    /// <summary>
    /// Cash claimed from the bucket this session, summed by LogCashClaim and reset by LogSession.
    /// </summary>
    static long _totalClaimAmount;
    /// <summary>
    /// Number of bucket claims this session, reset together with _totalClaimAmount.
    /// </summary>
    static int _totalClaims;
    /// <summary>
    /// Slot machine earnings for the current daily bonus visit, cleared by ResetDailyEarnings.
    /// </summary>
    private static long _cashEarnedFromSlotinScene;
    /// <summary>
    /// Chest winnings for the current daily bonus visit, overwritten by SetChestEarningAmount.
    /// </summary>
    private static long _dailyChestEarnings;

    /// <summary>
    /// IsBucketFullAtClaim needs an exact match: claiming 1000 from a capacity of 1000 is full, and
    /// 999 is not.
    /// </summary>
    public static void LogCashClaim(long claimAmount, long maxCapacity)
    {
        _totalClaimAmount += claimAmount;
        _totalClaims++;

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.ClaimAmount)] = claimAmount;
        parameters[GetParamName(AnalyticsParams.CashBucketCapacity)] = maxCapacity;
        parameters[GetParamName(AnalyticsParams.IsBucketFullAtClaim)] = claimAmount == maxCapacity;
        LogComplexEvent(ComplexEventType.Claim_Cash, false, parameters);
    }

    #endregion

    #region Pirate

    /// <summary>
    /// UserCashRate is read after the purchase is logged by the caller, from the current total of
    /// CompletedIslandsDataManager.
    /// </summary>
    public static void LogPirateBought(int islandLevel, int pirateLevel, long piratePrice, long pirateCashRate)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.PirateIslandLevel)] = islandLevel;
        parameters[GetParamName(AnalyticsParams.PirateLevel)] = pirateLevel;
        parameters[GetParamName(AnalyticsParams.PiratePrice)] = piratePrice;
        parameters[GetParamName(AnalyticsParams.PirateCashRate)] = pirateCashRate;
        parameters[GetParamName(AnalyticsParams.UserCashRate)] = CompletedIslandsDataManager.GetTotalCashRate();
        LogComplexEvent(ComplexEventType.Pirate_Bought, false, parameters);
    }

    #endregion

    #region Incentive

    /// <summary>
    /// PopupTrigger is always Bottle. Each reward is stored under its type name, not an
    /// AnalyticsParams key, and a repeated type overwrites the earlier amount.
    /// </summary>
    public static void LogIncentiveRewards(CashKingDuple[] rewardDuples, string incentiveProvider, bool isIncentiveComplete)
    {
        var parameters = new Dictionary<string, object>
        {
            {GetParamName(AnalyticsParams.PopupTrigger), PopupTrigger.Bottle.ToString()},
            {GetParamName(AnalyticsParams.IncentiveProvider), incentiveProvider}
        };
        if (isIncentiveComplete)
        {
            parameters[GetParamName(AnalyticsParams.IncentiveComplete)] = true;
        }
        if (rewardDuples != null)
        {
            foreach (var dupla in rewardDuples)
            {
                parameters[dupla.Type.ToString()] = dupla.Amount;
            }
        }
        LogComplexEvent(ComplexEventType.Incentive_End, false, parameters);
    }

    /// <summary>
    /// IncentiveComplete appears only on completion. Completion also counts daily bonus videos and
    /// flags the steal hint for a Steal trigger.
    /// </summary>
    public static void LogIncentiveEnd(IncentiveTrigger trigger, int? chestId, string incentiveProvider, bool isIncentiveComplete, byte? remainingVideoBonuses)
    {
        var parameters = new Dictionary<string, object>
        {
            {GetParamName(AnalyticsParams.PopupTrigger), trigger.ToString()},
            {GetParamName(AnalyticsParams.IncentiveProvider), incentiveProvider}
        };
        if (chestId != null)
        {
            // The chest id is sent as a string.
            parameters[GetParamName(AnalyticsParams.ChestID)] = chestId.ToString();
        }
        if (isIncentiveComplete)
        {
            parameters[GetParamName(AnalyticsParams.IncentiveComplete)] = true;
            CheckForDailyBounusVideo(trigger);
            if (trigger == IncentiveTrigger.Steal)
            {
                _isStealRvHintUsed = true;
            }
        }
        // Stored even when null, so the key is always present.
        parameters[GetParamName(AnalyticsParams.remainingVideoBonuses)] = remainingVideoBonuses;
        LogComplexEvent(ComplexEventType.Incentive_End, false, parameters);
    }

    #endregion

    #region AutoSpin

    /// <summary>
    /// Uses the member name directly, the same key that GetParamName would produce.
    /// </summary>
    public static void LogAutoSpinStart(int autoSpinId)
    {
        var dataToLog = new Dictionary<string, object>();
        dataToLog[AnalyticsParams.AutoSpinID.ToString()] = autoSpinId;
        LogComplexEvent(ComplexEventType.AutoSpin_Start, false, dataToLog);
    }

    /// <summary>
    /// Reports how many spins the auto-spin run used and whether the player stopped it.
    /// </summary>
    public static void LogAutoSpinEnd(int autoSpinId, int totalAutoSpinUsed, bool isStopedByUser)
    {
        var dataToLog = new Dictionary<string, object>();
        dataToLog[AnalyticsParams.AutoSpinID.ToString()] = autoSpinId;
        dataToLog[AnalyticsParams.TotalAutoSpinUsed.ToString()] = totalAutoSpinUsed;
        dataToLog[AnalyticsParams.AutoSpinStopbyUser.ToString()] = isStopedByUser;
        LogComplexEvent(ComplexEventType.AutoSpin_End, false, dataToLog);
    }

    #endregion

    #region Language

    /// <summary>
    /// Sends the new language name as given.
    /// </summary>
    public static void LogLanguageChange(string newLanguageName)
    {
        var dataToLog = new Dictionary<string, object>();
        dataToLog[AnalyticsParams.AppLanguage.ToString()] = newLanguageName;
        LogComplexEvent(ComplexEventType.Set_AppLanguage, false, dataToLog);
    }

    #endregion

    #region Out Of Spins Funnel

    /// <summary>
    /// Sends the funnel trigger by name.
    /// </summary>
    public static void LogOutOfSpinsFlowStart(FunnelTrigger trigger)
    {
        var dataToLog = new Dictionary<string, object>();
        dataToLog[GetParamName(AnalyticsParams.Trigger)] = trigger.ToString();
        LogComplexEvent(ComplexEventType.Out_Of_Spins_Flow_Start, false, dataToLog);
    }

    #endregion

    #region Sale

    /// <summary>
    /// -1 marks "not set", which keeps IslandSaleCashAmount out of the end-session event.
    /// </summary>
    private static int _expectedCashSpentInSale = -1;

    /// <summary>
    /// Written straight into SuperProperties, so every later event carries it until Init replaces
    /// the dictionary.
    /// </summary>
    public static void SetIslandShopItemSaleIndex(int saleItemIndex)
    {
        SuperProperties[AnalyticsParams.SaleItemID.ToString()] = saleItemIndex;
    }

    /// <summary>
    /// Also a super property. It holds the value passed in last, not a countdown.
    /// </summary>
    public static void SetIslandShopItemSaleTimer(int remainingSeconds)
    {
        SuperProperties[AnalyticsParams.SaleItemTimerLeft.ToString()] = remainingSeconds;
    }

    /// <summary>
    /// Any non-negative value makes the next end-session event include IslandSaleCashAmount.
    /// Nothing here resets it.
    /// </summary>
    public static void SetExpectedCashSpentInSale(int expectedCashSpentInSale)
    {
        _expectedCashSpentInSale = expectedCashSpentInSale;
    }

    #endregion

    #region OfferWall

    /// <summary>
    /// Sends the trigger string as given.
    /// </summary>
    public static void LogOfferwallOpen(string trigger)
    {
        var dataToLog = new Dictionary<string, object>();
        dataToLog[GetParamName(AnalyticsParams.Trigger)] = trigger;
        LogComplexEvent(ComplexEventType.OfferWall_Start, false, dataToLog);
    }

    #endregion
    #region Maties

    /// <summary>
    /// Callers set these keys before the matching log call. Each log sends its key and then sets it
    /// to null, so a second call without a new key sends null.
    /// </summary>
    public static string ApprovedMatieSecretKey;
    public static string DeclinedMatieSecretKey;
    public static string RemovedMatieSecretkey;

    /// <summary>
    /// Sends the source by name.
    /// </summary>
    public static void LogMatiesInviteScreenOpen(InviteMatiesSource source)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.MatiesSrc)] = source.ToString();
        LogComplexEvent(ComplexEventType.Maties_Send_Screen_Open, false, parameters);
    }

    public static void LogShareMyCodeClicked(string linkId, ShareMyCodeButtonType buttonType)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.LinkID)] = linkId;
        parameters[GetParamName(AnalyticsParams.ButtonID)] = buttonType.ToString();
        LogComplexEvent(ComplexEventType.ShareMyCode_Clicked, false, parameters);
    }

    public static void LogMyMatiesScreenOpen(string source, string screenState, int totalMaties)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.MatiesSrc)] = source;
        parameters[GetParamName(AnalyticsParams.ScreenState)] = screenState;
        parameters[GetParamName(AnalyticsParams.TotalMaties)] = totalMaties;
        LogComplexEvent(ComplexEventType.MyMaties_Screen_Open, false, parameters);
    }

    public static void LogMatiesRequestsCount(int newRequestsCount, int pendingRequests)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.NewRequests)] = newRequestsCount;
        parameters[GetParamName(AnalyticsParams.PendingRequests)] = pendingRequests;
        LogComplexEvent(ComplexEventType.Maties_Requests, false, parameters);
    }

    public static void LogMatiesApproved()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RemoteUserID)] = ApprovedMatieSecretKey;
        LogComplexEvent(ComplexEventType.Maties_Approved, false, parameters);
        ApprovedMatieSecretKey = null;
    }

    public static void LogMatiesDeclined()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RemoteUserID)] = DeclinedMatieSecretKey;
        LogComplexEvent(ComplexEventType.Maties_Declined, false, parameters);
        DeclinedMatieSecretKey = null;
    }

    public static void LogMateyRemoved()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RemoteUserID)] = RemovedMatieSecretkey;
        LogComplexEvent(ComplexEventType.Maties_Remove, false, parameters);
        RemovedMatieSecretkey = null;
    }

    public static void LogMyMatiesClosed(int totalNumOfMaties)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.TotalMaties)] = totalNumOfMaties;
        LogComplexEvent(ComplexEventType.MyMaties_Screen_Close, false, parameters);
    }

    /// <summary>
    /// Button and context ids reported by name in several events. Its first member, AttackScreen,
    /// is also the default value of _latestFbButtonType.
    /// </summary>
    public enum ExtraData
    {
        AttackScreen,
        LeaderBoard,
        Error,
        Login,
        OutOfSpinsPopup,
        AfterFacebookConnect,
        DailySpinButton,
        DailySpinHandle,
        AttackFbConnect,
        LeaderBoardFbConnect,
        PaytableFbConnect,
        SettingsFbConnect,
        ProfileFbConnect,
        MatiesFbConnect,
        FbConnectGeneralButton,
        ProfileInviteBtn,
        NoFriendsInviteBtn,
        PopupCanceled,
        BuyCash,
        BuySpins,
        DisconnectFromFb,
        ConnectToFb,
        ResetPlayer,
        PopupClosed,
        Empty,
        SpinBar,
        Menu,
        GUI,
        PromotionalPopup,
        OpenedOfferwall,
        GotVideoLimit,
        UseAvatar,
        ClaimPirateCredits,
        PermissionsGranted,
        PermissionsDenied,
        OutOfSpinsFbConnect,
        WatchVideo,
        Maties,
        TOP_MENU,
        FB_CONNECT_ERROR_DIALOG,
        MAP_BTN,
        VideosAvailable,
        VideosNotAvailable,
        DailySpinTap
    }

    #endregion

    /// <summary>
    /// Event names for parameterless events. Timed ones such as the store pages and
    /// Tutorial_Started are ended by EndSimpleTimedEvent.
    /// </summary>
    public enum SimpleEventType
    {
        Tutorial_Started,
        Tutorial_First_Time_On_Island,
        Tutorial_First_Time_In_Shop,
        Tutorial_First_Time_Return_To_Wheel,
        Tutorial_View_Island,
        Out_Of_Spins,
        Daily_Bonus_Open_PayTable,
        Daily_Bonus_Buy_Coins_Clicked,
        Attack_Open_Revenge_List,
        Attack_Open_Friends_List,
        Store_View_Cash_Page,
        Store_View_Spins_Page,
        Rating_User_Canceled,
        LeaderBoard_Open,
        Code_Invite_Open,
        Quest_Menu_Claim,
        Quest_Menu_Open
    }

    /// <summary>
    /// Event names for events with parameters. General_Total_Spins also serves as the prefix for
    /// numbered spin milestones.
    /// </summary>
    public enum ComplexEventType
    {
        LeaderBoard_Close,
        General_Total_Spins,
        Shop_Item_Bought,
        Shop_Item_Fixed,
        Tutorial_Enter_Name,
        Tutorial_Shop_Item_Bought,
        Tutorial_Shop_Item_Fixed,
        Out_Of_Spins_Popup_Buy_Item,
        FB_Connect_Button_Clicked,
        FB_Connect_User_Gave_Permissions,
        FB_Connect_Premissions_Canceled,
        FB_Connect_Connection_Error,
        InApp_Purchase_Popup_Opened,
        InApp_Purchase_Canceled,
        InApp_Purchase_Fail,
        InApp_Purchase_Approved,
        Daily_Bonus_Enter_Scene,
        Daily_Bonus_Exit_Scene,
        Daily_Bonus_Start_Spin,
        Daily_Bonus_Locked_Chest_Clicked,
        Attack_End,
        Attack_View_Island,
        Steal_End,
        Steal_Start,
        LeaderBoard_View_Island,
        Invite_Close,
        Invite_Show_FB_Popup,
        Invite_FB_Invites_Sent,
        Invite_FB_Invites_Canceled,
        Other_On_Error,
        Store_Close,
        Wheel_Spin,
        Popup_Opened,
        Popup_Closed,
        Attack_Start,
        Profile_Avatar_Flag_Change,
        Store_Open,
        General_End_Session,
        General_New_Session,
        General_Move_To_New_Island,
        Tutorial_Ended,
        Rating_User_Rated,
        Promo_Popup_Opened,
        Promo_Popup_Closed,
        Claim_Cash,
        Pirate_Bought,
        Incentive_End,
        AutoSpin_Start,
        AutoSpin_End,
        Set_AppLanguage,
        Receive_Chest,
        Avatar_Change,
        Promo_Popup_Failed,
        FB_Status_Changed,
        Incentive_Closed,
        Shop_Open,
        News_Open,
        Settings_Open,
        Share,
        Out_Of_Spins_Flow_Start,
        Enter_Game_Center,
        Gift_Screen_Open,
        Gift_Send_Screen_Open,
        Gifts_Sent,
        Gift_Claimed,
        Gift_Screen_Close,
        Shield_Send_Screen_Closed,
        Shield_Screen_Closed,
        Maties_Send_Screen_Open,
        ShareMyCode_Clicked,
        FriendByCode_Sent,
        MyMaties_Screen_Open,
        Maties_Approved,
        Maties_Declined,
        Maties_Remove,
        MyMaties_Screen_Close,
        Maties_Requests,
        SW_Start,
        SW_End,
        Quest_Claim,
        Quest_Skip,
        Quest_Finish,
        Quest_In_Session,
        OfferWall_Start,
        TournamentLB,
        Player_Attribution,
        Spin_End,
        Multiplier_Changed
    }

    /// <summary>
    /// Keys for super properties and profile requests alike, sent as the member names. The
    /// lower-case name and created are spelled that way, and renaming any member changes the stored
    /// key.
    /// </summary>
    public enum PlayerData
    {
        name,
        PublicID,
        LatestProfile,
        TotalSessions,
        TotalInvitesSent,
        TotalSpins,
        ApplicationPlatform,
        iPhoneGeneration,
        SystemLanguage,
        OperatingSystem,
        LatestVersion,
        Profile,
        Version,
        PlayedVersions,
        Transactions,
        created,
        ConnectedToFb,
        TotalStars,
        TotalDailySpins,
        TotalChestsOpened,
        TestID,
        LatestTest,
        IslandID,
        UserIslandLevel,
        PreloadConnectedToFb,
        IsOrganic,
        AdsNetwork,
        AdsReference,
        AdsDeepLink,
        AdsSubPublisher,
        CreationDate,
        IsViral,
        CKID,
        FB_Gender,
        FB_Birthday,
        FB_Location,
        FB_ThirdPartyId,
        FB_MinAge,
        FB_MaxAge,
        NotificationsAttackStealDisabled,
        NotificationsGeneralDisabled,
        CashBalance,
        SessionNumber,
        StarBalance,
        ShieldBalance,
        PirateBalance,
        SpinsAmount,
        SpinsBalance,
        BucketBalance,
        SaleLive,
        SaleCashPackage,
        SaleSpinPackage,
        SaleButtonLive,
        SaleButtonWithTimer,
        SaleTimerLeft,
        AndroidDevice,
        UserCashRate,
        RemainingIslands,
        Ads_AppsFlyerId,
        AutoSpinDisabled,
        AppLanguage,
        AvatarBalance,
        AvatarName,
        AvatarCollected,
        Latest_IDFA,
        Latest_AdvID,
        AdvertisingID_List,
        IDFA_List,
        Version_Code,
        PirateCredits,
        ItemBalance,
        FB_FriendPermissions,
        UserProfile,
        CashWheelPU,
        SpinBarPU,
        FasterSpinRegPU,
        MinersPU,
        JellyId,
        Gifts_Num_new,
        Total_Gifts_Claimed,

        // Friends
        T_Friends_FB_Playing,
        T_Friends_FB_Inviteable,
        T_Friends_InGame,
        TournamentPointsBalance,
        TournamentTimer,
        TournamentLBID
    }

    /// <summary>
    /// Quest type name mapped to quest id, replaced by LogQuestInSession and reported in the
    /// end-session event.
    /// </summary>
    private static Dictionary<string, object> _allQuests;

    #region Gifting

    /// <summary>
    /// Ids from the last SetGiftsSendableIds call. They stay null until that runs.
    /// </summary>
    public static string[] SendableIds { get; private set; }

    public static PirateKings.Managers.Analytics.GiftOpenTriggerType GiftOpenTrigger { get; set; }
    public static GiftSendScreenState GiftSendScreenState { get; set; }
    public static int NumberOfGiftableFriends { get; set; }
    public static int NumberOfFriends { get; set; }
    public static int NumberOfNewGifts { get; set; }
    /// <summary>
    /// Tally for one gift screen visit. LogGiftScreenOpen must create it before any sent, claimed
    /// or close log, or those calls throw NullReferenceException.
    /// </summary>
    private static GiftScreenCloseData _giftScreenCloseData;
    public static bool GiftingSentAll { get; set; }
    public static int NumberofGiftsSent { get; set; }

    /// <summary>
    /// Starts a fresh tally, then reports the trigger, sendable ids and new gift count set earlier
    /// by the other gifting calls.
    /// </summary>
    public static void LogGiftScreenOpen()
    {
        _giftScreenCloseData = new GiftScreenCloseData();

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.GiftOpenTrigger)] = GiftOpenTrigger.ToString();
        parameters[GetParamName(AnalyticsParams.Sendable_IDs)] = SendableIds;
        parameters[GetParamName(AnalyticsParams.Gift_New)] = NumberOfNewGifts;

        LogComplexEvent(ComplexEventType.Gift_Screen_Open, false, parameters);
    }

    /// <summary>
    /// Sends the selected gift box with the screen state and giftable friend count, and also writes
    /// a trace line.
    /// </summary>
    public static void LogGiftSendScreenOpen(string selectedGiftBoxId)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Sendable_ID)] = selectedGiftBoxId;
        parameters[GetParamName(AnalyticsParams.Screen_State)] = GiftSendScreenState.ToString();
        parameters[GetParamName(AnalyticsParams.GiftableFriends)] = NumberOfGiftableFriends;
        TraceLogSendScreenOpen();

        LogComplexEvent(ComplexEventType.Gift_Send_Screen_Open, false, parameters);
    }

    /// <summary>
    /// The id passed as receiverFacebookId is stored under the RecieverPublicID key. Search appears
    /// only when it was used.
    /// </summary>
    public static void LogShieldSendScreenClosed(string receiverFacebookId, bool searchUsed, string screenState)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.RecieverPublicID)] = receiverFacebookId;
        if (searchUsed)
        {
            parameters[GetParamName(AnalyticsParams.Search)] = searchUsed;
        }
        parameters[GetParamName(AnalyticsParams.Screen_State)] = screenState;

        LogComplexEvent(ComplexEventType.Shield_Send_Screen_Closed, false, parameters);
    }

    /// <summary>
    /// Sends the shield action by name.
    /// </summary>
    public static void LogShieldScreenClosed(ShieldActionType type)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.ShieldActionType)] = type.ToString();

        LogComplexEvent(ComplexEventType.Shield_Screen_Closed, false, parameters);
    }

    /// <summary>
    /// Writes the friend counts to the trace log; nothing goes to the senders.
    /// </summary>
    private static void TraceLogSendScreenOpen()
    {
        var log = $"Gifting Send Screen Open, Number of Friends: {NumberOfFriends}, Number of Giftable Friends: {NumberOfGiftableFriends}";
        JellyServiceLocator.TraceLogManager.WriteEntry(log);
    }

    /// <summary>
    /// A null list sets the count to 0. Otherwise it counts friends not yet sent a gift: 5 friends
    /// with 2 already sent gives 3.
    /// </summary>
    public static void SetNumOfGiftableFriends(IList<GiftFriend> friends)
    {
        if (friends == null)
        {
            NumberOfGiftableFriends = 0;
            return;
        }

        var numOfGiftableFriends = 0;
        foreach (var friend in friends)
        {
            if (!friend.IsAlreadySentTo)
            {
                numOfGiftableFriends++;
            }
        }
        NumberOfGiftableFriends = numOfGiftableFriends;
    }

    /// <summary>
    /// Updates the screen tally before logging, so the later close event includes this send.
    /// </summary>
    public static void LogGiftsSent(SendGiftBoxResponse sendGiftBoxResponse, string giftId)
    {
        _giftScreenCloseData.UpdateNumberOfFriendsSentGift(NumberofGiftsSent);
        _giftScreenCloseData.UPdateNumberOfUniqueGiftsSent(giftId);

        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.sendableID)] = giftId;
        parameters[GetParamName(AnalyticsParams.Number_Gifts_Sent)] = NumberofGiftsSent;
        parameters[GetParamName(AnalyticsParams.Sent_All)] = GiftingSentAll;

        TraceLogGiftSent();
        LogComplexEvent(ComplexEventType.Gifts_Sent, false, parameters);
    }

    private static void TraceLogGiftSent()
    {
        var log = $"Gift Sent, Number of Friends gift was sent to: {NumberofGiftsSent}, was sent to all: {GiftingSentAll}";
        JellyServiceLocator.TraceLogManager.WriteEntry(log);
    }

    /// <summary>
    /// Converting the amounts also adds each one to the screen tally, so this needs an open gift
    /// screen.
    /// </summary>
    public static void LogGiftClaimed(string giftId, List<ValuablesAmountData> valuablesAmountData, string userPublicId, bool isTournament = false)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.GiftID)] = giftId;
        var giftsTypesAndAmounts = GetGiftsTypeAndAmounts(valuablesAmountData);
        parameters[GetParamName(AnalyticsParams.Gift_Type_Amount)] = giftsTypesAndAmounts;
        parameters[GetParamName(AnalyticsParams.Sender_Public_ID)] = userPublicId;
        parameters[GetParamName(AnalyticsParams.IsTournament)] = isTournament;
        TraceLogGiftClaimed(giftsTypesAndAmounts);
        LogComplexEvent(ComplexEventType.Gift_Claimed, false, parameters);
    }

    private static void TraceLogGiftClaimed(Dictionary<string, int> giftsTypesAndAmounts)
    {
        var log = $"Gift claimed: {giftsTypesAndAmounts}";
        JellyServiceLocator.TraceLogManager.WriteEntry(log);
    }

    /// <summary>
    /// Add throws ArgumentException when the same valuable type appears twice in one claim.
    /// </summary>
    private static Dictionary<string, int> GetGiftsTypeAndAmounts(List<ValuablesAmountData> valuablesAmountData)
    {
        var giftsTypesAndAmounts = new Dictionary<string, int>();
        foreach (var valuableAmountData in valuablesAmountData)
        {
            giftsTypesAndAmounts.Add(valuableAmountData.Valuable.ToString(), valuableAmountData.Amount);
            _giftScreenCloseData.GiftClaimed(valuableAmountData);
        }

        return giftsTypesAndAmounts;
    }

    /// <summary>
    /// Totals that are zero are left out, so a visit with no claims sends only the sendable ids.
    /// </summary>
    public static void LogGiftScreenClose()
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.Sendable_IDs)] = SendableIds;
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Total_Claimed_Gifts, _giftScreenCloseData.NumberOfClaimedGifts, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Total_Sent_Gifts, _giftScreenCloseData.NumberOfUniqueGiftsSent, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Total_Friend_Sent, _giftScreenCloseData.NumberOfFriendsSentGift, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Gift_Total_spins_claimed, _giftScreenCloseData.NumberOfSpinsClaimed, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Gift_Total_cash_claimed, _giftScreenCloseData.NumberOfCashClaimed, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Gift_Total_shields_claimed, _giftScreenCloseData.NumberOfShieldsClaimed, parameters);
        LogGiftScreenCloseParameterAdder(AnalyticsParams.Gift_Total_coins_claimed, _giftScreenCloseData.NumberOfCoinsClaimed, parameters);
        LogComplexEvent(ComplexEventType.Gift_Screen_Close, false, parameters);
    }

    /// <summary>
    /// Skips zero values to keep empty totals out of the event.
    /// </summary>
    private static void LogGiftScreenCloseParameterAdder(AnalyticsParams analyticsParams, int value, Dictionary<string, object> parameters)
    {
        if (value != 0)
        {
            parameters[GetParamName(analyticsParams)] = value;
        }
    }

    /// <summary>
    /// Collects the box ids in list order.
    /// </summary>
    public static void SetGiftsSendableIds(List<GiftBoxData> giftBoxs)
    {
        var sendableIRs = new List<string>();
        foreach (var giftBox in giftBoxs)
        {
            sendableIRs.Add(giftBox.Id);
        }
        SendableIds = sendableIRs.ToArray();
    }

    private static void GiftingSuperProperties()
    {
        if (!LoginResponseContainer.LoginResponse.Variables.gifting_enabled)
        {
            return;
        }
    }

    /// <summary>
    /// Counts gifts with status New: three gifts of which one is New gives 1.
    /// </summary>
    public static void CountNumberOfNewGifts(List<GiftData> gifts)
    {
        var newGifts = 0;
        foreach (var gift in gifts)
        {
            if (gift.Status == PirateGiftStatus.New)
            {
                newGifts++;
            }
        }

        NumberOfNewGifts = newGifts;
    }

    #endregion

    /// <summary>
    /// Context of the last regular store open, reused by LogStoreClose. May be null.
    /// </summary>
    private static PremiumStoreAnalytics _premiumStoreAnalyticsData;

    /// <summary>
    /// Stores the context, resets the purchase counter and records the source scene before sending
    /// Store_Open. LogStoreClose depends on all three.
    /// </summary>
    public static void LogStoreOpen(PremiumStoreAnalytics analyticsData = null)
    {
        _premiumStoreAnalyticsData = analyticsData;
        _totalInAppItemsBought = 0;
        SetStoreSourceState();

        var parameters = new Dictionary<string, object>();
        if (analyticsData != null)
        {
            parameters[GetParamName(AnalyticsParams.StoreOpenTrigger)] = analyticsData.OpeningTrigger.ToString();
            if (!String.IsNullOrEmpty(analyticsData.SpecialOfferId))
            {
                parameters[GetParamName(AnalyticsParams.SpecialOfferID)] = analyticsData.SpecialOfferId;
            }

            if (!String.IsNullOrEmpty(analyticsData.SpecialOfferTimer))
            {
                parameters[GetParamName(AnalyticsParams.SpecialOfferTimer)] = analyticsData.SpecialOfferTimer;
            }
        }
        parameters[GetParamName(AnalyticsParams.StoreEligible)] = IsStoreEligible();
        parameters[GetParamName(AnalyticsParams.SrcScene)] = _storeSourceState;
        parameters[GetParamName(AnalyticsParams.StoreType)] = StoreType.Regular.ToString();
        LogComplexEvent(ComplexEventType.Store_Open, false, parameters);
    }

    public static void LogStoreClose()
    {
        var parameters = new Dictionary<string, object>();
        if (_premiumStoreAnalyticsData != null)
        {
            parameters[GetParamName(AnalyticsParams.StoreOpenTrigger)] = _premiumStoreAnalyticsData.OpeningTrigger.ToString();
        }

        // StoreTriggerData needs both the stored context and its extra data to be non-null.
        if (_premiumStoreAnalyticsData != null && _premiumStoreAnalyticsData.ExtraData != null)
        {
            parameters[GetParamName(AnalyticsParams.StoreTriggerData)] = _premiumStoreAnalyticsData.ExtraData;
        }
        parameters[GetParamName(AnalyticsParams.TotalInAppItemsBought)] = _totalInAppItemsBought;
        parameters[GetParamName(AnalyticsParams.SrcScene)] = _storeSourceState;
        LogComplexEvent(ComplexEventType.Store_Close, false, parameters);
        EndComplexTimedEvent(ComplexEventType.Store_Open);
    }


    /// <summary>
    /// Replaces the quest map with a new dictionary. Events already sent keep the old one, and the
    /// end-session event uses the new one.
    /// </summary>
    public static void LogQuestInSession(IDictionary<PirateQuestType, PirateQuest> quests)
    {
        var parameters = new Dictionary<string, object>();
        _allQuests = new Dictionary<string, object>();
        foreach (var quest in quests)
        {
            _allQuests.Add(quest.Key.ToString(), quest.Value.QuestId);
        }
        parameters[GetParamName(AnalyticsParams.AllQuests)] = _allQuests;

        LogComplexEvent(ComplexEventType.Quest_In_Session, false, parameters);
    }

    /// <summary>
    /// Sends the reward type by name and the amount as given.
    /// </summary>
    public static void LogQuestClaimed(string questId, RewardType questRewardType, long questRewardAmount)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.QuestID)] = questId;
        parameters[GetParamName(AnalyticsParams.QuestRewardType)] = questRewardType.ToString();
        parameters[GetParamName(AnalyticsParams.QuestRewardAmount)] = questRewardAmount;

        LogComplexEvent(ComplexEventType.Quest_Claim, false, parameters);
    }

    /// <summary>
    /// Sends only the quest id.
    /// </summary>
    public static void LogQuestSkiped(string questId)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.QuestID)] = questId;

        LogComplexEvent(ComplexEventType.Quest_Skip, false, parameters);
    }

    /// <summary>
    /// Sends only the quest id.
    /// </summary>
    public static void LogQuestFinished(string questId)
    {
        var parameters = new Dictionary<string, object>();
        parameters[GetParamName(AnalyticsParams.QuestID)] = questId;

        LogComplexEvent(ComplexEventType.Quest_Finish, false, parameters);
    }

    /// <summary>
    /// A simple event with no parameters.
    /// </summary>
    public static void LogQuestMenuOpen()
    {
        LogSimpleEvent(SimpleEventType.Quest_Menu_Open, false);
    }

    /// <summary>
    /// A simple event with no parameters.
    /// </summary>
    public static void LogQuestClaimMenu()
    {
        LogSimpleEvent(SimpleEventType.Quest_Menu_Claim, false);
    }
}
