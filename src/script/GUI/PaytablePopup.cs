/*
 * Shows the paytable popup, whose eight prize rows and layout depend on whether the player is
 * logged in to Facebook when Start runs. Start fills the rows, sets the layout and, during a slot
 * campaign, shows a campaign banner with a countdown driven by stopwatch events. Opening goes
 * through Show or, on the web player path, ShowWebPlayer, which fades in, locks input and makes a
 * set of controls modal. Every close route goes through InnerClose, which restores the main HUD
 * and camera and clears the dark background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MideRel;
using MideRel.Utils;
using PirateKings.GUI.Darkbackground;
using PirateKings.Web_Service.ServerObjects.Requests;
using PirateKings.Web_Service.ServerObjects.Responses;
using UnityEngine;
using PirateKings.Input;
using TMPro;

public class PaytablePopup : FadingPopup
{
    /// <summary>
    /// N0 adds group separators and no decimals, so 5000000 becomes "$5,000,000" under a culture
    /// that groups with commas.
    /// </summary>
    private const string TEXT_FORMAT = "${0:N0}";

    private const int Prize1 = 5000000;
	private const int Prize2 = 750000; 
    private const int Prize3 = 500000; 
    private const int Prize4 = 250000; 
    private const int Prize5 = 100000; 
    private const int Prize6 = 50000; 
    private const int Prize7 = 25000; 
    private const int Prize8 = 10000;

    [SerializeField]
    private PaytableCheat _paytableCheat;
    public Transform ContentContainer;
    public Transform ChestMessage;
    public GameObject FacebookButton;
    public GameObject FacebookBanner;

	public exSpriteFont Text1;
	public exSpriteFont Text2;
	public exSpriteFont Text3;
	public exSpriteFont Text4;
	public exSpriteFont Text5;
	public exSpriteFont Text6;
	public exSpriteFont Text7;
	public exSpriteFont Text8;
    
    [SerializeField] public PirateKings.GUI.StopWatchCustomFormat _campaignTimerStopWatch;
    
    [SerializeField] public GameObject _campaign;
    [SerializeField] public TextMeshProUGUI _campaignText;

    /// <summary>
    /// The plain pair of positions is used when the player is logged out, and the Connected pair
    /// when logged in, when the Facebook button and banner are hidden.
    /// </summary>
    public Vector3 ContentPosition = new Vector3(0, 18.16943f, 0);
    public Vector3 ContentPositionConnected = new Vector3(0, -6.076172f, 0);

    public Vector3 ChestMessagePosition = new Vector3(-174.9917f, -260.0557f, -1);
    public Vector3 ChestMessagePositionConnected = new Vector3(-174.9917f, -277.9585f, -1);  

	/// <summary>
	/// The content is built once here, so it reflects the login state at Start only.
	/// AffectsGUIBackground is turned off because the dark background is set through
	/// UguiDarkBackgrounds in Show and InnerClose instead.
	/// </summary>
	protected void Start ()
	{
        UpdateContent();
	    AffectsGUIBackground = false;

        if (LoginResponseContainer.LoginResponse.IsSlotCampaign)
        {
            OnSlotCampaign();
        }
	}
    
    private void OnSlotCampaign()
    {
        _campaign.gameObject.SetActive(true);
        StartExpirationTimer();
    }
  
    /// <summary>
    /// Each handler is removed before it is added, so calling this more than once still leaves one
    /// subscription per event. It only subscribes; it does not start the stopwatch.
    /// </summary>
    private void StartExpirationTimer()
    {
        _campaignTimerStopWatch.End -= OnStopWatchExpired;
        _campaignTimerStopWatch.End += OnStopWatchExpired;

        _campaignTimerStopWatch.Tick -= OnStopWatchTick;
        _campaignTimerStopWatch.Tick += OnStopWatchTick;
    }
  
    /// <summary>
    /// Unsubscribes both handlers so later ticks cannot write to the hidden banner text.
    /// </summary>
    private void OnStopWatchExpired()
    {
        _campaignTimerStopWatch.End -= OnStopWatchExpired;
        _campaignTimerStopWatch.Tick -= OnStopWatchTick;
        _campaign.gameObject.SetActive(false);
    }
  
    private void OnStopWatchTick(int seconds)
    {
        _campaignText.text = _campaignTimerStopWatch.GetReminingTimeText();
    }

    /// <summary>
    /// Returns false when the popup is already closed, so the event is not treated as handled.
    /// </summary>
    protected override bool GotCloseEvent()
    {
        if (!IsOpen)
        {
            return false;
        }

        InnerClose();
        return true;
    }

    /// <summary>
    /// The HUD and camera are restored before base.Close runs. The background coroutine is hosted
    /// on the helper object because Unity stops a coroutine when its host object is deactivated.
    /// </summary>
    private void InnerClose()
    {
        JellyServiceLocator.AudioManager.PlayFX(AudioManager.SoundFXType.PaytableZoom);
        CameraManager.Instance.MoveCameraToPosition(Vector3.zero);

        StartCoroutine(TokenCountdown.Instance.Show());

        GUIManager.Instance.ShowBuyTokensButton();
        GUIManager.Instance.ShowSideMenu();
        GUIManager.Instance.ShowTopRightMenu();
        GUIManager.Instance.ShowNavigationButtons(false);

        base.Close(null);
        JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None, false));
    }
    public override void Close()
    {
        InnerClose();
    }
    public override void Close(Action callback = null)
    {
        InnerClose();
    }

    /// <summary>
    /// Only the close button, the Facebook button and, when a cheat component is assigned, its
    /// buttons stay clickable while the popup is modal.
    /// </summary>
    protected override void SetModals()
    {
        var modals = new List<GameObject> {CloseButton.gameObject, FacebookButton.gameObject};

        if (_paytableCheat != null)
        {
            modals.AddRange(_paytableCheat.CheatButtons);
        }

        JellyServiceLocator.InputManager.SetModal(modals.ToArray());
    }

    /// <summary>
    /// Every logged-in value is twice the logged-out value on its row. For example, Text1 shows
    /// $10,000,000 instead of $5,000,000, and Text8 shows $20,000 instead of $10,000.
    /// </summary>
    private void UpdateContent()
    {
        if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
        {           
            FacebookButton.gameObject.SetActive(false);
            FacebookBanner.SetActive(false);
            Text1.text = string.Format(TEXT_FORMAT, 10000000);
		    Text2.text = string.Format(TEXT_FORMAT, 1500000); 
            Text3.text = string.Format(TEXT_FORMAT, 1000000); 
            Text4.text = string.Format(TEXT_FORMAT, Prize3); 
            Text5.text = string.Format(TEXT_FORMAT, 200000); 
            Text6.text = string.Format(TEXT_FORMAT, Prize5);
            Text7.text = string.Format(TEXT_FORMAT, Prize6);
            Text8.text = string.Format(TEXT_FORMAT, 20000); 
            ContentContainer.localPosition = ContentPositionConnected;
            ChestMessage.localPosition = ChestMessagePositionConnected;
        }
        else
        {         
            FacebookButton.gameObject.SetActive(true);
            FacebookBanner.SetActive(true);
            Text1.text = string.Format(TEXT_FORMAT, Prize1);
		    Text2.text = string.Format(TEXT_FORMAT, Prize2);
            Text3.text = string.Format(TEXT_FORMAT, Prize3);
            Text4.text = string.Format(TEXT_FORMAT, Prize4);
            Text5.text = string.Format(TEXT_FORMAT, Prize5);
            Text6.text = string.Format(TEXT_FORMAT, Prize6);
            Text7.text = string.Format(TEXT_FORMAT, Prize7);
            Text8.text = string.Format(TEXT_FORMAT, Prize8);
            ContentContainer.localPosition = ContentPosition;
            ChestMessage.localPosition = ChestMessagePosition;
        }
        // Commit is called on all eight fonts after their text changes, whichever branch ran.
        Text1.Commit();
        Text2.Commit();
        Text3.Commit();
        Text4.Commit();
        Text5.Commit();
        Text6.Commit();
        Text7.Commit();
        Text8.Commit();
    }

    /// <summary>
    /// An inactive popup is activated and given one end of frame before the fade starts. base.Show
    /// is started without waiting for it, so the dark background request runs alongside the fade.
    /// </summary>
    public override IEnumerator Show(bool disableInput, float showTime = -1, Action callback = null)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }
        
        AnalyticsManager.DailyBounsOpenPayTable = true;
        StartCoroutine(base.Show(disableInput, showTime, callback));

        JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.PopupBackground, false));
    }

    /// <summary>
    /// Follows the same steps as Show, but opens through BaseShow instead of the inherited Show.
    /// </summary>
    public IEnumerator ShowWebPlayer(bool disableInput, float showTime = -1, Action callback = null)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        AnalyticsManager.DailyBounsOpenPayTable = true;
        StartCoroutine(BaseShow(disableInput, showTime, callback));

        JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.PopupBackground, false));
    }

    /// <summary>
    /// Returns at once if the popup is already open. WebPlayerBaseBaseShow starts only after the
    /// fade-in finishes, and the callback is passed to the fade.
    /// </summary>
    private IEnumerator BaseShow(bool disableInput, float showTime = -1, Action callback = null)
    {
        if (IsOpen)
        {
            yield break;
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(_guiFader.FadeIn(callback));
        StartCoroutine(WebPlayerBaseBaseShow(disableInput, showTime));
    }

    /// <summary>
    /// IsOpen is set before the input lock and modals. A positive showTime schedules WebPlayerClose
    /// through Invoke by method name, so renaming that method would silently stop the timed close.
    /// </summary>
    private IEnumerator WebPlayerBaseBaseShow(bool disableInput, float showTime = -1, Action callback = null)
    {
        _disableInput = disableInput;

        IsOpen = true;
        if (_disableInput)
        {
            _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Show popup", false));
        }

        if (AffectsGUIBackground)
        {
            ShowDarkBackground();
        }

        SetModals();

        if (showTime > 0)
        {
            Invoke("WebPlayerClose", showTime);
        }
        yield break;
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
