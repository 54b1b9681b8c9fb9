/*
 * Drives the gifting navigation indicator. It shows the gifting manager's new-gifts flag on the
 * view. On click it writes a trace log entry, dispatches the open-gifting signal with the trigger
 * name, and sets the analytics gift-open trigger to the nav button. Handlers are attached in
 * OnRegister, which also applies the current flag once, and released in OnRemove.
 */
using UniRx;

using MideRel;
using strange.extensions.mediation.impl;

using PirateKings.Framework.Signals.Gifting;

namespace PirateKings.Framework.Mediators.Gifting
{
    public class GiftingIndicatorMediator:Mediator
    {
        /// <summary>
        /// Passed as the OpenGiftingViewSignal payload when the indicator is clicked.
        /// </summary>
        private const string ANALYTICS_TRIGGER_NAME = "GiftingIndicator";

        [Inject]
        public Managers.Gifting.IGiftingManager GiftingManager { get; set; }

        [Inject]
        public OpenGiftingViewSignal OpenGiftingViewSignal { get; set; }

        [Inject]
        public Views.Gifting.GiftingIndicatorView View { get; set; }

        private System.IDisposable _hasNewSubscription;

        public GiftingIndicatorMediator()
        {
        }

        public override void OnRegister()
        {
            base.OnRegister();
            SubscribeToViewEvents();
            SubscribeToGiftingEvents();
            SetInitialState();
        }

        private void SetInitialState()
        {
            var hasNewGifts = GiftingManager.HasNewGifts;
            // A flag with no value counts as no new gifts, so the view starts with false until a
            // value is set.
            bool isRunning = hasNewGifts.HasValue && hasNewGifts.Value;
            OnHasNewGiftsChanged(isRunning);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            UnsubscribeFromViewEvents();
            UnsubscribeFromGiftingEvents();
        }

        private void SubscribeToViewEvents()
        {
            View.Clicked -= OnIndicatorClicked;
            View.Clicked += OnIndicatorClicked;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.Clicked -= OnIndicatorClicked;
        }

        private void SubscribeToGiftingEvents()
        {
            _hasNewSubscription = GiftingManager.HasNewGifts.Subscribe(OnHasNewGiftsChanged);
        }

        private void UnsubscribeFromGiftingEvents()
        {
            // Guards against disposing when SubscribeToGiftingEvents has not run.
            if (_hasNewSubscription != null)
            {
                _hasNewSubscription.Dispose();
            }
        }

        private void OnHasNewGiftsChanged(bool hasNewGifts)
        {
            View.SetHasNewGifts(hasNewGifts);
        }

        private void OnIndicatorClicked()
        {
            TraceLogGiftingClicked();
            OpenGiftingViewSignal.Dispatch(ANALYTICS_TRIGGER_NAME);
            AnalyticsManager.GiftOpenTrigger = Managers.Analytics.GiftOpenTriggerType.NavButtonGift;
        }

        private static void TraceLogGiftingClicked()
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("Gifting nav button clicked", "Main");
        }
    }
}
