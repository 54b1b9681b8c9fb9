/*
 * Runs a shared message popup that either hands a type off to a dedicated child popup (out of
 * spins, out of cash, rating, session expired) or shows its own layout. Initialize must run first:
 * it caches the starting title, text and close-button layout that Reset later restores, hooks the
 * scale tween and leaves the object inactive. Show records the type. For a handed-off type it
 * starts the child's Show coroutine. For the others, and after the rating child, it runs the base
 * show, fades in and plays the scale tween. Close hides every child and either delegates to the
 * child or fades this popup out. OnFadedOut then resets the layout, fires OnPopupClosed and moves
 * on to the next popup.
 */
using System;
using System.Collections;

using UnityEngine;

using PirateKings.GUI.Side_Menu.MessagePopups;



using MideRel;


/// <summary>
/// Initialize fetches ValueToTween with GetComponent, so this attribute guarantees it is present.
/// </summary>
[RequireComponent(typeof(ValueToTween))]
public class MessagePopup : Popup
{
  /// <summary>
  /// Each child popup is hidden in Initialize and again at the start of Close.
  /// </summary>
  [SerializeField]
  private OutOfSpinsMessagePopup _outOfSpinsMessagePopup;

  [SerializeField]
  private OutOfCashMessagePopup _outOfCashMessagePopup;
  
  [SerializeField]
  private RatingPopup _ratingPopup;

  [SerializeField]
  private SessionExpiredMessagePopup _sessionExpiredMessagePopup;

  /// <summary>
  /// Show fully hands off only OutOfSpins, OutOfCash and SessionExpired. Rating runs its child and
  /// then the generic path, and every other value takes only the generic path.
  /// </summary>
  public enum PopupType
  {
    ConnectToFacebook,
    FacebookConnected,
    FacebookDisconnect,
    FacebookInvite,
    OutOfCash,
    OutOfCashTheft,
    OutOfSpins,
    Rating,
    GetIncentiveOffers,
    SessionExpired,
    GotVideoLimit,
    AvatarReceived,
    FB_FriendPermissions,
    DuplicateAvatarReceived,
    NoVideosAvailable,
    RewardedVideo,
    PromotionUpsell,
    PromotionStore,
    TournamentPrize,
    TutorialEndPrize,
    GetIncentiveOffers_BottleRewardedVideoCapReached,
    NoMoreVideo,
    NothingAtTheMoment
  }

  /// <summary>
  /// Set at the start of Show and read by ConfirmAction, Close and OnFadedOut to pick a branch. It
  /// keeps the last shown value after closing.
  /// </summary>
  public PopupType CurrentPopupType { get; private set; }

  public exSpriteFont Amount;
  public GameObject Beams;
  public exSpriteFont ButtonText;
  public DynamicButton CancelButton;
  public DynamicButton CloseBigButton;
  public DynamicButton ConfirmButton;
  public DynamicButton FacebookButton;
  public Vector3 CashAmountPosition;
  public Vector3 CashAmountScale;
  public Vector3 CashIconPosition;
  public Color CashOutlineColor;
  public Color CashTextBotColor;
  public Color CashTextTopColor;
  public tk2dSprite FacebookBanner;
  public GameObject FacebookIcons;
  public exSpriteFont FbConnectWinAmount;
  public GUIFader FadingObject;
  public tk2dSprite Icon;
  public GameObject LimitedOffer;
  public UIButton PurchaseButton;
  public GameObject PurchaseContainer;
  public GameObject RatingPopup;
  public FinishIslandPopup FinishIslandPopup;
  public Vector3 SpinAmountPosition;
  public Vector3 SpinAmountScale;
  public Vector3 SpinIconPosition;
  public Vector3 OutOfCashTheftIconPosition;
  public Vector3 OutOfCashTheftTextPosition;
  public Vector3 OutOfCashTheftTitlePosition;
  public exBitmapFont OutOfCashTheftTitleFont;
  public exBitmapFont OutOfCashTheftTextFont;
  public Vector3 OutOfCashTheftButtonPosition;
  public Vector3 OutOfCashTheftButtonScale;
  public Color SpinOutlineColor;
  public Color SpinTextColor;
  public exSpriteFont SpinWaitTime;
  public tk2dSprite SuccessBanner;
  public exSpriteFont Text;
  public exSpriteFont Title;
  public Vector3 TitlePositionWithBanner;

  private readonly Vector2 _connectedFontSize = new Vector2(0.9f, 0.9f);

  public float BeamRotationSpeed = 5.0f;
  public Vector3 TitleConnectedScale = new Vector3(0.8f, 0.8f, 0.8f);

