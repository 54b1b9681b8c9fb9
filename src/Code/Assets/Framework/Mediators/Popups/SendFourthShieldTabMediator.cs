/*
 * Runs a timed slide-in tab that appears when the gameplay event bus reports shields at max and a
 * saved user flag allows it. Showing it locks input to UI only, slides the tab in and starts a
 * coroutine that fills a timer bar over a server-set number of seconds. The tab ends in one of
 * three ways: the button (shield sent, then the send popup opens), a background tap or Android
 * back press (redirect), or the timer running out (timeout). Each way goes through Close, which
 * logs the outcome, slides the tab out, unlocks input and reports the tab closed after the
 * slide-out animation's length.
 */
using System.Collections;
using MideRel;
using PirateKings.Assets.Scripts.Managers.Analytics;
using PirateKings.Framework.Services;
using PirateKings.Input;
using strange.extensions.mediation.impl;
using UnityEngine;

public class SendFourthShieldTabMediator : Mediator
{
    [Inject]
    public SendFourthShieldTabView TabView { get; set; }

    [Inject]
    public ICoroutineService CoroutineService { get; set; }

    [Inject]
    public ILegacyInputManager InputManager { get; set; }

    [Inject]
    public AndroidInputManager AndroidInputManager { get; set; }

    [Inject]
    public PirateKings.Framework.Services.IPopupManager PopupManager { get; set; }

    private const string PULSE_TRIGGER = "Pulse";
    private const string SLIDE_IN_TRIGGER = "SlideIn";
    private const string SLIDE_OUT_TRIGGER = "SlideOut";

    /// <summary>
    /// Set when the timer starts and cleared in Close; stops a repeated Show from starting a second
    /// timer while the tab is open.
    /// </summary>
    private bool _timmerRunning;
    /// <summary>
    /// Lock token from LockInput, handed back in UnlockInput.
    /// </summary>
    private InputLockObject _inputLock;

    private Animator _animator;

    private Coroutine _loaderCoroutine;

    public override void OnRegister()
    {
        SubscribeToButtonClicked();
        SubscrtiveToShieldsAtMaxEvent();
        SubscribeToCloseClicked();

        _animator = GetComponent<Animator>();
    }

    private void Show()
    {
        var showFifthShield = SaveManager.GetFourthShieldActiveUserCtrl();
        
        // When the saved flag is false, nothing is reported, reset or shown.
        if (!showFifthShield)
        {
            return;
        }

        // This sometimes gets triggered twice - make sure there's no clash with multiple timers.
    
        JellyServiceLocator.GameplayEventBus.ReportForthShieldTabOpenStateChanged(true);

        TabView.SetBackgroundClickHandler(true);
        TabView.ResetFourthShield();

        // The open-state report and view reset still run on a repeat call; only the lock,
        // slide-in, timer and back-button subscription are skipped.
        if (_timmerRunning)
        {
            return;
        }
        
        _timmerRunning = true;
        LockInput();

        _animator.SetTrigger(SLIDE_IN_TRIGGER);
        _loaderCoroutine = CoroutineService.StartCoroutine(StartLoader());
        SubscribeToBackButtonClicked();
    }

    private void ButtonClicked()
    {
        // Stopping the timer first keeps StartLoader from reaching its own Close call after this
        // one.
        CoroutineService.StopCoroutine(_loaderCoroutine);

        Close(ShieldActionType.ShieldSent);

        // Unlike the background and timeout exits, this one reports no flow-finished event.
        PopupManager.ShowPopup(PirateKings.Framework.DataTypes.PopupNamesType.SendFourthShield);           
    }

    /// <summary>
    /// Returns true to the Android close-popup event and acts like a background tap.
    /// </summary>
    private bool BackButtonClicked()
    {
        BackgroundClicked();
        return true;
    }

    private void BackgroundClicked()
    {
        CoroutineService.StopCoroutine(_loaderCoroutine);

        JellyServiceLocator.GameplayEventBus.ReportSendFourthShieldFlowFinished(false);

        Close(ShieldActionType.Redirect);
    }

