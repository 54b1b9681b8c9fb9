using PirateKings.Framework.Signals.Tournaments;

namespace PirateKings.Framework.Services
{
    public class TournamentsManager : ITournamentsManager
    {
        [Inject] public ITournamentsService TournamentsService { get; set; }
        [Inject] public ConsumeTournamentPointsSignal ConsumeTournamentPointsSignal { get; set; }

        public void BootstrapFeature()
        {
            TournamentsService.GetFirstTournament()
                .Then(tournament => ConsumeTournamentPointsSignal.Dispatch())
                .Catch(exception => Debugger.Log("Tournaments: " + exception.Message, Debugger.LogLevelType.Warn));
        }
    }
}
