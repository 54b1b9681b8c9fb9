/*
 * Out-of-spins funnel step that asks the player to connect to Facebook. It shows the connect popup
 * only while the player is not logged in and has no spins, and releases otherwise. A click on
 * Facebook connect calls Fail, which ends the funnel with input unlocked and the background
 * cleared.
 */
using MideRel;
using PirateKings.Framework.DataTypes;

public class FacebookConnectPopupCommand : OutOfSpinsFunnelPopupCommand
{

    public FacebookConnectPopupCommand()
    {

    }

    public override void Execute()
    {
        base.Execute();
        bool legitConditions = CheckPreconditions();
        if (legitConditions)
        {
            SubscribeToFacebookConnectClicked();
            GuiManager.ShowFacebookConnectPopup(FacebookConnect.ConnectPopupType.Connect, PopupTrigger.OutOfSpins);
        }
        else
        {
            base.Release();
        }
    }

    public override bool CheckPreconditions()
    {
        bool notConnectedToFacebook = !JellyServiceLocator.PirateKingsFacebook.IsLoggedIn;
        // Zero or negative spins both count as out of spins.
        bool noSpins = JellyServiceLocator.CkmClient.LatestPlayerImage.Spins <= 0;

        bool shouldProceed = notConnectedToFacebook && noSpins;
        return shouldProceed;
    }

    private void OnFacebookConnectClicked()
    {
        Fail();
    }

    public override void DismissCommandElements()
    {
        // The click listener is removed first, then the base removes the close-click handler.
        UnsubscribeToFacebookConnectClicked();
        base.DismissCommandElements();
    }

    private void SubscribeToFacebookConnectClicked()
    {
        JellyServiceLocator.GameplayEventBus.FacebookConnectClicked -= OnFacebookConnectClicked;
        JellyServiceLocator.GameplayEventBus.FacebookConnectClicked += OnFacebookConnectClicked;
    }

    private void UnsubscribeToFacebookConnectClicked()
    {
        JellyServiceLocator.GameplayEventBus.FacebookConnectClicked -= OnFacebookConnectClicked;
    }

    [Inject]
    public GUIManager GuiManager { get; set; }

}
