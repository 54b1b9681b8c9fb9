/*
 * Runs the wheel's spin button. A touch, a space key press or a direct Press call starts a hold,
 * which plays a click animation, and releasing it plays a release animation chosen by whether the
 * press failed. While the button is held, Update adds up the press time. Past the auto-spin
 * controller's thresholds it lights the button effect, then starts auto-spin and shows a dark
 * background that stops auto-spin when touched. OnAnimationButtonPress sends the spin request to
 * CkmClient and may start the wheel before the reply arrives. SpinWheelCallback then either
 * refunds and stops, or passes the result to listeners and the wheel. OnFinishSpin chains the next
 * request while the button stays held or auto-spin is running.
 */
using System;
using System.Collections;
using Experiments.PirateKings.Animation;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.Services;
using PirateKings.Game.AutoSpin;
using PirateKings.Game.FastSpin;
using PirateKings.Game.Wheel.AutoSpin;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using PirateKings.Managers.Helpers;
using RSG;
using UnityEngine;
using strange.extensions.mediation.impl;

[RequireComponent(typeof(Animation))]
[RequireComponent(typeof (BoxCollider))]
public class Button : View, IPirateKingsButton, ITouchable
{
    //Animations
    private const string BUTTON_CLICK_FAIL_ANIMATION_NAME = "ButtonClickFail";
    private const string BUTTON_AUTOSPIN_RELEASE_ANIMATION_NAME = "ButtonReleaseAutoSpin";
    private const string BUTTON_REGULAR_RELEASE_ANIMATION_NAME = "ButtonRelease";
    private const string BUTTON_RELEASE_FAIL_ANIMATION_NAME = "ButtonReleaseFail";
    private const string BUTTON_CLICK_ANIMATION_NAME = "ButtonClick";
    
    private const string BUTTON_HIDE_ANIMATION_TRIGGER_NAME = "Hide";
    private const string BUTTON_SHOW_ANIMATION_TRIGGER_NAME = "Show";
    private const string BUTTON_ANIMATION_VISIBLE_STATE_NAME = "IsVisible";
    private const string SHOW_BUTTON_ANIMATION_ENDED_STATE = "show_button_end";
    private const string HIDE_BUTTON_ANIMATION_ENDED_STATE = "hide_button_end";
    
    public bool IsSpinning { get; private set; }

    /// <summary>
    /// Raised in SpinWheelCallback with the economy looked up from the response's slot id, before
    /// GameManager and the wheel receive the same result.
    /// </summary>
    public event Action<WheelSegmentEconomy> OnReceivedSpinResult;
    /// <summary>
    /// Raised by ActivateAutoSpin just before the controller starts auto-spin; OnAutoSpinDeactive
    /// is the matching event raised by DeactivateAutoSpin.
    /// </summary>
    public event Action OnAutoSpinActivate;
    public event Action OnAutoSpinDeactive;
    public ParticleSystem FirstPressFxPrefab;
    public Wheel Wheel;

    [SerializeField]
    private PirateButtonAutoSpinEffect _buttonAutoSpinEffect;
    [SerializeField]
    private Animator _buttonAnimator;

    /// <summary>
    /// Clearing the press also zeroes the hold timer, so each new hold measures auto-spin ignition
    /// from the start.
    /// </summary>
    public bool IsPressed
    {
        get { return _isPressed; }
        private set
        {
            _isPressed = value; 

            if (_isPressed == false)
            {
                _continuesPressedTime = 0.0f; //Reset continous press timer
            }
        }
    }

    [Inject]
    public IAutoSpinController AutoSpinController { get; set; }
    [Inject]
    public CKMClient CkmClient { get; set; }
    [Inject]
    public AndroidInputManager AndroidInput { get; set; }
    [Inject]
    public ILegacyInputManager InputManager { get; set; }
    [Inject]
    public IFastSpinController FastSpinController { get; set; }
    [Inject]
    public UserTrackingManager UserTrackingManager { get; set; }
    [Inject]
    public OutOfSpinsTriggerFunnelSignal OutOfSpinsTriggerFunnelSignal { get; set; }
    [Inject]
    public IWheelBetsController WheelBetsController { get; set; }
    

