/*
 * Settings menu singleton that switches its Facebook, language and Google Play elements. On each
 * enable, once the game manager is initialized, it picks the logged-in or logged-out Facebook
 * layout and fills the connect-bonus texts from the login response variables. A localization
 * handler, subscribed in Start and removed in OnDestroy, rebuilds the bonus text when the language
 * changes. Button handlers route to support and FAQ pages, the credits popup, Google Play
 * achievements or login, and language cycling.
 */
using I2.Loc;
using MideRel;
using MideRel.Utils;
using UnityEngine;

public class SettingsMenu : JellySingleton<SettingsMenu, SettingsMenu>
{
    [SerializeField]
    private GameObject _languageContainer;

    [SerializeField]
    private GameObject _notificationsContainer;

    [SerializeField]
    private GameObject _autoSpinContainer;

    public GameObject LoginButton;
    public GameObject LikeButton;
    public GameObject DisconnectButton;
    public GameObject PirateSprite;
    public GameObject ConnectedLabel;
    public UnityEngine.UI.Text FbConnectWinAmount;
    public UnityEngine.UI.Text FacebookTitle;
    public UnityEngine.UI.Text FacebookText;
    public UnityEngine.UI.Text LikeText;
    public Transform BottomButtons;
    public Transform TutorialContainer;
    public exSpriteFont PirateBottleLabel;
    public exSpriteFont PromoText;
    public tk2dSprite GooglePlayService;
    /// <summary>
    /// X position given to BottomButtons in Start; no platform check is made, so it is applied
    /// wherever the menu runs.
    /// </summary>
    public float BottomButtonsAndroidX = -178f;

    protected void Start()
    {
        BottomButtons.SetPositionX(BottomButtonsAndroidX);

        GooglePlayService.gameObject.SetActive(true);

        // Removed again in OnDestroy so the static event does not keep calling a destroyed menu.
        LocalizationManager.OnLocalizeEvent += OnLocalizeEvent;
    }

    /// <summary>
    /// The format string comes from localized strings, so the text is rebuilt after a language
    /// change; "N0" adds group separators for the current culture, e.g. 1500 becomes "1,500" under
    /// English.
    /// </summary>
    void OnLocalizeEvent()
    {
        ClientABVariables vars = LoginResponseContainer.LoginResponse.Variables;
        FbConnectWinAmount.text = string.Format(PirateKingStrings.Settings.ConnectFBTextFormat,
            vars.fb_connect_spin_bonus.ToString("N0"));
    }

    protected void OnEnable()
    {
        // Before initialization nothing is laid out, and the layout is only refreshed on the next
        // enable.
        if (!GameManager.Instance.IsInit)
        {
            return;
        }

        if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {
            LoginButton.gameObject.SetActive(false);
            LikeButton.gameObject.SetActive(true);
            LikeText.gameObject.SetActive(true);
            PirateSprite.gameObject.SetActive(false);
            FacebookText.gameObject.SetActive(false);
            ConnectedLabel.SetActive(true);
            DisconnectButton.gameObject.SetActive(true);
            FbConnectWinAmount.gameObject.SetActive(false);
        }
        else
        {
            LoginButton.gameObject.SetActive(true);
            LikeButton.gameObject.SetActive(false);
            LikeText.gameObject.SetActive(false);
            PirateSprite.gameObject.SetActive(true);
            ConnectedLabel.SetActive(false);
            DisconnectButton.gameObject.SetActive(false);

            ClientABVariables vars = LoginResponseContainer.LoginResponse.Variables;
            FbConnectWinAmount.text = string.Format(PirateKingStrings.Settings.ConnectFBTextFormat,
                vars.fb_connect_spin_bonus.ToString("N0"));

            // The bottle label shows the bonus without grouping, e.g. 1500 rather than "1,500",
            // and is committed after the text is set.
            PirateBottleLabel.text = vars.fb_connect_spin_bonus.ToString();
            PirateBottleLabel.Commit();
        }

        SetupWebElements();
    }

    public void ShowExternalSupport()
    {
        ExternalLinkManager.OpenMainSupportPage();
    }

    public void OpenCredits()
    {
        AchievementManager.OnWatchCredits();
        StartCoroutine(GUIManager.Instance.CreditsPopup.Show());
    }
    
    public void OpenSupport()
    {
        ExternalLinkManager.OpenMainSupportPage();
    }

    public void OpenHelp()
    {
        ExternalLinkManager.OpenFAQPage();
    }

    /// <summary>
    /// When already signed in this opens achievements; otherwise it marks the login as started from
    /// here and initializes, so this click does not open the achievements page.
    /// </summary>
    public void GooglePlayClicked()
    {
	    if (GameCenterManager.IsUserAuthenticated)
        {
            GameCenterManager.OpenAchievementsPage();
        } else
        {
            GameCenterManager.DidInitiateGooglePlayLogin = true;
            GameCenterManager.Initialize();
        }
    }

    public void OnLanguageButton()
    {
        JellyServiceLocator.LanguageManager.SetNextLanguage();
    }

    /// <summary>
    /// Hides the language container when the language feature is off; otherwise the container is
    /// left as authored.
    /// </summary>
    public override void Init()
    {
        if (!JellyServiceLocator.LanguageManager.IsLanguageFeatureOn)
            DisableLanguageElement();
    }

    private void SetupWebElements()
    {
        FacebookTitle.text = "Facebook";
    }

    private void DisableLanguageElement()
    {
        _languageContainer.SetActive(false);
    }

    protected override void OnDestroy()
    {
        // Undoes the subscription made in Start.
        LocalizationManager.OnLocalizeEvent -= OnLocalizeEvent;
    }
}
