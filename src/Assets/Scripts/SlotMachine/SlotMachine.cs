/*
 * Runs a three-reel token slot machine: it keeps a token count, lets the player insert a coin and
 * pull the handle by dragging or tapping, asks the server for a spin result, then stops each wheel
 * on icons derived from that result and plays the win effects. A pull reaches Spin either from
 * Update, when a drag takes the handle to full rotation, or from the handle tween's completion on
 * a tap. Spin locks input, sends CkmClient.SpinSlotMachine and decrements the count.
 * OnSpinSlotMachineComplete then either restores the UI on failure or fills _prize and _wheelIcons
 * and starts DisplayResults, which clears IsSpinning and releases the input lock. IsSpinning,
 * _holdingHandle, _handleReturning and InsertedCoin are shared flags that gate input between these
 * paths. Sign text runs in coroutines started by name, so ChangeSignState can stop whichever one
 * is running.
 */
using Easing;
using MideRel;
using PirateKings;
using PirateKings.GUI;
using PirateKings.Input;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents slot machine that resides in the daily reward scene
/// </summary>
[RequireComponent(typeof(SlotMachineAnimations))]
public class SlotMachine : JellySingleton<SlotMachine, SlotMachine>
{
    #region fields
    /// <summary>
    /// Sent to the server with every spin request alongside the campaign flag.
    /// </summary>
    public SlotMachineResultType ExpectedResult = SlotMachineResultType.None;
    /// <summary>
    /// The max rotation degree of the handle
    /// </summary>
    public float HandleMaxRotation = 90.0f;
    /// <summary>
    /// Size in degrees of the lock jolt; PlayHandleLockEffect moves +half, -full, +half, so the
    /// handle ends where it started.
    /// </summary>
    public float HandleJump = 5.0f;
    public float HandleSpeed = 3.0f;
    /// <summary>
    /// Speed argument given to the handle tween when a tap or an empty pull drives the handle down
    /// to full rotation.
    /// </summary>
    public float DropHandleSpeed = 1.0f;
    public float ReturnHandleSpeed = 1.0f;
    /// <summary>
    /// Applied to the return tween only while a spin is running, so the handle stays down during
    /// the lock jolt.
    /// </summary>
    public float ReturnHandleDelay = 1.0f;
    public float SpinSpeed = 3000;
    public float BlurSpeed = 300;
    public float TextChangeTime = 2.0f;
    /// <summary>
    /// Pause after each wheel except the last stops in DisplayResults.
    /// </summary>
    public float TimeBetweenWheelResults = 1.0f;

    /// <summary>
    /// Clip in this object's Animation component that Move plays forwards or backwards.
    /// </summary>
    public string MoveAnimationName = "Move";
    /// <summary>
    /// Duration of each drum glow's fade in and fade out; one PlayDrumGlow pass takes three of
    /// these, e.g. 0.1 gives 0.3s before the 0.2s gap.
    /// </summary>
    public float GlowTweenTime = 0.1f;

    /// <summary>
    /// Set by UpdateTokens and cleared when the free coin is destroyed; TapSpin uses the free coin
    /// only when this is true and FreeCoin is active.
    /// </summary>
    [HideInInspector]
    public bool HasFreeCoin;

    [SerializeField]
    Camera _mainCamera; //in-game scene should always have a reference to the main camera

    /// <summary>
    /// Invoked near the end of DisplayResults and cleared in OnDestroy so no listener outlives this
    /// component.
    /// </summary>
    public Action OnFinishSpin;
    public CoinStacks CoinStack;
    public Coin FreeCoin;
    public GameObject Handle;
    public Easing.EaseType ReturnHandleEase;
    public Transform HandleTouchMax;
    public Transform HandleTouchMin;
    /// <summary>
    /// While non-null, TryInsertCoin refuses another coin.
    /// </summary>
    public Coin InsertedCoin;
    public Lights Lights;
    public Action<int> OnCoinAmountChange;

    public float SpinTime = 0.0f;
    /// <summary>
    /// The tap paths set this before Spin runs, so Update ignores the handle and a timer expiry
    /// defers the campaign end.
    /// </summary>
    public bool IsSpinning = false;

    public GameObject TextContainer;
    public Text Text;
    public List<SlotMachineWheel> Wheels;

    public HandleGlow HandleGlow;

    public Renderer DrumGlow1;
    public Renderer DrumGlow2;
    public Renderer DrumGlow3;
    /// <summary>
    /// Each drum glow has a tween whose value becomes the alpha of its cached base color.
    /// </summary>
    private ValueToTween _drumGlowTween1;
    private Color _drumGlowColor1;
    private ValueToTween _drumGlowTween2;
    private Color _drumGlowColor2;
    private ValueToTween _drumGlowTween3;
    private Color _drumGlowColor3;

    /// <summary>
    /// A release within this many seconds of the touch, with the handle barely moved, counts as a
    /// tap.
    /// </summary>
    const float TAP_TIME_LIMIT = 0.5f;

    private int _coinCount = 0;
    /// <summary>
    /// Vertical screen pixels accumulated since the handle was touched; reset on release and on
    /// ReturnHandle.
    /// </summary>
    private float _draggedDistance;
    private Vector3 _handleMaxRotation;
    private Vector3 _handleTouchMax;
    private Vector3 _handleTouchMin;
    private ValueToTween _handleValueToTween;
    private bool _holdingHandle;
    private Vector3 _initialHandleRotation;
    private float _lastTouchY;
    /// <summary>
    /// Screen-space height between the two touch markers; dividing the drag by it gives the 0..1
    /// fraction passed to RotateHandle.
    /// </summary>
    private float _maxDragDistance;
    /// <summary>
    /// Amount shown on the sign, which is the server amount halved while the campaign is active.
    /// </summary>
    private long _prize;
    private Color32 _signTextColor;
    private SlotMachineAnimations _slotMachineAnimations;
    private float _touchTime;
    private WheelIconType[] _wheelIcons;
    private SlotMachineResultType _result;
    private enum SignStateType
    {
        Idle,
        Win,
        PullHandle,
        Spinning
    }

