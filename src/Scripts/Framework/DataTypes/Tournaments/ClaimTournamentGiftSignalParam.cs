/*
 * Groups a tournament id with its list of gifts into one parameter object. Both properties are
 * plain settable auto-properties with no checks, so they stay null until assigned.
 */
using System;
using System.Collections.Generic;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.DataTypes.Tournaments
{
    public class ClaimTournamentGiftSignalParam
    {
        public ClaimTournamentGiftSignalParam()
        {

        }

        public String TournamentId
        {
            get;
            set;
        }

        public List<TournamentValuableGift> GiftsList
        {
            get;
            set;
        }
        
    }
}
