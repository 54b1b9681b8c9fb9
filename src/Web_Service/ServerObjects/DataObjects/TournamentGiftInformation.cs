using System.Collections.Generic;
using Newtonsoft.Json;

namespace Web_Service.ServerObjects.DataObjects
{
    public class TournamentGiftInformation
    {
        public List<TournamentValuableGift> EndedTournamentPrize;

        public string GetEndedTournamentPrizeJson()
        {
            return JsonConvert.SerializeObject(EndedTournamentPrize);
        }
    }
}