    private bool _handleReturning = false;
    private bool _isDrumGlowEffectPlaying = false;
    
    /// <summary>
    /// Counts consecutive out-of-coin attempts, so that most of them shake the button and only
    /// every fourth one shows a popup.
    /// </summary>
    private int _outOfCoinsCounter;

    /// <summary>
    /// Holds the one active input lock; it is replaced on each TapSpin and Spin.
    /// </summary>
    private InputLockObject _inputLock;

    /// <summary>
    /// These strings must match the coroutine method names, because coroutines started by name can
    /// only be stopped by name.
    /// </summary>
    private const string END_CAMPAIGN_TRIGGER = "EndCampaign";
    private const string SHOW_IDLE_TEXT_COROUTINE = "ShowIdleText";
    private const string SHOW_WON_TEXT_COROUTINE = "ShowWonText";
    private const string SHOW_HANDLE_TEXT_COROUTINE = "ShowHandleText";
    private const string SHOW_SPIN_TEXT_COROUTINE = "ShowSpinText";

    private const string CAMPAIGN_MULTIPLIER_TEXT = "X2";
    private const string CAMPAIGN_IDLE_TEXT = "DOUBLE PRIZE";

    private const int CAMPAIGN_MULTIPLIER = 2;
    #endregion

    [SerializeField]
    public StopWatchCustomFormat _campaignTimer;

    [SerializeField]
    private TextMeshProUGUI _campaignTimerText;    

    [SerializeField]
    private Animator _campaignCardAnimator;

    /// <summary>
    /// True only when the login response flags the campaign and the timer still has seconds left;
    /// with no timer assigned it is always false.
    /// </summary>
    private bool IsSlotCampaignActive
    {
        get
        {
            if (_campaignTimer == null)
            {
                return false;
            }

            bool isActive = LoginResponseContainer.LoginResponse.IsSlotCampaign && _campaignTimer.RemainingSeconds > 0;
            return isActive;
        }
    }

    /// <summary>
    /// The setter clamps to 0..1000 and reports every change, e.g. 1005 is stored as 1000 and
    /// decrementing 0 stays 0.
    /// </summary>
    public int CoinCount
    {
        get
        {
            return _coinCount;
        }
        private set
        {
            _coinCount = Mathf.Clamp(value, 0, 1000);
            JellyServiceLocator.GameplayEventBus.ReportDailyBonusCoinsCountChanged(_coinCount);
        }
    }
    /// <summary>
    /// Does nothing until GameManager is initialized; every cached value below depends on this
    /// running once before use.
    /// </summary>
    public override void Init()
    {
        if (GameManager.Instance.IsInit == false)
        {
            return;
        }

        // The base color is cached so that later alpha changes keep the original RGB.
        _drumGlowColor1 = DrumGlow1.material.color;
        _drumGlowTween1 = DrumGlow1.GetComponent<ValueToTween>();

        _drumGlowColor2 = DrumGlow2.material.color;
        _drumGlowTween2 = DrumGlow2.GetComponent<ValueToTween>();

        _drumGlowColor3 = DrumGlow3.material.color;
        _drumGlowTween3 = DrumGlow3.GetComponent<ValueToTween>();
        _drumGlowTween1.OnValueChanged += OnDrumGlow1Changed;
        _drumGlowTween2.OnValueChanged += OnDrumGlow2Changed;
        _drumGlowTween3.OnValueChanged += OnDrumGlow3Changed;

        // Starts all three glows fully transparent.
        OnDrumGlow1Changed(0.0f);
        OnDrumGlow2Changed(0.0f);
        OnDrumGlow3Changed(0.0f);

        _signTextColor = (Color32)Text.color;
        _handleValueToTween = Handle.GetComponent<ValueToTween>();
        _handleValueToTween.OnValueChanged += OnHandleValueChanged;
        _slotMachineAnimations = GetComponent<SlotMachineAnimations>();
        _initialHandleRotation = Handle.transform.localEulerAngles;
        // The max rotation copies the initial angles and replaces only x, so dragging rotates
        // about that one axis.
        _handleMaxRotation = Handle.transform.localEulerAngles;
        _handleMaxRotation.x = HandleMaxRotation;
        // Touch bounds are converted to screen space once here; a later camera move leaves them
        // unchanged.
        _handleTouchMin = _mainCamera.WorldToScreenPoint(HandleTouchMin.position);
        _handleTouchMax = _mainCamera.WorldToScreenPoint(HandleTouchMax.position);
        _maxDragDistance = _handleTouchMax.y - _handleTouchMin.y;
        if (LoginResponseContainer.LoginResponse.IsSlotCampaign)
        {
            OnSlotCampaign();
        }
    }

    private void OnSlotCampaign()
    {
        _campaignCardAnimator.gameObject.SetActive(true);
        StartExpirationTimer();
    }

    /// <summary>
    /// Unsubscribing first keeps repeated calls from attaching the handlers twice.
    /// </summary>
    private void StartExpirationTimer()
    {
        _campaignTimer.End -= OnStopWatchExpired;
        _campaignTimer.End += OnStopWatchExpired;

        _campaignTimer.Tick -= OnTimerTick;
        _campaignTimer.Tick += OnTimerTick;
    }

    /// <summary>
    /// During a spin the end is deferred; DisplayResults calls CheckIfCampaignOver once the spin
    /// finishes.
    /// </summary>
    private void OnStopWatchExpired()
    {
        if (!IsSpinning)
        {
            EndCampaign();
        }
    }

    private void OnTimerTick(int timeInSeconds)
    {
        string timerText = _campaignTimer.GetReminingTimeText();
        _campaignTimerText.text = timerText;
    }

