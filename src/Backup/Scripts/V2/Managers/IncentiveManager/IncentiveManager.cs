/*
 * Drives rewarded videos and the offer wall through IronSource and keeps per-placement caps on how
 * many videos may still be watched. Caps come from the login response in Initialize, each clamped
 * to a shared limit, and UpdateRemaningVideosToday overwrites one placement's count while spending
 * one from the shared limit. PlayVideo starts a video; the rewarded callback sets a flag, and on
 * close the manager either reports completion at once or waits a short timeout for a late reward
 * before reporting success or failure. It also counts requests, completions and availability
 * failures.
 */
using System;

using MideRel;
using MideRel.Extensions;
using MideRel.Logs;
using MideRel.Utils;

using PirateKings.Framework.Services;


public class IncentiveManager : PirateKings.Managers.IncentiveManager.IIncentiveManager
{

    /// <summary>
    /// Passed to each reward popup as its show time.
    /// </summary>
    const int MESSAGE_SHOW_TIME = 3;

    /// <summary>
    /// Shared limit across placements; clamps each placement count at login and is decremented on
    /// every UpdateRemaningVideosToday call.
    /// </summary>
    int _remainingRVLimit;
    int _remainingMainscreenRV;
    int _remainingOutOfSpinsRV;
    int _remainingDailyBonusRV;
    int _remainingSpinBottleRV;
    int _remainingStealRV;

    /// <summary>
    /// Set by VideoAdRewarded and cleared by PlayVideo; read on close and after the timeout to
    /// decide whether the video counts as watched.
    /// </summary>
    bool _gotVideoCompletedCallback;
    /// <summary>
    /// Makes repeated Initialize calls start the plugin only once.
    /// </summary>
    bool _initPlugin;

    int _videoSpinAward;

    IronSourcePlacement _lastPlacementData;

    /// <summary>
    /// Seconds of game time to wait after a close without a reward; 2 until Initialize raises it to
    /// 3.
    /// </summary>
    float _videoFailTimeout = 2.0f;


    public IncentiveManager()
    {
        // Handlers stay attached for the object's lifetime; nothing here removes them.
        IronSourceEvents.onRewardedVideoAdOpenedEvent += VideoAdOpened;
        IronSourceEvents.onRewardedVideoAdClosedEvent += VideoAdClosed;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += AreVideosAvailable;                                   
        IronSourceEvents.onRewardedVideoAdStartedEvent += VideoAdStarted;
        IronSourceEvents.onRewardedVideoAdEndedEvent += VideoAdEnded;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += VideoAdRewarded;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += VideoAdShowFailed;
    }

    public event Action<IronSourceError> RewardedVideoShowFailEvent;

    public event Action<bool> RewardedVideoClosed;

    public event Action<int, IronSourcePlacement> VideoWatchedCompletely;

    public event Action<bool> IsVideosAvailableChanged;


    public bool IsVideosAvailable { get; private set; }

    /// <summary>
    /// Checks only its own count; unlike the main screen, out-of-spins and daily bonus caps, the
    /// shared limit is not consulted.
    /// </summary>
    public bool ReachedSpinBottleRVMaxCap
    {
        get
        {

            bool limited = _remainingSpinBottleRV <= 0;

            return limited;

        }
    }

    public bool ReachedMainscreenRVMaxCap
    {
        get
        {

            // Reached when either the placement count or the shared limit is used up: with counts
            // 3 and 0 it reports true.
            bool limited = _remainingMainscreenRV <= 0 || _remainingRVLimit <= 0;

            return limited;

        }
    }

    public bool ReachedOutOfSpinsRVMaxCap
    {
        get
        {

            bool limited = _remainingOutOfSpinsRV <= 0 || _remainingRVLimit <= 0;

            return limited;

        }
    }

    public bool ReachedDailyBonusRVMaxCap
    {
        get
        {

            bool limited = _remainingDailyBonusRV <= 0 || _remainingRVLimit <= 0;

            return limited;

        }
    }

    public bool ReachedStealRVMaxCap
    {
        get
        {

            // Like the spin bottle cap, ignores the shared limit.
            bool limited = _remainingStealRV <= 0;

            return limited;
        }
    }

    public bool IsPlayingVideo { get; private set; }

    public int VideoSpinAward { get { return _videoSpinAward; } }

    public bool WasVideoAvilableInSession { get; set; }

    public int VideosRequested { get; private set; }

    public int VideosCompleted { get; private set; }

