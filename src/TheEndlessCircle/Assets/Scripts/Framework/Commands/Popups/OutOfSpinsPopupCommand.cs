/*
 * Out-of-spins funnel step that shows the out-of-spins popup and plays the spin bar's
 * no-more-spins effect, with no precondition check. A successful in-app purchase fails the
 * command, ending the funnel with input unlocked and the background cleared; closing the popup
 * takes the base delayed release.
 */
using MideRel;

public class OutOfSpinsPopupCommand : OutOfSpinsFunnelPopupCommand
{
    public OutOfSpinsPopupCommand()
    {

    }

    public override void Execute()
    {
        base.Execute();
        SubscribeToInAppPurchaseCompleteEvent();
        GuiManager.ShowOutOfSpins(PopupTrigger.OutOfSpins);
        JellyServiceLocator.CoroutineService.StartCoroutine(SpinBar.Instance.PlayNoMoreSpinsEffect());
    }

    private void OnInAppPurchaseComplete(bool wasSucceful)
    {
        // A failed purchase is ignored, so the popup stays and the step waits for another purchase
        // or a close.
        if (wasSucceful)
        {
            Fail();
        }
    }

    public override void DismissCommandElements()
    {
        base.DismissCommandElements();
        UnsubscribeToInAppPurchaseCompleteEvent();
    }

    private void SubscribeToInAppPurchaseCompleteEvent()
    {
        JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete -= OnInAppPurchaseComplete;
        JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete += OnInAppPurchaseComplete;
    }

    private void UnsubscribeToInAppPurchaseCompleteEvent()
    {
        JellyServiceLocator.GameplayEventBus.InAppPurchaseComplete -= OnInAppPurchaseComplete;
    }

    [Inject]
    public GUIManager GuiManager { get; set; }
}
