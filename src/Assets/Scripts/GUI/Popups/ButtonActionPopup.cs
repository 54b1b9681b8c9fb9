/*
 * Drives an action popup's button area in one of two modes. Brag/OK mode makes the chosen button
 * the only modal input, and share-game mode closes after a delay set by a server variable. Callers
 * supply the close and brag callbacks through SetButtons before any button can act. Close stops a
 * pending auto-close coroutine and then invokes the close callback, which is what actually
 * dismisses the popup.
 */
using System;
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.ShareGame;
using UnityEngine;
using UnityEngine.UI;

public class ButtonActionPopup : AbstractActionPopup
{
    [SerializeField]
    private GameObject _bragOkRegion;
    [SerializeField]
    private GameObject _noShareGameView;
    [SerializeField]
    private GameObject _shareGameView;
    [SerializeField]
    private GameObject _bragButton;
    [SerializeField]
    private GameObject _okButton;
    [SerializeField]
    private UnityEngine.UI.Button _shareGameButton;

    private BragManager.BragType _currentBragType;
    private Coroutine _waitForDelayCoroutine;
    private Action _onCloseCallback;
    private Action _onBragCallback;

    public void SetButtons(Action onCloseCallback, Action onBragCallback)
    {
        _onCloseCallback = onCloseCallback;
        _onBragCallback = onBragCallback;
    }

    public void SwitchToBragMode(bool withBrag)
    {
        // With withBrag true, the brag button is shown and made modal; otherwise it is hidden and
        // the OK button takes modal input.
        var activeElement = withBrag ? _bragButton : _okButton;
        SetRegionVisibility(bragOkRegionVisibility: true, shareGameRegionVisibility: false);
        _bragButton.SetActive(withBrag);
        JellyServiceLocator.InputManager.SetModal(activeElement);
    }

    public void SwitchToShareMode(BragManager.BragType bragType)
    {
        _currentBragType = bragType;
        SetRegionVisibility(bragOkRegionVisibility: false, shareGameRegionVisibility: true);
        BeginAwaitForAutoClose();
    }

    private void BeginAwaitForAutoClose()
    {
        var coroutineService = JellyServiceLocator.CoroutineService;
        var timeSec = LoginResponseContainer.LoginResponse.Variables.share_game_dismiss_action_popup_sec;
        // The returned coroutine handle is kept so Close can stop the wait if the popup closes
        // earlier.
        _waitForDelayCoroutine = coroutineService.WaitFor(Close, timeSec);
    }

    private void SetRegionVisibility(bool bragOkRegionVisibility, bool shareGameRegionVisibility)
    {
        _noShareGameView.SetActive(bragOkRegionVisibility);
        _shareGameView.SetActive(shareGameRegionVisibility);
    }

    public void Brag()
    {
        _onBragCallback.SafeInvoke();
    }

    public void OnShareGameButtonClick()
    {
        var signal = JellyServiceLocator.GetSignal<ShareGameSignal>();
        var shareGameEvent = GetShareGameEvent();
        // Disabling the button before dispatch blocks further taps, and closing follows 1.5
        // seconds later.
        _shareGameButton.interactable = false;
        signal.ShareGameEvent = shareGameEvent;
        signal.Dispatch();
        var coroutineService = JellyServiceLocator.CoroutineService;
        coroutineService.WaitFor(Close, 1.5f);
    }

    private ShareGameEvent GetShareGameEvent()
    {
        // Any brag type not listed falls back to AttackDamage.
        switch (_currentBragType)
        {
            case BragManager.BragType.AttackDamage:
                return ShareGameEvent.AttackDamage;
            case BragManager.BragType.AttackDestroy:
                return ShareGameEvent.AttackDestroy;
            case BragManager.BragType.AttackShield:
                return ShareGameEvent.AttackShield;
            case BragManager.BragType.Steal:
                return ShareGameEvent.Steal;
        }

        return ShareGameEvent.AttackDamage;
    }

    public void Close()
    {
        // This is null when share mode was never entered.
        if (_waitForDelayCoroutine != null)
        {
            var coroutineService = JellyServiceLocator.CoroutineService;
            coroutineService.StopCoroutine(_waitForDelayCoroutine);
        }
        
        _onCloseCallback.SafeInvoke();
    }
}