    public int VideoRequestFailures { get; private set; }

    /// <summary>
    /// Requests minus availability failures, floored at 0: 3 requests and 5 failures give 0, 4 and
    /// 1 give 3.
    /// </summary>
    public int VideosAvailable { get { return Math.Max(0, VideosRequested - VideoRequestFailures); } }

    public void ResetVideoAnalytics()
    {
        // Requested restarts at 1, so right after a reset VideosAvailable is 1 until a failure is
        // counted.
        VideosRequested = 1;
        VideosCompleted = 0;
        VideoRequestFailures = 0;
    }

    public void Initialize()
    {

        if (_initPlugin == false)
        {
            _initPlugin = true;
            IronsourceJellyProxy.InitializePlugin();
        }

        // Must follow a login, since it reads LoginResponseContainer.LoginResponse.
        SetReachedMaxCapAtLogin();
        _videoSpinAward = LoginResponseContainer.LoginResponse.IncentivizedOfferSpinValue;

        // Replaces the 2-second default that applies before initialization.
        _videoFailTimeout = 3.0f;

    }

    void SetReachedMaxCapAtLogin()
    {
        _remainingRVLimit = LoginResponseContainer.LoginResponse.Variables.rewarded_videos_limit;
        // Each placement count is clamped to the shared limit: with a limit of 5 and 8 wooden
        // chest bonuses left, the main screen count becomes 5.
        _remainingSpinBottleRV = Math.Min((int)LoginResponseContainer.LoginResponse.RemainingVideoBonuses, _remainingRVLimit);
        _remainingMainscreenRV = Math.Min((int)LoginResponseContainer.LoginResponse.RemainingWoodenChestBonuses, _remainingRVLimit);
        _remainingOutOfSpinsRV = Math.Min((int)LoginResponseContainer.LoginResponse.RemainingOutOfSpinsWoodenChestBonuses, _remainingRVLimit);
        _remainingDailyBonusRV = Math.Min((int)LoginResponseContainer.LoginResponse.RemainingSlotWoodenChestBonuses, _remainingRVLimit);
        _remainingStealRV = Math.Min((int)LoginResponseContainer.LoginResponse.RemainingStealHintRVCap, _remainingRVLimit);
    }

    public void RegisterGameLoad()
    {

        // Rewards carried by the stored login response are shown before subscribing for later
        // ones; each call adds another handler.
        if (LoginResponseContainer.LoginResponse != null)
        {
            OnServerResponse(LoginResponseContainer.LoginResponse);
        }

        JellyServiceLocator.CkmClient.OnServerResponse += OnServerResponse;
    }

