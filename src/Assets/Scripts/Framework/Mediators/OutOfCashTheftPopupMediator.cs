/*
 * Mediates the out-of-cash theft popup. Initialize locks input to UGUI through the service
 * locator's input manager, shows the popup data's news item and hooks the view's close event. A
 * close click and a close request from the base class both run OnCloseClick, which closes the view
 * and logs the popup as canceled. Remove detaches the handler and releases the lock only if the
 * locator still holds an input manager.
 */
namespace PirateKings.Framework.Mediators
{
    using DataTypes;
    using Input;
    using Managers.Analytics;
    using PopupData = DataTypes.PopupData;
    using strange.extensions.mediation.impl;
    using Views;

    public class OutOfCashTheftPopupMediator : BasePopupMediator<OutOfCashTheftPopupData>
    {
        private InputLockObject _inputLock;

        [Inject]
        public OutOfCashTheftPopupView View { get; set; }

        protected override void Initialize()
        {
            this._inputLock = MideRel.JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Out Of Cash Theft Popup Lock", "Lock input during popup", false));
            this.View.SetText(this.PopupData.NewsItem);

            this.SubscribeToViewEvents();
        }

        protected override void Remove()
        {
            this.UnsubscribeFromViewEvents();

            // With no input manager present, Remove skips the unlock and still finishes.
            if (MideRel.JellyServiceLocator.InputManager != null)
            {
                MideRel.JellyServiceLocator.InputManager.UnlockInput(this._inputLock);
            }
        }

        private void SubscribeToViewEvents()
        {
            // Removing the handler before adding it keeps at most one subscription, even if this
            // runs twice.
            this.View.CloseClicked -= this.OnCloseClick;
            this.View.CloseClicked += this.OnCloseClick;
        }

        private void UnsubscribeFromViewEvents()
        {
            this.View.CloseClicked -= this.OnCloseClick;
        }

        protected override void ClosePopupRequested()
        {
            // Routes the base class's close request through the same close-and-log path as the
            // button.
            this.OnCloseClick();
        }

        private void OnCloseClick()
        {
            this.CloseView(this.View);
            // The analytics entry is written after CloseView and always records the close as
            // canceled, with no trigger.
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.OutOfCashTheft, AnalyticsManager.ExtraData.PopupCanceled, PopupTrigger.None);
        }
    }
}
