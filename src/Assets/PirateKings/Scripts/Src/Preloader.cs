/*
 * Runs the startup sequence from app launch to the main game scenes. It loads prelogin feature
 * flags, configures logging, analytics, SDKs and language, then picks a login path from the saved
 * login state: Facebook, regular or Game Center, or showing the login buttons. Loading then waits
 * for Game Center (bounded by a timeout) and push registration, and sends a server login request.
 * A valid response starts several parallel loads joined with UniRx WhenAll, each advancing the
 * progress bar as it completes, before the scenes are loaded. Failures end in a Facebook error
 * popup, a client update popup or a retry popup.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Web_Service.ServerObjects;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using Facebook.Unity;
using MideRel;
using MideRel.Extensions;
using MideRel.Logs;
using PirateKings;
using PirateKings.CloudAnalytics;
using PirateKings.CloudAnalytics.EventTypes;
using PirateKings.Game.MyPirateAvatar.Config;
using PirateKings.Managers.Helpers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using RSG;

[RequireComponent(typeof(PirateKings.Managers.Analytics.WebReferralManager))]
public class Preloader : MonoBehaviour
{
    private const string HYPHEN = "-";
    /// <summary>
    /// Passed to the retry popup preset as its button timeout, in seconds.
    /// </summary>
    private const int _retryButtonTimeOutSeconds = 5;

    [SerializeField]
    private UILoadingBar _loadingBar;

    [SerializeField]
    private GameMidLoad _gameMidLoad;

    [SerializeField]
    private TemplatePopupManager _templatePopupManager;

    [SerializeField]
    private PirateAvatarRemoteAssetBundleProviderConfig _remoteAssetBundleManagerConfig;

    [SerializeField]
    private PirateAvatarLocalAssetBundleProviderConfig _localAssetBundleManagerConfig;

    /// <summary>
    /// Maximum seconds LoadNeededLoginData waits for Game Center to finish initializing before it
    /// continues anyway.
    /// </summary>
    public float GameCenterTimeout = 5f;
    /// <summary>
    /// Used only outside production; ChooseLoggingLevel ignores this and MinLogLevel in production
    /// builds.
    /// </summary>
    public Debugger.LogType LogType = Debugger.LogType.Console;

    private static byte[] _rawDeviceToken;
    private static bool _didInitFB;
    private static bool _isFirstOpen = true;
    private static int _FBTokenInvalidCount;

    /// <summary>
    /// Static, so it survives the scene reload that ConnectToPirateKingsServer triggers; once set,
    /// the higher-login check is skipped on the next pass, which prevents repeated restarts.
    /// </summary>
    private static bool _shouldShowHigherLoginPopup;

    public Debugger.LogLevelType MinLogLevel;

    private string deviceToken;
    /// <summary>
    /// Start and end of the progress range spread across the post-login loads, and how many loads
    /// share it; set by SetupLoadingProgress and read by OnObservableCompleted.
    /// </summary>
    private float _progressStartValue;
    private float _progressEndValue;
    private float _progressItemsCount;
    /// <summary>
    /// Grows without bound; GetNextTextKey wraps it with a modulo, so the text keys cycle.
    /// </summary>
    private int _nextLoadingBarTextIndex;
    private Action<Dictionary<string, string>> _getHttpRequestStringCallback;
    /// <summary>
    /// Starts as an empty observable, which completes as soon as it is subscribed, so the WhenAll
    /// join does not wait on friend icons for non-Facebook logins; LoadFBFriendsIcons replaces it
    /// after a Facebook login.
    /// </summary>
    private IObservable<bool> _friendsIconsLoadingObservable = Observable.Empty<bool>();
    /// <summary>
    /// Last value sent to the loading bar; OnObservableCompleted adds its step to this value, not
    /// to the range start.
    /// </summary>
    private float _currentLoadingProgress;

    protected void Awake()
    {
        SendAppStartEventToCloudAnalytics();
    }

    protected void Start()
    {
        // BeginLoad runs only when the prelogin coroutine invokes the callback, so the rest of
        // startup is deferred until then. The text shown here uses key 0 directly without
        // advancing the index, so the first AdvanceLoadingText call shows the same key again.
        LoadPreloginData(BeginLoad);
        SetTextWithLocalizationKey(_loadingBarTextKeys[0]);
    }

    private void SendAppStartEventToCloudAnalytics()
    {
        JellyServiceLocator.RegisterCloudAnalyticsSender(JellyServiceLocator.GameConfig.CloudAnalyticsAddress);
    }

    private void RetrieveWebParams()
    {
    }

    private void ClearExpiredCachedFiles()
    {
        var cacheManager = JellyServiceLocator.FileCacheManager;
        var currentPreloginData = JellyServiceLocator.PreloginManager.Data;
        if (cacheManager.CanCacheLocaly)
        {
            // A server-provided LocalCacheTime of zero or less falls back to the manager's
            // default; for example 0 uses CachingPeriodInDays, while 7 clears files older than 7
            // days.
            var cachingPeriodInDays = currentPreloginData.LocalCacheTime <= 0 ? cacheManager.CachingPeriodInDays : currentPreloginData.LocalCacheTime;
            cacheManager.ClearCachedFiles(cachingPeriodInDays, fileCount => Debugger.Log(string.Format("FileCacheManager {0} files were cleared from cache", fileCount)));
        }
    }

    /// <summary>
    /// Load prelogin data containing prologin feature flags
    /// </summary>
    public void LoadPreloginData(Action<bool, PreloginData> callback)
    {
        // Runs as a coroutine on this MonoBehaviour, so it stops if this object is destroyed or
        // StopAllCoroutines is called before the data arrives.
        StartCoroutine(JellyServiceLocator.PreloginManager.LoadPreloginData(callback));
    }

    public void InitializeQualitySettingsAndNotifications()
    {
        const int preloderAntiAliasing = 2;
        if (Application.platform == RuntimePlatform.Android)
        {
            // Only on Android: the screen is kept awake and anti-aliasing is set to 2 samples
            // during loading.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            QualitySettings.antiAliasing = preloderAntiAliasing;
        }
        JellyServiceLocator.ClientSideNotifications.ClearNotifications();
    }

    private void ChooseLoggingLevel()
    {
        // Production builds force console output at Error level; other builds use the
        // inspector-set LogType and MinLogLevel and let JellyLog trace everything.
        var isProduction = JellyServiceLocator.GameConfig.IsProduction;
        if (isProduction)
        {
            Debugger.InitLogger(Debugger.LogType.Console, Debugger.LogLevelType.Error);
            JellyLog.MinLogLevel = LogLevelType.Error;
        }
        else
        {
            Debugger.InitLogger(LogType, MinLogLevel);
            JellyLog.MinLogLevel = LogLevelType.Trace;
        }
    }

    private void ChooseIfAppRunsInBackground()
    {
    }

    private void InitializeGameCenter()
    {
        JellyServiceLocator.CloudAnalytics.SendEvent(new InitializingGameCenterEvent());

        // Play Games initialization starts only when the save manager reports PGS use;
        // LoadNeededLoginData later polls GameCenterManager.DidFinishInit, bounded by
        // GameCenterTimeout.
        if (SaveManager.IsUsingPGS())
        {
            Debugger.Log("Initializing Play Games Service");
            GameCenterManager.Initialize();
        }
    }

    private void InitializeFacebookPlugin()
    {
        JellyServiceLocator.CloudAnalytics.SendEvent(new StartFbInitEvent());

        // Initialization starts here without waiting; ContinueConnectoToFacebook checks
        // IsInitialized later and initializes again itself if this has not finished.
        JellyServiceLocator.PirateKingsFacebook.Initialize(Facebook.Unity.FacebookSettings.AppId,
            OnFacebookPluginInitializedSuccess, OnFacebookPluginInitializedFail);
    }

    private void OnFacebookPluginInitializedSuccess()
    {
        Debugger.Log("Facebook SDK plugin initialized");
    }

    private void OnFacebookPluginInitializedFail(MideRel.Facebook.DataTypes.SdkCallResults.FacebookSdkCallFailReason failReason)
    {
        Debugger.Log("Facebook SDK Plugin initialization dailed. Reason: " + failReason, Debugger.LogLevelType.Error);
    }

    private void AdjustTargetFramerate()
    {
        const int framerate = 60;
        Application.targetFrameRate = framerate;
    }

    private void InitializeTrackingManager()
    {
        JellyServiceLocator.CloudAnalytics.SendEvent(new InitializeTrackingManagerEvent());
    }

    private string GetArchBits()
    {
        var result = "N/A";
        // IntPtr.Size is the pointer size of the running process: 4 bytes gives "32bit", 8 gives
        // "64bit", anything else stays "N/A".
        switch (IntPtr.Size)
        {
            case 4:
                result = "32bit";
                break;
            case 8:
                result = "64bit";
                break;
        }
        return result;
    }

    private static string MaskSecret(string secret)
    {
        // Keeps only the last four characters visible, for example "abcdefgh" becomes "****efgh";
        // null, empty or strings of four characters or fewer become just "****", so short values
        // are fully hidden.
        if (string.IsNullOrEmpty(secret) || secret.Length <= 4)
            return "****";
        return "****" + secret.Substring(secret.Length - 4);
    }

    private void TraceLogPreviousSession()
    {
        // Any exception while reading or formatting saved data is swallowed, so a corrupt save
        // cannot stop startup at this step.
        try
        {
            var player = SaveManager.LoadPlayerImage();
            var island = SaveManager.LoadPlayerIslandImage();
            var lastSpinTokens = SaveManager.LastSlotMachineTokenCount;
            var lastPlayerName = SaveManager.LastPlayerName;
            var lastPlayerCkId = SaveManager.LastPlayerCKID;

            // Both stored images must exist; without them only a placeholder entry is written and
            // no summary is built.
            if (player == null || island == null)
            {
                JellyServiceLocator.TraceLogManager.WriteEntry("No previous session data.", "Main");
                return;
            }

            const string sessionFormat = "Name:{0}\nSecret Key: {1}\nCoins: {2}\nSpins: {3}\nCash: {4}\nShields: {5}\nIsland: {6}";
            var sessionSummary = string.Format(sessionFormat, lastPlayerName ?? "Not specified yet!", MaskSecret(lastPlayerCkId), 
                lastSpinTokens, player.Spins, player.Cash, player.Shields, island);

            JellyServiceLocator.TraceLogManager.WriteEntry("Previous session summary:\n" + sessionSummary, "Main");
        }
        catch (Exception)
        {
        }
    }

    private void InitializeTraceLogging(PreloginData preloginData)
    {
        var traceLogSize = preloginData.TraceLogSize;
        // A size of zero or less leaves the trace log uninitialized; later WriteEntry calls still
        // happen, and their effect then depends on the trace log manager.
        if (traceLogSize > 0)
        {
            Debugger.Log("Initializing trace log with size: " + traceLogSize
                  + ", Lvl: " + preloginData.TraceLogUnityLogLevel);
            try
            {
                var isProduction = JellyServiceLocator.GameConfig.IsProduction;
                // Trace entries are echoed to the Unity log only in non-production builds.
                var shouldLogToUnity = !isProduction;
                JellyServiceLocator.TraceLogManager.Initialize(traceLogSize, shouldLogToUnity);   
            }
            catch (Exception ex)
            {
                Debugger.Log("Failed initializing TraceLogManager: " + ex.Message);
            }
        }
        else
        {
            Debugger.Log("Trace logging is disabled (0 log size)");
        }
    }

    private void TraceLogClientArchAndVersion()
    {
        var archBits = GetArchBits();
        // The doubled braces are literal braces in string.Format, so the entry reads like a banner
        // marking the start of a session in the trace log.
        var startSessionLogEntry = string.Format("-================={{ Game is loading, arch: {0}({1}){2}-{3} Device Time: {4} }}================-", 
            JellyServiceLocator.GameConfig.BuildGameVersion, JellyServiceLocator.GameConfig.BuildBundleVersionCode,
            Application.platform, archBits, DateTime.Now);
        JellyServiceLocator.TraceLogManager.WriteEntry(startSessionLogEntry, "Main");
    }

    /// <summary>
    /// The dataLoadedSuccessfully flag is not checked, so startup continues with whatever
    /// PreloginData the manager supplies. The order matters: trace logging must be initialized
    /// before the previous-session and version entries are written, and language is set before the
    /// loading text is advanced.
    /// </summary>
    private void BeginLoad(bool dataLoadedSuccessfully, PreloginData preloginData)
    {
        SetupCloudAnalytics(preloginData);

        ChooseLoggingLevel();
        InitializeQualitySettingsAndNotifications();
        ChooseIfAppRunsInBackground();
        InitializeFacebookPlugin();
        InitializeGameCenter();
        AdjustTargetFramerate();
        InitializeTrackingManager();

        var archBits = GetArchBits();

        Debugger.Log("Begin load (arch=" + archBits + ")");

        InitializeTraceLogging(preloginData);
        TraceLogPreviousSession();
        TraceLogClientArchAndVersion();

        InitializeLanguage(preloginData);
        JellyServiceLocator.ErrorReportingManager.InitLogger(preloginData);

        // Removes any surviving tutorial singleton, which matters when the preloader scene is
        // reloaded for the higher-login restart.
        if (TutorialManager.Instance != null)
        {
            TutorialManager.Instance.DestroySingletone(true);
        }

        ClearExpiredCachedFiles();
        AdvanceLoadingText();

        // Web builds go to RetrieveWebParams instead of StartGame.
        if (RuntimePlatformHelper.IsWeb)
        {
            RetrieveWebParams();
        }
        else
        {
            StartGame();
        }
    }

    private static void SetupCloudAnalytics(PreloginData preloginData)
    {
        JellyServiceLocator.RegisterCloudAnalyticsSender(JellyServiceLocator.GameConfig.CloudAnalyticsAddress);
        var cloudAnalytics = JellyServiceLocator.CloudAnalytics;
        // Turns analytics on or off from the prelogin flag, then attaches super properties,
        // including a fresh SessionID per call, so events sent after this carry them.
        cloudAnalytics.IsFeatureOn = preloginData.CloudAnalyticsOn;
        cloudAnalytics.AddUpdateSuperProperty("DeviceID", 
            JellyUniqueIdentifierUtil.GetUniqueIdentifier());
        cloudAnalytics.AddUpdateSuperProperty("SessionID", Guid.NewGuid().ToString());
        cloudAnalytics.AddUpdateSuperProperty("Version",
            JellyServiceLocator.GameConfig.BuildGameVersion + "." + JellyServiceLocator.GameConfig.BuildBundleVersionCode);
        cloudAnalytics.AddUpdateSuperProperty("Platform", Application.platform.ToString());
        // The event reports whether real server values were received rather than defaults.
        JellyServiceLocator.CloudAnalytics.SendEvent(new PreloginDataReceivedEvent(!preloginData.IsDefaultValues));
    }

    private void ChangeLoginButtons()
    {
        // Login buttons appear only when the save has neither a regular nor a Facebook connection.
        if (!SaveManager.IsConnectedRegular && !SaveManager.IsConnectedToFacebook)
            _gameMidLoad.ShowLoginControlButtons();
    }

    private static void InitializeLanguage(PreloginData preloginData)
    {
        // Get the languages feature flags
        var globalOn = preloginData.LangGlobalFeatureOn;
        var platformOn =
            OsDetector.OsDetector.IsFeatureEnabledForCurrentPlatform(
                preloginData.LangAndroidFeatureOn, preloginData.LangIOSFeatureOn, preloginData.LangWebFeatureOn);
        // Device-language selection needs both the global flag and the flag for the current
        // platform; for example a global flag on with the Android flag off disables it on Android.
        var featureFlagsOn = globalOn && platformOn;
        var firstTimePreLogin = SaveManager.FirstTimePreloginLanguage;

        JellyServiceLocator.LanguageManager.SetDeviceLanguageByFeatureFlag(featureFlagsOn, firstTimePreLogin);
        // Cleared right after use, so only the very first startup passes true as the first-time
        // flag.
        SaveManager.FirstTimePreloginLanguage = false;
        
    }

    public void StartGame()
    {
        // Facebook takes precedence; a save connected to both Facebook and a regular account
        // follows the Facebook path.
        if (SaveManager.IsConnectedToFacebook)
        {
            ConnectToFacebook();
        }
        else if (SaveManager.IsConnectedRegular || SaveManager.IsConnectedToGameCenter)
        {
            ContinueLoading();
        }
        else
        {
            ChangeLoginButtons();
        }
    }

    public void ConnectToFacebook()
    {
        // Waits until prelogin data exists because the next step reads
        // IsFriendsPermissionMandatory from it.
        StartCoroutine(WaitForPreloginData(() => ContinueConnectoToFacebook()));
    }

    private void ContinueConnectoToFacebook()
    {
        var isFriendsPermissionRequired =
            JellyServiceLocator.PreloginManager.Data.IsFriendsPermissionMandatory;
        // If the SDK has not finished initializing, it is initialized here and login runs in its
        // success callback; an initialization failure is reported through OnFbLoginComplete as a
        // failed login with SdkIsNotInitialized.
        if (JellyServiceLocator.PirateKingsFacebook.IsInitialized)
        {
            Debugger.Log("Preloader :: ConnectToFacebook() sdk initialized");
            JellyServiceLocator.PirateKingsFacebook.Login(
                (didSuccess, reason, failReason) => OnFbLoginComplete(didSuccess, reason, failReason), isFriendsPermissionRequired);
        }
        else
        {
            JellyServiceLocator.PirateKingsFacebook.Initialize(Facebook.Unity.FacebookSettings.AppId, () =>
            {
                JellyServiceLocator.PirateKingsFacebook.Login(
                    (didSuccess, reason, failReason) => OnFbLoginComplete(didSuccess, reason, failReason), isFriendsPermissionRequired);
            }, 
            failResult =>
            {
                OnFbLoginComplete(false, "Can't initialize facebook plugin",
                    MideRel.Facebook.DataTypes.SdkCallResults.FacebookSdkCallFailReason.SdkIsNotInitialized);
            });
        }
    }

    IEnumerator WaitForPreloginData(Action callback)
    {
        // Polls once per frame with no timeout, so the callback never runs if prelogin data stays
        // null.
        while (JellyServiceLocator.PreloginManager.Data == null)
        {
            yield return null;
        }

        // SafeInvoke comes from the MideRel extensions used here.
        callback.SafeInvoke();
    }

    void OnFbLoginComplete(bool didSucceed, string reason, MideRel.Facebook.DataTypes.SdkCallResults.FacebookSdkCallFailReason failReason)
    {
        // The error flag and login state are saved before the liveness check, so they are stored
        // even if this preloader was destroyed while the login was pending.
        SaveManager.HasFBError = !didSucceed;
        SaveManager.SaveFacebookLoginState();
        if (didSucceed == false)
        {
            JellyLog.Log("Error response during login to facebook: " + reason, LogLevelType.Error);
        }
        // The Unity null check on this catches a destroyed component; an inactive object is
        // treated the same way, so no UI is touched.
        if (this == null || gameObject == null || gameObject.activeSelf == false)
            return;

        JellyLog.Log("Preloader: Got Facebook Callback didSucceed=" + didSucceed);

        if (didSucceed)
        {
            // Must run before ContinueLoading so the friend-icon observable is already replaced
            // when the server login response builds its list of loads.
            LoadFBFriendsIcons();
            ContinueLoading();
        }
        else
        {
            // Only a missing critical permission gets the permission popup; every other failure
            // reason gets the connection error popup.
            if (failReason == MideRel.Facebook.DataTypes.SdkCallResults.FacebookSdkCallFailReason.CriticalPermissionNotGranted)
            {
                JellyLog.Log("Got permission error on facebook");
                DisplayFBPermissionErrorPopup();
            }
            else
            {
                JellyLog.Log("Got Connection error on facebook");
                DisplayFBConnectErrorPopup();
            }
        }
    }

    private void LoadFBFriendsIcons()
    {
        // Completes without emitting a value when the avatar atlas is built; the WhenAll join in
        // OnServerLoginComplete waits on it.
        var friendsIconsLoadingSource = new Subject<bool>();
        _friendsIconsLoadingObservable = friendsIconsLoadingSource;
        JellyServiceLocator.PirateKingsFacebook.BuildUserAndFriendsAvatarsAtlas(
            () => friendsIconsLoadingSource.OnCompleted());
    }

    private void DisplayFBPermissionErrorPopup()
    {
        const TemplatePopupManager.PopupTemplateType popupTemplate = TemplatePopupManager.PopupTemplateType.FbPermissionFailMobile;
        TemplatePopupTemplate popup = _templatePopupManager.LoadPopupTemplate(popupTemplate);
        // Whether the popup shows a cancel button depends on whether the loaded template contains
        // a CancelButton element.
        bool isButtonCancel = popup.TryGetElement("CancelButton") != null;
        TemplatePopup.TemplatePopupConfig popupConfig = TemplateConfigPresets.FBConnectError(_gameMidLoad.ClickedFB, _gameMidLoad.ShowLoginControlButtons, isButtonCancel);
        popupConfig.ApplyToPopup(popup);

        JellyServiceLocator.TraceLogManager.WriteEntry("Displaying Facebook permission error popup", "Main");
    }

    private void DisplayFBConnectErrorPopup()
    {
        const TemplatePopupManager.PopupTemplateType popupTemplate = TemplatePopupManager.PopupTemplateType.FbConnectFailMobile;
        TemplatePopupTemplate popup = _templatePopupManager.LoadPopupTemplate(popupTemplate);
        bool isButtonCancel = popup.TryGetElement("CancelButton") != null;
        TemplatePopup.TemplatePopupConfig popupConfig = TemplateConfigPresets.FBConnectError(_gameMidLoad.ClickedFB, _gameMidLoad.ShowLoginControlButtons, isButtonCancel);
        popupConfig.ApplyToPopup(popup);

        JellyServiceLocator.TraceLogManager.WriteEntry("Displaying Facebook connection error popup", "Main");
    }

    private void InitializeNotificationServices()
    {
        GCMManager.Initialize();
    }

    public void ContinueLoading()
    {
        SetLoadingBarVisibility(true);

        AdvanceLoadingText();

        InitializeNotificationServices();

        // A save connected to Facebook but with no live Facebook session stops here with the error
        // popup, before any server request is made.
        if (SaveManager.IsConnectedToFacebook && !JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {
            JellyLog.Log("Requested to connect to facebook, but facebook reports we're not logged in");
            DisplayFBConnectErrorPopup();
            return;
        }

        // Deferred to the end of the frame; because LoadNeededLoginData first yields a frame and
        // then sets 0.2, the bar can show 0.25 briefly and then 0.2.
        SetProgressBarProgressOnNextFrame(0.25f);
        StartCoroutine(LoadNeededLoginData());
    }

    private void SetProgressBarProgressOnNextFrame(float p)
    {
        StartCoroutine(SetProgressBarProgressOnNextFrameCoro(p));
    }

    IEnumerator SetProgressBarProgressOnNextFrameCoro(float p)
    {
        yield return new WaitForEndOfFrame();
        SetProgressBarProgress(p);
    }

    public static bool CheckForHigherLogin()
    {
        var savedLoginType = SaveManager.HighestLoginSaved;
        // No higher login exists when the best saved login is Regular or the saved rank is
        // negative.
        if (savedLoginType == SaveManager.SavedLoginType.Regular ||
            SaveManager.HighestLoginRank < 0)
            return false;

        // A saved Game Center login counts as satisfied when Game Center currently reports an
        // authenticated user; any other saved type returns true.
        if (GameCenterManager.IsUserAuthenticated &&
            savedLoginType == SaveManager.SavedLoginType.GameCenter)
        {
            return false;
        }

        return true;
    }

    void OnProgressValueChange(float currentValue)
    {
        SetProgressBarProgress(currentValue);
    }

    private void AdvanceLoadingText()
    {
        var nextTextKey = GetNextTextKey();
        SetTextWithLocalizationKey(nextTextKey);
    }

    private void SetTextWithLocalizationKey(string textKey)
    {
        var localizedText = ScriptLocalization.Get(textKey);
        ChangeLoadingText(localizedText);
    }

    /// <summary>
    /// Cycled by GetNextTextKey; each key is looked up through ScriptLocalization before it is
    /// shown.
    /// </summary>
    private readonly string[] _loadingBarTextKeys = { "LandAhoy", "DiscoveringIslands", "RecruitingPirates", "BuryingTreasures", "DroppingAnchor" };

    private string GetNextTextKey()
    {
        // The modulo wraps the index: with five keys, index 5 gives 0, "LandAhoy", and index 7
        // gives 2, "RecruitingPirates".
        var nextIndex = (_nextLoadingBarTextIndex % _loadingBarTextKeys.Length);
        var nextKey = _loadingBarTextKeys[nextIndex];
        _nextLoadingBarTextIndex++;
        return nextKey;
    }

    private void ChangeLoadingText(string newText)
    {
        JellyLog.Log("Changing loading bar text: " + newText);

        // Text changes after this object is destroyed or deactivated are logged and dropped
        // instead of touching the loading bar.
        if (this == null || gameObject == null || gameObject.activeSelf == false)
        {
            JellyLog.Log("Failed Changing loading bar text - null or inactive gameobject", LogLevelType.Warn);
            return;
        }

        _loadingBar.UpdateText(newText);
    }

    void Update()
    {
        // Back or Escape quits only while the loaded level is index 1, the same scene index
        // OnServerLoginComplete requires.
        if (Application.loadedLevel == 1 && Input.GetKeyUp(KeyCode.Escape))
        {
            Debugger.Log("Closing application because back was pressed during preloader");
            Application.Quit();
        }
    }

    public void SetProgressBarProgress(float progress)
    {
        _currentLoadingProgress = progress;
        _loadingBar.UpdateProgress(progress, false);
    }

    IEnumerator LoadNeededLoginData()
    {
        // Yields one frame before the Game Center wait.
        yield return null;

        JellyServiceLocator.CloudAnalytics.SendEvent(new StartWaitingForGameCenterInitializationEvent());
        // Waiting ends when Game Center finishes or the deadline passes: for example, with
        // Time.time at 10 and the default 5 s timeout, the loop stops at 15 at the latest.
        var gcTimeLimit = Time.time + GameCenterTimeout;
        while (!GameCenterManager.DidFinishInit && Time.time < gcTimeLimit)
        {
            yield return null;
        }

        AdvanceLoadingText();

        SetProgressBarProgress(0.2f);

        _rawDeviceToken = null;

        JellyServiceLocator.CloudAnalytics.SendEvent(new StartWaitingForPushNotificationRegistrationEvent());
        // Blocks until push registration finishes; the id it returns is kept in deviceToken and
        // sent with the server login request.
        yield return StartCoroutine(GCMManager.GetRegistrationId(id => {
            deviceToken = id;
            }));

        SetProgressBarProgress(0.25f);

        AdvanceLoadingText();

        ConnectToPirateKingsServer();
    }

    private void ConnectToPirateKingsServer()
    {
        JellyServiceLocator.CloudAnalytics.SendEvent(new FurtherChecksBeforeServerConnectionEvent());

        if (SaveManager.IsConnectedToFacebook)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("Saved game was connected to facebook", "Main");
            // Without a Facebook session or user id, a Facebook-connected save cannot log in, so
            // the error popup is shown instead of sending a request.
            if (!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn || 
                string.IsNullOrEmpty(JellyServiceLocator.PirateKingsFacebook.UserId))
            {
                JellyServiceLocator.TraceLogManager.WriteEntry("Error: No facebook data loaded", "Main");
                DisplayFBConnectErrorPopup();
                return;
            }
        }
        else
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("Saved game was NOT connected to facebook", "Main");
            // Restarts scene 1 at most once per process, guarded by the static flag: Game Center
            // is marked disconnected and the coroutines are stopped before the reload.
            if (CheckForHigherLogin() && _shouldShowHigherLoginPopup == false)
            {
                JellyServiceLocator.TraceLogManager.WriteEntry("Higher login exists - restarting game to show the higher login popup", "Main");
                StopAllCoroutines();
                _shouldShowHigherLoginPopup = true;
                SaveManager.IsConnectedToGameCenter = false;
                Application.LoadLevel(1);
                return;
            }
        }

        SetProgressBarProgress(0.3f);

        string gcid = GameCenterManager.GetUserID();

        JellyServiceLocator.TraceLogManager.WriteEntry("Game center Id = " + (gcid ?? "*NONE*"), "Main");

        var languageName = JellyServiceLocator.LanguageManager.CurrentLanguageCode;

        // get friend id's via facebook, will fail if not connected is fine.
        string[] fbFriendsIds = null;

        // ask PreloginManager if we are allowed to send the friendIds to server
        if (JellyServiceLocator.PreloginManager.Data == null || 
            !JellyServiceLocator.PreloginManager.Data.DontSendFacebookIdsToServer)
        {
            fbFriendsIds = JellyServiceLocator.PirateKingsFacebook.PlayingFriendsIds;
        }

        var uniqueIdentifier = JellyUniqueIdentifierUtil.GetUniqueIdentifier();
        var facebookScopedUserId = JellyServiceLocator.PirateKingsFacebook.ScopedUserId;

        JellyServiceLocator.CloudAnalytics.SendEvent(new SendingLoginRequestEvent());

        TraceLogLoginType(gcid, facebookScopedUserId);

        // Everything collected so far goes into one login call; OnServerLoginComplete receives the
        // response.
        JellyServiceLocator.CkmClient.Login(uniqueIdentifier, gcid, deviceToken, facebookScopedUserId,
            JellyServiceLocator.PirateKingsFacebook.UserFullName,
            JellyServiceLocator.PirateKingsFacebook.Email, 
            languageName, fbFriendsIds, JellyServiceLocator.GameConfig.BuildGameVersionFormatted,
            JellyServiceLocator.PirateKingsFacebook.BusinesToken,
            OnServerLoginComplete);
    }

    private void TraceLogLoginType(string gcid, string facebookId)
    {
        // Priority is Facebook id, then Game Center id, then the device identifier, which is the
        // fallback when both are empty.
        var loginDetails = "UDID";
        if (!string.IsNullOrEmpty(facebookId))
        {
            loginDetails = "FBID";
        }
        else if (!string.IsNullOrEmpty(gcid))
        {
            loginDetails = "GCID";
        }
        var logEntry = "Logged in with " + loginDetails;
        JellyServiceLocator.TraceLogManager.WriteEntry(logEntry, "Main");
    }

    private void InitializePirateAvatars()
    {
        JellyServiceLocator.PirateAvatarsInventory.InitializeInventory(_remoteAssetBundleManagerConfig, 
            _localAssetBundleManagerConfig);
    }

    /// <summary>
    /// Re-enters only the server step, skipping the Game Center wait and push registration; the
    /// deviceToken from the earlier attempt is reused.
    /// </summary>
    public void TryReconnectingToServer()
    {
        SetLoadingBarVisibility(true);
        ConnectToPirateKingsServer();
    }

    private void OnServerLoginComplete(LoginResponse loginResponse)
    {
        // A login counts as successful only if the connection worked and the response is valid;
        // the analytics event is sent before the liveness check, so it goes out even if this
        // object is gone.
        var isLoggedIn = !loginResponse.IsConnectionFailure && loginResponse.IsValid;
        JellyServiceLocator.CloudAnalytics.SendEvent(new LoginCompleteEvent(isLoggedIn, loginResponse.Key));

        if (this == null || gameObject == null || Application.loadedLevel != 1)
        {
            UnityEngine.Debug.LogError("Server login complete, but something is wrong! Please verify that the scenes are in the correct order in the build-settings!");
            return;
        }

        // Connection failures hide the bar and offer a retry; coroutines keep running and the
        // response is not stored.
        if (loginResponse.IsConnectionFailure)
        {
            ShowRetryConnectionPopup();
            SetLoadingBarVisibility(false);
            return;
        }

        // Stops any pending coroutines, such as a deferred progress update, before the response is
        // processed.
        StopAllCoroutines();

        // Stored globally first, because InitializeSpecialOfferBundle,
        // InitializePirateAvatarsDatabase and LoadPromoPopups read the response from this
        // container.
        LoginResponseContainer.LoginResponse = loginResponse;

        SetupTheExpirationTime(loginResponse);

        if (!loginResponse.IsValid)
        {
            // A Facebook connect attempted on a new user logs out of Facebook, saves that state
            // and returns to the login buttons.
            if (loginResponse.ErrorCode == ErrorCodeType.AttemptToFBConnectOnNewUser)
            {
                JellyServiceLocator.PirateKingsFacebook.Logout(result => SaveManager.SaveFacebookLoginState());
                SetLoadingBarVisibility(false);
                _gameMidLoad.ShowLoginControlButtons();
            }
            else if (loginResponse.ErrorCode == ErrorCodeType.OldGameClient)
            {
                SetLoadingBarVisibility(false);
                const TemplatePopupManager.PopupTemplateType popupTemplate = TemplatePopupManager.PopupTemplateType.UpdateClient;
                TemplatePopupTemplate popup = _templatePopupManager.LoadPopupTemplate(popupTemplate);
                TemplatePopup.TemplatePopupConfig popupConfig = TemplateConfigPresets.GetUpdateClient();
                popupConfig.ApplyToPopup(popup);
            }
            else if (loginResponse.ErrorCode == ErrorCodeType.FBTokenInvalid)
            {
                DisplayFBConnectErrorPopup();
            }
            else
            {
                Debugger.Log("Failed to connect to server.", Debugger.LogLevelType.Error);
                ShowRetryConnectionPopup();
            }
        }
        else
        {
            TraceLogInviteableFriends();

            InitializePirateAvatars();

            // A Facebook-connected response turns off the regular connection and clears the stored
            // regular credentials only if they belong to the same key; otherwise this account is
            // saved as the regular login.
            if (loginResponse.IsConnectedToFacebook)
            {
                SaveManager.IsConnectedRegular = false;
                if (loginResponse.Key == SaveManager.RegularSecretKey) // clear data only for same user.
                {
                    SaveManager.RegularSecretKey = string.Empty;
                    SaveManager.RegularUserName = string.Empty;
                }
            }
            else
            {
                SaveManager.IsConnectedRegular = true;
                SaveManager.RegularUserName = loginResponse.PlayerMetaData.Name;
                SaveManager.RegularSecretKey = loginResponse.Key;
            }

            JellyServiceLocator.IncentiveManager.Initialize();

            ReportAnalytics(loginResponse);

            AdvanceLoadingText();

            SetProgressBarProgress(0.4f);

            SaveManager.AddSecretKeyToLog(loginResponse.Key);

            // Save next time's character
            SaveManager.LastPlayerCKID = loginResponse.Key;
            SaveManager.LastPlayerName = loginResponse.PlayerMetaData.Name;
            SaveManager.StorePlayerImage(loginResponse.PlayerState);
            SaveManager.StorePlayerIslandImage(loginResponse.Island);

            InitializeSpecialOfferBundle();

            // Each load calls OnObservableCompleted as it completes, so the bar moves one step per
            // finished load; friend icons are either the Facebook atlas or the empty default.
            IList<IObservable<bool>> observablesList = new List<IObservable<bool>>
            {
                LoadPlayerIslandAndAllIslands(loginResponse).DoOnCompleted(OnObservableCompleted),
                InitializePirateAvatarsDatabase().DoOnCompleted(OnObservableCompleted),
                _friendsIconsLoadingObservable.DoOnCompleted(OnObservableCompleted),
                LoadPromoPopups().DoOnCompleted(OnObservableCompleted)
                
            };
            
            // These loads start now but their observables are not added to the list, so the scene
            // load does not wait for them.
            LoadData<GetLanguageResponse>(JellyServiceLocator.LanguageManager.GetLanguage);
            JellyServiceLocator.FriendsManager.LoadFriends();
            LoadData<LeaderboardData>(JellyServiceLocator.LeaderboardDataManager.GetLeaderboardData);
            
            LoadData<GetGiftDataResponse>(JellyServiceLocator.GiftDataManager.GetGiftData);
            
            // Four loads share the range from 0.4 to 0.95, a step of 0.1375 each.
            SetupLoadingProgress(0.4f, 0.95f, observablesList.Count);

            // Any error in a joined load shows the retry popup; the scene loads only after every
            // load has completed.
            Observable.WhenAll(observablesList)
                .Subscribe(bools => { },
                    exception =>
                    {
                        Debugger.Log(exception.ToString(), Debugger.LogLevelType.Error);
                        ShowRetryConnectionPopup();
                    }, () =>
                    {
                        observablesList = null;
                        LoadGameLevel();
                    });
        }
    }

    private void InitializeSpecialOfferBundle()
    {
        var specialOfferManager = JellyServiceLocator.SpecialOfferBundleBundleDataManager;
        var specialOfferResponse = LoginResponseContainer.LoginResponse.SpecialOfferPremiumPackage;
        // A null offer and an invalid offer both go to SetupNoSpecialOffer; only the null case is
        // logged.
        var isSpecialOfferPackValid = specialOfferResponse != null && specialOfferResponse.IsValid;
        
        if (isSpecialOfferPackValid)
        {
            specialOfferManager.SetupSpecialOffer(specialOfferResponse);
        }
        else
        {
            if (specialOfferResponse == null)
            {
                Debugger.Log("No Special Offer for this player");
            }
            specialOfferManager.SetupNoSpecialOffer();
        }
    }

    private void SetupLoadingProgress(float startValue, float endValue, int itemsCount)
    {
        _progressStartValue = startValue;
        _progressEndValue = endValue;
        _progressItemsCount = itemsCount;
    }

    private void OnObservableCompleted()
    {
        // The step is the range divided by the load count: starting at 0.4 with range 0.4 to 0.95
        // and four loads, each completion adds 0.1375, reaching 0.95 after the fourth.
        var nextProgressValue = _currentLoadingProgress +((_progressEndValue - _progressStartValue) / _progressItemsCount);
        SetProgressBarProgress(nextProgressValue);
    }

    private IObservable<bool> LoadPlayerIslandAndAllIslands(LoginResponse loginResponse)
    {
        var worldVersionSum = 0;

        // The sum is passed to the resource manager with the list itself; for example versions 3,
        // 5 and 2 give 10.
        foreach (var nr in loginResponse.WorldVersions)
        {
            worldVersionSum += nr;
        }

        var resourcesLoadingSource = new Subject<bool>();

        JellyServiceLocator.ResourceManager.PlayerIslandAndMapIslands(loginResponse.WorldVersions, loginResponse.Island.Level, worldVersionSum,
            () => resourcesLoadingSource.OnCompleted());
        return resourcesLoadingSource;
    }

    private IObservable<bool> InitializePirateAvatarsDatabase()
    {
        var resourcesLoadingSource = new Subject<bool>();
        JellyServiceLocator.CkmClient.GetAvailablePirateAvatarsList(response =>
        {
            // An invalid avatar list fails this observable, which makes WhenAll show the retry
            // popup.
            if (response.IsValid)
            {
                // Reads the avatar id from the stored login response, so this must run after
                // LoginResponseContainer is set.
                var avatarId = LoginResponseContainer.LoginResponse.PlayerMetaData.PirateAvatar;
                JellyServiceLocator.PirateAvatarController.LoadMyPirateSettingsPromoAssets(response);
                JellyServiceLocator.PirateAvatarController.BootstrapFeature(avatarId, response.Avatars,
                    () => resourcesLoadingSource.OnCompleted());
            }
            else
            {
                resourcesLoadingSource.OnError(new Exception("invalid response GetAvailablePirateAvatarsListResponse"));
            }
        });

        return resourcesLoadingSource;
    }

    private void TraceLogInviteableFriends()
    {
        if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {
            var friendsCount = JellyServiceLocator.PirateKingsFacebook.InvitableFriendsCount;
            JellyServiceLocator.TraceLogManager.WriteEntry("Number of inviteable friends = " + friendsCount, "Main");
        }
    }

    private void ReportAnalytics(LoginResponse loginResponse)
    {
        if (loginResponse.DidReceiveFBBonus)
            JellyServiceLocator.UserTrackingManager.ReportFBConnect();

        JellyServiceLocator.UserTrackingManager.ReportSessionStart(loginResponse.Key);

        UpdateIdsToCloudAnalytics();
    }

    private IObservable<bool> LoadData<T>(Action<Action<T>> networkCallMethod) where T : BaseServerResponse
    {
        var source = new Subject<bool>();
        // Turns a callback-style server call into an observable that completes on a valid response
        // and errors otherwise, naming the response type in the message.
        networkCallMethod(response => 
        {
            if (response.IsValid)
            {
                source.OnCompleted();
            }
            else
            {
                source.OnError(new Exception("cannot pull data " + typeof(T).FullName));
            }

        });
        return source;
    }

    private IObservable<bool> LoadPromoPopups()
    {
        var source = new Subject<bool>();

        var daysSickeLogin = LoginResponseContainer.LoginResponse.DaysSinceLastLoggedIn;
        var navButtonData = LoginResponseContainer.LoginResponse.PromotionalIconData;
        var clientVersionAsInt = JellyServiceLocator.GameConfig.BuildGameVersionNumeric;
        JellyServiceLocator.CkmClient.GetPromoPopupsList(daysSickeLogin, clientVersionAsInt, 
            response =>
        {
            // Never errors: an invalid response initializes the promo service with no popups but
            // keeps the navigation icon data, so the join is not blocked.
            if (response.IsValid)
            {
                JellyServiceLocator.PromoService.Initialize(response.PopupA, response.PopupB, navButtonData);
            }
            else
            {
                JellyServiceLocator.PromoService.Initialize(null, null, navButtonData);
            }
            source.OnCompleted();
        });

        return source;
    }

    private void UpdateIdsToCloudAnalytics()
    {
        var cloudAnalytics = JellyServiceLocator.CloudAnalytics;
        var facebook = JellyServiceLocator.PirateKingsFacebook;

        // Called after login so analytics events carry the Facebook ids from then on.
        cloudAnalytics.AddUpdateSuperProperty("FBID", facebook.UserId);
        cloudAnalytics.AddUpdateSuperProperty("TPID", facebook.ThirdPartyId);
    }

    private static void SetupTheExpirationTime(LoginResponse loginResponse)
    {
        const string accqaServerValue = "12960000"; // 150 days (in sec)
        // The server can override the delay through a dynamic parameter; a value that does not
        // parse leaves Unity's Caching.expirationDelay unchanged and logs a warning.
        var expirationDelayString = loginResponse.GetDynamicParameterByName("ExpirationDelay", accqaServerValue);
        int expirationDelaySec;
        if (int.TryParse(expirationDelayString, out expirationDelaySec))
        {
            Debugger.Log("Got expiration delay of " + expirationDelaySec + " seconds");
            Caching.expirationDelay = expirationDelaySec;
        }
        else
        {
            Debugger.Log("Couldn't parse expiration delay: " + expirationDelayString, Debugger.LogLevelType.Warn);
        }
    }

    private void TraceLogTheLoginResult(LoginResponse loginResponse)
    {
        try
        {
            // Reading the current avatar or leaderboard can throw, which the catch block absorbs.
            var myPirateId = JellyServiceLocator.PirateAvatarsInventory.CurrentPlayerAvatar.Id;

            var globalLBPosition = -1;
            var friendsLBPosition = -1;
            var leaderboardData = JellyServiceLocator.LeaderboardDataManager.LeaderboardData;
            if (leaderboardData != null)
            {
                // Positions are logged one-based; -1 means no leaderboard data, since the +1 is
                // applied only when data exists.
                globalLBPosition = leaderboardData.LeaderboardPosition.GlobalPosition + 1;
                friendsLBPosition = leaderboardData.LeaderboardPosition.FriendsPosition + 1;
            }

            var readableLoginResult =
                string.Format("Login: name: {0}, key {1}, Island: {2}, cash: {3}, spins: {4}, shields: {5}, slot coins: {6}"
                    + ", has free coin? {7}, current pirate: {8}, leader board global position: {9}, leader board friends position: {10}"
                    + ", facebook friend permissions: {11}",
                    loginResponse.PlayerMetaData != null ? loginResponse.PlayerMetaData.Name : "<null ref>",
                    MaskSecret(loginResponse.Key),
                    loginResponse.Island,
                    loginResponse.PlayerState != null ? loginResponse.PlayerState.Cash : -1,
                    loginResponse.PlayerState != null ? loginResponse.PlayerState.Spins : -1,
                    loginResponse.PlayerState != null ? loginResponse.PlayerState.Shields : -1,
                    loginResponse.SlotSpinTokens,
                    loginResponse.HasFreeSlotSpin,
                    myPirateId,
                    globalLBPosition,
                    friendsLBPosition,
                    JellyServiceLocator.PirateKingsFacebook.IsFriendsPermissionGranted);
            JellyServiceLocator.TraceLogManager.WriteEntry(readableLoginResult, "Main");
        }
        catch (Exception)
        {
            // trace logging failure is not a reason to break the game.
        }
    }

    private void ShowRetryConnectionPopup()
    {
        const TemplatePopupManager.PopupTemplateType popupTemplate = TemplatePopupManager.PopupTemplateType.RetryConnectionMobile;
        TemplatePopupTemplate popup = _templatePopupManager.LoadPopupTemplate(popupTemplate);
        // The preset receives this preloader, so the popup can call back into it.
        TemplatePopup.TemplatePopupConfig popupConfig = TemplateConfigPresets.RetryConnection(this, _retryButtonTimeOutSeconds);
        popupConfig.ApplyToPopup(popup);
        JellyServiceLocator.TraceLogManager.WriteEntry("Displaying connection retry popup", "Main");
    }

    private void LoadGameLevel()
    {
        StartCoroutine(LoadGameLevelCoroutine());
    }

    IEnumerator LoadGameLevelCoroutine()
    {
        JellyServiceLocator.CloudAnalytics.SendEvent(new LoadingMainSceneEvent());
        TraceLogTheLoginResult(LoginResponseContainer.LoginResponse);
        // Set to 0.9 after the joined loads, which may already have reached 0.95, so the bar can
        // move back slightly.
        SetProgressBarProgress(0.9f);

        // Scene 3 loads asynchronously in single mode, replacing the preloader scene; scene 2 is
        // then added on top.
        yield return SceneManager.LoadSceneAsync(3);
        SceneManager.LoadScene(2, LoadSceneMode.Additive);
    }

    public void SetLoadingBarVisibility(bool visible)
    {
        // Hides or shows the whole loading bar object; ChangeLoadingText treats an inactive
        // preloader object, not this bar, as its stop condition.
        _loadingBar.gameObject.SetActive(visible);
    }

    protected void OnApplicationPause(bool didPause)
    {
        // The end event is sent only when the app pauses; resuming sends nothing.
        if (didPause)
        {
            JellyServiceLocator.CloudAnalytics.SendEvent(new ApplicationEndEvent());
        }
    }
}
