using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;

namespace Assets.Scripts.Web_Service.ServerObjects.Responses
{
    public class PowerupsDataResponse : BaseServerResponse
    {
        public CashMultiplierPowerupServerData CashMultiplierPowerup;
        public MinersSpeedPowerupServerData MinersSpeedPowerup;
        public SpinCapPowerupServerData SpinBarCapPowerup;
        public SpinsRegenerationPowerupServerData SpinsRegenerationPowerup;
        public DoubleHitPowerupServerData DoubleHitPowerup;
    }
}
