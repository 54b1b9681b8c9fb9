/*
 * Out-of-spins funnel step that offers a rewarded video. Execute runs the base funnel setup, then
 * either shows the watch-video popup and listens for a fully watched video, or releases at once
 * when the preconditions fail. A fully watched video calls Fail, which drops the listeners,
 * unlocks input and clears the dark background.
 */
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Services;
using PirateKings.Managers.IncentiveManager;

public class WatchVideoPopupCommand : OutOfSpinsFunnelPopupCommand
{
    public WatchVideoPopupCommand()
    {

    }

    public override void Execute()
    {
        base.Execute();
        bool legitConditions = CheckPreconditions();
        if (legitConditions)
        {
            SubscribeToVideoWatchedCompletely();
            ShowWatchVideoPopup();
        }
        else
        {
            // Release starts the base class's short delayed release.
            base.Release();
        }
    }

    public override bool CheckPreconditions()
    {
        // All three must hold: a video is available, the out-of-spins video cap is not reached,
        // and the latest player image shows zero or fewer spins.
        bool isAnyVideoAvailable = IncentiveManager.IsVideosAvailable;
        bool canWatchMore = !IncentiveManager.ReachedOutOfSpinsRVMaxCap;
        bool noSpins = JellyServiceLocator.CkmClient.LatestPlayerImage.Spins <= 0;

        bool shouldProceed = isAnyVideoAvailable && canWatchMore && noSpins;
        return shouldProceed;
    }

    private void OnVideoWatchedCompletely(int watchedVideosCount, IronSourcePlacement placement)
    {
        Fail();
    }

    private void ShowWatchVideoPopup()
    {
        PopupManager.ShowPopup(PopupNamesType.WatchVideo);
    }

    public override void DismissCommandElements()
    {
        base.DismissCommandElements();
        UnsubscribeToVideoWatchedCompletely();
    }

    private void SubscribeToVideoWatchedCompletely()
    {
        // Removing before adding leaves one handler even if this runs twice.
        IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
        IncentiveManager.VideoWatchedCompletely += OnVideoWatchedCompletely;
    }

    private void UnsubscribeToVideoWatchedCompletely()
    {
        IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
    }

    [Inject]
    public IPopupManager PopupManager { get; set; }

    [Inject]
    public IIncentiveManager IncentiveManager { get; set; }
}
