using System;
using PirateKings.Framework.Signals.Tournaments;

namespace PirateKings.Framework.Services
{
    public class TournamentsManager : ITournamentsManager, IDisposable
    {
        [Inject] public ITournamentsService TournamentsService { get; set; }
        [Inject] public ConsumeTournamentPointsSignal ConsumeTournamentPointsSignal { get; set; }
        [Inject] public CKMClient CkmClient { get; set; }

        public void BootstrapFeature()
        {
            TournamentsService.GetFirstTournament()
                .Then(tournament =>
                {
                    CkmClient.OnPlayerStateChanged -= OnPlayerStateChanged;
                    CkmClient.OnPlayerStateChanged += OnPlayerStateChanged;
                    ConsumeTournamentPointsSignal.Dispatch();
                })
                .Catch(exception => Debugger.Log("Tournaments: " + exception.Message, Debugger.LogLevelType.Warn));
        }

        /// <summary>The points that play earned, as the server's player state tells them: each raises its tournament's score,
        /// and the unconsumed points fly to the counter.</summary>
        private void OnPlayerStateChanged(Player playerState)
        {
            if (playerState.TournamentsData == null || playerState.TournamentsData.Length == 0)
            {
                return;
            }

            foreach (TournamentsUpdateData earned in playerState.TournamentsData)
            {
                TournamentsService.GetTournament(earned.TournamentId)
                    .Done(tournament => tournament?.SetPlayerScore((int)tournament.CurrentPlayerScore + earned.EarnedPoints));
            }

            ConsumeTournamentPointsSignal.Dispatch();
        }

        public void Dispose()
        {
            CkmClient.OnPlayerStateChanged -= OnPlayerStateChanged;
        }
    }
}
