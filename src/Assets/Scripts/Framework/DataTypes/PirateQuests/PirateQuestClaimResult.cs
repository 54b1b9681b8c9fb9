/*
 * Immutable result of a pirate quest claim: the quest type, whether it succeeded, and an optional
 * valuable amount that defaults to null.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Store;

namespace PirateKings.Framework.DataTypes.PirateQuests
{
    public class PirateQuestClaimResult
    {
        public PirateQuestClaimResult(PirateQuestType questType, bool succes, PirateQuestValuableAmountData valuable = null)
        {
            Type = questType;
            Success = succes;
            Valuable = valuable;
        }

        public PirateQuestType Type { get; private set; }

        public bool Success { get; private set; }

        public PirateQuestValuableAmountData Valuable { get; private set; }
    }
}
