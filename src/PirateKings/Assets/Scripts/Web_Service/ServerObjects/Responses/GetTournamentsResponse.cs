using System.Collections.Generic;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class GetTournamentsResponse : BaseServerResponse
    {
        public List<TournamentInfo> Tournaments;
    }
}
