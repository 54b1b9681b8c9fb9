/*
 * Shows the Facebook disconnect popup. On open it logs an analytics event, wires the close and
 * disconnect buttons, and locks input to UGUI only. Both buttons go through ClosePopup, which logs
 * the close event, closes the view and releases the lock. Disconnect then asks the GUI manager to
 * log out of Facebook.
 */
using PirateKings.Framework;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Input;

namespace PirateKings.Assets.Scripts.Framework.Mediators.Popups
{
    /// <summary>
    /// Mediator for showing FacebookDisconnectPopup.
    /// </summary>
    public class FacebookDisconnectPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        #region Properties

        [Inject]
        public Views.Popups.FacebookDisconnectPopupView View
        {
            get;
            private set;
        }

        [Inject]
        public ILegacyInputManager InputManager
        {
            get;
            private set;
        }
        #endregion Properties

        #region BasePopupMediator Impl

        protected override void Initialize()
        {
            base.Initialize();

            // Logs the opened event for this popup type with no trigger; the remaining arguments
            // carry fixed values.
            AnalyticsManager.LogPopupOpened(MessagePopup.PopupType.FacebookDisconnect, PopupTrigger.None, -1, string.Empty, string.Empty ,-1, string.Empty, 1 );
            SubscribeToViewEvents();
            LockInput();
        }

        protected override void Remove()
        {
            base.Remove();

            UnsubscribeFromViewEvents();
        }

        #endregion BasePopupMediator Impl
        #region View Events

        private void SubscribeToViewEvents()
        {
            View.CloseClicked -= OnCloseClicked;
            View.CloseClicked += OnCloseClicked;

            View.DisconnectClicked -= OnDisconnectClicked;
            View.DisconnectClicked += OnDisconnectClicked;
        }

        private void UnsubscribeFromViewEvents()
        {
            View.CloseClicked -= OnCloseClicked;
            View.DisconnectClicked -= OnDisconnectClicked;
        }

        private void LockInput()
        {
            _inputLockObject = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "FacebookDisconnect", "Show Facebook Disconnect Popup", false));
        }

        private void UnlockInput()
        {
            InputManager.UnlockInput(_inputLockObject);
        }

        private void OnCloseClicked()
        {
            ClosePopup();
        }

        private void OnDisconnectClicked()
        {
            // The popup closes and input is unlocked before the logout starts.
            ClosePopup();
            GUIManager.Instance.LogOutFacebook();
        }

        private void ClosePopup()
        {
            // The same close event and extra data are logged whether the player pressed close or
            // disconnect.
            AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.FacebookDisconnect, AnalyticsManager.ExtraData.DisconnectFromFb, PopupTrigger.None, -1, string.Empty, string.Empty, -1, string.Empty);
            CloseView(View);
            UnsubscribeFromViewEvents();
            UnlockInput();
        }

        /// <summary>
        /// Lock handle shared by LockInput and UnlockInput.
        /// </summary>
        private InputLockObject _inputLockObject;
        #endregion // View Events
    }
}
