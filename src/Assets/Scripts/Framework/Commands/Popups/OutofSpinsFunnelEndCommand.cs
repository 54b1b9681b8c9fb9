/*
 * Ends the out-of-spins popup funnel: it releases the input lock held by the injected funnel
 * signal, starts a coroutine that sets the dark background to none, and turns the Android exit
 * popup back on.
 */
using MideRel;
using MideRel.Utils;
using PirateKings.GUI.Darkbackground;
using PirateKings.Input;
using strange.extensions.command.impl;

public class OutofSpinsFunnelEndCommand : Command
{

    public OutofSpinsFunnelEndCommand()
    {

    }

    public override void Execute()
    {
        InputManager.UnlockInput(outOfSpinsTriggerFunnelSignal.InputLock);
        JBMonoHelper.HelperGameObject.StartCoroutine(
        JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None, false));
        JellyServiceLocator.AndroidInput.IsExitPopupEnabled = true;
    }

    [Inject]
    public OutOfSpinsTriggerFunnelSignal outOfSpinsTriggerFunnelSignal{ get; set; }

    [Inject]
    public ILegacyInputManager InputManager { get; set; }
}
