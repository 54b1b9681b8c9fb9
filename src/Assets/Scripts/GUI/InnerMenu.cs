/*
 * Runs a side menu that slides shut. Start moves the settings and profile panels left by half the
 * target width and subscribes to the Android close event. Close cancels an open profile editor,
 * plays the parent move tween back to zero, locks input, hides statistics and fires the closed
 * callback. When the tween finishes, OnTweenComplete disables the panels and releases the lock.
 * SetParentTweener must have been called before Close runs, since Close uses _moveTween directly.
 * InstantClose does the same cleanup at once, with no tween or input lock.
 */
using System;
using System.Collections;
using Assets.Scripts.GUI.Side_Menu;
using MideRel;
using MideRel.Extensions;
using PirateKings.Input;
using UnityEngine;

public class InnerMenu : MonoBehaviour, ITouchable
{
  public GameObject Settings;
  public Profile Profile;
  public PlayerAvatar PlayerAvatar;
  public GameObject BarExtension;

  private MoveTween _moveTween;
  private Action _closedCallback;
  private InputLockObject _inputLock;

  private void Start()
  {
    if (!GameManager.Instance.IsInit)
    {
      return;
    }

    Settings.transform.position += Vector3.left * (CameraResolutionManager.Instance.TargetSizeDelta.x / 2);
    Profile.transform.position += Vector3.left * (CameraResolutionManager.Instance.TargetSizeDelta.x / 2);

    JellyServiceLocator.AndroidInput.OnCloseMenu += OnCloseEvent;
    PlayerAvatar.SetProfile(GameManager.Instance.PlayerMetadata, false, false, true);
    Destroy(BarExtension);
    BarExtension = null;
  }

  private void OnDestroy()
  {
    JellyServiceLocator.AndroidInput.OnCloseMenu -= OnCloseEvent;
  }

  public void SetParentTweener(MoveTween tweener)
  {
    _moveTween = tweener;
  }

  private bool OnCloseEvent()
  {
    // This only acts while the left menu is open, and the result reports whether a close was
    // started.
    if (!JellyServiceLocator.MainMenuInterface.IsLeftMenuOpen)
    {
      return false;
    }

    StartCoroutine(Close());
    return true;
  }

  public void OnTouch()
  {
    StartCoroutine(Close());
  }

  public void OnRelease()
  {
  }

  private void DisableObjects()
  {
    Settings.SetActive(false);
    Profile.gameObject.SetActive(false);
    gameObject.SetActive(false);
  }

  public void SetClosedCallback(Action closedCallback)
  {
    _closedCallback = closedCallback;
  }

  public IEnumerator Close()
  {
    if (Profile.EditorWasOpened)
    {
      Profile.CancelEditor();
    }

    _moveTween.OnTweenComplete = OnTweenComplete;
    _moveTween.Play(Vector3.zero, 0.5f, Easing.EaseType.InQuad, 0, true);
    // The lock stays held until OnTweenComplete releases it, so input is blocked for the whole
    // slide.
    _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Closing inner menu"));
    StatisticsManager.Instance.Hide();
    // The callback fires as the slide begins, not when it ends.
    _closedCallback.SafeInvoke();
    yield return new WaitForSeconds(0.3f);
  }

  private void OnTweenComplete()
  {
    // Clearing the handler stops it running again if the shared tween is played later for another
    // purpose.
    _moveTween.OnTweenComplete = null;
    DisableObjects();

    JellyServiceLocator.InputManager.UnlockInput(_inputLock);
  }

  public void InstantClose()
  {
    if (Profile.EditorWasOpened)
    {
      Profile.CancelEditor();
    }

    StatisticsManager.Instance.Hide();
    _closedCallback.SafeInvoke();
    DisableObjects();
  }
}
