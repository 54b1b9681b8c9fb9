/*
 * Turns the Escape key into a back action that tries handlers in a fixed order. Update is driven
 * by the helper object's per-frame event and, while enabled, calls OnEscape when the key is
 * released. OnEscape stops at the first step that handles the press: popup close handlers, then
 * menu close handlers, then a transition back to the wheel view, and finally the exit-application
 * popup.
 */
using PirateKings.Framework;
using PirateKings.Framework.Services;
using System;
using MideRel;
using MideRel.Logs;
using MideRel.Utils;

public class AndroidInputManager : IDisposable
{
  private bool _isEnabled;

  public AndroidInputManager()
  {
    JBMonoHelper.HelperGameObject.OnUpdateFrame -= this.Update;
    // This class is not a MonoBehaviour, so it gets frame updates by subscribing to the helper's
    // event.
    JBMonoHelper.HelperGameObject.OnUpdateFrame += this.Update;
    IsExitPopupEnabled = true;

    Enable();
  }

  public bool IsExitPopupEnabled { get; set; }

  public event Func<bool> OnClosePopup;
  public event Func<bool> OnCloseMenu;

  [Inject]
  public ICoroutineService CoroutineService { get; set; }

  protected void Update()
  {
    if (!this._isEnabled)
    {
      return;
    }

    if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape))
    {
      OnEscape();
      return;
    }
  }

  public void Disable()
  {
    this._isEnabled = false;
  }

  public void Enable()
  {
    this._isEnabled = true;
  }

  public void OnEscape()
  {
    if (OnClosePopup != null)
    {
      Delegate[] closePopupHandlers = OnClosePopup.GetInvocationList();
      // Popup handlers are tried newest first, so the most recently subscribed popup closes before
      // older ones; handlers without a target, such as static methods, are skipped.
      for (int i = closePopupHandlers.Length - 1; i >= 0; i--)
      {
        Delegate d = closePopupHandlers[i];
        if (d.Target != null && (bool)d.DynamicInvoke())
        {
          return;
        }
      }
    }
    if (OnCloseMenu != null)
    {
      // Menu handlers run in subscription order, and each must return a bool because the result is
      // cast.
      foreach (Delegate d in OnCloseMenu.GetInvocationList())
      {
        if ((bool)d.DynamicInvoke())
        {
          return;
        }
      }
    }

    if (HandleTransitioning())
    {
      return;
    }

    ShowExitDialogSignal();
  }

  private void ShowExitDialogSignal()
  {
    bool isMainScene = PirateKingsSceneIndexes.IsMainSceneCurrentlyLoaded();
    if (isMainScene && JellyServiceLocator.GameplayContext != null && IsExitPopupEnabled)
    {
      var popupManager = JellyServiceLocator.GameplayContext.GetInstance<IPopupManager>();
      popupManager.ShowPopup(PirateKings.Framework.DataTypes.PopupNamesType.ExitApplication);
    }
  }

  private bool HandleTransitioning()
  {
    if (TransitionManager.Instance == null || SlotMachine.Instance == null)
    {
      return false;
    }

    // Returning false here lets OnEscape go on to the exit popup check.
    if (TransitionManager.Instance.IsTransitioning || SlotMachine.Instance.IsSpinning)
    {
      return false;
    }

    switch (TransitionManager.Instance.CurrentState)
    {
      case TransitionManager.TransitionState.Wheel:
        return false;
      case TransitionManager.TransitionState.SlotMachine:
        // Starts the transition through the injected CoroutineService, which must be set before
        // Escape is pressed in these states.
        CoroutineService.StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
        return true;
      case TransitionManager.TransitionState.MyIslandView:
        CoroutineService.StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
        return true;
      case TransitionManager.TransitionState.Steal:
        return false;
      case TransitionManager.TransitionState.Attack:
        return false;
      case TransitionManager.TransitionState.ViewIsland:
        return false;
      default:
        return false;
    }
  }

  public void Dispose()
  {
    this.OnClosePopup = null;
    this.OnCloseMenu = null;
  }
}
