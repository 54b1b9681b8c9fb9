/*
 * Empty implementation of the incentive manager interface: videos report available, no cap is ever
 * reached, and every method returns without acting, so no events are raised and all counters stay
 * 0.
 */
using System;

public class FakeWebIncentiveManager : PirateKings.Managers.IncentiveManager.IIncentiveManager
{
    public FakeWebIncentiveManager()
    {
    }

    public event Action<bool> RewardedVideoClosed;

    public event Action<int, IronSourcePlacement> VideoWatchedCompletely;

    public event Action<IronSourceError> RewardedVideoShowFailEvent;

    public event Action<bool> IsVideosAvailableChanged;

    public bool WasVideoAvilableInSession { get; set; }

    /// <summary>
    /// Always true, so callers may offer a video, but PlayVideo below does nothing and no close or
    /// completion event follows.
    /// </summary>
    public bool IsVideosAvailable
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Every cap check in this class returns false.
    /// </summary>
    public bool ReachedMainscreenRVMaxCap
    {
        get
        {

            return false;

        }
    }

    public bool ReachedOutOfSpinsRVMaxCap { get { return false; } }

    public bool ReachedDailyBonusRVMaxCap { get { return false; } }

    public bool ReachedSpinBottleRVMaxCap { get { return false; } }

    public bool ReachedStealRVMaxCap { get { return false; } }

    public int VideosCompleted { get; private set; }

    public int VideoSpinAward { get; private set; }

    public bool IsPlayingVideo { get; private set; }

    public int VideoRequestFailures { get; private set; }

    public int VideosRequested { get; private set; }

    public int VideosAvailable { get; private set; }

    public void Initialize()
    {
    }

    public void ResetVideoAnalytics()
    {
    }

    /// <summary>
    /// Leaves IsPlayingVideo false and raises nothing.
    /// </summary>
    public void PlayVideo(string placement = null)
    {
    }

    public void ShowOfferWall(string triggerOrigin)
    {
    }

    public void RegisterGameLoad()
    {
    }

    /// <summary>
    /// Overload without a placement; both overloads ignore their arguments.
    /// </summary>
    public void UpdateRemaningVideosToday(int videosCount)
    {
    }

    public void UpdateRemaningVideosToday(int videosCount, RewardedVideoPlacementType placement = RewardedVideoPlacementType.MainscreenRV)
    {
    }
}
