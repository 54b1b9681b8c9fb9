/*
 * Drives the auto-spin tutorial popup. On registration it wires the view's two buttons, takes a
 * UGUI-only input lock and picks the locked or unlocked layout from the popup data. Both buttons
 * end in the same close path. That path releases the lock, tears the mediator down through
 * CloseView and only then runs the data's close callback.
 */
using strange.extensions.mediation.impl;
using PirateKings.Framework.Views;
using PirateKings.Framework.DataTypes;
using strange.extensions.context.api;
using PirateKings.Input;
using MideRel.Extensions;

namespace PirateKings.Framework.Mediators
{
    /// <summary>
    /// Controls the behaviour and the input lock for the Auto-Spin tutorial popup.
    /// </summary>
    public class AutoSpinTutorialPopupMediator : BasePopupMediator<AutoSpinTutorialPopupData>
    {
        #region Fields

        /// <summary>
        /// Handle returned by LockInput in Initialize and handed back to UnlockInput on close, so
        /// the close path releases exactly the lock taken at start.
        /// </summary>
        private InputLockObject _inputLock;

        #endregion // Fields\

        #region Properties

        [Inject]
        public ILegacyInputManager InputManager
        {
            get;
            set;
        }

        [Inject]
        public AutoSpinTutorialPopupView View
        {
            get;
            set;
        }

        #endregion Properties

        #region BasePopupMediator

        protected override void Initialize()
        {
            base.Initialize();

            SubscribeToViewEvents();
            LockInput();
            SetViewState();
        }

        protected override void Remove()
        {
            base.Remove();

            UnsubscribeFromViewEvents();
        }

        #endregion // BasePopupMediator

        #region View Events methods

        private void SubscribeToViewEvents()
        {
            // Removing before adding keeps at most one subscription per handler if this runs
            // twice, since removing a handler that is not attached does nothing.
            View.GotItButtonClick -= OnGotItButtonClick;
            View.GotItButtonClick += OnGotItButtonClick;

            View.CloseClicked -= CloseClicked;
            View.CloseClicked += CloseClicked;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.GotItButtonClick -= OnGotItButtonClick;
            View.CloseClicked -= CloseClicked;
        }
        #endregion // View event methods

        #region Auto Spin Impl

        private void SetViewState()
        {
            // A locked feature shows the unlock message together with the ignition time, while an
            // unlocked one shows only the ignition time.
            if (PopupData.IsLocked)
            {
                View.SwitchToFeatureOffView(PopupData.UnlockMessage, PopupData.IgnitionTime);
            }
            else
            {
                View.SwitchToFeatureOnView(PopupData.IgnitionTime);
            }
        }

        private void LockInput()
        {
            _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "Auto-Spin", "Auto-Spin popup", false));
        }

        private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLock);
        }

        private void CloseClicked()
        {
            ClosePopup();
        }

        private void OnGotItButtonClick()
        {
            ClosePopup();
        }

        private void ClosePopup()
        {
            // Input is unlocked first because CloseView destroys the view and removes this
            // mediator. The close callback runs last, after the popup-closed signal has been
            // dispatched.
            UnlockInput();

            CloseView(View);

            PopupData.CloseCallback.SafeInvoke();
        }

        #endregion Auto Spin Impl
    }
}
