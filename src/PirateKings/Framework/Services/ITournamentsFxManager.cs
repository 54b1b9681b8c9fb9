using System.Collections.Generic;
using PirateKings.Framework.DataTypes;
using RSG;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.Services
{
    public interface ITournamentsFxManager
    {
        IPromise PlayClaimTournamentPrizeEffect(List<TournamentValuableGift> gifts);

        IPromise PlayTournamentSkullToPointerEffect(int receivedPoints, TournamentVisualData visualData);
    }
}
