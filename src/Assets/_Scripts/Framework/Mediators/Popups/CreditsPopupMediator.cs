/*
 * Runs the credits popup. It wires the close and studio-link clicks and shows the configured build
 * version and the login response key. It closes through CloseView, either from the close button or
 * from a popup-manager close request. Opening the studio page leaves the popup open.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Helpers;
using PirateKings.Framework.Views;
using PirateKings.Framework.Mediators;
using PirateKings.Framework;

namespace PirateKings.Framework.Mediators
{
    public class CreditsPopupMediator : BasePopupMediator<EmptyPopupData>
    {
        #region Properties

        [Inject]
        public IPirateKingsConfigurationManager Config
        {
            get;
            set;
        }

        [Inject]
        public CreditsPopupView View
        {
            get;
            set;
        }

        #endregion Properties

        #region Initialize & Remove overrides

        protected override void Initialize()
        {
            View.CloseClick -= OnViewCloseClick;
            View.CloseClick += OnViewCloseClick;

            View.JaldeLiaLinkClicked -= OnJaldeLiaClicked;
            View.JaldeLiaLinkClicked += OnJaldeLiaClicked;

            // Both values are set once, when the mediator registers.
            View.SetGameVersion(Config.BuildGameVersion);
            View.SetPlayerSecretKey(LoginResponseContainer.LoginResponse.Key);
        }

        protected override void Remove()
        {
            View.JaldeLiaLinkClicked -= OnJaldeLiaClicked;
            View.CloseClick -= OnViewCloseClick;
        }

        /// <summary>
        /// Sends a popup-manager close request through the same path as the close button.
        /// </summary>
        protected override void ClosePopupRequested()
        {
            OnViewCloseClick();
        }

        #endregion Initialize & Remove overrides

        #region CreditsPopupMediator

        private void OnViewCloseClick()
        {
            CloseView(View);
        }

        private void OnJaldeLiaClicked()
        {
            ExternalLinkManager.OpenStudioPage();
        }

        #endregion CreditsPopupMediator
    }
}
