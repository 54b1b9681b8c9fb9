/*
 * Serves as the base for the dedicated message popups. Subclasses fill their content through
 * InternalShow, and this class runs the show sequence, closing, analytics and out-of-spins
 * follow-ups. Show marks the popup as initializing and calls InternalShow, closing with Error if
 * that returns false. Otherwise it runs the base show, fades in and plays the scale tween. Close
 * is ignored until initialization ends. After that it reports and logs the close, runs the
 * out-of-spins handling and starts the fade-out, and OnFadedOut then raises OnPopupClosed and
 * shows the queued popups.
 */
namespace PirateKings.GUI.Side_Menu.MessagePopups
{
  using System;
  using System.Collections;


  using UnityEngine;

  using MideRel;


  [RequireComponent(typeof(ValueToTween))]
  public abstract class AbstractMessagePopup : Popup
  {
    [SerializeField]
    private GUIFader _fadingObject;

    public event Action OnPopupClosed;

    public MessagePopup.PopupType CurrentPopupType { get; private set; }

    private ValueToTween _scalingTween;
    private Transform _transform;
    private Vector3 _currentScale;
    /// <summary>
    /// This is true from the start of Show until the tween starts. Close returns immediately while
    /// it is set, so close requests during the fade-in are dropped.
    /// </summary>
    private bool _isShowInitializing;

    #region MonoBehaviour

    /// <summary>
    /// Caches the tween, transform and starting scale once, after the base Awake has run.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();

      _scalingTween = GetComponent<ValueToTween>();
      _scalingTween.OnValueChanged = OnScaleTweenValueChanged;

      _transform = transform;
      _currentScale = _transform.localScale;
    }

    #endregion

    /// <summary>
    /// Subclasses fill the popup from param and return false to abort the show.
    /// </summary>
    protected abstract bool InternalShow(params object[] param);

    /// <summary>
    /// When open, this closes through CloseClicked and returns true. When already closed, it
    /// returns false and does nothing.
    /// </summary>
    protected override bool GotCloseEvent()
    {
      if (!IsOpen)
      {
        return false;
      }

      CloseClicked();

      return true;
    }

    private void OnScaleTweenValueChanged(float currentValue)
    {
      _currentScale.x = _currentScale.y = currentValue;
      _transform.localScale = _currentScale;
    }

    public IEnumerator Show(MessagePopup.PopupType popupType, bool disableInput, float showTime = -1.0f, params object[] param)
    {
      CurrentPopupType = popupType;
      _isShowInitializing = true;
      gameObject.SetActive(true);
      bool wasShowValid = InternalShow(param);

      // The flag is cleared first, because Close would otherwise ignore this error close.
      if (!wasShowValid)
      {
        _isShowInitializing = false;
        Close(AnalyticsManager.ExtraData.Error);
        yield break;
      }

      yield return BaseShowCaller(disableInput, showTime);

      yield return StartCoroutine(_fadingObject.FadeIn());

      // If the tween throws, the popup snaps to unit scale so it is still shown at full size.
      try
      {
        _scalingTween.Play(0.5f, 1.0f, 0.2f, Easing.EaseType.EaseOutBack);
      }
      catch
      {
        transform.localScale = Vector3.one;
      }

      _isShowInitializing = false;
    }

    public void Close(AnalyticsManager.ExtraData actionTaken, AnalyticsPopupData analyticsPopupData = null)
    {
      if (_isShowInitializing)
      {
        return;
      }

      JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();

      LogAbstractMessagePopupClosed(actionTaken, analyticsPopupData);

      OnCloseOutOfSpinsPopup(actionTaken);

      _fadingObject.FadeOut(fadedOut: OnFadedOut);
      Close();
    }

