namespace PirateKings.Framework.DataTypes.PirateQuests
{
    public enum PirateQuestType
    {
        Other,
        Killer,
        Robber
    }
}
