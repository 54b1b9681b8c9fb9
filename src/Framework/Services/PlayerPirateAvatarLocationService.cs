/*
 * Tracks where the player's pirate avatar currently is: it starts at OutOfScreen and takes each
 * location sent by the PlayerPirateAvatarLocationChangedSignal it subscribes to on construction.
 */
using PirateKings.Framework.Signals.PirateAvatars;
using PirateKings.Game.MyPirateAvatar.DataTypes;

namespace PirateKings.Framework.Services
{
	public class PlayerPirateAvatarLocationService : IPlayerPirateAvatarLocationService 
	{
		public PlayerPirateAvatarLocationService(PlayerPirateAvatarLocationChangedSignal signal)
		{
            CurrentLocation = PirateAvatarLocationType.OutOfScreen;
            signal.AddListener(OnLocationChanged);
		}

        private void OnLocationChanged(PirateAvatarLocationType location)
        {
            CurrentLocation = location;
        }

        public PirateAvatarLocationType CurrentLocation { get; private set; }
    }
}
