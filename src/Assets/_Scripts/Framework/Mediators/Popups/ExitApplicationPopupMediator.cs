/*
 * Runs the exit-application popup. While it is open, input is locked to UGUI only, and its exit,
 * play and close buttons are added as modal so they stay usable. Play, close and a popup-manager
 * close request all close the popup through CloseView, whose Remove call takes the buttons out of
 * the modals and releases the lock. Exit dispatches the close-application signal and leaves the
 * popup as it is.
 */
using MideRel;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.System;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Views;
using PirateKings.Input;

namespace PirateKings.Framework.Mediators
{
    public class ExitApplicationPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        #region Properties

        [Inject]
        public CloseApplicationSignal CloseApplicationSignal
        {
            get;
            set;
        }

        [Inject]
        public ExitApplicationPopupView View
        {
            get;
            set;
        }

        #endregion // Properties

        #region Fields

        /// <summary>
        /// Lock taken in Initialize and returned in Remove.
        /// </summary>
        private InputLockObject _inputLock;

        #endregion // Fields

        #region BasePopup Implementations

        protected override void Initialize()
        {
            _inputLock = JellyServiceLocator.InputManager.LockInput( new InputLockRequest( InputMode.UGuiOnly, "Exit Popup Lock", "Lock input during popup", false ) );
            
            // Registers each button as modal; Remove takes the same three out again.
            JellyServiceLocator.InputManager.AddToModal(View.ExitButton, false);
            JellyServiceLocator.InputManager.AddToModal(View.PlayButon, false);
            JellyServiceLocator.InputManager.AddToModal(View.CloseButton, false);

            SubscribeToViewEvents();
        }

        protected override void Remove()
        {
            UnsubscribeFromViewEvents();
            // The service locator's input manager is checked first; when it is null, the modals
            // and the lock are left untouched.
            if (JellyServiceLocator.InputManager != null)
            {
                JellyServiceLocator.InputManager.RemoveFromModals(View.ExitButton, false);
                JellyServiceLocator.InputManager.RemoveFromModals(View.PlayButon, false);
                JellyServiceLocator.InputManager.RemoveFromModals(View.CloseButton, false);

                JellyServiceLocator.InputManager.UnlockInput( _inputLock );
            }
        }

        #endregion // BasePopup Impl

        #region Events

        private void SubscribeToViewEvents()
        {
            View.CloseClicked -= OnCloseClick;
            View.CloseClicked += OnCloseClick;

            View.PlayClick -= OnPlayClick;
            View.PlayClick += OnPlayClick;

            View.ExitClick -= OnExitClick;
            View.ExitClick += OnExitClick;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.CloseClicked -= OnCloseClick;
            View.PlayClick -= OnPlayClick;
            View.ExitClick -= OnExitClick;
        }

        protected override void ClosePopupRequested()
        {
            OnCloseClick();
        }

        private void OnCloseClick()
        {
            CloseExitApplicationPopup();
        }

        /// <summary>
        /// Play does the same as close: the popup goes away and the game carries on.
        /// </summary>
        private void OnPlayClick()
        {
            CloseExitApplicationPopup();
        }

        private void OnExitClick()
        {
            // The popup is not closed here; closing the application is left to the handlers of the
            // signal.
            CloseApplicationSignal.Dispatch();
        }

        private bool OnAndroidBackButton()
        {
            OnCloseClick();
            return true;
        }

        #endregion // Events

        #region Methods

        private void CloseExitApplicationPopup()
        {
            CloseView(View);
        }

        #endregion // Methods
    }
}