    /// <summary>
    /// Becomes true when the click animation completes; until then ReleasePirateButton skips the
    /// release animation and leaves it to the completion callback.
    /// </summary>
    private bool _isPressAnimFinish = false;
    private bool _enabled = true;
    /// <summary>
    /// True when a press was rejected or the server reported no spins; it stops hold counting in
    /// Update and selects the fail release animation.
    /// </summary>
    private bool _pressFailed;
    /// <summary>
    /// Lets OnTouch through while TotalSpins is still zero, once Press has accepted a press.
    /// </summary>
    private bool _alreadyShownWheel;
    private bool _isPressed;
    /// <summary>
    /// Set when a hold reaches full ignition but the tutorial popup must come first; while it is
    /// set, releases are ignored and auto-spin checks stop until OnFinishSpin or
    /// OnTransitionToWheelComplete opens the popup.
    /// </summary>
    private bool _shouldOpenAutoSpinTutorialPopup;
    /// <summary>
    /// Keeps the ignite effect from being restarted on every frame of the same hold; it is cleared
    /// by StopButtonEffect.
    /// </summary>
    private bool _isButtonEffectStarted;

    /// <summary>
    /// Time of the last accepted space press, used for the one-second debounce in IsSpaceKeyDown.
    /// </summary>
    private float _lastSpaceClickTime;
    /// <summary>
    /// Unscaled seconds held while auto-spin is available but not running.
    /// </summary>
    private float _continuesPressedTime;

    private BoxCollider _collider;
    private Animation _btnAnimation;
    private InputLockObject _spinInputLock;
    private AnimatorEventTriggersController _animatorEventController;
    /// <summary>
    /// Promise from the latest SetButtonVisibility call, resolved by OnButtonAnimationEnd when the
    /// show or hide state ends.
    /// </summary>
    private Promise _buttonAnimationEndPromise;

    public SpinWheelResponse LastSpinResponse { get; private set; }

    public Transform ButtonTransform
    {
        get { return transform; }
    }
    
    public bool IsVisible
    {
        get
        {
            // Visibility lives in the animator's bool parameter rather than a field, so it follows
            // whatever the animator currently holds.
            return _buttonAnimator.GetBool(BUTTON_ANIMATION_VISIBLE_STATE_NAME);
        }

        private set
        {
            _buttonAnimator.SetBool(BUTTON_ANIMATION_VISIBLE_STATE_NAME, value);
        }
    }

    protected override void Start()
    {
        base.Start();
      
        _btnAnimation = GetComponent<Animation>();
        _collider = GetComponent<BoxCollider>();
        Wheel.OnFinishSpin += OnFinishSpin;
        AndroidInput.OnClosePopup += OnEscapeClicked;

        // The button starts out marked visible in the animator.
        IsVisible = true;
        
        // Each entry pairs an animator state with start and end callbacks: the start callback sets
        // IsVisible, and both end callbacks resolve the pending visibility promise.
        AnimatorEventTriggerData[] animatorEventTriggerDatas =
        {
            new AnimatorEventTriggerData(SHOW_BUTTON_ANIMATION_ENDED_STATE, OnShowButtonAnimationStart, OnButtonAnimationEnd),
            new AnimatorEventTriggerData(HIDE_BUTTON_ANIMATION_ENDED_STATE, OnHideButtonAnimationStart, OnButtonAnimationEnd)
        };
        _animatorEventController = new AnimatorEventTriggersController(_buttonAnimator, animatorEventTriggerDatas);
        
    }

    public void OnTouch()
    {
        
        // With zero total spins, touches are dropped until Press has accepted a press and set
        // _alreadyShownWheel.
        if (CkmClient.LatestPlayerImage.TotalSpins == 0 && !_alreadyShownWheel)
        {
            // Not allowed to press wheel yet
            return;
        }

        Press();
    }