    /// <summary>
    /// Switches every wheel back to normal textures and plays the card's end animation.
    /// </summary>
    private void EndCampaign()
    {
        foreach (var wheel in Wheels)
        {
            wheel.SetCampaignTextrues(false);
        }

        _campaignCardAnimator.SetTrigger(END_CAMPAIGN_TRIGGER);
    }

    protected override void OnDestroy()
    {
        OnFinishSpin = null;
        base.OnDestroy();
    }

    /// <summary>
    /// Consumes the inserted coin and spins without logging a handle pull.
    /// </summary>
    void OnFreeCoinInserted()
    {
        DestroyInsertedCoin();
        StartCoroutine(Spin(didPullHandle: false, isFreeCoin: true));
    }

    /// <summary>
    /// Stops all four sign loops first so only one runs at a time, restores the text color a win
    /// loop may have left green, and hides the campaign timer, which only idle static text shows
    /// again.
    /// </summary>
    private void ChangeSignState(SignStateType signState)
    {
        StopCoroutine(SHOW_IDLE_TEXT_COROUTINE);
        StopCoroutine(SHOW_WON_TEXT_COROUTINE);
        StopCoroutine(SHOW_HANDLE_TEXT_COROUTINE);
        StopCoroutine(SHOW_SPIN_TEXT_COROUTINE);
        _campaignTimerText.gameObject.SetActive(false);

        Text.color = _signTextColor;
        switch (signState)
        {
            case SignStateType.Idle:
                Lights.Animate(Lights.AnimationType.WalkingAnts3);
                StartCoroutine(SHOW_IDLE_TEXT_COROUTINE);
                break;
            case SignStateType.Win:
                StartCoroutine(SHOW_WON_TEXT_COROUTINE);
                Lights.Animate(Lights.AnimationType.WalkingAnts2);
                break;
            case SignStateType.PullHandle:
                Lights.Animate(Lights.AnimationType.WalkingAnts3Rev);
                StartCoroutine(SHOW_HANDLE_TEXT_COROUTINE);
                break;
            case SignStateType.Spinning:
                Lights.Animate(Lights.AnimationType.Blink);
                StartCoroutine(SHOW_SPIN_TEXT_COROUTINE);
                break;
        }
    }

    /// <summary>
    /// One cycle is 2.5s of static text, a 0.2s gap, then five blinks of 0.4s each, about 4.7s in
    /// total, repeated until stopped.
    /// </summary>
    IEnumerator ShowIdleText()
    {
        TextContainer.transform.localScale = new Vector3(1, 1, 1);

        var waitBlinkTime = new WaitForSeconds(0.2f);
        while (true)
        {
            ShowText();
            DisplayIdleStaticText();
            yield return new WaitForSeconds(2.5f);

            HideText();
            yield return waitBlinkTime;

            DisplayIdleBlinkingText();

            int blinkNum = 0;
            while (blinkNum < 5)
            {
                ShowText();
                yield return waitBlinkTime;
                HideText();
                yield return waitBlinkTime;
                blinkNum += 1;
            }
        }
    }

    /// <summary>
    /// During the campaign the sign text is emptied so the countdown timer text shows in its place.
    /// </summary>
    private void DisplayIdleStaticText()
    {
        if (IsSlotCampaignActive)
        {
            _campaignTimerText.gameObject.SetActive(true);
            DisplayText(string.Empty);
        }
        else
        {
            DisplayText(PirateKingStrings.SlotMachine.SlotmachineText);
        }
    }

    /// <summary>
    /// The blinking phase always hides the timer and shows either the double prize text or the
    /// insert-token prompt.
    /// </summary>
    private void DisplayIdleBlinkingText()
    {
        _campaignTimerText.gameObject.SetActive(false);
        
        if (IsSlotCampaignActive)
        {
            DisplayText(CAMPAIGN_IDLE_TEXT);
        }
        else
        {
            DisplayText(PirateKingStrings.SlotMachine.InsertToken);
        }
    }

    IEnumerator ShowHandleText()
    {
        var waitBlinkTime = new WaitForSeconds(0.25f);

        DisplayText(PirateKingStrings.SlotMachine.PullHandle);
        while (true)
        {
            ShowText();
            yield return waitBlinkTime;
            HideText();
            yield return waitBlinkTime;
        }
    }

    IEnumerator ShowSpinText()
    {
        TextContainer.transform.localScale = new Vector3(1.2f, 1.2f, 1);

        var waitBlinkTime = new WaitForSeconds(0.15f);

        DisplayText(PirateKingStrings.SlotMachine.Spin);
        while (true)
        {

            ShowText();
            yield return waitBlinkTime;
            HideText();
            yield return waitBlinkTime;
        }
    }

    /// <summary>
    /// During the campaign the sign shows the base prize, then X2, then the doubled amount; e.g. a
    /// server win of 2000 gives _prize 1000 and shows 1,000, X2, 2,000. After that the text flashes
    /// green and normal every 0.05s until the state changes.
    /// </summary>
    IEnumerator ShowWonText()
    {
        var waitBlinkTime = new WaitForSeconds(0.05f);

        var waitCamaignTextTime = new WaitForSeconds(0.5f);

        var newColor = new Color32(94, 175, 83, 255);

        // here we configure the sign text and give the players the result of the x2 campaign
        if (IsSlotCampaignActive)
        {
            DisplayText(_prize.ToString("N0"));
            ShowText();
            yield return waitCamaignTextTime;
            HideText();
            yield return waitBlinkTime;

            DisplayText(CAMPAIGN_MULTIPLIER_TEXT);
            ShowText();
            yield return waitCamaignTextTime;
            HideText();
            yield return waitBlinkTime;

            DisplayText((_prize * CAMPAIGN_MULTIPLIER).ToString("N0"));
            ShowText();
        }
        else
        {
            yield return waitBlinkTime;
            DisplayText(_prize.ToString("N0"));
            ShowText();
        }

       while (true)
        {
            Text.color = newColor;
            yield return waitBlinkTime;
            Text.color = _signTextColor;
            yield return waitBlinkTime;
        }
    }

