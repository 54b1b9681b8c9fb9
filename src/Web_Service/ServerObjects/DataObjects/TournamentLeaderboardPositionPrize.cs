using System.Collections.Generic;

namespace Web_Service.ServerObjects.DataObjects
{
    public class TournamentLeaderboardPositionPrize
    {
        public string Name;
        public TournamentLeaderboardPositionOperator PositionOperator;
        public int PositionOperatorValue1;
        public int PositionOperatorValue2;
        public List<TournamentValuableGift> GiftValuablesAmount;
    }
}
