/*
 * Data for one pirate quest: its id, type, reward, display text and progress counters. Completion
 * is worked out from progress against the goal, not stored.
 */
using PirateKings.Assets.Scripts.Framework.DataTypes.Store;

namespace PirateKings.Framework.DataTypes.PirateQuests
{
    public class PirateQuest
    {
        public string QuestId;
        public PirateQuestType Type;
        public PirateQuestValuableAmountData QuestReward;
        public string Name;
        public string Description;
        public int QuestProgress;
        public int QuestGoal;

        public bool IsCompleted
        {
            get 
            {
                // Completed once progress reaches or passes the goal; with goal 5, progress 5 or 7
                // both count, and a goal of 0 is complete from the start.
                return QuestProgress >= QuestGoal;
            }
        }
    }
}