    void OnServerResponse(BaseServerResponse serverResponse)
    {

        // Null or empty results leave the screen untouched.
        if (serverResponse.IncentivizedResults != null && serverResponse.IncentivizedResults.Length > 0)
        {

            foreach (var incentive in serverResponse.IncentivizedResults)
            {

                var parameters = new object[2];

                parameters[0] = incentive.Amount;
                parameters[1] = incentive.Type;

                // Spins are refreshed from the response once per reward, and each reward gets its
                // own popup with amount and type.
                SpinBar.Instance.UpdateSpinsBarVisual(serverResponse.PlayerState.Spins);
                GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.GotIncentiveReward, false, MESSAGE_SHOW_TIME, parameters);

            }

            // Logged once for the whole batch after all popups.
            AnalyticsManager.LogIncentiveRewards(serverResponse.IncentivizedResults, string.Empty, true);

        }

    }

    public void ShowOfferWall(string triggerOrigin)
    {
        // The open is logged with its trigger before the wall is shown.
        AnalyticsManager.LogOfferwallOpen(triggerOrigin);
        IronsourceJellyProxy.ShowOfferWall();
    }

    public void PlayVideo(string placement = null)
    {

        Debugger.Log("Incentive Manager playing video");

        // The playing flag is set and music turned off before the ad is shown.
        IsPlayingVideo = true;
        AudioManager.Instance.TurnOffMusic();


        // Clears the previous video's result so an earlier reward cannot mark this video as
        // watched.
        _gotVideoCompletedCallback = false;
        _lastPlacementData = null;

        IronsourceJellyProxy.ShowVideo();

    }

    void VideoAdOpened()
    {
        Debugger.Log("Rewarded video openned event");
    }

    void VideoAdClosed()
    {
        JellyLog.Log("Got Incentive manager callback for video end");

        IsPlayingVideo = false;
        // Counted on every close, rewarded or not.
        VideosRequested++;

        // The reward callback can come before or after the close; if it came first, success is
        // reported now.
        if (_gotVideoCompletedCallback)
        {
            RewardedVideoClosed.SafeInvoke(true);
            ReportVideoWatchedCompletely();
        }
        else
        {
            Debugger.Log("Returned from video, starting timeout");
            // Otherwise the reward gets _videoFailTimeout seconds to arrive before the video
            // counts as not watched.
            JBMonoHelper.HelperGameObject.StartCoroutine(VideoTimeOut());
        }

    }


    System.Collections.IEnumerator VideoTimeOut()
    {

        // Polls each frame against game time, so a reduced time scale stretches the wait.
        float timeout = UnityEngine.Time.time + _videoFailTimeout;

        while (UnityEngine.Time.time < timeout)
        {
            yield return null;
        }


        // Same decision as the immediate path in VideoAdClosed: true plus a completion report if
        // the reward arrived, otherwise only false.
        if (_gotVideoCompletedCallback)
        {
            RewardedVideoClosed.SafeInvoke(true);
            ReportVideoWatchedCompletely();
        }
        else
        {
            RewardedVideoClosed.SafeInvoke(false);
        }


    }

    /// <summary>
    /// Applies the end-of-timeout decision without waiting.
    /// </summary>
    void VideoTimedOut()
    {

        if (_gotVideoCompletedCallback)
        {
            RewardedVideoClosed.SafeInvoke(true);
            ReportVideoWatchedCompletely();
        }
        else
        {
            RewardedVideoClosed.SafeInvoke(false);
        }
    }

    void ReportVideoWatchedCompletely()
    {
        // Incremented before reporting, so listeners get the running total starting at 1, with the
        // placement VideoAdRewarded stored.
        VideosCompleted++;
        VideoWatchedCompletely.SafeInvoke(VideosCompleted, _lastPlacementData);
    }

    void VideoAdRewarded(IronSourcePlacement ironSourcePlacement)
    {
        // Only records the reward; reporting waits for the close event.
        _gotVideoCompletedCallback = true;
        _lastPlacementData = ironSourcePlacement;
    }

    public void UpdateRemaningVideosToday(int videosCount, RewardedVideoPlacementType placement = RewardedVideoPlacementType.MainscreenRV)
    {
        // Overwrites the count for one placement; an unknown placement only logs a warning.
        switch (placement)
        {

            case RewardedVideoPlacementType.MainscreenRV:

                _remainingMainscreenRV = videosCount;

                break;

            case RewardedVideoPlacementType.BottleRV:

                _remainingSpinBottleRV = videosCount;

                break;

            case RewardedVideoPlacementType.DailyBonusRV:

                _remainingDailyBonusRV = videosCount;

                break;

            case RewardedVideoPlacementType.OutOfSpinsRV:

                _remainingOutOfSpinsRV = videosCount;

                break;

            case RewardedVideoPlacementType.StealRV:

                _remainingStealRV = videosCount;

                break;

            default:

                Debugger.Log("Not Valid placement", Debugger.LogLevelType.Warn);

                break;

        }

        // Spent on every call, including an unknown placement: with a limit of 2, two updates make
        // the main screen, out-of-spins and daily bonus caps report reached.
        _remainingRVLimit--;

        JellyServiceLocator.GameplayEventBus.ReportUpdateRemaningVideosToday();

    }


    void AreVideosAvailable(bool isAvailable)
    {
        Debugger.Log("Ironsource: Are videos available: " + isAvailable);
        if (isAvailable == false)
        {
            // Each unavailable report counts as a failed request, lowering VideosAvailable.
            VideoRequestFailures++;
        }
        IsVideosAvailable = isAvailable;
        IsVideosAvailableChanged.SafeInvoke(IsVideosAvailable);
    }

    void VideoAdStarted()
    {
        Debugger.Log("Ironsource: Video Ad Started");
    }

    void VideoAdEnded()
    {
        Debugger.Log("Ironsource: Video Ad Ended");
    }

    void VideoAdShowFailed(IronSourceError ironSourceError)
    {
        Debugger.Log("Ironsource: got callback fail: " + ironSourceError.getDescription(), Debugger.LogLevelType.Error);
        // Marked unavailable without raising IsVideosAvailableChanged or counting a failure;
        // listeners learn of it through RewardedVideoShowFailEvent.
        IsVideosAvailable = false;
        RewardedVideoShowFailEvent.SafeInvoke(ironSourceError);
    }
}
