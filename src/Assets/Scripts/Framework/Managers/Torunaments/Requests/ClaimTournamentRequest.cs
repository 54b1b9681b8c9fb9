/*
 * Request to claim a tournament, carrying the base credentials and the tournament id; TournamentId
 * has a private setter, so it is fixed once the constructor runs.
 */
using Assets.Scripts.Web_Service.ServerObjects.Requests;

using Newtonsoft.Json;
namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Requests
{
    public class ClaimTournamentRequest: BasePlayerRequest
    {
        public ClaimTournamentRequest(string secretKey, string sessionToken, string businessToken, string tournamentId)
            : base(secretKey, sessionToken, businessToken)
        {
            TournamentId = tournamentId;
        }

        public string TournamentId
        {
            get; private set;
        }
    }
}
