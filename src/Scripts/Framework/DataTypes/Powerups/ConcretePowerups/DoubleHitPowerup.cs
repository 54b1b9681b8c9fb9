/*
 * A powerup whose deactivation starts a cooldown of its configured duration. The cooldown is kept
 * as an end time and polled once per second through the coroutine service until it expires. If the
 * server data reports remaining seconds, the cooldown resumes when the object is built. Deactivate
 * acts only while active, and it raises Deactivated after the cooldown starts.
 */
using System;
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;
using MideRel.Extensions;


namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ConcretePowerups
{
    public class DoubleHitPowerup : PowerupBase
    {
        public event Action Deactivated;

        private DateTime _coolDownEnd;


        public DoubleHitPowerup(DoubleHitPowerupServerData data) : base( data )
        {
            Type = PowerupType.DoubleHit;
            DurationInSeconds = data.DurationInSeconds;
            if(data.RemainingSeconds > 0)
            {
                StartCooldownTimer(data.RemainingSeconds);
            }
        }

        public int DurationInSeconds { get; set; }
        /// <summary>
        /// This goes negative once the cooldown has passed, and the cast truncates, so 2.7 seconds
        /// left reads as 2.
        /// </summary>
        public int RemainingSeconds { get { return (int)( _coolDownEnd - DateTime.Now ).TotalSeconds; } }

        private void StartCooldownTimer(int remainingSeconds)
        {
            _coolDownEnd = DateTime.Now.AddSeconds(remainingSeconds);
            // Unsubscribing first keeps a repeated start from attaching the handler twice.
            JellyServiceLocator.CoroutineService.EachSecond -= OnEachSecond;
            JellyServiceLocator.CoroutineService.EachSecond += OnEachSecond;
        }

        private void OnEachSecond()
        {
            // The handler only detaches itself at expiry and raises no event.
            if(RemainingSeconds <= 0)
            {
                JellyServiceLocator.CoroutineService.EachSecond -= OnEachSecond;
            }
        }

        public void Deactivate()
        {
            if(!IsActive)
            {
                return;
            }
            IsActive = false;
            StartCooldownTimer(DurationInSeconds);
            Deactivated.SafeInvoke();
        }
    }
}
