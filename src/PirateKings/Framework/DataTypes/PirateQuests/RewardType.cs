namespace PirateKings.Framework.DataTypes.PirateQuests
{
    public enum RewardType
    {
        Cash,
        Spin,
        DailyCoin,
        Star
    }
}
