/*
 * Base class for each step of the out-of-spins popup funnel. Execute bumps the shared FunnelIndex
 * on the injected funnel signal, retains the command and listens for popup close clicks, which
 * release it by default. Release is overridden to wait 0.2 seconds, drop the subscriptions through
 * DismissCommandElements and then release the command. Fail drops the subscriptions at once,
 * unlocks the funnel's input lock, clears the dark background and fails the command. Subclasses
 * override CheckPreconditions, add their own listeners and extend DismissCommandElements, calling
 * the base so the close-click handler is removed.
 */
using System.Collections;
using MideRel;
using MideRel.Utils;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Popups;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using strange.extensions.command.impl;
using UnityEngine;

public class OutOfSpinsFunnelPopupCommand : Command
{

    public OutOfSpinsFunnelPopupCommand()
    {

    }

    public override void Execute()
    {
        // The index is counted first, so a step that then releases on failed preconditions still
        // advances it.
        OutOfSpinsTriggerFunnelSignal.FunnelIndex++;
        Retain();
        SubscribeToPopupClosedClickedEvent();
    }

    private IEnumerator WaitOnRelease()
    {
        // Handlers stay subscribed during this wait and can still fire.
        yield return new WaitForSeconds(0.2f);
        DismissCommandElements();
        // base.Release is the framework's release; calling Release here would start this delay
        // again.
        base.Release();
    }

    public virtual bool CheckPreconditions()
    {
        return true;
    }

    public virtual void OnPopupClosedClicked()
    {
        Release();
    }

    public override void Release()
    {
        CoroutineService.StartCoroutine(WaitOnRelease());
    }

    public override void Fail()
    {
        // Unlike Release, failure takes effect at once and also undoes the funnel's input lock and
        // dark background.
        DismissCommandElements();

        InputManager.UnlockInput(OutOfSpinsTriggerFunnelSignal.InputLock);
        JBMonoHelper.HelperGameObject.StartCoroutine(
            JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.
                Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None, false));
        base.Fail();
    }

    public virtual void DismissCommandElements()
    {
        UnsubscribeToPopupClosedClickedEvent();
    }

    private void SubscribeToPopupClosedClickedEvent()
    {
        JellyServiceLocator.GameplayEventBus.PopupClosedClicked -= OnPopupClosedClicked;
        JellyServiceLocator.GameplayEventBus.PopupClosedClicked += OnPopupClosedClicked;
    }

    private void UnsubscribeToPopupClosedClickedEvent()
    {
        JellyServiceLocator.GameplayEventBus.PopupClosedClicked -= OnPopupClosedClicked;
    }

    [Inject]
    public OutOfSpinsTriggerFunnelSignal OutOfSpinsTriggerFunnelSignal { get; set; }

    [Inject]
    public ICoroutineService CoroutineService { get; set; }

    [Inject]
    public PopupClosedSignal PopupClosedSignal { get; set; }

    [Inject]
    public ILegacyInputManager InputManager { get; set; }
}