    private void HideText()
    {
        Text.enabled = false;
    }

    private void ShowText()
    {
        Text.enabled = true;
    }

    private void DisplayText(string text)
    {
        Text.text = text;
    }

    /// <summary>
    /// Reopening the machine resets the sign to idle and lights the handle only when tokens remain.
    /// </summary>
    void OnEnable()
    {
        if (GameManager.Instance.IsInit == false)
        {
            return;
        }

        ChangeSignState(SignStateType.Idle);

        HandleGlow.SetHandleGlowVisibility(CoinCount > 0);
    }

    /// <summary>
    /// Puts the handle back to rest before applying the tokens from login.
    /// </summary>
    public void OnLoggedIn(LoginResponse response)
    {
        Reset();
        UpdateTokens(response.HasFreeSlotSpin, response.SlotSpinTokens);
    }

    public void UpdateTokens(GetSlotSpinsAmountResponse response)
    {
        UpdateTokens(response.HasFreeSpin, response.SlotSpinTokens);
    }

    /// <summary>
    /// The stack shows only paid tokens, but a free coin adds one to CoinCount, e.g. 4 tokens plus
    /// a free coin gives 5. The stack is unusable while the free coin is pending, so the free one
    /// is spent first. Only the paid count is saved.
    /// </summary>
    private void UpdateTokens(bool hasFreeCoin, int tokens)
    {
        CoinStack.SetStartingCoins(tokens);
        CoinCount = tokens;

        HasFreeCoin = hasFreeCoin;
        if (hasFreeCoin)
        {
            CoinCount++;
            FreeCoin.gameObject.SetActive(true);
            CoinStack.Usable = false;
        }
        else
        {
            FreeCoin.gameObject.SetActive(false);
            CoinStack.Usable = true;
        }

        ShowAndUpdateButton();

        SaveManager.LastSlotMachineTokenCount = tokens;
        SaveManager.LastSlotMachineFreeCoin = hasFreeCoin;
    }

    /// <summary>
    /// The DailySpin object is switched on for the length of this call if it is off, and switched
    /// off again when the transition state is not SlotMachine.
    /// </summary>
    public void AddCoins(int amount)
    {
        if (JellySingletonHolder<DailySpin, DailySpin>.Instance.gameObject.activeSelf == false)
        {
            JellySingletonHolder<DailySpin, DailySpin>.Instance.gameObject.SetActive(true);
        }

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.SlotCoinsDrop);
        StartCoroutine(CoinStack.AddCoins(amount));
        CoinCount += amount;
        if (CoinCount > 0)
        {
            HandleGlow.SetHandleGlowVisibility(true);
        }

        // Hides the reward scene if it's not the active scene while fetching server data
        if (TransitionManager.Instance.CurrentState != TransitionManager.TransitionState.SlotMachine)
        {
            JellySingletonHolder<DailySpin, DailySpin>.Instance.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The handle tween drives only the x angle; the other axes are kept.
    /// </summary>
    void OnHandleValueChanged(float currentValue)
    {
        var rotation = Handle.transform.localEulerAngles;
        rotation.x = currentValue;
        Handle.transform.localEulerAngles = rotation;
    }

    /// <summary>
    /// Accepts one coin at a time and switches the sign to the pull-handle prompt.
    /// </summary>
    public bool TryInsertCoin(Coin coin)
    {
        if (InsertedCoin != null)
        {
            return false;
        }

        ChangeSignState(SignStateType.PullHandle);

        InsertedCoin = coin;
        return true;
    }

    /// <summary>
    /// Exits at once when no tokens remain. The wait lets the menus hide first. Any lock taken by
    /// TapSpin is released before a new one is taken, so _inputLock holds one lock. The count is
    /// decremented only after the request is sent; a connection failure refunds it. Wheels start
    /// 0.1s apart.
    /// </summary>
    IEnumerator Spin(bool didPullHandle = false, bool isFreeCoin = false)
    {
        if (CoinCount == 0)
        {
            yield break;
        }

        JellyServiceLocator.TraceLogManager.WriteEntry($"Slot machine spin, cash before: {CkmClient.LatestPlayerImage.Cash}, coins before: {CoinCount}, has free coin? {HasFreeCoin}", "Main");

        GUIManager.Instance.HideSideMenu(hideTobBar: true);
        GUIManager.Instance.HideTopRightMenu(hideTobBar: true);
        GUIManager.Instance.HideBuyTokensButton();
        GUIManager.Instance.HideNavigationButtons();

        TokenCountdown.Instance.Hide();

        yield return new WaitForSeconds(0.2f);

        JellyServiceLocator.InputManager.UnlockInput(_inputLock);

        var request = new InputLockRequest(InputMode.None, this.name, "Spin slot machine", false);
        _inputLock = JellyServiceLocator.InputManager.LockInput(request);

        IsSpinning = true;

        bool isSlotCampaign = IsSlotCampaignActive;

        CkmClient.SpinSlotMachine(OnSpinSlotMachineComplete, ExpectedResult, isSlotCampaign);

        if (didPullHandle)
        {
            AnalyticsManager.LogDailySpin(AnalyticsManager.ExtraData.DailySpinHandle, isFreeCoin);
        }

        CoinCount--;

        ChangeSignState(SignStateType.Spinning);

        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyReelSpin, isLoop: true);

        for (int wheelIndex = 0; wheelIndex < Wheels.Count; ++wheelIndex)
        {
            Wheels[wheelIndex].StartSpinning();
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Replaces the tween's completion callback, so any pending OnTapHandle or ReturnHandle chain
    /// is dropped in favour of OnReturnedHandle.
    /// </summary>
    public void ReturnHandle()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyLeverRelease);
        if (IsSpinning)
        {
            StartCoroutine(PlayHandleLockEffect());
        }

        _handleReturning = true;
        _draggedDistance = 0;
        _handleValueToTween.OnTweenComplete = OnReturnedHandle;
        
        _handleValueToTween.Play(Handle.transform.localEulerAngles.x, _initialHandleRotation.x, ReturnHandleSpeed, ReturnHandleEase, IsSpinning ? ReturnHandleDelay : 0.0f, true);
    }

