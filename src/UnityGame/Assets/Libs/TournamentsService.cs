/*
 * Keeps the player's unclaimed tournaments from CkmClient in a dictionary keyed by tournament id
 * and hands them out through promises. GetTournaments allows only one server fetch at a time, and
 * once that fetch succeeds, later calls reuse the cache. The other lookups either chain off
 * GetTournaments or read the dictionary directly. Leaderboard responses write the remaining time
 * and the leaderboard id back into the cached Tournament objects. Visual data comes from
 * TournamentBundleLoader through one shared load promise, which EraseTournament or a forced retry
 * replaces. Dispose tears down every cached tournament and clears IsInitialized, so the next
 * GetTournaments fetches again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.DataTypes.Tournaments;
using PirateKings.Game.Tournaments;
using RSG;
using UnityEngine;

namespace PirateKings.Framework.Services
{
    public class TournamentsService : ITournamentsService
    {
        [Inject]
        public CKMClient CkmClient { get; private set; }

        [Inject]
        public ICoroutineService CoroutineService { get; private set; }

        [Inject]
        public ITournamentBundleLoader TournamentBundleLoader { get; private set; }

        public event Action BeginInitialize;
        public event Action Initialized;

        public bool IsInitialized { get; private set; }

        public bool HasTournaments =>
            _availableTournaments != null && _availableTournaments.Count > 0;

        /// <summary>
        /// Filled only by GetTournamentsRequest and emptied by EraseTournament and Dispose. The
        /// same instance is the resolved value handed to callers, so they also see any later
        /// removals from it.
        /// </summary>
        private readonly IDictionary<string, Tournament> _availableTournaments;
        /// <summary>
        /// Kept so that callers arriving during a fetch share one pending request instead of each
        /// starting their own.
        /// </summary>
        private Promise<IDictionary<string, Tournament>> _getTournamentsPromise;
        private IPromise<TournamentVisualData> _loadVisualDataPromise;

        public TournamentsService()
        {
            _availableTournaments = new Dictionary<string, Tournament>();
        }

        public IPromise<IDictionary<string, Tournament>> GetTournaments()
        {
            // Once initialized, the live cache is returned without contacting the server.
            if (IsInitialized) return Promise<IDictionary<string, Tournament>>.Resolved(_availableTournaments);

            // A pending promise (neither resolved nor rejected) is reused, so two quick calls
            // cause only one request. After a rejection, the next call starts a fresh request.
            var isRequestInProgress = _getTournamentsPromise != null &&
                                   _getTournamentsPromise.CurState != PromiseState.Resolved &&
                                   _getTournamentsPromise.CurState != PromiseState.Rejected;

            if (isRequestInProgress) return _getTournamentsPromise;

            _getTournamentsPromise = new Promise<IDictionary<string, Tournament>>();
            GetTournamentsRequest(_getTournamentsPromise);

            return _getTournamentsPromise;
        }

        public IPromise Claim(string tournamentId)
        {
            var isTournamentExist = IsTournamentExists(tournamentId);

            // Only the local Tournament is marked claimed; the server is not contacted and the
            // entry stays cached.
            if (!isTournamentExist) return Promise.Rejected(new Exception("Failed to claim tournament prize on client. No such tournament"));

            var tournament = _availableTournaments[tournamentId];
            tournament.Claim();

            return Promise.Resolved();
        }

        public IPromise EraseTournament(string tournamentId)
        {
            var isTournamentExist = IsTournamentExists(tournamentId);

            if (!isTournamentExist) return Promise.Rejected(new Exception("Failed to erase tournament prize on client. No such tournament"));

            var tournament = _availableTournaments[tournamentId];
            tournament.Dispose();
            _availableTournaments.Remove(tournamentId);

            // Dropping both the shared load promise and the loader's data makes the next
            // GetTournamentVisualData start a new asset load.
            _loadVisualDataPromise = null;
            TournamentBundleLoader.ClearData();

            return Promise.Resolved();
        }

        public IPromise<string> GetFirstTournamentId()
        {
            return GetFirstTournament()
                    .Then(tournament => tournament == null ? String.Empty : tournament.Id);
        }

        public IPromise<Tournament> GetFirstTournament()
        {
            return GetTournaments()
                .Then(tournaments =>
                {
                    if (tournaments == null || tournaments.Count <= 0) return Promise<Tournament>.Resolved(null);

                    Tournament firstTournament = null;
                    // The first entry the dictionary enumerates is taken, and Dictionary does not
                    // guarantee an enumeration order.
                    foreach (var tournamentKeyPair in tournaments.Values)
                    {
                        firstTournament = tournamentKeyPair;
                        break;
                    }

                    return Promise<Tournament>.Resolved(firstTournament);
                });
        }

        public IPromise<Tournament> GetTournament(string tournamentId)
        {
            // Fast path for a cached id. An unknown id falls through to GetTournaments, which on
            // an initialized service resolves at once with the cache, so the result is null.
            if (IsInitialized && IsTournamentExists(tournamentId))
            {
                var tournament = _availableTournaments[tournamentId];
                return Promise<Tournament>.Resolved(tournament);
            }

            return GetTournaments()
                .Then(tournaments =>
                {
                    if (tournaments == null || tournaments.Count <= 0) return Promise<Tournament>.Resolved(null);

                    tournaments.TryGetValue(tournamentId, out var tournament);
                    return Promise<Tournament>.Resolved(tournament);
                });
        }

        public IPromise<GetTournamentLeaderboardResponse> GetTournamentLeaderboard(string tournamentId)
        {
            // Nothing is cached, so every call sends a new leaderboard request.
            var promise = new Promise<GetTournamentLeaderboardResponse>();

            GetTournamentLeaderboardRequest(tournamentId, promise);

            return promise;
        }

        public IPromise<TournamentVisualData> GetTournamentVisualData(string tournamentId, bool forceRetry = false)
        {
            // Captured before the early exits. The promise is shared across all ids, not kept per
            // tournament.
            var wasRequested = _loadVisualDataPromise != null;
            var isTournamentExist = IsTournamentExists(tournamentId);

            if (!isTournamentExist) return Promise<TournamentVisualData>.Resolved(null);

            var tournament = _availableTournaments[tournamentId];
            if (string.IsNullOrEmpty(tournament.AssetBundleId)) return Promise<TournamentVisualData>.Resolved(null);
            // The loader holds a single set of visual data, and any valid data it has is returned
            // whichever tournament id asked.
            if (TournamentBundleLoader.VisualData != null && TournamentBundleLoader.VisualData.IsValid())
            {
                return Promise<TournamentVisualData>.Resolved(TournamentBundleLoader.VisualData);
            }

            // With forceRetry false and a load already started, the same promise comes back even
            // if it was rejected. Passing forceRetry true starts a new LoadTournamentAssets call.
            if (!forceRetry && wasRequested) return _loadVisualDataPromise;

            _loadVisualDataPromise = TournamentBundleLoader.LoadTournamentAssets(tournament.AssetBundleId,
                tournament.AssetBundleVersion);
            return _loadVisualDataPromise;
        }

        public void Dispose()
        {
            _getTournamentsPromise = null;
            IsInitialized = false;

            foreach (var tournament in _availableTournaments.Values)
            {
                tournament.Dispose();
            }

            _availableTournaments.Clear();
        }

        private void SyncTournamentTimer(string tournamentId, long remainingSecods)
        {
            // Ids that are not cached, such as erased tournaments, are ignored silently.
            if (!IsTournamentExists(tournamentId)) return;

            var tournament = _availableTournaments[tournamentId];
            tournament.SyncTimer(remainingSecods);
        }

        private void UpdateLeaderboardId(string tournamentId, string leaderboardId)
        {
            if (!IsTournamentExists(tournamentId)) return;

            var tournament = _availableTournaments[tournamentId];
            tournament.UpdateLeaderboardId(leaderboardId);
        }

        private bool IsTournamentExists(string tournamentId)
        {
            return HasTournaments && _availableTournaments.ContainsKey(tournamentId);
        }

        private void GetTournamentsRequest(Promise<IDictionary<string, Tournament>> promise)
        {
            CkmClient.GetTournaments(response =>
            {
                // On an invalid response the cache and IsInitialized stay as they were, so a later
                // GetTournaments retries the request.
                if (response == null || !response.IsValid)
                {
                    promise.Reject(new Exception("Invalid GetTournaments response"));
                    return;
                }

                // The cache is rebuilt from scratch on each successful response.
                _availableTournaments.Clear();

                foreach (var tournamentInfo in response.Tournaments)
                {
                    if (!IsTournamentRelevant(tournamentInfo)) continue;

                    var tournament = new Tournament(tournamentInfo, CoroutineService);
                    // Dictionary.Add throws if the response lists the same tournament id twice.
                    _availableTournaments.Add(tournament.Id, tournament);
                }

                IsInitialized = true;
                promise.Resolve(_availableTournaments);
            });
        }

        /// <summary>
        /// Null entries and already claimed tournaments are left out of the cache.
        /// </summary>
        private bool IsTournamentRelevant(global::Web_Service.ServerObjects.DataObjects.TournamentInfo tournamentInfo)
        {
            if (tournamentInfo == null) return false;
            if (tournamentInfo.IsTournamentClaimed) return false;

            return true;
        }

        private void GetTournamentLeaderboardRequest(string tournamentId, Promise<GetTournamentLeaderboardResponse> promise)
        {
            CkmClient.GetTournamentLeaderboard(tournamentId, response =>
            {
                if (response == null || !response.IsValid)
                {
                    promise.Reject(new Exception("Invalid GetTournamentLeaderboard response"));
                    return;
                }

                // The cached tournament's timer and leaderboard id are updated before the promise
                // resolves, so callers already see the synced state.
                SyncTournamentTimer(response.TournamentId, response.RemaningTimeInSec);

                if (response.Leaderboard != null)
                {
                    UpdateLeaderboardId(response.TournamentId, response.Leaderboard.LeaderboardId);
                }

                promise.Resolve(response);
            });
        }
    }
}
