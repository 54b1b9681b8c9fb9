using System;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Tournaments;
using RSG;

namespace PirateKings.Framework.Services
{
    public interface ITournamentsService : IDisposable
    {
        event Action Initialized;

        bool IsInitialized { get; }

        bool HasTournaments { get; }

        IPromise Claim(string tournamentId);

        IPromise EraseTournament(string tournamentId);

        IPromise<string> GetFirstTournamentId();

        IPromise<Tournament> GetFirstTournament();

        IPromise<Tournament> GetTournament(string tournamentId);

        IPromise<GetTournamentLeaderboardResponse> GetTournamentLeaderboard(string tournamentId);

        IPromise<TournamentVisualData> GetTournamentVisualData(string tournamentId, bool forceRetry = false);
    }
}