    /// <summary>
    /// Relights the handle only after it is back at rest, when no spin is running and tokens
    /// remain.
    /// </summary>
    private void OnReturnedHandle()
    {
        if (!IsSpinning && CoinCount > 0)
        {
            HandleGlow.SetHandleGlowVisibility(true);
        }
        _handleReturning = false;
    }

    /// <summary>
    /// Sets the angle directly; a running return tween may overwrite these steps.
    /// </summary>
    private IEnumerator PlayHandleLockEffect()
    {
        var rotation = Handle.transform.localEulerAngles;

        rotation.x += HandleJump / 2;
        Handle.transform.localEulerAngles = rotation;
        yield return new WaitForSeconds(0.1f);
        rotation.x -= HandleJump;
        Handle.transform.localEulerAngles = rotation;
        yield return new WaitForSeconds(0.1f);
        rotation.x += HandleJump / 2;
        Handle.transform.localEulerAngles = rotation;
    }

    /// <summary>
    /// Snaps the handle's x angle back to its rest value without tweening.
    /// </summary>
    private void Reset()
    {
        Vector3 temp = Handle.transform.localEulerAngles;
        temp.x = _initialHandleRotation.x;
        Handle.transform.localEulerAngles = temp;
    }

    /// <summary>
    /// StopAllCoroutines also kills the sign loop and Spin's staggered wheel start. The wheels then
    /// stop on three fixed, different icons.
    /// </summary>
    void StopSpin()
    {
        StopAllCoroutines();
        IsSpinning = false;
        Wheels[0].StopSpinning(WheelIconType.Coin);
        Wheels[1].StopSpinning(WheelIconType.Compass);
        Wheels[2].StopSpinning(WheelIconType.Diamond);

    }

    /// <summary>
    /// A connection failure refunds the token only while the spin is still marked running. An
    /// invalid response stops the wheels but gives no refund. Both paths restore the menus and
    /// release input.
    /// </summary>
    private void OnSpinSlotMachineComplete(SlotSpinResponse slotSpinResponse)
    {
        if (slotSpinResponse.IsConnectionFailure)
        {
            if (IsSpinning)
            {
                StopSpin();
                AddCoins(1);
            }
            GUIManager.Instance.ShowBuyTokensButton();
            StartCoroutine(TokenCountdown.Instance.Show());
            GUIManager.Instance.ShowSideMenu();
            GUIManager.Instance.ShowTopRightMenu();
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            GUIManager.Instance.ShowNavigationButtons(instantly: false);
            AudioManager.Instance.StopFXLoop();
            return;
        }

        if (!slotSpinResponse.IsValid)
        {
            StopSpin();
            Debug.Log($"An error occured: {slotSpinResponse.ErrorCode}");
            GUIManager.Instance.ShowBuyTokensButton();
            StartCoroutine(TokenCountdown.Instance.Show());
            GUIManager.Instance.ShowSideMenu();
            GUIManager.Instance.ShowTopRightMenu();
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
            GUIManager.Instance.ShowNavigationButtons(instantly: false);
            return;
        }

        AnalyticsManager.AddEarnings(slotSpinResponse.WonAmount, true);
        // e.g. a campaign win of 3000 gives _prize 1500, which the won text doubles back to 3,000
        // for display.
        _prize = IsSlotCampaignActive ? slotSpinResponse.WonAmount / CAMPAIGN_MULTIPLIER : slotSpinResponse.WonAmount;
        _wheelIcons = CalculateWheelIcons(slotSpinResponse.Result);

        var debugLog = $"Slot machine reward: {slotSpinResponse.WonAmount},     ";
        if (_wheelIcons != null)
        {
            foreach (var icon in _wheelIcons)
            {
                debugLog += $"{icon}, ";
            }
        }

        debugLog += $"    updated cash: {CkmClient.LatestPlayerImage.Cash}";
        debugLog += $"    coins left: {CoinCount}   has free? {HasFreeCoin}";
        JellyServiceLocator.TraceLogManager.WriteEntry(debugLog, "Main");
        _result = slotSpinResponse.Result;

        // Achievements and the treasure chest are updated with the full server amount before the
        // wheels stop.
        AchievementManager.OnDailySpin();
        AchievementManager.OnCashGain(slotSpinResponse.WonAmount);
        TreasureChest.Instance.UpdateTreasureChestState(slotSpinResponse.FreeSlotSpinsCount);
        StartCoroutine(DisplayResults());

    }

    /// <summary>
    /// Fills positions from startIndex up to 2, removing each pick from the pool so that no icon
    /// repeats among them. Earlier positions are left at the default value for the caller to set.
    /// </summary>
    private static WheelIconType[] GetRandomWheelIcons(WheelIconType[] possibleIcons, int startIndex)
    {
        WheelIconType[] wheelIcons = new WheelIconType[3];
        for (int i = startIndex; i < wheelIcons.Length; ++i)
        {
            int iconIndex = UnityEngine.Random.Range(0, possibleIcons.Length);
            wheelIcons[i] = possibleIcons[iconIndex];
            possibleIcons = possibleIcons.RemoveObjectAtIndex(iconIndex);
        }

        return wheelIcons;
    }

