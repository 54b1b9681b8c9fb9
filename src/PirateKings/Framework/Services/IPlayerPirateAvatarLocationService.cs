using PirateKings.Game.MyPirateAvatar.DataTypes;

namespace PirateKings.Framework.Services
{
    public interface IPlayerPirateAvatarLocationService
    {
        PirateAvatarLocationType CurrentLocation { get; }
    }
}
