using System;

namespace PirateKings.Managers.IncentiveManager
{
    public interface IIncentiveManager
    {
        event Action<IronSourceError> RewardedVideoShowFailEvent;
        event Action<bool> RewardedVideoClosed;
        event Action<int, IronSourcePlacement> VideoWatchedCompletely;
        event Action<bool> IsVideosAvailableChanged;

        bool IsVideosAvailable { get; }
        bool ReachedSpinBottleRVMaxCap { get; }
        bool ReachedMainscreenRVMaxCap { get; }
        bool ReachedOutOfSpinsRVMaxCap { get; }
        bool ReachedDailyBonusRVMaxCap { get; }
        bool ReachedStealRVMaxCap { get; }
        bool IsPlayingVideo { get; }
        bool WasVideoAvilableInSession { get; set; }
        int VideosRequested { get; }
        int VideosCompleted { get; }
        int VideosAvailable { get; }

        void ResetVideoAnalytics();
        void Initialize();
        void ShowOfferWall(string triggerOrigin);
        void PlayVideo(string placement = null);
        void UpdateRemaningVideosToday(int videosCount, RewardedVideoPlacementType placement = RewardedVideoPlacementType.MainscreenRV);
    }
}