    /// <summary>
    /// Win1 gives three different icons, the first of which is never Coin or Diamond. Win2 and Win3
    /// put Coin or Diamond first and two other icons after it. Win4 to Win8 repeat one icon across
    /// all three. Any other result leaves all three at the enum's default value of 0.
    /// </summary>
    private WheelIconType[] CalculateWheelIcons(SlotMachineResultType slotMachineResult)
    {
        WheelIconType[] wheelIcons = new WheelIconType[3];
        WheelIconType[] possibleIcons = (WheelIconType[])Enum.GetValues(typeof(WheelIconType));
        switch (slotMachineResult)
        {
            case SlotMachineResultType.Win1:
                for (int i = 0; i < wheelIcons.Length; ++i)
                {
                    int iconIndex;
                    if (i == 0)
                    {
                        do
                        {
                            iconIndex = UnityEngine.Random.Range(0, possibleIcons.Length);
                        }
                        while (possibleIcons[iconIndex] == WheelIconType.Coin || possibleIcons[iconIndex] == WheelIconType.Diamond);
                    }
                    else
                    {
                        iconIndex = UnityEngine.Random.Range(0, possibleIcons.Length);
                    }
                    wheelIcons[i] = possibleIcons[iconIndex];
                    possibleIcons = possibleIcons.RemoveObjectAtIndex(iconIndex);
                }
                break;
            case SlotMachineResultType.Win2:
                wheelIcons = GetRandomWheelIcons(possibleIcons, 1);
                wheelIcons[0] = WheelIconType.Coin;
                break;
            case SlotMachineResultType.Win3:
                wheelIcons = GetRandomWheelIcons(possibleIcons, 1);
                wheelIcons[0] = WheelIconType.Diamond;
                break;
            case SlotMachineResultType.Win4:
                wheelIcons[0] = wheelIcons[1] = wheelIcons[2] = WheelIconType.Palapa;
                break;
            case SlotMachineResultType.Win5:
                wheelIcons[0] = wheelIcons[1] = wheelIcons[2] = WheelIconType.Anchor;
                break;
            case SlotMachineResultType.Win6:
                wheelIcons[0] = wheelIcons[1] = wheelIcons[2] = WheelIconType.Parrot;
                break;
            case SlotMachineResultType.Win7:
                wheelIcons[0] = wheelIcons[1] = wheelIcons[2] = WheelIconType.One;
                break;
            case SlotMachineResultType.Win8:
                wheelIcons[0] = wheelIcons[1] = wheelIcons[2] = WheelIconType.Two;
                break;
        }

        return wheelIcons;
    }

    /// <summary>
    /// Waits until the camera zoom pauses on the slot. It then stops the wheels one by one, waiting
    /// for each to report Stopped, and marks the last stop with the win sign, a sound chosen by
    /// result, and the glow chase.
    /// </summary>
    IEnumerator DisplayResults()
    {
        CameraManager.Instance.PlaySlotResultAnimation();
        while (CameraManager.Instance.PausedZoomOnSlot == false)
        {
            yield return new WaitForEndOfFrame();
        }

        JellySingletonHolder<DailySpin, DailySpin>.Instance.SetDustVisibility(isVisible: false);
        int lastSlotIndex = Wheels.Count - 1;
        for (int i = 0; i < Wheels.Count; ++i)
        {
            Wheels[i].StopSpinning(_wheelIcons[i]);
            
            while (Wheels[i].WheelState != SlotMachineWheel.WheelStateType.Stopped)
            {
                yield return new WaitForEndOfFrame();
            }

            CameraManager.Instance.PlaySlotResultAnimation();

            if (i == lastSlotIndex) //last slot
            {
                AudioManager.Instance.StopFXLoop();
                ChangeSignState(SignStateType.Win);
                AudioManager.Instance.PlayFX(_result == SlotMachineResultType.Win8 ? AudioManager.SoundFXType.DailyWheelRare : AudioManager.SoundFXType.DailyWheelRegular);
            }

            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyReelStop);

            if (i == lastSlotIndex)
            {
                yield return new WaitForSeconds(0.3f);
                StartCoroutine(PlayDrumGlowEffect());
                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                yield return new WaitForSeconds(TimeBetweenWheelResults);
            }
        }

        GUIManager.Instance.ShowTopRightMenu();
        _slotMachineAnimations.PlayWinAnimation();
        CameraManager.Instance.PlaySlotResultAnimation();
        if (_result == SlotMachineResultType.Win8)
        {
            ConfettiEffect.Instance.PlayEffect();
        }

        JellySingletonHolder<DailySpin, DailySpin>.Instance.SetDustVisibility(isVisible: true);

        // Clean-up waits until the win animation and both particle systems have finished.
        while (_slotMachineAnimations.GetComponent<Animation>().isPlaying || _slotMachineAnimations.CoinFlowParticles.isPlaying || _slotMachineAnimations.CoinParticles.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        // The order matters here: IsSpinning is cleared before the stack and button are refreshed,
        // and input is unlocked only after the token countdown has shown and OnFinishSpin has run.
        StopDrumGlowEffect();
        ChangeSignState(SignStateType.Idle);
        CheckIfCampaignOver();
        IsSpinning = false;
        // The stack is usable only while tokens remain and no free coin is waiting.
        CoinStack.Usable = CoinCount > 0 && (FreeCoin == null || FreeCoin.gameObject.activeSelf == false);
        ShowAndUpdateButton();
        GUIManager.Instance.ShowBuyTokensButton();
        yield return StartCoroutine(TokenCountdown.Instance.Show());
        GUIManager.Instance.ShowSideMenu();
        HandleGlow.SetHandleGlowVisibility(CoinCount > 0);
        OnFinishSpin?.Invoke();
        GUIManager.Instance.ShowNavigationButtons(instantly: false);

        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
    }

    private void CheckIfCampaignOver()
    {
        if (!IsSlotCampaignActive)
        {
            EndCampaign();
        }
    }

    public void ShowAndUpdateButton()
    {
        SlotMachineButton.Instance.ShowAndUpdateButton(CoinCount);
    }

