/*
 * Shows a Facebook popup in one of four layouts: connect, invite, connected-reward or
 * friends-permission request. It builds on the shared fading-popup behaviour. Awake records the
 * default positions, scales, title text and active states of the elements the layouts change. Show
 * picks a layout through SetContents, hides menus and slot-machine widgets, waits for the dark
 * background and then runs the base show. ClosePopup logs analytics, restores the hidden widgets
 * and fades out. After the fade, OnDoneFading deactivates the object and SetValuesToDefault writes
 * the recorded defaults back, so the next Show starts from the Awake layout.
 */
using System;
using System.Collections;
using MideRel;
using MideRel.Facebook;
using MideRel.Facebook.DataTypes.SdkCallResults;
using MideRel.Utils;
using UnityEngine;
using PirateKings.GUI.Darkbackground;

public class FacebookConnect : FadingPopup
{
    /// <summary>
    /// Selects which layout SetContents builds.
    /// </summary>
    public enum ConnectPopupType
    {
        Connect,
        Invite,
        Connected,
        ProvideFriendsPermissions
    }

    public UnityEngine.UI.Text HighTitleText;
    public UnityEngine.UI.Text LowTitleText;
    public tk2dSprite TitleRibbon;
    public GameObject Background;
    public tk2dSprite PirateBottleImage;
    public UnityEngine.UI.Text ConnectedText;
    public UnityEngine.UI.Text SpinRewardText;
    public UnityEngine.UI.Text StarRewardText;
    public UnityEngine.UI.Text CashRewardText;
    public UnityEngine.UI.Text GameSaveText;
    public GameObject FacebookButton;
    public GameObject PlayButton;
    public GameObject Disclaimer;
    [SerializeField]
    private GameObject ProvideFriendsPermissionScreen;
    [SerializeField]
    private GameObject TextsAndCheckBoxesGameObject;

    /// <summary>
    /// The Connected* transforms are layout references only: the Connected layout copies their
    /// local positions and scale onto the ribbon, background and popup.
    /// </summary>
    public Transform ConnectedBgTransform;
    public Transform ConnectedRibbonTransform;
    public Transform ConnectedPopupTransform;

    private const string BLUE_RIBBON_SPRITE = "ribbon-blue-FB";
    private const string GREEN_RIBBON_SPRITE = "ribbon-green";

    private ConnectPopupType _type;
    private MessagePopup.PopupType _currentPopupType;
    /// <summary>
    /// The trigger is kept for close analytics and to pick the extra data sent when connecting.
    /// </summary>
    private PopupTrigger _showPopupTrigger;

    private Vector3 _titleRibbonLocalPositionDefault;
    private Vector3 _backgroundLocalPositionDefault;
    private Vector3 _backgroundLocalScaleDefault;
    private Vector3 _defaultLocalPosition;
    private string _highTitleTextDefault;
    private bool _pirateBottleImageActiveStateDefault;
    private bool _textsAndCheckBoxesGameObjectActiveStateDefault;
    private bool _facebookButtonActiveStateDefault;
    private bool _playButtonActiveStateDefault;
    private bool _disclaimerActiveStateDefault;
    private bool _highTitleActiveStateDefault;
    private bool _provideFriendsPermissionScreenActiveStateDefault;

    /// <summary>
    /// Defaults are captured here, before SetContents can change anything, and SetValuesToDefault
    /// writes them back after each close.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _titleRibbonLocalPositionDefault = TitleRibbon.transform.localPosition;
        _backgroundLocalPositionDefault = Background.transform.localPosition;
        _backgroundLocalScaleDefault = Background.transform.localScale;
        _defaultLocalPosition = transform.localPosition;

