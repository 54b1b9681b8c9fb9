/*
 * Handles the add-maties button. Each click opens the invite-maties popup and reports the click on
 * the gameplay event bus. Before the popup opens, it works out which screen the click came from,
 * and it logs an analytics event only when that screen is recognised. The click handler is
 * attached in OnRegister and detached in OnRemove.
 */
using MideRel;
using strange.extensions.mediation.impl;

public class AddMatiesMediator : Mediator
{
    [Inject]
    public AddMatiesView View { get; set; }

    [Inject]
    public PirateKings.Framework.Services.IPopupManager PopupManager { get; set; }

    public AddMatiesMediator()
    {
    }

    public override void OnRegister()
    {
        base.OnRegister();
        // Removing before adding keeps a single handler attached even if OnRegister runs more than
        // once.
        View.ButtonClicked -= OnButtonClicked;
        View.ButtonClicked += OnButtonClicked;
    }

    public void OnButtonClicked()
    {
        ShowInvitePopup();
        JellyServiceLocator.GameplayEventBus.ReportAddMatieClicked();
    }

    private void ShowInvitePopup()
    {
        // Logging runs before ShowPopup so the source reflects the screen state at the moment of
        // the click, not after the invite popup has opened.
        LogMatiesInviteScreenOpen();
        PopupManager.ShowPopup(PirateKings.Framework.DataTypes.PopupNamesType.InviteMaties);
    }

    private void LogMatiesInviteScreenOpen()
    {
        PirateKings.Managers.Analytics.InviteMatiesSource source;

        PirateKings.Assets.Scripts.GUI.TopWoodBar.ITopWoodBar topWoodBar = JellyServiceLocator.TopWoodBar;
        // An open top wood bar takes priority. Any content type other than the three listed ends
        // the method without logging.
        if (topWoodBar.IsOpen)
        {
            switch (topWoodBar.LastContentType)
            {
                case PirateKings.Assets.Scripts.GUI.TopWoodBar.TopWoodBarContentType.Leaderboard:
                    source = PirateKings.Managers.Analytics.InviteMatiesSource.Leaderboard;
                    break;
                case PirateKings.Assets.Scripts.GUI.TopWoodBar.TopWoodBarContentType.Gifting:
                    source = PirateKings.Managers.Analytics.InviteMatiesSource.Gifting;
                    break;
                case PirateKings.Assets.Scripts.GUI.TopWoodBar.TopWoodBarContentType.Attack:
                    source = PirateKings.Managers.Analytics.InviteMatiesSource.Attack;
                    break;
                default:
                    return;
            }
        }
        else if (
            PirateKings.Framework.Services.PopupManager.IsPopupOpened &&
            PopupManager.LastOpenedPopup == PirateKings.Framework.DataTypes.PopupNamesType.SendFourthShield
            )
        {
            // Reached only when some popup is open and the injected manager's last opened popup is
            // the fourth-shield one.
            source = PirateKings.Managers.Analytics.InviteMatiesSource.FourthShield;
        }
        else
        {
            return;
        }

        AnalyticsManager.LogMatiesInviteScreenOpen(source);
    }

    public override void OnRemove()
    {
        base.OnRemove();
        View.ButtonClicked -= OnButtonClicked;
    }
}
