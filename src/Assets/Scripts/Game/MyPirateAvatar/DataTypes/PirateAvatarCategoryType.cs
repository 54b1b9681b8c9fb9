/*
 * Seven avatar category values; Unknown is the default, zero value.
 */
namespace PirateKings.Game.MyPirateAvatar.DataTypes
{
    public enum PirateAvatarCategoryType
    {
        Unknown,
        Common,
        Rare,
        Special,
        Legendary,
        Undefined,
        None
    }
}