  public float TitleSizeBig = 1f;
  public float TitleSizeMedium = 0.8f;
  public float TitleSizeSmall = 0.6f;
  public float TitleConterYOffset = 73.0f;

  private readonly Vector3 _buttonScaleBig = new Vector3(1.2f, 1.2f);

  /// <summary>
  /// Captured once in Initialize and written back by Reset each time the popup finishes fading out.
  /// </summary>
  private Vector3 _initialBigCloseButtonPosition;
  private Vector3 _initialBigCloseButtonScale;
  private Vector3 _initialTitlePosition;
  private Vector3 _initialTextPosition;
  private exBitmapFont _initialTextFont;
  private exBitmapFont _initialTitleFont;
  private readonly Vector2 _tryAgainTextScale = new Vector2(0.7f, 0.7f);

  /// <summary>
  /// Keeps the original z scale, because the tween callback overwrites only x and y.
  /// </summary>
  private Vector3 _currentScale;
  private ValueToTween _scalingTween;
  private Transform _transform;
  private Transform _beamsTranform;
  /// <summary>
  /// OnPopupClosing fires in Close before the fade, and OnPopupClosed fires after it. Neither fires
  /// for the types whose Close returns early to a child.
  /// </summary>
  public Action OnPopupClosing;
  public Action OnPopupClosed;


