/*
 * Holds one prize tier for display: its id, its name and its list of gifts, all passed to the
 * constructor and settable afterwards. The prize list reference is stored as given.
 */
using System.Collections.Generic;

using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Views
{
    public class TournamentPrizeTierViewData
    {
        public TournamentPrizeTierViewData(int tierId, string tierName, IList<TournamentValuableGift> prizes)
        {
            TierId = tierId;
            TierName = tierName;
            Prizes = prizes;
        }

        public int TierId { get; set; }
        public string TierName { get; set; }
        public IList<TournamentValuableGift> Prizes { get; set; }
    }
}
