/*
 * Mutable pair of a quest identifier and its progress count.
 */
namespace PirateKings.Framework.DataTypes.PirateQuests
{
    public class PirateQuestProgressInfo
    {
        public string QuestId;
        public int QuestProgress;
    }
}
