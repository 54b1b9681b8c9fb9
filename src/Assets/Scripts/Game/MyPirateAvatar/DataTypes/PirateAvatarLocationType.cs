/*
 * Three avatar location values; OutOfScreen is the default, zero value.
 */
namespace PirateKings.Game.MyPirateAvatar.DataTypes
{
    public enum PirateAvatarLocationType
    {
        OutOfScreen,
        Wheel,
        Island
    }
}
