/*
 * Drives the popup shown when no free chest video is available. On initialization it locks input
 * to UI only, fills in the texts, hooks the close button and logs an open event. When the
 * incentive manager reports the main-screen cap as reached, a TimeCounter on the same object
 * counts down the token countdown's remaining seconds and shows it as timer text, then sets the
 * plain message when it finishes. Otherwise the plain message is set at once. Closing through the
 * button or through the base class's close request logs a close event and closes the view, and
 * Remove releases the input lock and the button handler.
 */
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Mediators;
using PirateKings.Framework.Views;
using PirateKings.Input;
using PirateKings.Managers.IncentiveManager;
using System;
using strange.extensions.mediation.impl;

public class NoFreeChestVideoPopupMediator :  BasePopupMediator<EmptyPopupData>
{    
    private InputLockObject _inputLock;
    /// <summary>
    /// Assigned only in SetTimer, so it stays null when the cap has not been reached.
    /// </summary>
    private TimeCounter _timer;

    [Inject]
    public IIncentiveManager IncentiveManager { get; set; }

    [Inject]
    public NoFreeChestVideoPopupView View { get; set; }

    [Inject]
    public ILegacyInputManager InputManager { get; set; }

    protected override void Initialize()
    {
        LockInput();
        SetPopupTexts();
        SubscribeOnCloseButtonCliked();
        OpenPopupAnalytics();
    }

    private void OpenPopupAnalytics()
    {
        AnalyticsManager.LogPopupOpened(GetPopupType(), PopupTrigger.Menu, -1, string.Empty, string.Empty, -1, string.Empty, 1);
    }

    private void ClosePopupAnalytics()
    {
        AnalyticsManager.LogPopupClosed(GetPopupType(), AnalyticsManager.ExtraData.PopupClosed, PopupTrigger.Menu, -1, string.Empty, string.Empty, -1, string.Empty);
    }

    private MessagePopup.PopupType GetPopupType()
    {
        // The same flag that chooses the text branch in SetPopupTexts chooses the analytics type,
        // so the open and close events report the same type as long as the flag does not change
        // while the popup is up.
        return (IncentiveManager.ReachedMainscreenRVMaxCap ? MessagePopup.PopupType.NoMoreVideo : MessagePopup.PopupType.NothingAtTheMoment);
    }

    private void SubscribeOnCloseButtonCliked()
    {
        // Removing before adding leaves exactly one subscription even if this runs more than once
        // for the same view.
        View.CloseClicked -= CloseButtonClick;
        View.CloseClicked += CloseButtonClick;
    }

    private void SetPopupTexts()
    {
        if (IncentiveManager.ReachedMainscreenRVMaxCap)
        {
            // SetTimer must run before Run, because it fetches the counter component and attaches
            // the tick and done handlers.
            SetTimer();
            _timer.Run();
        }
        else
        {
            SetTextMessage();
        }
        View.SetTitle(PirateKingStrings.NoFreeVideoPopup.NoFreeVideoPopupTitle);
        View.SetSubTitle(PirateKingStrings.NoFreeVideoPopup.NoFreeVideoPopupSubTitle);
        View.SetButtonText(PirateKingStrings.SpinPromotionPopup.OkBtnTxt);
    }

    private void SetTimer()
    {
        _timer = GetComponent<TimeCounter>();
        // Seeds the counter with the seconds left on the shared token countdown at the moment the
        // popup opens.
        _timer.Init(JellySingletonHolder<TokenCountdown, TokenCountdown>.Instance.RemainingSeconds, 0);
        _timer.OnTimerTick += UpdateTimer;
        _timer.OnTimerDone += SetTextMessage;
    }

    private void UpdateTimer(TimeSpan time)
    {
        // The three TimeSpan components are passed as separate format arguments; for example, 3909
        // seconds left gives 1, 5 and 9.
        string text = string.Format(PirateKingStrings.NoFreeVideoPopup.NoFreeVideoPopupTimerText, time.Hours, time.Minutes, time.Seconds);
        View.SetTimerText(text);
    }

    private void SetTextMessage()
    {
        string text = PirateKingStrings.NoFreeVideoPopup.NoFreeVideoPopupText;
        View.SetTextMessage(text);
    }

    private void LockInput()
    {
        // The returned lock object is kept in _inputLock until Remove hands it back to
        // UnlockInput.
        _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly, "No Free Video Popup Lock", "Lock input during No Free Video Popup", false));
    }

    private bool PopupCloseRequested()
    {
        CloseButtonClick();
        return true;
    }

    /// <summary>
    /// Routing through the same handler as the button means the close analytics are logged
    /// whichever path closes the popup.
    /// </summary>
    protected override void ClosePopupRequested()
    {
        CloseButtonClick();
    }

    private void CloseButtonClick()
    {
        ClosePopupAnalytics();
        CloseView(View);
        
    }

    protected override void Remove()
    {
        UnlockInput();
        UnsubscribeFromOnCloseButtonCliked();
    }

    private void UnlockInput()
    {
        InputManager.UnlockInput(_inputLock);
    }

    private void UnsubscribeFromOnCloseButtonCliked()
    {
        View.CloseClicked -= CloseButtonClick;
    }
}
