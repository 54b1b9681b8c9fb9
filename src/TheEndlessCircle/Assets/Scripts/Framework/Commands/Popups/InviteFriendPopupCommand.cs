/*
 * Out-of-spins funnel step that shows the invite popup when Facebook is logged in. Closing the
 * popup releases the step, unless the full invite popup was shown meanwhile, which makes the close
 * end the funnel through Fail.
 */
using MideRel;
using MideRel.Facebook;

public class InviteFriendPopupCommand : OutOfSpinsFunnelPopupCommand
{
    /// <summary>
    /// Set by the FacebookInviteFullPopupShown event and read when the popup is closed.
    /// </summary>
    private bool _wasFacebookInviteFullPopupShown;

    public InviteFriendPopupCommand()
    {

    }

    public override void Execute()
    {
        base.Execute();
        // Subscribed before the precondition check, so the release path also reaches
        // DismissCommandElements to remove it.
        SubscribeFacebookInviteFullPopupShown();
        bool shouldProceed = CheckPreconditions();
        if (shouldProceed)
        {
            CoroutineService.StartCoroutine(InvitePopup.Show(AnalyticsManager.ExtraData.OutOfSpinsPopup, true, PopupTrigger.OutOfSpins));
        }
        else
        {
            base.Release();
        }
    }

    public override bool CheckPreconditions()
    {
        PirateKingsFacebook jellyFacebook = JellyServiceLocator.PirateKingsFacebook;
        bool facebookIsLogenIn = jellyFacebook.IsLoggedIn;
        if (!facebookIsLogenIn)
        {
            return false;
        }

        if (!jellyFacebook.IsFriendsPermissionGranted)
        {
            // THIS IS OK - InvitePopup will show Grant Permission 
            return true;
        }

        // Needs at least two invitable friends: 2 passes, 1 does not.
        bool enoughInvitableFriends = jellyFacebook.InvitableFriendsAmount > 1;
        bool noSpins = JellyServiceLocator.CkmClient.LatestPlayerImage.Spins <= 0;

        // Also requires that the invite popup has not invited everyone and that the player has no
        // spins.
        bool shouldProceed = !InvitePopup.DidInviteAll && enoughInvitableFriends && noSpins;
        return shouldProceed;
    }

    public override void OnPopupClosedClicked()
    {
        // A close after the full invite popup fails the command; otherwise the delayed base
        // release runs.
        if (_wasFacebookInviteFullPopupShown)
        {
            Fail();
        }
        else
        {
            Release();
        }
    }

    private void FacebookInviteFullPopupShown()
    {
        _wasFacebookInviteFullPopupShown = true;
    }

    public override void DismissCommandElements()
    {
        base.DismissCommandElements();
        UnsubscribeFacebookInviteFullPopupShown();
    }

    private void SubscribeFacebookInviteFullPopupShown()
    {
        JellyServiceLocator.GameplayEventBus.FacebookInviteFullPopupShown -= FacebookInviteFullPopupShown;
        JellyServiceLocator.GameplayEventBus.FacebookInviteFullPopupShown += FacebookInviteFullPopupShown;
    }

    private void UnsubscribeFacebookInviteFullPopupShown()
    {
        JellyServiceLocator.GameplayEventBus.FacebookInviteFullPopupShown -= FacebookInviteFullPopupShown;
    }

    [Inject]
    public GUIManager GuiManager { get; set; }

    [Inject]
    public InvitePopup InvitePopup { get; set; }
}
