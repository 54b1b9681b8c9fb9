/*
 * Shows the popup that ends the tutorial, along with the number of wheel spins granted at that
 * point. OnRegister locks input to UI-only, subscribes to the claim click, logs the open with a
 * small spins JSON payload and passes the spin count to the view. A claim click only dispatches
 * ClaimEndTutorialRewardSignal. ClosePopupRequested undoes this in order: it unsubscribes, unlocks
 * input, logs the close with the same payload and then closes the view.
 */
namespace PirateKings.Framework.Mediators
{
    using DataTypes;
    using Framework.Signals.Tutorial;
    using Input;
    using Views;

    public class TutorialEndPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        [Inject]
        public TutorialEndPopupView View { get; set; }

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public ClaimEndTutorialRewardSignal ClaimEndTutorialRewardSignal { get; set; }

        /// <summary>
        /// Falls back to 0 when the login response has no WheelTutorial section.
        /// </summary>
        public int WheelTutorialEndSpins =>
            LoginResponseContainer.LoginResponse.WheelTutorial?.WheelTutorialEndSpins ?? 0;

        private InputLockObject _inputLock;

        public override void OnRegister()
        {
            base.OnRegister();
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Tutorial End Popup",
                "Tutorial End Show Popup"));
            SubscribeToEvents();

            SendTutorialEndViewOpen();

            View.SetView(WheelTutorialEndSpins);
        }

        public override void OnRemove()
        {
            // ClosePopupRequested may already have removed the handler, but removing it again is
            // harmless for C# events.
            UnSubscribeFromEvents();
            base.OnRemove();
        }

        protected override void ClosePopupRequested()
        {
            UnSubscribeFromEvents();
            InputManager.UnlockInput(_inputLock);

            SendTutorialEndViewClosed();

            CloseView(View);
        }

        private void SubscribeToEvents()
        {
            View.ClaimEndTutorialClick += OnClaimClicked;
        }

        private void UnSubscribeFromEvents()
        {
            View.ClaimEndTutorialClick -= OnClaimClicked;
        }

        private void OnClaimClicked()
        {
            ClaimEndTutorialRewardSignal.Dispatch();
        }

        private void SendTutorialEndViewOpen()
        {
            string prizesJson = GetTutorialEndPrizeJson(WheelTutorialEndSpins);
            AnalyticsManager.LogPopupOpened(
                MessagePopup.PopupType.TutorialEndPrize,
                PopupTrigger.None,
                -1,
                string.Empty,
                string.Empty,
                -1,
                prizesJson);
        }

        private void SendTutorialEndViewClosed()
        {
            string prizesJson = GetTutorialEndPrizeJson(WheelTutorialEndSpins);
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.TutorialEndPrize, AnalyticsManager.ExtraData.Empty,
                PopupTrigger.None, -1, string.Empty, string.Empty, -1, prizesJson);
        }

        /// <summary>
        /// Doubled braces escape literal braces, so 5 spins yields {"spins":5}.
        /// </summary>
        public string GetTutorialEndPrizeJson(int wheelTutorialEndSpins)
        {
            return $"{{\"spins\":{wheelTutorialEndSpins}}}";
        }
    }
}
