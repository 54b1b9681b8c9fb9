/*
 * Drives the main menu settings page. In Start it hides the language row when the language feature
 * is off, sets the Facebook title, and shows either the connected or the disconnected Facebook
 * container depending on the current login state. The disconnected view fills the bonus labels
 * from the login response's AB variables. Awake subscribes to the localization event so the
 * connect-bonus sentence is rebuilt from the current localized format string whenever that event
 * fires. The public methods are button handlers that pass each click on to the menu controller,
 * external links, popup manager, game center manager, language manager or game manager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PirateKings.GUI.MainMenu
{
    public class MainMenuSettingsPage : MonoBehaviour
    {
        [SerializeField]
        private MainMenuController _mainMenuController;

        [SerializeField]
        private GameObject _fbConnectedContainer;

        [SerializeField]
        private GameObject _likeButton;

        [SerializeField]
        private GameObject _disconnectButton;

        [SerializeField]
        private GameObject _fbDisconnectedContainer;

        [SerializeField]
        private GameObject _connectedLabel;

        [SerializeField]
        private Text _fbConnectWinAmount;

        [SerializeField]
        private Text _facebookTitle;

        [SerializeField]
        private Text _likeText;

        [SerializeField]
        private Text _pirateBottleLabel;

        [SerializeField]
        private GameObject _googlePlayService;

        [SerializeField]
        private GameObject _gameCenterService;

        [SerializeField]
        private RectTransform _bottomButtons;

        [SerializeField]
        private GameObject _languageContainer;

        [SerializeField]
        private GameObject _notificationsContainer;

        [SerializeField]
        private GameObject _autoSpinContainer;

        private void Awake()
        {
            // Subscribing in Awake rather than Start means the handler is already attached before
            // the page's own Start logic runs.
            SubscribeToEvents();
        }

        private void Start()
        {
            // Runs in Start, which Unity calls after Awake, so the localization subscription is
            // already in place when the views are set up.
            SetElementsVisibillity();
            // The Google Play services element is activated on every start, whatever the login
            // branch below picks.
            _googlePlayService.SetActive(true);
        }

        private void SubscribeToEvents()
        {
            I2.Loc.LocalizationManager.OnLocalizeEvent += OnLocalizeEvent;
        }

        private void OnLocalizeEvent()
        {
            ClientABVariables abVariables = LoginResponseContainer.LoginResponse.Variables;

            // The label may be left unassigned in the inspector; when it is, nothing is written
            // and the AB variables are only read.
            if(_fbConnectWinAmount != null)
            {
                // "N0" gives group separators and no decimals, so a bonus of 5000 becomes "5,000"
                // under an English culture before it is inserted into the localized format.
                _fbConnectWinAmount.text = string.Format(PirateKingStrings.Settings.ConnectFBTextFormat, abVariables.fb_connect_spin_bonus.ToString("N0"));
            }
        }

        private void SetElementsVisibillity()
        {
            SetLocalizationButtonVisibillity();
            SetupWebElements();

            // Only the matching container is activated here; neither one is deactivated, so the
            // other keeps whatever active state it has in the scene.
            if(MideRel.JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
            {
                SetToFacebookConnectedView();
            }
            else
            {
                SetToFacebookDisconnectedView();
            }
        }

        private void SetupWebElements()
        {
            // The title is a fixed string and is not passed through localization.
            _facebookTitle.text = "Facebook";
        }

        private void SetLocalizationButtonVisibillity()
        {
            // The language row is only ever hidden here; when the feature is on, the container
            // keeps its scene state.
            if(!MideRel.JellyServiceLocator.LanguageManager.IsLanguageFeatureOn)
            {
                DisableLanguageElement();
            }
        }

        private void DisableLanguageElement()
        {
            _languageContainer.SetActive(false);
        }

        private void SetToFacebookConnectedView()
        {
            _fbConnectedContainer.SetActive(true);
        }

        private void SetToFacebookDisconnectedView()
        {
            _fbDisconnectedContainer.SetActive(true);

            ClientABVariables abVariables = LoginResponseContainer.LoginResponse.Variables;

            _pirateBottleLabel.text = abVariables.fb_connect_spin_bonus.ToString("N0");
            // Uses the same format as OnLocalizeEvent, so the label is already filled at start
            // before any localization event arrives.
            _fbConnectWinAmount.text = string.Format(PirateKingStrings.Settings.ConnectFBTextFormat, abVariables.fb_connect_spin_bonus.ToString("N0"));
        }

        //Button actions
        public void OnSettingsPageBackButtonClick()
        {
            _mainMenuController.ReturnToSideMenuFromSecondPage();
        }

        public void OnSupportButtonClick()
        {
            ExternalLinkManager.OpenMainSupportPage();
        }

        public void OnCreditsButtonClick()
        {
            AchievementManager.OnWatchCredits();
            // The popup manager is resolved from the gameplay context on each click rather than
            // cached.
            PirateKings.Framework.Services.IPopupManager popupManager = MideRel.JellyServiceLocator.GameplayContext.GetInstance<PirateKings.Framework.Services.IPopupManager>();
            popupManager.ShowPopup(Framework.DataTypes.PopupNamesType.Credits);
        }

        public void OnDisconnectButtonClick()
        {
            PirateKings.Framework.Services.IPopupManager popupManager = MideRel.JellyServiceLocator.GameplayContext.GetInstance<PirateKings.Framework.Services.IPopupManager>();
            popupManager.ShowPopup(Framework.DataTypes.PopupNamesType.FacebookDisconnect);
        }

        public void OnHelpButtonClick()
        {
            ExternalLinkManager.OpenFAQPage();
        }

        public void OnGameServicesClick()
        {
            // When the user is signed in, the achievements page opens and the visit is logged;
            // otherwise a login is started instead.
            if(GameCenterManager.IsUserAuthenticated)
            {
                GameCenterManager.OpenAchievementsPage();
                AnalyticsManager.EnterGameCenter();
            }
            else
            {
                // The flag is set before Initialize is called, so it is already true during that
                // call.
                GameCenterManager.DidInitiateGooglePlayLogin = true;
                GameCenterManager.Initialize();
            }
        }

        public void OnSwitchLanguageClick()
        {
            MideRel.JellyServiceLocator.LanguageManager.SetNextLanguage();
        }

        public void ConnectToFacebook()
        {
            // The settings-page analytics tag is passed so the connect is recorded as coming from
            // this page.
            JellySingletonHolder<GameManager, GameManager>.Instance.ConnectToFacebook(AnalyticsManager.ExtraData.SettingsFbConnect);
        }

        public void OnFacebookLike()
        {
            ExternalLinkManager.OpenFanPage();
        }
    }
}
