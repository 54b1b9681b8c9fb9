/*
 * Runs the rewarded-video popup shown when the player is out of spins. Initialize restricts input
 * to UGUI, subscribes to the view's two buttons and to three video events on the incentive
 * manager, then logs the popup as opened. A watch click disables the button and dispatches the
 * play-video signal. A completed video logs and closes the popup, while a closed or failed video
 * only re-enables the button. Remove undoes every subscription and releases the input lock, so the
 * lock taken in Initialize lasts as long as the mediator.
 */
using MideRel;
using PirateKings.Assets.Scripts.Framework.Views.Popups;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Input;
using PirateKings.Managers;
using PirateKings.Managers.Analytics;
using PirateKings.Managers.IncentiveManager;
using UnityEngine;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    /// <summary>
    /// Uses EmptyPopupData because the popup needs no data from whoever opens it.
    /// </summary>
    public class WatchVideoPopupMediator : BasePopupMediator<EmptyPopupData>
    {

        [Inject]
        public PlayIncentiveVideoSignal PlayVideoSignal { get; set; }

        [Inject]
        public IIncentiveManager IncentiveManager { get; set; }

        [Inject]
        public WatchVideoPopupView View { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public OutOfSpinsTriggerFunnelSignal OutOfSpinsTriggerFunnelSignal { get; set; }

        /// <summary>
        /// Handle returned by LockInput in Initialize; UnlockInput in Remove must receive this same
        /// object to release the lock.
        /// </summary>
        private InputLockObject _inputLock;

        public WatchVideoPopupMediator()
        {
        }

        protected override void Initialize()
        {
            LockInput();
            SubscribeToOnWatchVideoButtonClicked();
            SubscribeToOnCloseButtonCliked();
            SubscribeToVideoWatchedCompletely();
            SubscribeToRewardedVideoClosed();
            SubscribeToRewardedVideoShowFailEvent();

            AnalyticsManager.LogPopupOpened(MessagePopup.PopupType.RewardedVideo, PopupTrigger.OutOfSpins, -1);
        }

        /// <summary>
        /// A close request from the base class takes the same path as the close button, so the
        /// event-bus report and the analytics log happen either way.
        /// </summary>
        protected override void ClosePopupRequested()
        {
            CloseButtonClick();
        }

        private void CloseButtonClick()
        {
            JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.RewardedVideo, AnalyticsManager.ExtraData.PopupClosed, PopupTrigger.OutOfSpins);
            CloseView(View);
        }      

        private void OnWatchVideoButtonClicked()
        {
            // The button stays off from the click until the manager reports the video closed or
            // failed to show, so a second tap cannot dispatch again in the meantime.
            View.SetWatchButtonActiveState(false);
            // The three fields are assigned just before Dispatch so this dispatch carries the
            // out-of-spins context; the funnel index is copied from the injected funnel signal's
            // current value.
            PlayVideoSignal.Trigger = IncentiveTrigger.OutOfSpins;
            PlayVideoSignal.Placement = RewardedVideoPlacementType.OutOfSpinsRV;
            PlayVideoSignal.OutOfSpinFunnelIndex = OutOfSpinsTriggerFunnelSignal.FunnelIndex;
            PlayVideoSignal.Dispatch();
        }

        /// <summary>
        /// Both arguments are ignored, so any completed video closes the popup whatever its
        /// placement or count; no reward is handled here.
        /// </summary>
        private void OnVideoWatchedCompletely(int watchedVideosCount, IronSourcePlacement placement)
        {
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.RewardedVideo, AnalyticsManager.ExtraData.WatchVideo, PopupTrigger.OutOfSpins);
            CloseView(View);
        }

        /// <summary>
        /// The argument is ignored, so the button is re-enabled whether or not a completion was
        /// reported.
        /// </summary>
        private void OnVideoClosed(bool gotVideoCompletedCallback)
        {
            View.SetWatchButtonActiveState(true);
        }

        private void OnRewardedVideoShowFailEvent(IronSourceError obj)
        {
            View.SetWatchButtonActiveState(true);
        }

        private void LockInput()
        {
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Watch video Popup Lock", "Lock input during Watch video Popup"));
        }

        private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
        }

        /// <summary>
        /// Unsubscribing the manager events matters because the incentive manager keeps these
        /// handlers alive after the view is closed.
        /// </summary>
        protected override void Remove()
        {
            UnsubscribeToWatchVideoButtonClicked();
            UnsubscribeToOnCloseButtonCliked();
            UnsubscribeToVideoWatchedCompletely();
            UnsubscribeToRewardedVideoClosed();
            UnsubscribeToRewardedVideoShowFailEvent();
            UnlockInput();
        }

        #region subscriptions

        /// <summary>
        /// Removing before adding makes each Subscribe method idempotent: called twice, the handler
        /// is still attached only once, because C# delegate removal is a no-op when the handler is
        /// absent.
        /// </summary>
        private void SubscribeToVideoWatchedCompletely()
        {
            IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
            IncentiveManager.VideoWatchedCompletely += OnVideoWatchedCompletely;
        }

        private void SubscribeToRewardedVideoClosed()
        {
            IncentiveManager.RewardedVideoClosed -= OnVideoClosed;
            IncentiveManager.RewardedVideoClosed += OnVideoClosed;
        }

        private void SubscribeToOnWatchVideoButtonClicked()
        {
            View.WatchVideoButtonClicked -= OnWatchVideoButtonClicked;
            View.WatchVideoButtonClicked += OnWatchVideoButtonClicked;
        }

        private void SubscribeToOnCloseButtonCliked()
        {
            View.CloseButtonClicked -= CloseButtonClick;
            View.CloseButtonClicked += CloseButtonClick;
        }

        private void SubscribeToRewardedVideoShowFailEvent()
        {
            IncentiveManager.RewardedVideoShowFailEvent -= OnRewardedVideoShowFailEvent;
            IncentiveManager.RewardedVideoShowFailEvent += OnRewardedVideoShowFailEvent;
        }

        private void UnsubscribeToWatchVideoButtonClicked()
        {
            View.WatchVideoButtonClicked -= OnWatchVideoButtonClicked;
        }

        private void UnsubscribeToOnCloseButtonCliked()
        {
            View.CloseButtonClicked -= CloseButtonClick;
        }

        private void UnsubscribeToVideoWatchedCompletely()
        {
            IncentiveManager.VideoWatchedCompletely -= OnVideoWatchedCompletely;
        }

        private void UnsubscribeToRewardedVideoClosed()
        {
            IncentiveManager.RewardedVideoClosed -= OnVideoClosed;
        }

        private void UnsubscribeToRewardedVideoShowFailEvent()
        {
            IncentiveManager.RewardedVideoShowFailEvent -= OnRewardedVideoShowFailEvent;
        }

        #endregion
    }
}