    public void Press()
    {
        // When the button or the wheel is disabled or inactive, the press is ignored completely
        // and IsPressed stays as it was.
        if (!_enabled || !gameObject.activeSelf || !Wheel.gameObject.activeSelf)
        {
            return;
        }

        // IsPressed is set before the busy check, so a rejected press still counts as held and
        // plays the fail release when let go.
        IsPressed = true;
        
        // The press is rejected while the wheel animation plays, a spin is in progress, a
        // transition is running, or the transition state is not Wheel.
        if (JellySingletonHolder<IWheelAnimationManager, WheelAnimationManager>.Instance.IsPlaying() || IsSpinning ||
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.IsTransitioning || 
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState != TransitionManager.TransitionState.Wheel)
        {
            _pressFailed = true;

            // Fail sound and animation are skipped while auto-spin runs, so presses during
            // auto-spin fail silently.
            if (gameObject.activeSelf && !AutoSpinController.IsAutoSpinRunning)
            {
                JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelButtonPressFail);
                _btnAnimation.Play(BUTTON_CLICK_FAIL_ANIMATION_NAME);
            }
            
            return;
        }

        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelButtonPress);

        // The first-press particle effect plays only while the player has no spins recorded.
        if (CkmClient.LatestPlayerImage.TotalSpins < 1)
        {
            StartCoroutine(PlayFirstTimeFx());
            _alreadyShownWheel = true;
        }

        _isPressAnimFinish = false;
        _pressFailed = false;

        // If the finger lifted before the animation ended, the earlier release only cleared
        // IsPressed, so calling OnRelease here plays the release animation that was skipped.
        StartCoroutine(AnimationUtil.Play(_btnAnimation, BUTTON_CLICK_ANIMATION_NAME, false, 1.0f, () =>
        {
            _isPressAnimFinish = true;
            
            if (!IsPressed)
            {
                OnRelease();
            }
        }));
    }

    public IPromise SetButtonVisibility(bool isVisible)
    {
        // The collider is switched first, so a button being hidden can no longer be touched during
        // its hide animation.
        Enable(isVisible);
        
        string triggerName = isVisible ? BUTTON_SHOW_ANIMATION_TRIGGER_NAME : BUTTON_HIDE_ANIMATION_TRIGGER_NAME;
        // Replaces any earlier promise; a promise replaced while still pending is no longer
        // resolved here.
        _buttonAnimationEndPromise = new Promise();
        _buttonAnimator.SetTrigger(triggerName);

        return _buttonAnimationEndPromise;
    }

    private void OnHideButtonAnimationStart()
    {
        IsVisible = false;
    }

    private void OnShowButtonAnimationStart()
    {
        IsVisible = true;
    }

    private void OnButtonAnimationEnd()
    {
        // Resolves only a pending promise, so repeated end events or an end with no request do
        // nothing.
        bool isPromiseValid = _buttonAnimationEndPromise != null && 
                              _buttonAnimationEndPromise.CurState != PromiseState.Rejected && 
                              _buttonAnimationEndPromise.CurState != PromiseState.Resolved;
        if (isPromiseValid)
        {
            _buttonAnimationEndPromise.Resolve();
        }
    }

    private IEnumerator PlayFirstTimeFx()
    {
        ParticleSystem fx = Instantiate(FirstPressFxPrefab);
        fx.transform.parent = transform;
        fx.Play(true);

        // The instance is removed one second after the prefab's duration, for example after 3 s
        // for a 2 s effect.
        yield return new WaitForSeconds(FirstPressFxPrefab.duration + 1.0f);

        Destroy(fx.gameObject);
    }

    protected void Update()
    {
        // Space handling runs first, so a space press accepted this frame already counts in the
        // hold checks below.
        HandleSpaceKeyIfWeb();

        // Counting, ignition and auto-spin activation apply only to a hold that was accepted.
        if (IsPressed && !_pressFailed)
        {
            CountPressingTimeUpdate();
            ChangeButtonColorUpdate();
            CheckAndActivateAutoSpin();
        }
        
        if (IsPressed && Input.GetMouseButtonUp(0))
        {
            OnRelease();
        }
    }

    private void HandleSpaceKeyIfWeb()
    {
        // The space key acts as the spin button only on web and desktop builds.
        if (RuntimePlatformHelper.IsWeb || RuntimePlatformHelper.IsDesktop)
        {
            if (IsSpaceKeyDown())
            {
                // The timestamp is taken before Press so the next key-down is debounced from this
                // moment.
                _lastSpaceClickTime = Time.time;
                Press();
            }
            else if (IsSpaceKeyUp())
            {
                OnRelease();
            }
        }
    }

    private void CountPressingTimeUpdate()
    {
        // Time accumulates only while auto-spin is available and not yet running, so holding
        // during a running auto-spin adds nothing.
        bool isCounting = AutoSpinController.IsAutoSpinActive && !AutoSpinController.IsAutoSpinRunning;

        if (isCounting)
        {
            _continuesPressedTime += Time.unscaledDeltaTime;   
        }
    }

    private void ChangeButtonColorUpdate()
    {
        if (!AutoSpinController.IsAutoSpinActive)
        {
            return;
        }

        float ignitionTimer = AutoSpinController.PreIgnitionTimeSecs;
        // For example, with PreIgnitionTimeSecs at 1.0 the effect starts on the first frame the
        // hold reaches 1.0 s and runs for IgnitionTimeSecs.
        bool shouldStartBurningEffect = _continuesPressedTime >= ignitionTimer &&
                                        !_buttonAutoSpinEffect.IsEffectInProgress && !_isButtonEffectStarted;
        if (shouldStartBurningEffect)
        {
            //Before activate AutoSpin and darken things, the button is starting to gradually ignite
            float igniteTime = AutoSpinController.IgnitionTimeSecs;

            StartButtonEffect(igniteTime);
        }
    }
    
    private void StartButtonEffect(float ignitionTimeSecs)
    {
        _isButtonEffectStarted = true;
        _buttonAutoSpinEffect.StartEffect(ignitionTimeSecs);
    }

    private void CheckAndActivateAutoSpin()
    {
        // Activation is checked only when auto-spin is available, not running and no tutorial
        // popup is pending.
        bool shouldCheckActivateAutoSpin = AutoSpinController.IsAutoSpinActive && !AutoSpinController.IsAutoSpinRunning && !_shouldOpenAutoSpinTutorialPopup;
        
        if (!shouldCheckActivateAutoSpin)
        {
            return;
        }

        float igniteTimeSecs = AutoSpinController.FullIgnitionTimeSecs;
        var timerCondition = _continuesPressedTime >= igniteTimeSecs;

        if (!timerCondition)
        {
            return;
        }

        // If the tutorial was already shown, auto-spin starts; if the controller asks for the
        // tutorial, it is deferred; otherwise auto-spin starts with no tutorial.
        if (AutoSpinController.HasShownTutorialPopup)
        {
            ActivateAutoSpin();
        }
        else if (AutoSpinController.IsShowTutorialPopupFlag)
        {
            ScheduleTutorialPopupShow();
        }else
        {
            ActivateAutoSpin();
        }
    }

    private void ActivateAutoSpin()
    {
        // Below the minimum island level nothing happens, and because auto-spin is not running the
        // same check repeats every frame of the hold.
        if (!AutoSpinController.IsMinIslandLevelAchieved)
        {
            return;
        }
            
        OnAutoSpinActivate?.SafeInvoke();
        AutoSpinController.StartAutoSpin();
        ShowDarkBackground();
    }

    private void ScheduleTutorialPopupShow()
    {
        // The popup is opened later by OnFinishSpin or OnTransitionToWheelComplete, and until then
        // the button stays held because releases are ignored.
        _shouldOpenAutoSpinTutorialPopup = true;
    }
    
    private void ShowAutoSpinTutorialPopupAndActivate()
    {
        // After the popup, the deferral is cleared, the popup is recorded as shown, auto-spin
        // starts and the next spin request is sent at once.
        AutoSpinController.ShowAutoSpinTutorialPopup(false, () =>
        {
            _shouldOpenAutoSpinTutorialPopup = false;
            AutoSpinController.HasShownTutorialPopup = true;
            ActivateAutoSpin();

            OnAnimationButtonPress();
        });
    }

    private void OnDarkBackgroundTouched()
    {
        DeactivateAutoSpin(true);
    }

    private bool DeactivateAutoSpin(bool isStoppedByUser)
    {
        // Auto-spin is stopped only while it runs and the game is on the wheel; the return value
        // reports whether it was stopped, and OnEscapeClicked hands that value back to the
        // close-popup event.
        var isWheelTransitionState =
            JellySingletonHolder<TransitionManager, TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.Wheel;
        
        if (!AutoSpinController.IsAutoSpinRunning || !isWheelTransitionState)
        {
            return false;
        }

        OnAutoSpinDeactive?.SafeInvoke();
        AutoSpinController.StopAutoSpin(isStoppedByUser);
        HideDarkBackground();
        // Passing true selects the auto-spin release animation.
        ReleasePirateButton(true);

        return true;
    }

    private bool OnEscapeClicked()
    {
        return DeactivateAutoSpin(true);
    }

    private bool IsSpaceKeyDown()
    {
        // A second space press within one second of the last accepted one is ignored: presses at
        // 10.0 s and 10.6 s give one press, and a further one at 11.1 s is accepted.
        bool spaceKeyDownCheck = Input.GetKeyDown(KeyCode.Space) && Time.time - _lastSpaceClickTime > 1f;
        return spaceKeyDownCheck && IsInputStateValid();
    }

    private bool IsInputStateValid()
    {
        // Keys count only in the All or GameWorldOnly input modes and while no DarkBackgrounds
        // overlay is visible; the spin's input lock uses GameWorldOnly, so the space key still
        // works during a spin.
        return (InputManager.CurrentInputMode == InputMode.All || InputManager.CurrentInputMode == InputMode.GameWorldOnly) &&
               !JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.IsVisible;
    }

    private bool IsSpaceKeyUp() 
    {
        return Input.GetKeyUp(KeyCode.Space) && IsInputStateValid();
    }

    public void OnRelease()
    {
        ReleasePirateButton();
    }

    private void ReleasePirateButton(bool isAutospinDeactivating = false)
    {
        // While auto-spin runs or a tutorial popup is pending, the release is ignored and the
        // button stays logically pressed, which lets OnFinishSpin chain spins.
        if(AutoSpinController.IsAutoSpinRunning || _shouldOpenAutoSpinTutorialPopup)
        {
            return;
        }
        
        IsPressed = false;
        
        // The ignite effect stops even when the click animation has not finished.
        StopButtonEffect();

        // While the click animation still plays, its completion callback sees IsPressed false and
        // calls OnRelease again to play the release animation.
        if (!_isPressAnimFinish)
        {
            return;
        }
        
        if (_pressFailed)
        {
            _btnAnimation.Play(BUTTON_RELEASE_FAIL_ANIMATION_NAME);
        }
        else
        {
            if (isAutospinDeactivating)
            {
                _btnAnimation.Play(BUTTON_AUTOSPIN_RELEASE_ANIMATION_NAME);
            }
            else
            {
                _btnAnimation.Play(BUTTON_REGULAR_RELEASE_ANIMATION_NAME);
            }
           
            // The release sound plays only while the button is enabled.
            if (_enabled)
            {
                JellySingletonHolder<AudioManager,AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelButtonRelease);
            }
        }
    }

    private void StopButtonEffect()
    {
        _isButtonEffectStarted = false;
        _buttonAutoSpinEffect.StopEffect();
    }

    private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
    {
        IsSpinning = false;
        
        // A pending tutorial takes priority, so the popup appears after the spin that was in
        // flight when the hold reached full ignition.
        if (_shouldOpenAutoSpinTutorialPopup)
        {
            ShowAutoSpinTutorialPopupAndActivate();
        }
        else if (IsPressed && _enabled)
        {
            // With auto-spin running, the next request is sent as soon as the wheel stops.
            if (AutoSpinController.IsAutoSpinRunning)
            {
                OnAnimationButtonPress();
            }
            else if (_pressFailed)
            {
                // A press that failed because the wheel was busy and is still held is retried
                // through OnTouch, and it now passes Press's checks because IsSpinning was
                // cleared.
                OnTouch();
            }
            else
            {
                // A normal press held through the whole spin keeps spinning, and analytics records
                // it as a continuous press.
                OnAnimationButtonPress();
                AnalyticsManager.IsAutoSpinContinuousPress = true;
            }
        }
    }

    private void ShowDarkBackground()
    {
        StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.AutoSpinBackground, false));
        // Unsubscribing first keeps a single handler when the background is shown again, for
        // example by OnTransitionToWheelComplete.
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent -= OnDarkBackgroundTouched;
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent += OnDarkBackgroundTouched;
    }

    private void HideDarkBackground()
    {
        StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None, false));
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent -= OnDarkBackgroundTouched;
    }
    
    private void OnAnimationButtonPress()
    {
        // The cheat value is -1 unless GameManager allows cheats.
        int cheat = JellySingletonHolder<GameManager, GameManager>.Instance.CanUseCheat ? Wheel.Cheat : -1;
        int spinsCost = WheelBetsController.CurrentWheelBetMultiplier.SpinsCost;
        var betWheelCampaignType = BetWheelCampaignType.None;
        // Input is limited to the game world until SpinWheelCallback unlocks it on any response.
        _spinInputLock = InputManager.LockInput(new InputLockRequest(InputMode.GameWorldOnly, name, "Spin Button Pressed"));

        // The wheel starts at once only when enough spins are held; with 3 spins and a cost of 5
        // the request is still sent, and the wheel starts only if the reply is valid.
        if (JellySingletonHolder<GameManager,GameManager>.Instance.Spins >= spinsCost )
        {
            SpinWheel();
            TutorialManager.Instance.OnRedButtonPress();
        }

        InputManager.SetModal(new GameObject[]{gameObject});
        CkmClient.SpinWheel(spinsCost, betWheelCampaignType, cheat, SpinWheelCallback);
        JellyServiceLocator.TraceLogManager.WriteEntry("* SPIN!   cash: " + CkmClient.LatestPlayerImage.Cash, "Main");
    }

    private void SpinWheel()
    {
        // IsSpinning blocks further presses until OnFinishSpin or a failed response clears it.
        IsSpinning = true;
        
        if (AutoSpinController.IsAutoSpinRunning)
        {
            TrySpinWheelFast();
            
            // The counter rises only for spins started during auto-spin.
            AutoSpinController.TotalAutoSpinUsed++;
        }
        else
        {
            Wheel.StartNormalSpin();
        }
    }

    private void TrySpinWheelFast()
    {
        bool isSpinFast = FastSpinController.ShouldSpinFast(JellySingletonHolder<GameManager, GameManager>.Instance.Spins);
        // A fast spin needs both the feature flag and the controller's decision for the current
        // spin count; otherwise a normal spin runs.
        bool shouldSpinFast = FastSpinController.IsFeatureFlagEnabled && isSpinFast; 

        if (shouldSpinFast)
        {
            Wheel.StartFastSpin(FastSpinController.MinSpinTimeSecs);
        }
        else
        {
            Wheel.StartNormalSpin();
        }
    }

    private void SpinWheelCallback(SpinWheelResponse spinWheelResponse)
    {
        InputManager.UnlockInput(_spinInputLock);

        // On a connection failure, a wheel already spinning is stopped with no result, and the
        // cost is added back onto the current spin count: 7 spins plus a cost of 3 sets the player
        // image and bar to 10.
        if (spinWheelResponse.IsConnectionFailure)
        {
            if (IsSpinning)
            {
                Wheel.ReceiveResult(null);
                IsSpinning = false;

                var spinsForRefund = JellySingletonHolder<GameManager, GameManager>.Instance.Spins + WheelBetsController.CurrentWheelBetMultiplier.SpinsCost;
                CkmClient.LatestPlayerImage.Spins = spinsForRefund;
                JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(spinsForRefund);
            }

            InputManager.ClearModal();
            return;
        }
        
        // On an invalid response the modal is cleared unless a message popup is open; an
        // out-of-spins error always clears it and starts the no-spins handling.
        if (!spinWheelResponse.IsValid)
        {
            Wheel.ReceiveResult(null);
            IsSpinning = false;

            if (!JellySingletonHolder<GUIManager, GUIManager>.Instance.MessagePopup.IsOpen)
            {
                InputManager.ClearModal();
            }

            if (spinWheelResponse.ErrorCode == ErrorCodeType.OutOfSpins)
            {
                InputManager.ClearModal();
                
                OnNoSpinsLeft();
            }

            return;
        }

        LastSpinResponse = spinWheelResponse;

        // If the wheel was not started earlier because of too few local spins, it starts now and
        // the bar shows the server's spin count.
        if (!IsSpinning)
        {
            SpinWheel();
            JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(spinWheelResponse.PlayerState.Spins);
        }

        int slotId = spinWheelResponse.SlotId;
        WheelSegmentEconomy spinResultEconomy = WheelBetsController.CurrentWheelBetMultiplier.GetEconomyById(slotId);

        if (spinWheelResponse.DidReceiveFBBonus)
        {
            JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowFacebookConnectedPopup(PopupTrigger.OutOfSpins);
            UserTrackingManager.ReportFBConnect();
        }

        // The result goes to listeners first, then GameManager, then the wheel, and is logged
        // last.
        OnReceivedSpinResult?.SafeInvoke(spinResultEconomy);

        JellySingletonHolder<GameManager, GameManager>.Instance.OnReceivedSpinResult(spinResultEconomy);
        Wheel.ReceiveResult(spinWheelResponse);
        AnalyticsManager.LogSpin(WheelBetsController.CurrentWheelBetMultiplier.SpinsCost,spinWheelResponse.PlayerState.TotalSpins, spinResultEconomy);
    }

    private void OnNoSpinsLeft()
    {
        // Marking the press as failed stops hold counting and makes the next release play the fail
        // animation.
        _pressFailed = true;
        StopButtonEffect();

        // Auto-spin with IsZeroSpinContinue and a manual spin each start the out-of-spins flow
        // with their own trigger; auto-spin without that flag only stops.
        if (AutoSpinController.IsAutoSpinRunning && AutoSpinController.IsZeroSpinContinue)
        { 
            OnOutOfSpins(FunnelTrigger.AutoSpin);
        }
        else if(!AutoSpinController.IsAutoSpinRunning)
        { 
            OnOutOfSpins(FunnelTrigger.Click);
        }

        // Auto-spin is stopped as not user-initiated; this does nothing if it is not running.
        DeactivateAutoSpin(false);
    }

    private void OnOutOfSpins(FunnelTrigger trigger)
    {
        bool isOutOfSpinsFunnelFFOn = LoginResponseContainer.LoginResponse.Variables.is_out_of_spins_funnel_enabled;
        bool isOutOfSpins = CkmClient.LatestPlayerImage.Spins <= 0;
        // The funnel starts only when the login variable enables it and the client's spin count is
        // at or below zero; otherwise the out-of-spins popup and spin-bar effect play.
        if (isOutOfSpinsFunnelFFOn && isOutOfSpins)
        {
            StartOutOfSpinsFunnel(trigger);
        }
        else
        {
            ShowNoSpinsLeft();
        }
    }

    private void StartOutOfSpinsFunnel(FunnelTrigger trigger)
    {   
        // Until the tutorial has ended, the funnel is neither dispatched nor logged.
        if (TutorialManager.Instance.CurrentState != TutorialManager.TutorialState.Ended)
        {
            return;
        }

        AndroidInput.IsExitPopupEnabled = false;
        OutOfSpinsTriggerFunnelSignal.Dispatch();
        AnalyticsManager.LogOutOfSpinsFlowStart(trigger);
    }

    private void ShowNoSpinsLeft()
    {
        JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowOutOfSpins(PopupTrigger.OutOfSpins);
        StartCoroutine(JellySingletonHolder<SpinBar, SpinBar>.Instance.PlayNoMoreSpinsEffect());
    }

    public void Enable(bool isEnabled)
    {
        _enabled = isEnabled;
        // The collider follows the flag, so touches stop reaching a disabled button, and Press
        // also checks the flag.
        _collider.enabled = isEnabled;
    }

    public void OnTransitionToWheelComplete()
    {
        // When the wheel view returns, a pending tutorial popup is shown, or a running auto-spin
        // gets its background back and sends the next request.
        if (_shouldOpenAutoSpinTutorialPopup)
        {
            ShowAutoSpinTutorialPopupAndActivate();
        }
        else if (AutoSpinController.IsAutoSpinRunning)
        {
            ShowDarkBackground();
            OnAnimationButtonPress();
        }
    }

    protected void OnApplicationPause(bool didPause)
    {
        // Pausing the app stops auto-spin, except while bragging has been started.
        if (!BragManager.IsBraggingInitiated)
        {
            DeactivateAutoSpin(true);
        }
    }

    protected override void OnDestroy()
    {
        AndroidInput.OnClosePopup -= OnEscapeClicked;
        // The null check covers a destroy that happens before Start created the controller.
        _animatorEventController?.Dispose();
        
        base.OnDestroy();
    }
}
