/*
 * Data holder that pairs a tournament action type with a list of entries, each a description and
 * an amount.
 */
using System.Collections.Generic;
using Web_Service.ServerObjects.DataObjects;

namespace PirateKings.Framework.DataTypes.Tournaments
{
    public class TournamentAction
    {
        public TournamentActionType ActionType;
        public List<ActionInfo> ActionInfo;
    }

    public class ActionInfo
    {
        public string Description;
        public int Amount;
    }
}
