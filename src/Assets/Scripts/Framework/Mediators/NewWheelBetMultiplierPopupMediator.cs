/*
 * Mediates a popup that shows a wheel bet multiplier. Initialize locks input to UGUI only,
 * subscribes to the view's close event and passes the multiplier from the popup data to the view.
 * Clicking close releases the stored input lock and then closes the view. OnRemove detaches the
 * close handler before the base removal runs.
 */
namespace PirateKings.Framework.Mediators
{
    using DataTypes;
    using Input;
    using PopupData = DataTypes.PopupData;
    using strange.extensions.mediation.impl;
    using Views;

    public class NewWheelBetMultiplierPopupMediator : BasePopupMediator<NewWheelBetMultiplierPopupData>
    {
        private InputLockObject _inputLock;

        [Inject]
        public ILegacyInputManager InputManager { get; set; }

        [Inject]
        public NewWheelBetMultiplierPopupView View { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            this.LockInput();
            this.View.CloseClicked += this.OnPopupCloseClicked;
            this.View.SetMultiplier(this.PopupData.Multiplier);
        }

        public override void OnRemove()
        {
            this.View.CloseClicked -= this.OnPopupCloseClicked;
            base.OnRemove();
        }

        private void OnPopupCloseClicked()
        {
            this.ClosePopup();
        }

        private void LockInput()
        {
            // The returned lock object is kept in _inputLock so UnlockInput can later release this
            // exact lock.
            this._inputLock = this.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Wheel Bet", "New Wheel Bet Popup", false));
        }

        private void UnlockInput()
        {
            this.InputManager.UnlockInput(this._inputLock);
        }

        private void ClosePopup()
        {
            // Input is unlocked before CloseView, so the lock is released when the view goes away
            // through the close button.
            this.UnlockInput();
            this.CloseView(this.View);
        }
    }
}
