/*
 * Three bucket position values; Hiden is the default, zero value.
 */
namespace PirateKings.Game.MyPirateAvatar.Controllers
{
    public enum PirateCharacterBucketPositionType
    {
        Hiden,
        Wheel,
        Island
    }
}
