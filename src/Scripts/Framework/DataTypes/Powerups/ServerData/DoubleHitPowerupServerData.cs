/*
 * Double hit powerup server data: timed data plus a double-cash-on-attack flag.
 */
namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData
{
    public class DoubleHitPowerupServerData : TimedPowerupServerData
    {
        public bool DoubleCashOnAttack;
    }
}