    private IEnumerator StartLoader()
    {
        _animator.SetTrigger(PULSE_TRIGGER);

        var startTime = Time.time;
        var time = startTime;
        // Example: with a start time of 10 s and fourth_shield_tab_timer_seconds of 5, timerEnd is
        // 15 and the bar shows 0.5 at 12.5 s. At 0 or less, the loop is skipped and the tab closes
        // at once as a timeout.
        var timerEnd = time + LoginResponseContainer.LoginResponse.Variables.fourth_shield_tab_timer_seconds;
        while (time < timerEnd)
        {
            // The fraction uses the time read on the previous frame, so the first frame shows 0
            // and the bar never quite reaches 1.
            var percentageComplete = (time - startTime) / (timerEnd - startTime);
            TabView.SetTimerPecentage(percentageComplete);
            time = Time.time;
            yield return null;
        }

        JellyServiceLocator.GameplayEventBus.ReportSendFourthShieldFlowFinished(false);

        Close(ShieldActionType.Timeout);
    }

    private void Close(ShieldActionType type)
    {
        AnalyticsManager.LogShieldScreenClosed(type);

        TabView.SetBackgroundClickHandler(false);
        TabView.SetButtonState(false);

        _animator.SetTrigger(SLIDE_OUT_TRIGGER);

        // Clearing this lets a later ShieldsAtMax start a new timer.
        _timmerRunning = false;

        UnsubscirbeToBackButtonClicked();
        UnlockInput();

        CoroutineService.StartCoroutine(ReportClose());
    }

    private IEnumerator ReportClose()
    {
        // The length comes from layer 0's current state, read in the same frame the slide-out
        // trigger was set.
        var closeAnimationLength = _animator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(closeAnimationLength);

        JellyServiceLocator.GameplayEventBus.ReportForthShieldTabOpenStateChanged(false);
    }

    private void LockInput()
    {
        _inputLock = InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly,
                                                                  "Fourth Shield Tab",
                                                                  "Lock input during Fourth Shield Tab open"));
    }

    private void SubscribeToButtonClicked()
    {
        // Removing before adding keeps one handler even if a subscribe method runs more than once.
        TabView.ButtonClicked -= ButtonClicked;
        TabView.ButtonClicked += ButtonClicked;
    }

    private void SubscrtiveToShieldsAtMaxEvent()
    {
        JellyServiceLocator.GameplayEventBus.ShieldsAtMax -= Show;
        JellyServiceLocator.GameplayEventBus.ShieldsAtMax += Show;
    }

    private void SubscribeToCloseClicked()
    {
        TabView.BackgroundClicked -= BackgroundClicked;
        TabView.BackgroundClicked += BackgroundClicked;
    }

    private void SubscribeToBackButtonClicked()
    {
        AndroidInputManager.OnClosePopup -= BackButtonClicked;
        AndroidInputManager.OnClosePopup += BackButtonClicked;
    }

    public override void OnRemove()
    {
        UnsubscribeToButtonClicked();
        UnsubscrtiveToShieldsAtMaxEvent();
        UnsubscribeToCloseClicked();
        UnsubscirbeToBackButtonClicked();
        // The handlers and input lock are released here even if the tab is still open when the
        // mediator goes away.
        UnlockInput();
    }

    private void UnsubscribeToButtonClicked()
    {
        TabView.ButtonClicked -= ButtonClicked;
    }

    private void UnsubscrtiveToShieldsAtMaxEvent()
    {
        JellyServiceLocator.GameplayEventBus.ShieldsAtMax -= Show;
    }

    private void UnsubscribeToCloseClicked()
    {
        TabView.BackgroundClicked -= BackgroundClicked;
    }

    private void UnsubscirbeToBackButtonClicked()
    {
        AndroidInputManager.OnClosePopup -= BackButtonClicked;
    }

    private void UnlockInput()
    {
        InputManager.UnlockInput(_inputLock);
    }
}
