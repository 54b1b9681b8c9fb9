/*
 * Plain data pairing a quest reward type with a long amount.
 */
using PirateKings.Framework.DataTypes.PirateQuests;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Store
{
    public class PirateQuestValuableAmountData
    {
        public RewardType RewardType;
        public long Amount;
    }
}