        _highTitleTextDefault = HighTitleText.text;
        _highTitleActiveStateDefault = HighTitleText.gameObject.activeSelf;
        _pirateBottleImageActiveStateDefault = PirateBottleImage.gameObject.activeSelf;
        _textsAndCheckBoxesGameObjectActiveStateDefault = TextsAndCheckBoxesGameObject.activeSelf; 
        _facebookButtonActiveStateDefault = FacebookButton.activeSelf;
        _playButtonActiveStateDefault = PlayButton.activeSelf;
        _disclaimerActiveStateDefault = Disclaimer.activeSelf;
        _provideFriendsPermissionScreenActiveStateDefault = ProvideFriendsPermissionScreen.activeSelf;
    }

    /// <summary>
    /// Keeps the base popup from driving the GUI background, because Show sets the UGUI dark
    /// background itself.
    /// </summary>
    private void Start()
    {
        AffectsGUIBackground = false;
    }
   
    /// <summary>
    /// Runs as a coroutine. Menus are hidden first, then the object is activated and given a frame
    /// before its contents are built.
    /// </summary>
    public IEnumerator Show(ConnectPopupType type, PopupTrigger popupTrigger)
    {
        _type = type;
        _showPopupTrigger = popupTrigger;

        HideTopRightMenu();

        // Waiting for end of frame gives the newly enabled object a frame before its texts and
        // sprites are changed.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        // An unknown type makes SetContents return false, and the popup is deactivated without
        // showing.
        if (!SetContents(popupTrigger))
        {
            gameObject.SetActive(false);
        }
        else
        {
            if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine)
            {
                GUIManager.Instance.HideBuyTokensButton();
                TokenCountdown.Instance.Hide();
                TreasureChest.Instance.StopShakingChest();
            }

            // This coroutine is started on a helper object, so it runs on an object other than
            // this popup's.
            JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.PopupBackground, false));

            // Waits until the DarkBackgrounds overlay is no longer visible before the base show
            // begins.
            while (DarkBackgrounds.Instance.IsVisible)
            {
                yield return null;
            }

            CallBaseShow();
        }

        yield break;
    }

    private void HideTopRightMenu()
    {
        GUIManager gm = GUIManager.Instance;
        gm.HideTopRightMenu(true);
        gm.HideSideMenu(true);
        gm.HideNavigationButtons();
    }

    private bool SetContents(PopupTrigger popupTrigger)
    {
        // Bonus values come from server variables. Cash is formatted with N0, so 25000 shows as
        // 25,000 in an English culture.
        string spinBonus = LoginResponseContainer.LoginResponse.Variables.fb_connect_spin_bonus.ToString();
        string cashBonus = LoginResponseContainer.LoginResponse.Variables.fb_connect_cash_bonus.ToString("N0");
        string rankPointBonus = LoginResponseContainer.LoginResponse.Variables.fb_connect_rank_point_bonus.ToString();

        SpinRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetSpinsFormat, spinBonus);
        StarRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetStarsFormat, rankPointBonus);
        CashRewardText.text = string.Format(PirateKingStrings.FacebookConnect.GetCashFormat, cashBonus);

        // Both title texts start hidden, and each case turns on the one it uses;
        // ProvideFriendsPermissions uses the high title.
        LowTitleText.gameObject.SetActive(false);
        HighTitleText.gameObject.SetActive(false);

        switch (_type)
        {
            case ConnectPopupType.Connect:
                HighTitleText.gameObject.SetActive(true);
                TitleRibbon.SetSprite(BLUE_RIBBON_SPRITE);
                HighTitleText.text = PirateKingStrings.FacebookConnect.ConnectTitleText;
                PirateBottleImage.gameObject.SetActive(true);
                _currentPopupType = MessagePopup.PopupType.ConnectToFacebook;
                break;
            // This case sets up its own screen and hides the regular buttons and texts.
            case ConnectPopupType.ProvideFriendsPermissions:
                ShowProvideFriendsPermissionScreen();
                break;
            case ConnectPopupType.Invite:
                HighTitleText.gameObject.SetActive(true);
                TitleRibbon.SetSprite(GREEN_RIBBON_SPRITE);
                HighTitleText.text = PirateKingStrings.FacebookConnect.InviteTitleText;
                PirateBottleImage.gameObject.SetActive(true);
                _currentPopupType = MessagePopup.PopupType.FacebookInvite;
                break;
            // Connected swaps the offer texts for received-reward texts and shows Play instead of
            // the Facebook button. It also moves the ribbon, background and popup to the Connected
            // reference transforms.
            case ConnectPopupType.Connected:
                TitleRibbon.SetSprite(BLUE_RIBBON_SPRITE);
                LowTitleText.gameObject.SetActive(true);
                LowTitleText.text = PirateKingStrings.FacebookConnect.ConnectedTitle;
                SpinRewardText.text = string.Format(PirateKingStrings.FacebookConnect.SpinRewardReceived, spinBonus);
                StarRewardText.text = string.Format(PirateKingStrings.FacebookConnect.StarRewardReceived, rankPointBonus);
                CashRewardText.text = string.Format(PirateKingStrings.FacebookConnect.CashRewardReceived, cashBonus);
                GameSaveText.text = PirateKingStrings.FacebookConnect.GameSaved;
                FacebookButton.gameObject.SetActive(false);
                PlayButton.gameObject.SetActive(true);

                TitleRibbon.transform.localPosition = ConnectedRibbonTransform.localPosition;
                Background.transform.localPosition = ConnectedBgTransform.localPosition;
                Background.transform.localScale = ConnectedBgTransform.localScale;
                transform.localPosition = ConnectedPopupTransform.localPosition;

                Disclaimer.gameObject.SetActive(false);
                PirateBottleImage.gameObject.SetActive(false);
                ConnectedText.gameObject.SetActive(true);
                _currentPopupType = MessagePopup.PopupType.FacebookConnected;

                break;
            default:
                Debugger.Log("Nonexistant popup type sent", Debugger.LogLevelType.Error);
                return false;
        }

        // The open event is logged only for known types, because the default case returns first.
        AnalyticsManager.LogPopupOpened(_currentPopupType, popupTrigger);

        return true; // Contents are set
    }

    private void ShowProvideFriendsPermissionScreen()
    {
        HighTitleText.text = PirateKingStrings.FacebookConnect.ConnectTitleText;
        PirateBottleImage.gameObject.SetActive(false);
        TextsAndCheckBoxesGameObject.SetActive(false);
        FacebookButton.SetActive(false);
        PlayButton.SetActive(false);
        Disclaimer.SetActive(false);
        HighTitleText.gameObject.SetActive(true);
        TitleRibbon.SetSprite(GREEN_RIBBON_SPRITE);
        _currentPopupType = MessagePopup.PopupType.FB_FriendPermissions;
        ProvideFriendsPermissionScreen.SetActive(true);
    }

    protected override void SetModals()
    {
        // Only these three buttons take input while the popup is modal.
        JellyServiceLocator.InputManager.SetModal(FacebookButton.gameObject, PlayButton.gameObject, CloseButton.gameObject);
    }

    private void CallBaseShow()
    {
        // Starts the base Show coroutine on this object once the background is ready.
        StartCoroutine(Show(false, -1, null));
    }

    public void ConnectClicked()
    {
        JellyServiceLocator.GameplayEventBus.ReportFacebookConnectClicked();

        AnalyticsManager.ExtraData extraData = GetExtraData();

        // The connect starts before the popup closes, with extra data marking whether the popup
        // came from running out of spins.
        GUIManager.Instance.ConnectToFacebook(true, extraData);
        ClosePopup();
    }

    private AnalyticsManager.ExtraData GetExtraData()
    {
        // Any trigger other than OutOfSpins is reported as the maties connect source.
        if (_showPopupTrigger == PopupTrigger.OutOfSpins)
        {
            return AnalyticsManager.ExtraData.OutOfSpinsFbConnect;
        }

        return AnalyticsManager.ExtraData.MatiesFbConnect;
    }

    public void CloseClicked()
    {
        ClosePopup();
    }

    /// <summary>
    /// Handles an external close event: returns false when the popup is not open, and true after
    /// closing it.
    /// </summary>
    protected override bool GotCloseEvent()
    {
        if (!IsOpen)
        {
            return false;
        }

        ClosePopup();
        return true;
    }

    private void ClosePopup()
    {
        // Closing the Connected layout also tells the tutorial, refreshes the spin bar from the
        // latest player image and shows the popups queued in the meantime.
        if (_type == ConnectPopupType.Connected)
        {
            TutorialManager.Instance.OnSpinsPopupClosed();

            // In case player used spin while en route
            CKMClient client = JellyServiceLocator.CkmClient;
            SpinBar.Instance.UpdateSpinsBarVisual(client.LatestPlayerImage.Spins);
            GUIManager.Instance.ShowQueuedPopups();
        }
        // Closing the permission screen is logged as a denial; a grant is logged separately in
        // AskForFriendsPermissionClicked.
        if (_currentPopupType == MessagePopup.PopupType.FB_FriendPermissions)
        {
            AnalyticsManager.LogPopupClosed(_currentPopupType, AnalyticsManager.ExtraData.PermissionsDenied, _showPopupTrigger);
        }
        else
        {
            AnalyticsManager.LogPopupClosed(_currentPopupType, AnalyticsManager.ExtraData.Empty, _showPopupTrigger);
        }

        JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None, false));

        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine)
        {
            GUIManager.Instance.ShowBuyTokensButton();
            JBMonoHelper.HelperGameObject.StartCoroutine(TokenCountdown.Instance.Show());
        }

        // OnDoneFading runs after the fade-out and finishes the cleanup.
        Close(OnDoneFading);
    }

    public void AskForFriendsPermissionClicked()
    {
        // On success, the grant is logged, the Facebook connection flag is saved and scene index 1
        // is loaded; a failure leaves the popup as it is.
        JellyServiceLocator.PirateKingsFacebook.AskForFriendsPermission((success, callResult) =>
        {
            if (success)
            {
                AnalyticsManager.LogPopupClosed(MessagePopup.PopupType.FB_FriendPermissions, AnalyticsManager.ExtraData.PermissionsGranted, _showPopupTrigger);
                SaveManager.IsConnectedToFacebook = true;
                Application.LoadLevel(1);
            }
        });
    }

    private void OnDoneFading()
    {
        // The object is deactivated first, then the menus come back and the layout is reset for
        // the next Show.
        gameObject.SetActive(false);
        ShowTopRightMenu();
        SetValuesToDefault();
        JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
    }

    private void ShowTopRightMenu()
    {
        GUIManager gm = GUIManager.Instance;
        gm.ShowSideMenu();
        gm.ShowTopRightMenu();
        gm.ShowNavigationButtons(false);
    }

    /// <summary>
    /// Ignores the call when the popup is not open; otherwise forces the close with the callback.
    /// </summary>
    public override void Close(Action callback)
    {
        if (!IsOpen)
        {
            return;
        }
        ForceClose(callback);
    }
    
    private void SetValuesToDefault()
    {
        // Undoes the moves made by the Connected layout.
        TitleRibbon.transform.localPosition = _titleRibbonLocalPositionDefault;
        Background.transform.localPosition = _backgroundLocalPositionDefault;
        Background.transform.localScale = _backgroundLocalScaleDefault;
        transform.localPosition = _defaultLocalPosition;

        HighTitleText.text = _highTitleTextDefault;
        HighTitleText.gameObject.SetActive(_highTitleActiveStateDefault);
        PirateBottleImage.gameObject.SetActive(_pirateBottleImageActiveStateDefault);
        TextsAndCheckBoxesGameObject.SetActive(_textsAndCheckBoxesGameObjectActiveStateDefault);
        FacebookButton.SetActive(_facebookButtonActiveStateDefault);
        PlayButton.SetActive(_playButtonActiveStateDefault);
        Disclaimer.SetActive(_disclaimerActiveStateDefault);
        ProvideFriendsPermissionScreen.SetActive(_provideFriendsPermissionScreenActiveStateDefault);

        // ConnectedText has no captured default and is always hidden on reset.
        ConnectedText.gameObject.SetActive(false);
    }
}
