/*
 * Opens the tournament popup with the PromoPopup trigger once the tournaments service is
 * initialized. If the service is ready it opens at once; otherwise it waits for the Initialized
 * event, and the command stays retained until then.
 */
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Framework.Services;
using PirateKings.Framework.Signals.Tournaments;
using strange.extensions.command.impl;

namespace PirateKings.Assets.Scripts.Framework.Commands.Tournaments
{
    public class OpenTournamentLeaderboardFromCrmPopupCommand : Command
    {
        [Inject] public ITournamentsService TournamentsService { get; set; }
        [Inject] public IPopupManager PopupManager { get; set; }
        [Inject] public ShowTournamentPopupSignal ShowTournamentPopupSignal { get; set; }
		
        public OpenTournamentLeaderboardFromCrmPopupCommand() {}
		
        public override void Execute()
        {
            Retain();
            if (TournamentsService.IsInitialized)
            {
                OnServiceInitialized();
            }
            else
            {
                // Removing the handler first prevents a double subscription, which would dispatch
                // the popup signal twice.
                TournamentsService.Initialized -= OnServiceInitialized;
                TournamentsService.Initialized += OnServiceInitialized;
            }
        }
        
        private void OnServiceInitialized()
        {
            // Unsubscribed here so the handler runs only once for this command.
            TournamentsService.Initialized -= OnServiceInitialized;
            ShowTournamentPopupSignal.Dispatch(TournamentPopupTrigger.PromoPopup, false);
            Release();
        }
    }
}