    /// <summary>
    /// Handle dragging runs only while it is held and no spin is running. A release either taps or
    /// returns the handle. Reaching full rotation spins if a coin is inserted, or counts an
    /// out-of-coins attempt when the stack is empty and no free coin is shown. Otherwise the drag
    /// moves the handle.
    /// </summary>
    void Update()
    {
        if (IsSpinning)
        {
            return;
        }

        if (!_holdingHandle)
        {
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            _holdingHandle = false;
            _draggedDistance = 0;

            if (!DidMoveHandle() && Time.time - _touchTime < TAP_TIME_LIMIT)
            {
                TapSpin(clickedSpinButton: false, state: SlotMachineButton.ButtonState.Spin);
            }
            else
            {
                ReturnHandle();
            }

            return;
        }

        // This compares the world x angle with the local maximum.
        if (Handle.transform.eulerAngles.x >= _handleMaxRotation.x)
        {
            _holdingHandle = false;

            if (InsertedCoin != null)
            {
                bool hasFreeCoin = FreeCoin != null && FreeCoin.gameObject.activeSelf;
                DestroyInsertedCoin();
                StartCoroutine(Spin(didPullHandle: true, isFreeCoin: hasFreeCoin));
            }
            else if (!CoinStack.HasCoins())
            {
                if (FreeCoin == null || FreeCoin.gameObject.activeSelf == false)
                {
                    HandleOutOfCoins();
                }
            }
            ReturnHandle();
            return;
        }

        // e.g. with _maxDragDistance 200 and a 50-pixel upward drag, the fraction 0.25 rotates the
        // handle a quarter of the way to max.
        _draggedDistance += Input.mousePosition.y - _lastTouchY;
        float distance = _draggedDistance / _maxDragDistance;
        RotateHandle(distance);
        _lastTouchY = Input.mousePosition.y;
    }

    private void StopDrumGlowEffect()
    {
        _isDrumGlowEffectPlaying = false;
    }

    /// <summary>
    /// Vector3.Lerp clamps the fraction to 0..1, so overdragging stops at the max rotation.
    /// </summary>
    public void RotateHandle(float distance)
    {
        Vector3 rotation = Vector3.Lerp(_initialHandleRotation, _handleMaxRotation, distance);
        Handle.transform.localEulerAngles = rotation;
    }