    /// <summary>
    /// Runs only for OutOfSpins. It cancels any pending UpdateNextSpinTime invoke on this component
    /// and notifies the tutorial. With Facebook logged in and the funnel disabled, it shows the
    /// invite popup unless spins were bought or everyone was already invited. Otherwise it clears
    /// the input modal unless spins were bought.
    /// </summary>
    private void OnCloseOutOfSpinsPopup(AnalyticsManager.ExtraData actionTaken)
    {
      if (CurrentPopupType != MessagePopup.PopupType.OutOfSpins)
      {
        return;
      }

      CancelInvoke("UpdateNextSpinTime");

      TutorialManager.Instance.OnSpinsPopupClosed();

      bool isOutOfSpinsFunnelEnabled = LoginResponseContainer.LoginResponse.Variables.is_out_of_spins_funnel_enabled;

      if (JellyServiceLocator.PirateKingsFacebook.IsLoggedIn && !isOutOfSpinsFunnelEnabled)
      {
        if (actionTaken != AnalyticsManager.ExtraData.BuySpins && !InvitePopup.Instance.DidInviteAll)
        {
          // The invite coroutine is started on a helper object rather than this popup, so it does
          // not depend on this popup staying active.
          MideRel.Utils.JBMonoHelper.HelperGameObject.StartCoroutine(InvitePopup.Instance.Show(AnalyticsManager.ExtraData.OutOfSpinsPopup, true, PopupTrigger.OOSInvite));
        }
      }
      else if (actionTaken != AnalyticsManager.ExtraData.BuySpins)
      {
        JellyServiceLocator.InputManager.ClearModal();
      }
    }

    /// <summary>
    /// Without stored data, the close is logged with the type, the action and default values. With
    /// data, that data is logged as is.
    /// </summary>
    private void LogAbstractMessagePopupClosed(AnalyticsManager.ExtraData actionTaken, AnalyticsPopupData analyticsPopupData)
    {
      if (analyticsPopupData == null)
      {
        AnalyticsManager.LogPopupClosed(CurrentPopupType, actionTaken, PopupTrigger.None, -1, string.Empty, string.Empty, -1, string.Empty);
      }
      else
      {
        AnalyticsManager.LogPopupClosed(analyticsPopupData);
      }
    }

    private void OnFadedOut()
    {
      base.Close();

      if (OnPopupClosed != null)
      {
        OnPopupClosed();
      }

      // The funnel flag only gates the out-of-spins follow-up; queued popups are shown in either
      // case.
      bool isOutOfSpinsFunnelEnabled = LoginResponseContainer.LoginResponse.Variables.is_out_of_spins_funnel_enabled;

      if (!isOutOfSpinsFunnelEnabled)
      {
        HandleOutOfSpinsPopupClosed();
      }
      GUIManager.Instance.ShowQueuedPopups();
    }

    /// <summary>
    /// A player who is not logged in gets the Facebook connect popup. A logged-in player without
    /// friends permission gets the permission request, and otherwise nothing is shown.
    /// </summary>
    private void HandleOutOfSpinsPopupClosed()
    {
      if (CurrentPopupType != MessagePopup.PopupType.OutOfSpins)
      {
        return;
      }

      if (!JellyServiceLocator.PirateKingsFacebook.IsLoggedIn)
      {
        GUIManager.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Connect, PopupTrigger.OutOfSpins);
      }
      else
      {
        if (!JellyServiceLocator.PirateKingsFacebook.IsFriendsPermissionGranted)
        {
          GUIManager.Instance.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.ProvideFriendsPermissions, PopupTrigger.OutOfSpins);
        }
      }
    }

    private Coroutine BaseShowCaller(bool disableInput, float showTime)
    {
      return StartCoroutine(base.Show(disableInput, showTime));
    }

    public virtual void CloseClicked()
    {
      JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();
      Close(AnalyticsManager.ExtraData.PopupClosed);
    }

    /// <summary>
    /// OutOfSpins starts the purchase without closing. OutOfCash closes with BuyCash, while
    /// SessionExpired and any other type close with Error.
    /// </summary>
    public void ConfirmAction()
    {
      AnalyticsManager.ExtraData extraData = AnalyticsManager.ExtraData.Error;

      switch (CurrentPopupType)
      {
        case MessagePopup.PopupType.OutOfSpins:
          GUIManager.Instance.BuyOutOfSpinsItem();
          return;

        case MessagePopup.PopupType.OutOfCash:
          extraData = AnalyticsManager.ExtraData.BuyCash;
          GUIManager.Instance.BuyCash();
          break;

        case MessagePopup.PopupType.SessionExpired:
          GameManager.Instance.Relogin();
          break;
      }

      Close(extraData);
    }
  }
}
