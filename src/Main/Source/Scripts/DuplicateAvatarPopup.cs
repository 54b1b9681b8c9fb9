/*
 * Runs a popup that fills a pirate-credit bar from the old to the new credit total, glows the bar
 * along the way, and on close either claims an avatar or just fades out. Awake subscribes handlers
 * to animation-bus events and to background clicks. Show must then receive a
 * PirateAvatarReceiveSequenceData before any of those events fire, because each later step reads
 * the credit fields it sets. The end of the fade-in starts the tween, each tween value runs
 * UpdateBar, and tween completion fades in the claim button and starts the full-bar glow. Fade-out
 * end destroys the object, and OnDestroy drops every subscription.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MideRel;
using PirateKings.GUI.Popups;
using PirateKings.GUI.Popups.Base;
using PirateKings.GUI.Darkbackground;
using Easing;
using PirateKings;
using PirateKings.Framework.DataTypes;
using PirateKings.Input;
using Assets.Scripts.Web_Service.ServerObjects.Responses;

/// <summary>
/// ValueToTween is required because InitializeMembers fetches it with GetComponent and Awake
/// subscribes to its events right away.
/// </summary>
[RequireComponent (typeof (ValueToTween))]
public class DuplicateAvatarPopup : AbstractPopup
{
    #region Constants
    /// <summary>
    /// The prefix and postfix tags are passed as the format arguments on either side of the credit
    /// amount in the credits-received string.
    /// </summary>
    private const string PREFIX_RICH_TEXT_TAG = "<font=\"MikadoBlack\"><material=\"MikadoBlack SDF Glowing\"><size=130%>";
    private const string POSTFIX_RICH_TEXT_TAG = "</material></font></size>";
    private const string BAR_CURENCY_TXT = "{0}/{1}";
    private const int GLOW_ON_ALPHA = 1;
    private const int GLOW_OFF_ALPHA = 0;
    private const int FILL_SPEED = 1;
    private const float TURN_GLOW_ON_SPEED = 1;
    private const float TURN_GLOW_OFF_SPEED = 0.5f;
    /// <summary>
    /// These thresholds are percentages of fill progress between the start and end credit values,
    /// not of the whole bar; see CurrentFillComplitionPercentage.
    /// </summary>
    private const int TURN_GLOW_ON_PERCENTAGE = 10;
    private const int TURN_GLOW_OFF_PERCENTAGE = 90;
    /// <summary>
    /// This value is compared with the slider value, which is in credits because SetBar sets
    /// maxValue to TotalPirateCredits.
    /// </summary>
    private const int FORWORD_GLOW_EFFECT_START_VALUE = 8;
    /// <summary>
    /// Seconds after Awake during which background clicks are ignored.
    /// </summary>
    private const int ENABLE_TOUCH_AFTER_SECONDS = 2;
    /// <summary>
    /// Seconds to wait after a bar ends full before the glow animator is triggered.
    /// </summary>
    private const int GLOW_ON_AND_OFF_DELAY = 2;
    #endregion

    #region Serialized Fields
    [SerializeField]
    private UnityEngine.UI.Slider _fillSlider;
    [SerializeField]
    private Image _glowEffect;
    [SerializeField]
    private Image _forwordGlowEffect;
    [SerializeField]
    private TextMeshProUGUI _title;
    [SerializeField]
    private UnityEngine.UI.Text _disclaimer;
    [SerializeField]
    private TextMeshProUGUI _creditsRecivedText;
    [SerializeField]
    private TextMeshProUGUI _curency_TXT;
    [SerializeField]
    private Button _claimButton;
    [SerializeField]
    private Button _closeButton;
    [SerializeField]
    private Animator _glowAnimator;
    [SerializeField]
    private GameObject _newAvatarEffectPrefab;
    [SerializeField]
    private Transform _shadowPriate;
    #endregion

    #region Members
    private ValueToTween _valueToTween;
    private Animator _popupAnimator;
    private PirateAvatarReceiveSequenceData _sequenceData;
    /// <summary>
    /// Both percentages are fractions of TotalPirateCredits from 0 to 1, not values from 0 to 100.
    /// </summary>
    private float _currentCredditPercentage;
    private float _updatedCreditPercentage;
    private float _timeAtAwake;
    private bool _isBarFull = false;
    private bool _isGlowing = false;
    /// <summary>
    /// Only ClosePopup sets this flag, and it is passed to InvokeOnDestroyed, so the claim path
    /// destroys the popup with it false.
    /// </summary>
    private bool _closeVignetteOnDestroy = false;
    private bool _popupClosed = false;
    /// <summary>
    /// True when the player has all pirates and these credits fill the bar; the popup then hides
    /// the credits text, shows no claim button and closes without buying.
    /// </summary>
    private bool _cantBuyChest;
    #endregion

    #region Init
    protected void Awake ()
    {
        InitializeMembers ();
        SubscribeToEvents ();
    }

    private void InitializeMembers ()
    {
        // Marks the start of the time window checked in OnVignetteClicked.
        _timeAtAwake = Time.time;
        _popupAnimator = GetComponent<Animator> ();
        _valueToTween = GetComponent<ValueToTween> ();
    }

    private void SubscribeToEvents ()
    {
        _valueToTween.OnValueChanged += UpdateBar;
        _valueToTween.OnTweenComplete += FadeInClaimButton;
        _valueToTween.OnTweenComplete += OnBarFillComplition;

        // Each handler is removed before it is added, so a repeated subscription cannot register
        // it twice.
        JellyServiceLocator.AnimationsEventBus.DuplicateAvatarFadeOutAnimationEnded -= DestroyDuplicatePopup;
        JellyServiceLocator.AnimationsEventBus.DuplicateAvatarFadeOutAnimationEnded += DestroyDuplicatePopup;

        JellyServiceLocator.AnimationsEventBus.RevealDuplicateAvatarAnimationEnded -= FadeOutDuplicatePopup;
        JellyServiceLocator.AnimationsEventBus.RevealDuplicateAvatarAnimationEnded += FadeOutDuplicatePopup;

        JellyServiceLocator.AnimationsEventBus.DuplicateAvatarFadeInAnimationEnded -= FillTheBar;
        JellyServiceLocator.AnimationsEventBus.DuplicateAvatarFadeInAnimationEnded += FillTheBar;

        JellyServiceLocator.AnimationsEventBus.HideDuplicateAvatarAnimationStarted -= OnHideDuplicateAvatarAnimationStarted;
        JellyServiceLocator.AnimationsEventBus.HideDuplicateAvatarAnimationStarted += OnHideDuplicateAvatarAnimationStarted;

        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent -= OnVignetteClicked;
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent += OnVignetteClicked;
    }
    #endregion

    #region Show
    public override void Show (object data)
    {
        JellyServiceLocator.GameplayEventBus.ReportDuplicateAvatarPopupOpened ();
        // A data object of any other type throws InvalidCastException here; the cast has to come
        // before the credit setup that reads it.
        _sequenceData = (PirateAvatarReceiveSequenceData)data;
        InitializeCreditMembers ();
        SetBar ();
        // This reads _updatedCreditPercentage, so it must follow InitializeCreditMembers and
        // precede SetTexts and SetPopupCloseAbility, which read _cantBuyChest.
        _cantBuyChest = _sequenceData.HasAllPirates && _updatedCreditPercentage >= 1;
        SetTexts ();
        SetPopupCloseAbility ();
        LogPopupOpened ();
    }

    private void InitializeCreditMembers ()
    {
        // Example: 40 of 100 credits with 30 added gives 0.4 and 0.7. With 90 held, 90 + 30 is
        // capped at 100, so the updated fraction is 1 and the bar is full.
        _currentCredditPercentage = (float)_sequenceData.PirateCreditsAmount / (float)_sequenceData.TotalPirateCredits;
        long updatedPirateCredits = System.Math.Min (_sequenceData.PirateCreditsAmount + _sequenceData.CreditAdded, _sequenceData.TotalPirateCredits);
        _updatedCreditPercentage = (float)updatedPirateCredits / (float)_sequenceData.TotalPirateCredits;
        _isBarFull = updatedPirateCredits >= _sequenceData.TotalPirateCredits;
    }

    private void FillTheBar ()
    {
        // The tween runs from the old fraction to the new one. Because this runs on fade-in end,
        // the bar keeps its starting value until that animation finishes.
        _valueToTween.Play (_currentCredditPercentage, _updatedCreditPercentage, FILL_SPEED, EaseType.easeOutCubic);
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX (AudioManager.SoundFXType.DuplicateBarFill);
    }
    #endregion

    #region UpdateBar
    private void UpdateBar (float barPercentageValue)
    {
        ChangeBarValue (barPercentageValue);
        ChangeBarGlow (barPercentageValue);
        ChangeBarText ();
    }

    private void ChangeBarValue (float barPercentageValue)
    {
        // Converts the tween fraction back to credits; for example, 0.55 with a maxValue of 100
        // gives 55.
        _fillSlider.value = barPercentageValue * _fillSlider.maxValue;
    }

    private void ChangeBarGlow (float barPercentageValue)
    {
        float barComplitionPercentage = CurrentFillComplitionPercentage (barPercentageValue);
        // The glow turns on only inside the 10–90 band, and only while _isGlowing is false.
        bool turnBarGlowOn = barComplitionPercentage > TURN_GLOW_ON_PERCENTAGE && barComplitionPercentage < TURN_GLOW_OFF_PERCENTAGE && !_isGlowing;
        if (turnBarGlowOn)
        {
            TurnBarGlowOn ();
            return;
        }

        // Past 90 percent the glow turns off only when the bar will not end full, so a bar that
        // reaches full keeps glowing.
        bool turnBarGlowOff = barComplitionPercentage > TURN_GLOW_OFF_PERCENTAGE && _updatedCreditPercentage < 1 && _isGlowing;
        if (turnBarGlowOff)
        {
            TurnBarGlowOff ();
        }
    }

    /// <summary>
    /// Maps the tween value onto 0–100 across the span being filled. With current 0.4 and updated
    /// 0.7, a value of 0.55 gives (0.15 / 0.3) * 100 = 50.
    /// </summary>
    private float CurrentFillComplitionPercentage (float barPercentageValue)
    {
        return ((barPercentageValue - _currentCredditPercentage) / (_updatedCreditPercentage - _currentCredditPercentage)) * 100;
    }

    private void TurnBarGlowOn ()
    {
        _isGlowing = true;
        StartCoroutine (ChangeBarGlowAlpha (GLOW_ON_ALPHA, TURN_GLOW_ON_SPEED));
    }

    private void TurnBarGlowOff ()
    {
        _isGlowing = false;
        StartCoroutine (ChangeBarGlowAlpha (GLOW_OFF_ALPHA, TURN_GLOW_OFF_SPEED));
    }

    /// <summary>
    /// Lerps the glow alpha from its present value toward the target over totalTime seconds, one
    /// step per frame.
    /// </summary>
    private IEnumerator ChangeBarGlowAlpha (float endAlphaValue, float totalTime)
    {
        // Color is a struct, so the changed copy has to be assigned back to the Image on every
        // frame.
        Color glowColor = _glowEffect.color;
        float startAlphaValue = glowColor.a;
        float startTime = Time.time;

        while (Time.time - startTime < totalTime)
        {
            float lerpTime = (Time.time - startTime) / totalTime;
            glowColor.a = Mathf.Lerp (startAlphaValue, endAlphaValue, lerpTime);
            _glowEffect.color = glowColor;

            // The forward glow copies the colour only after the bar has passed 8 credits.
            if (_fillSlider.value > FORWORD_GLOW_EFFECT_START_VALUE)
            {
                _forwordGlowEffect.color = glowColor;
            }

            yield return null;
        }
    }

    /// <summary>
    /// maxValue is set before value so the slider does not clamp the starting credits against an
    /// older maximum.
    /// </summary>
    private void SetBar ()
    {
        _fillSlider.maxValue = _sequenceData.TotalPirateCredits;
        _fillSlider.value = _sequenceData.PirateCreditsAmount;
        ChangeBarText ();
    }

    private void ChangeBarText ()
    {
        // This is an exact float comparison; the full label replaces the count only when value
        // equals maxValue exactly.
        bool barFillValueEqualBarMaxFilValue = _fillSlider.value.Equals (_fillSlider.maxValue);

        // "N0" formats each number with group separators and no decimals, for example
        // "1,250/2,000" under a culture that uses commas.
        string barCurencyString = string.Format (BAR_CURENCY_TXT, _fillSlider.value.ToString ("N0"), _fillSlider.maxValue.ToString ("N0"));

        _curency_TXT.text = barFillValueEqualBarMaxFilValue
                          ? PirateKingStrings.DuplicatePopup.DuplicateBarFull
                          : barCurencyString;
    }

    private void BarGlowOnAndOff ()
    {
        StartCoroutine (BarGlowOnAndOffWithDelay ());
    }

    /// <summary>
    /// Runs on tween completion; only a bar that ends full plays the full sound and schedules the
    /// glow animator.
    /// </summary>
    private void OnBarFillComplition ()
    {
        if (_updatedCreditPercentage < 1)
        {
            return;
        }

        BarGlowOnAndOff ();
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX (AudioManager.SoundFXType.DuplicateBarFull);
    }

    private IEnumerator BarGlowOnAndOffWithDelay ()
    {
        yield return new WaitForSeconds (GLOW_ON_AND_OFF_DELAY);
        _glowAnimator.enabled = true;
        _glowAnimator.SetTrigger ("GlowOnAndOff");
    }
    #endregion

    #region IsPressed Events
    /// <summary>
    /// Logs the open event a second time, then the chest-received event, and then closes.
    /// </summary>
    public void OnClaimButtonPressed ()
    {
        LogPopupOpened ();
        LogRecivedChest ();
        Close ();
    }

    /// <summary>
    /// Also runs on tween completion; the claim button fades in only when the bar ends full and the
    /// player can still buy.
    /// </summary>
    private void FadeInClaimButton ()
    {
        if (_cantBuyChest || _updatedCreditPercentage < 1)
        {
            return;
        }

        Animator claimButtonAnimator = _claimButton.GetComponent<Animator> ();
        claimButtonAnimator.SetTrigger ("FadeButtonIn");
    }

    public void OnExitButtonPressed ()
    {
        Close ();
    }

    private void OnVignetteClicked ()
    {
        // Clicks within ENABLE_TOUCH_AFTER_SECONDS of Awake return early and keep the
        // subscription, so a later click can still close the popup.
        bool passedLessThenTwoSecondsFromPopupOpen = (Time.time - _timeAtAwake) < ENABLE_TOUCH_AFTER_SECONDS;
        if (passedLessThenTwoSecondsFromPopupOpen)
        {
            return;
        }

        // Unsubscribes before closing, so further background clicks do not reach Close.
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent -= OnVignetteClicked;
        Close ();
    }
    #endregion

    #region PopupClose
    /// <summary>
    /// A repeated call returns false. The first call takes the claim path when the bar is full and
    /// buying is possible, otherwise the plain close, and then logs the close.
    /// </summary>
    protected override bool Close ()
    {
        if (_popupClosed)
        {
            return false;
        }

        _popupClosed = true;

        if (_isBarFull && !_cantBuyChest)
        {
            CloseAndClaim ();
        }
        else
        {
            ClosePopup ();
        }

        LogPopupClosed ();
        return true;
    }

    /// <summary>
    /// This path does not fade out directly. The reveal-end event runs FadeOutDuplicatePopup,
    /// subscribed in Awake, and PlayVortexEffect, subscribed here; fade-out end then destroys the
    /// popup.
    /// </summary>
    private void CloseAndClaim ()
    {
        JellySingletonHolder<FXManager, FXManager>.Instance.HideDuplicate ();
        JellyServiceLocator.PirateAvatarController.BuyAvatar ((BuyPirateAvatarResponse response) => { });
        JellyServiceLocator.AnimationsEventBus.RevealDuplicateAvatarAnimationEnded -= PlayVortexEffect;
        JellyServiceLocator.AnimationsEventBus.RevealDuplicateAvatarAnimationEnded += PlayVortexEffect;
    }

    /// <summary>
    /// Marks the vignette to close on destroy, ends the avatar-bought sequence and starts the
    /// fade-out immediately.
    /// </summary>
    private void ClosePopup ()
    {
        _closeVignetteOnDestroy = true;
        JellySingletonHolder<FXManager, FXManager>.Instance.EndAvatarBoughtSequence ();
        InputLockObject inputLockObject = JellyServiceLocator.InputManager.LockInput (
            new InputLockRequest (InputMode.None, this.name, "closing popup", false));
        JellyServiceLocator.InputManager.UnlockInput (inputLockObject);
        FadeOutDuplicatePopup ();
    }

    /// <summary>
    /// When the bar will be full and buyable, this hides the close button and drops the
    /// background-click handler, leaving the claim button as the way out.
    /// </summary>
    private void SetPopupCloseAbility ()
    {
        if (_updatedCreditPercentage < 1f || _cantBuyChest)
        {
            return;
        }

        _closeButton.gameObject.SetActive (false);
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent -= OnVignetteClicked;
    }

    private void LogPopupClosed ()
    {
        AnalyticsManager.LogPopupClosed (
            MessagePopup.PopupType.DuplicateAvatarReceived,
            AnalyticsManager.ExtraData.PopupClosed,
            PopupTrigger.Chest,
            _sequenceData.ChestID,
            string.Empty,
            string.Empty,
            -1,
            string.Empty);
    }

    private void LogPopupOpened ()
    {
        AnalyticsManager.LogPopupOpened (
            MessagePopup.PopupType.DuplicateAvatarReceived,
            PopupTrigger.Chest,
            _sequenceData.ChestID,
            string.Empty,
            string.Empty,
            -1,
            string.Empty,
            1);
    }

    /// <summary>
    /// Chest id, chest type and avatar come from the sequence data; the price is read from the
    /// avatar controller's current chest button data.
    /// </summary>
    private void LogRecivedChest ()
    {
        RecivedChest recivedChestData = new RecivedChest ()
        {
            PrizeType = AnalyticsManager.PrizeType.Avatar,
            PrizeAmount = (long?)1,
            ChestID = _sequenceData.ChestID,
            ChestType = _sequenceData.ChestType.ToString (),
            ChestPrice = JellyServiceLocator.PirateAvatarController.ChestButtonData.Price,
            ChestTrigger = AnalyticsManager.GetChestTriggerFromOrigin (_sequenceData.Origin),
            AvatarName = _sequenceData.PirateAvatar,
            IsAvatarDuplicate = !_sequenceData.IsNew,
            AvatarCreditsGained = _sequenceData.CreditAdded,
            AvatarCreditsClaimed = _sequenceData.PirateCreditsAmount,
            TotalAvatarCredits = _sequenceData.PirateCreditsAmount
        };

        AnalyticsManager.LogReceivedChest (recivedChestData);
    }

    private void SetTexts ()
    {
        SetCreditsReceivedText (_sequenceData.CreditAdded);
        SetTitleText ();
        SetDisclaimerText ();
    }

    /// <summary>
    /// When buying is not possible, the credits text is hidden instead of being filled.
    /// </summary>
    private void SetCreditsReceivedText (long credditsAdded)
    {
        if (_cantBuyChest)
        {
            _creditsRecivedText.gameObject.SetActive (false);
            return;
        }

        _creditsRecivedText.text = string.Format (PirateKingStrings.DuplicatePopup.DuplicateAvatarCreditsReceived,
                                                  PREFIX_RICH_TEXT_TAG,
                                                  credditsAdded,
                                                  POSTFIX_RICH_TEXT_TAG);
    }

    private void SetTitleText ()
    {
        _title.text = PirateKingStrings.DuplicatePopup.DuplicateAvatarPopupTitle;
    }

    private void SetDisclaimerText ()
    {
        if (_cantBuyChest)
        {
            _disclaimer.text = PirateKingStrings.DuplicatePopup.DuplicateAllAvatarsCollected;
            return;
        }

        _disclaimer.text = PirateKingStrings.DuplicatePopup.DuplicateAvatarPopupDisclaimer;
    }
    #endregion

    #region ChestHidden
    private void SwitchTexturesToUniqueAvatar ()
    {
        JellySingletonHolder<FXManager, FXManager>.Instance.SetAvatarTextureForClaim ();
    }

    private void OnHideDuplicateAvatarAnimationStarted ()
    {
        SwitchTexturesToUniqueAvatar ();
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX (AudioManager.SoundFXType.DuplicateBucketAppear);
    }

    private void PlayVortexEffect ()
    {
        // The effect is parented under _shadowPriate with worldPositionStays false, so its local
        // position, rotation and scale are kept.
        GameObject vortexEffectPopup = Instantiate (_newAvatarEffectPrefab);
        vortexEffectPopup.transform.SetParent (_shadowPriate.transform, false);
    }

    private void FadeOutDuplicatePopup ()
    {
        _popupAnimator.SetTrigger ("FadeOut");
    }
    #endregion

    /// <summary>
    /// Runs on fade-out end; destroying the object then runs OnDestroy.
    /// </summary>
    private void DestroyDuplicatePopup ()
    {
        Destroy (gameObject);
    }

    /// <summary>
    /// Removes every bus and background handler, including PlayVortexEffect, which only the claim
    /// path adds; removing a handler that was never added does nothing.
    /// </summary>
    protected override void OnDestroy ()
    {
        UnRegisterFromOnBackClicked ();
        InvokeOnDestroyed (_closeVignetteOnDestroy);

        JellyServiceLocator.AnimationsEventBus.DuplicateAvatarFadeOutAnimationEnded -= DestroyDuplicatePopup;
        JellyServiceLocator.AnimationsEventBus.RevealDuplicateAvatarAnimationEnded -= FadeOutDuplicatePopup;
        JellyServiceLocator.AnimationsEventBus.RevealDuplicateAvatarAnimationEnded -= PlayVortexEffect;
        JellyServiceLocator.AnimationsEventBus.DuplicateAvatarFadeInAnimationEnded -= FillTheBar;
        JellyServiceLocator.AnimationsEventBus.HideDuplicateAvatarAnimationStarted -= OnHideDuplicateAvatarAnimationStarted;
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.OnBackgroundClickedEvent -= OnVignetteClicked;
    }
}