    public void PlayInsertCoinSound()
    {
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.DailySlotInsertCoin, false, 0.0f, 1.0f);
    }

    /// <summary>
    /// Tries the free coin first, then a stack coin, then a rewarded free spin, and falls back to
    /// the empty pull. The lock taken here is released by Spin, which relocks, or by OnNoSpin.
    /// </summary>
    public void TapSpin(bool clickedSpinButton, SlotMachineButton.ButtonState state)
    {
        var request = new InputLockRequest(InputMode.None, this.name, "Tab slot machine spin", false);
        _inputLock = JellyServiceLocator.InputManager.LockInput(request);

        bool hasFreeCoin = FreeCoin != null && FreeCoin.gameObject.activeSelf && HasFreeCoin;
        bool hasCoinInStack = CoinStack.HasCoins();
        bool hasFreeSlotSpin = state == SlotMachineButton.ButtonState.RVFreeSpin;

        if (hasFreeCoin)
        {
            StartCoroutine(OnHasFreeCoin(clickedSpinButton));
            return;
        }

        if (hasCoinInStack)
        {
            StartCoroutine(OnHasCoinInStack(clickedSpinButton));
            return;
        }

        if (hasFreeSlotSpin)
        {
            OnHasFreeSpin(clickedSpinButton);
            return;
        }

        StartCoroutine(OnNoSpin());
    }

    /// <summary>
    /// Waits for the coin animation plus 0.5s; if the insert is refused it goes on to the pull at
    /// once.
    /// </summary>
    private IEnumerator OnHasFreeCoin(bool clickedSpinButton)
    {
        if (TryInsertCoin(FreeCoin))
        {
            IsSpinning = true;
            StartCoroutine(FreeCoin.InsertCoin());
            yield return new WaitForSeconds(FreeCoin.GetAnimationLength() + 0.5f);
        }
        OnSpinTapSpinEnd(true, clickedSpinButton);
    }

    private IEnumerator OnHasCoinInStack(bool clickedSpinButton)
    {
        Coin coin = CoinStack.GetTopCoin();
        
        if (TryInsertCoin(coin))
        {
            IsSpinning = true;
            StartCoroutine(coin.InsertCoin());
            yield return new WaitForSeconds(CoinStack.GetTopCoinAnimationLength() + 0.5f);
        }

        OnSpinTapSpinEnd(false, clickedSpinButton);
    }

    /// <summary>
    /// Adds one token so that Spin's zero check passes; Spin's decrement then cancels it.
    /// </summary>
    private void OnHasFreeSpin(bool clickedSpinButton)
    {
        CoinCount += 1;
        HandleGlow.SetHandleGlowVisibility(false);
        IsSpinning = true;
        OnSpinTapSpinEnd(false, clickedSpinButton);
    }

    /// <summary>
    /// The handle drops to full rotation and then returns when the tween completes, while the
    /// out-of-coins feedback fires after 0.6s.
    /// </summary>
    private IEnumerator OnNoSpin()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyLeverPull);
        _handleValueToTween.OnTweenComplete = ReturnHandle;

        _handleValueToTween.Play(Handle.transform.localEulerAngles.x, _handleMaxRotation.x, DropHandleSpeed, EaseType.easeInOutQuart, 0.0f, true);
        yield return new WaitForSeconds(0.6f);

        HandleOutOfCoins();
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
    }

    /// <summary>
    /// Logs whether the button or a tap started the spin, then drives the handle down; OnTapHandle
    /// runs when it gets there.
    /// </summary>
    private void OnSpinTapSpinEnd(bool usedFreeCoin, bool clickedSpinButton)
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailyLeverPull);

        AnalyticsManager.ExtraData dataToReport = clickedSpinButton ? AnalyticsManager.ExtraData.DailySpinButton : AnalyticsManager.ExtraData.DailySpinTap;
        AnalyticsManager.LogDailySpin(dataToReport, usedFreeCoin);

        _handleValueToTween.OnTweenComplete = OnTapHandle;
        _handleValueToTween.Play(Handle.transform.localEulerAngles.x, _handleMaxRotation.x, DropHandleSpeed, EaseType.easeInOutQuart, 0.0f, true);
    }

    /// <summary>
    /// e.g. the first three attempts shake the button and the fourth shows the no-coins popup and
    /// resets the counter.
    /// </summary>
    private void HandleOutOfCoins()
    {
        if (_outOfCoinsCounter < 3)
        {
            _outOfCoinsCounter++;
            SlotMachineButton.Instance.Shake();
        }
        else
        {
            _outOfCoinsCounter = 0;
            GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.NoCoins, false, 2);
        }
    }

    /// <summary>
    /// Starts the return first, and since IsSpinning is already set, the return is delayed and
    /// jolts. Then it consumes the coin and spins.
    /// </summary>
    private void OnTapHandle()
    {
        ReturnHandle();
        DestroyInsertedCoin();
        StartCoroutine(Spin(didPullHandle: false, isFreeCoin: false));
    }

    /// <summary>
    /// The free coin object is destroyed here and clears InsertedCoin and HasFreeCoin; stack coins
    /// are handed to CoinStack to remove.
    /// </summary>
    private void DestroyInsertedCoin()
    {
        if (InsertedCoin == null)
        {
            return;
        }

        if (InsertedCoin == FreeCoin)
        {
            Destroy(InsertedCoin.gameObject);
            InsertedCoin = null;
            HasFreeCoin = false;
        }
        else
        {
            CoinStack.DestroyCoin(InsertedCoin);
        }
    }

    /// <summary>
    /// True once the handle is past 10% of the max angle, e.g. beyond 9 degrees when the max is 90.
    /// </summary>
    private bool DidMoveHandle()
    {
        return Handle.transform.localEulerAngles.x / _handleMaxRotation.x > 0.1f;
    }

    /// <summary>
    /// Touches are ignored while the handle is returning, so a grab cannot fight the tween.
    /// </summary>
    public void OnTouchHandle()
    {
        if (_handleReturning)
        {
            return;
        }
        _touchTime = Time.time;
        _holdingHandle = true;
        _lastTouchY = Input.mousePosition.y;
        HandleGlow.SetHandleGlowVisibility(false);
    }

    /// <summary>
    /// Reversed plays the clip from its end at speed -1, so the machine moves back along the same
    /// path.
    /// </summary>
    public void Move(bool reversed)
    {
        if (!reversed)
        {
            GetComponent<Animation>()[MoveAnimationName].time = 0;
            GetComponent<Animation>()[MoveAnimationName].speed = 1;
            GetComponent<Animation>().Play(MoveAnimationName);
        }
        else
        {
            GetComponent<Animation>()[MoveAnimationName].time = GetComponent<Animation>()[MoveAnimationName].clip.length;
            GetComponent<Animation>()[MoveAnimationName].speed = -1;
            GetComponent<Animation>().Play(MoveAnimationName);
        }
    }

    /// <summary>
    /// Loops until StopDrumGlowEffect clears the flag; the flag is checked only between passes, so
    /// the current pass finishes.
    /// </summary>
    private IEnumerator PlayDrumGlowEffect()
    {
        _isDrumGlowEffectPlaying = true;

        while (_isDrumGlowEffectPlaying)
        {
            yield return StartCoroutine(PlayDrumGlow());
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Each glow fades in, then fades out as the next one starts, giving a left-to-right chase.
    /// </summary>
    private IEnumerator PlayDrumGlow()
    {
        _drumGlowTween1.Play(0f, 1f, GlowTweenTime, EaseType.easeInOutQuart, 0f, false);
        yield return new WaitForSeconds(GlowTweenTime);
        _drumGlowTween1.Play(1f, 0f, GlowTweenTime, EaseType.easeInOutQuart, 0f, false);

        _drumGlowTween2.Play(0f, 1f, GlowTweenTime, EaseType.easeInOutQuart, 0f, false);
        yield return new WaitForSeconds(GlowTweenTime);
        _drumGlowTween2.Play(1f, 0f, GlowTweenTime, EaseType.easeInOutQuart, 0f, false);

        _drumGlowTween3.Play(0f, 1f, GlowTweenTime, EaseType.easeInOutQuart, 0f, false);
        yield return new WaitForSeconds(GlowTweenTime);
        _drumGlowTween3.Play(1f, 0f, GlowTweenTime, EaseType.easeInOutQuart, 0f, false);
    }

    /// <summary>
    /// The color parameter is a struct copy, so the cached base color keeps its original alpha.
    /// </summary>
    private void SetDrumGlowAlpha(Renderer drumGlow, Color color, float value)
    {
        color.a = value;
        drumGlow.material.color = color;
    }

    private void OnDrumGlow1Changed(float value)
    {
        SetDrumGlowAlpha(DrumGlow1, _drumGlowColor1, value);
    }

    private void OnDrumGlow2Changed(float value)
    {
        SetDrumGlowAlpha(DrumGlow2, _drumGlowColor2, value);
    }

    private void OnDrumGlow3Changed(float value)
    {
        SetDrumGlowAlpha(DrumGlow3, _drumGlowColor3, value);
    }

    /// <summary>
    /// Works only in development builds; a valid reply adds tokens through OnCheatCallback.
    /// </summary>
    void GetCheatTokens()
    {
        if (!JellyServiceLocator.GameConfig.IsDevelopment)
        {
            return;
        }
        CkmClient.Cheat(OnCheatCallback);
    }

    void GetCheatDailyToken()
    {
    }

    /// <summary>
    /// Adds three tokens on success and recalculates stack usability whatever the outcome.
    /// </summary>
    void OnCheatCallback(BaseServerResponse baseServerResponse)
    {
        if (baseServerResponse.IsValid)
        {
            AddCoins(3);
        }
        CoinStack.Usable = CoinCount > 0 && (FreeCoin == null || FreeCoin.gameObject.activeSelf == false);

    }

    private CKMClient CkmClient { get { return JellyServiceLocator.CkmClient; } }
}