  /// <summary>
  /// The captures must come before Reset, since Reset writes these fields back onto the title, text
  /// and close button. The method ends with the object inactive, so Show has to activate it again.
  /// </summary>
  public void Initialize()
  {
    _initialBigCloseButtonPosition = CloseBigButton.transform.localPosition;
    _initialBigCloseButtonScale = CloseBigButton.transform.localScale;
    _initialTitlePosition = Title.transform.localPosition;
    _initialTextPosition = Text.transform.localPosition;
    _initialTextFont = Text.fontInfo;
    _initialTitleFont = Title.fontInfo;

    _transform = transform;
    _currentScale = _transform.localScale;

    _scalingTween = GetComponent<ValueToTween>();
    _scalingTween.OnValueChanged = OnScaleTweenValueChanged;

    _beamsTranform = Beams.transform;

    // The "N0" format adds group separators and no decimals, so a bonus of 5000 shows as "+5,000"
    // in a culture that groups with commas.
    FbConnectWinAmount.text = string.Format("+{0}", LoginResponseContainer.LoginResponse.Variables.fb_connect_cash_bonus.ToString("N0"));

    ConfirmButton.Initialize();
    CancelButton.Initialize();
    Reset();

    _outOfSpinsMessagePopup.gameObject.SetActive(false);
    _outOfCashMessagePopup.gameObject.SetActive(false);
    _ratingPopup.gameObject.SetActive(false);
    _sessionExpiredMessagePopup.gameObject.SetActive(false);
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Applies the tweened value uniformly to x and y. For example, a value of 0.75 gives a local
  /// scale of (0.75, 0.75, original z).
  /// </summary>
  private void OnScaleTweenValueChanged(float currentValue)
  {
    _currentScale.x = _currentScale.y = currentValue;
    _transform.localScale = _currentScale;
  }

  /// <summary>
  /// Returns the popup to its base layout by restoring the fonts, positions and unit title scale,
  /// hiding every optional element and keeping Title and Text active. The activeSelf checks only
  /// skip SetActive calls that would change nothing.
  /// </summary>
  private void Reset()
  {
    Text.fontInfo = _initialTextFont;
    Title.fontInfo = _initialTitleFont;
    Title.transform.localPosition = _initialTitlePosition;
    Title.scale = Vector3.one;
    Text.transform.localPosition = _initialTextPosition;

    CloseBigButton.transform.localPosition = _initialBigCloseButtonPosition;
    CloseBigButton.transform.localScale = _initialBigCloseButtonScale;

    if (SuccessBanner.gameObject.activeSelf)
    {
      SuccessBanner.gameObject.SetActive(false);
    }

    if (!Title.gameObject.activeSelf)
    {
      Title.gameObject.SetActive(true);
    }

    if (FacebookBanner.gameObject.activeSelf)
    {
      FacebookBanner.gameObject.SetActive(false);
    }

    if (Beams.gameObject.activeSelf)
    {
      Beams.SetActive(false);
    }

    if (FacebookIcons.gameObject.activeSelf)
    {
      FacebookIcons.gameObject.SetActive(false);
    }

    if (ConfirmButton.gameObject.activeSelf)
    {
      ConfirmButton.gameObject.SetActive(false);
    }

    if (FacebookButton.gameObject.activeSelf)
    {
      FacebookButton.gameObject.SetActive(false);
    }

    if (CancelButton.gameObject.activeSelf)
    {
      CancelButton.gameObject.SetActive(false);
    }

    if (!Text.gameObject.activeSelf)
    {
      Text.gameObject.SetActive(true);
    }

    if (PurchaseContainer.activeSelf)
    {
      PurchaseContainer.SetActive(false);
    }

    if (LimitedOffer.activeSelf)
    {
      LimitedOffer.SetActive(false);
    }

    if (Amount.gameObject.activeSelf)
    {
      Amount.gameObject.SetActive(false);
    }

    if (SpinWaitTime.gameObject.activeSelf)
    {
      SpinWaitTime.gameObject.SetActive(false);
    }

    if (Icon.gameObject.activeSelf)
    {
      Icon.gameObject.SetActive(false);
    }

    if (RatingPopup.activeSelf)
    {
      RatingPopup.SetActive(false);
    }

    if (FinishIslandPopup.gameObject.activeSelf)
    {
      FinishIslandPopup.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Hides the big close button, then commits Text and Title so that any text or font changes made
  /// beforehand are rebuilt.
  /// </summary>
  private void SetMessageType(PopupType popupType, params object[] param)
  {
    CloseBigButton.gameObject.SetActive(false);
    switch (popupType)
    {
      case PopupType.OutOfSpins:
        break;

      case PopupType.OutOfCash:
        break;

      case PopupType.OutOfCashTheft:
        break;

      case PopupType.Rating:
        break;

      case PopupType.SessionExpired:
        break;
    }

    Text.Commit();
    Title.Commit();
  }

  #region IModal

  protected override void SetModals()
  {
  }

  #endregion

  #region Popup

  /// <summary>
  /// Always returns false, so this popup never reports a close event as handled. The abstract base
  /// instead closes itself while open.
  /// </summary>
  protected override bool GotCloseEvent()
  {
    return false;
  }

  /// <summary>
  /// This is a coroutine, so callers must start it or yield on it. The values in param are
  /// forwarded unchanged to the child popups.
  /// </summary>
  public IEnumerator Show(PopupType popupType, bool disableInput, PopupTrigger trigger = PopupTrigger.None, float showTime = -1.0f, params object[] param)
  {
    CurrentPopupType = popupType;
    TraceLogPopupType(popupType);
    gameObject.SetActive(true);

    // IsOpen becomes true even on the handed-off paths. Only Close sets it back to false.
    IsOpen = true;

    switch (popupType)
    {
      case PopupType.OutOfSpins:

        // The trigger is stored in the child's analytics data, which Close passes back when
        // logging. Unlike the other handed-off cases, no open event is logged here.
        _outOfSpinsMessagePopup._analyticsPopupData.PopupTrigger = trigger;

        yield return StartCoroutine(_outOfSpinsMessagePopup.Show(popupType, disableInput, showTime, param));

        // yield break skips the generic fade-in and tween, because the child popup runs its own.
        yield break;

      case PopupType.OutOfCash:

        _outOfCashMessagePopup._analyticsPopupData.PopupTrigger = trigger;
        AnalyticsManager.LogPopupOpened(CurrentPopupType, trigger, -1, string.Empty, string.Empty, -1, string.Empty, 1);

        yield return StartCoroutine(_outOfCashMessagePopup.Show(popupType, disableInput, showTime, param));

        yield break;

      case PopupType.Rating:

        _ratingPopup._analyticsPopupData.PopupTrigger = trigger;
        AnalyticsManager.LogPopupOpened(CurrentPopupType, trigger, -1, string.Empty, string.Empty, -1, string.Empty, 1);

        yield return StartCoroutine(_ratingPopup.Show());

        // break rather than yield break, so once the rating child's Show finishes, this popup also
        // runs the base show, the fade-in and the scale tween.
        break;

      case PopupType.SessionExpired:

        AnalyticsManager.LogPopupOpened(CurrentPopupType, trigger, -1, string.Empty, string.Empty, -1, string.Empty, 1);

        yield return StartCoroutine(_sessionExpiredMessagePopup.Show(popupType, disableInput, showTime, param));

        yield break;
    }

    // Order matters here: the base show, then the fade-in, then SetMessageType, then the
    // EaseOutBack scale tween, whose values reach localScale through OnScaleTweenValueChanged.
    yield return BaseShowCaller(disableInput, showTime);

    yield return StartCoroutine(FadingObject.FadeIn());

    SetMessageType(popupType, param);
    _scalingTween.Play(0.5f, 1.0f, 0.2f, Easing.EaseType.EaseOutBack);
  }

  /// <summary>
  /// Any exception from the trace log is swallowed, so a logging failure never stops the popup from
  /// opening.
  /// </summary>
  private void TraceLogPopupType(PopupType popupType)
  {
    try
    {
      JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Opening message popup of type: {0}", popupType), "Main");
    }
    catch
    {
    }
  }

  /// <summary>
  /// Starts the base Popup show as a coroutine on this component, so Show can yield on it.
  /// </summary>
  private Coroutine BaseShowCaller(bool disableInput, float showTime)
  {
    return StartCoroutine(base.Show(disableInput, showTime));
  }

  #endregion

  /// <summary>
  /// OutOfSpins starts the purchase and returns without closing. OutOfCash closes with BuyCash.
  /// SessionExpired triggers a relogin and closes with Error, as does any other type.
  /// </summary>
  public void ConfirmAction()
  {
    AnalyticsManager.ExtraData extraData = AnalyticsManager.ExtraData.Error;

    switch (CurrentPopupType)
    {
      case PopupType.OutOfSpins:
        GUIManager.Instance.BuyOutOfSpinsItem();
        return;

      case PopupType.OutOfCash:
        extraData = AnalyticsManager.ExtraData.BuyCash;
        GUIManager.Instance.BuyCash();
        break;

      case PopupType.SessionExpired:
        GameManager.Instance.Relogin();
        break;
    }

    Close(extraData);
  }

  public void Close(AnalyticsManager.ExtraData actionTaken)
  {
    IsOpen = false;
    // All four children are hidden whatever the current type, before one of them is asked to
    // close.
    _outOfSpinsMessagePopup.gameObject.SetActive(false);
    _outOfCashMessagePopup.gameObject.SetActive(false);
    _ratingPopup.gameObject.SetActive(false);
    _sessionExpiredMessagePopup.gameObject.SetActive(false);

    switch (CurrentPopupType)
    {
      case PopupType.OutOfSpins:

        // Passing the stored analytics data lets the close log carry the trigger recorded in Show.
        _outOfSpinsMessagePopup.Close(actionTaken, _outOfSpinsMessagePopup._analyticsPopupData);

        // These returns skip OnPopupClosing and this popup's own fade-out, leaving the finish to
        // the child.
        return;

      case PopupType.OutOfCash:

        _outOfCashMessagePopup.Close(actionTaken);

        return;

      case PopupType.Rating:

        _ratingPopup.Close();
        // Rating falls through after closing its child, so this popup also notifies OnPopupClosing
        // and fades out.
        break;

      case PopupType.SessionExpired:

        _sessionExpiredMessagePopup.Close(actionTaken);

        return;
    }

    if (OnPopupClosing != null)
    {
      OnPopupClosing();
    }

    // OnFadedOut runs once the fade-out completes, so the reset and follow-up popups wait for the
    // animation.
    FadingObject.FadeOut(fadedOut: OnFadedOut);
  }

  /// <summary>
  /// Resets the layout and closes the base popup before notifying listeners. It then shows the
  /// Facebook connect popup after OutOfSpins when the player is not logged in, and otherwise shows
  /// the queued popups.
  /// </summary>
  private void OnFadedOut()
  {
    Reset();
    base.Close();

    if (OnPopupClosed != null)
    {
      OnPopupClosed();
    }


    if (CurrentPopupType == PopupType.OutOfSpins && !JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
    {
      GUIManager.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Connect, PopupTrigger.OutOfSpins);
    }
    else
    {
      GUIManager.Instance.ShowQueuedPopups();
    }
  }

  private void UpdateNextSpinTime()
  {
    TimeSpan nextSpinTime = GameManager.Instance.NextSpinTime;

    // Minutes and Seconds are TimeSpan components, so 00:00:02 closes the popup as canceled while
    // 00:01:02 does not.
    if (nextSpinTime.Minutes == 0 && nextSpinTime.Seconds < 3)
    {
      Close(AnalyticsManager.ExtraData.PopupCanceled);
    }
  }

  #region IModal

  /// <summary>
  /// Cancel and close differ only in the analytics value they record.
  /// </summary>
  private void CancelClicked()
  {
    Close(AnalyticsManager.ExtraData.PopupCanceled);
  }

  private void CloseClicked()
  {
    Close(AnalyticsManager.ExtraData.PopupClosed);
  }

  #endregion

  #region MonoBehaviour

  /// <summary>
  /// Transform.Rotate takes degrees, so a BeamRotationSpeed of 5 turns the beams 5 degrees per
  /// second around z while they are active.
  /// </summary>
  protected void Update()
  {
    if (Beams.activeSelf)
    {
      _beamsTranform.Rotate(0f, 0f, BeamRotationSpeed * Time.deltaTime);
    }
  }

  #endregion
}
