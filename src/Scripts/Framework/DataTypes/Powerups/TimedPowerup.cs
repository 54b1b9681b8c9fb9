/*
 * A powerup that runs for a limited time. Its end time comes from the server's remaining seconds
 * when it is built, and activation restarts the full duration only if that time has already
 * passed. While it is active, a per-second handler from the coroutine service checks the clock and
 * calls Stop at expiry. Stop detaches the handler, clears the active flag and raises Stopped.
 */
using System;
using MideRel;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups.ServerData;
using MideRel.Extensions;

namespace PirateKings.Assets.Scripts.Framework.DataTypes.Powerups
{
    public class TimedPowerup : PowerupBase
    {
        public event Action<PowerupType> Stopped;

        private DateTime _endTime;

        public TimedPowerup(TimedPowerupServerData data) : base( data )
        {
            DurationInSeconds = data.DurationInSeconds;
            _endTime = DateTime.Now.AddSeconds(data.RemainingSeconds);
        }

        public int DurationInSeconds { get; set; }

        public int RemainingSeconds
        {
            get { return (int)(_endTime - DateTime.Now).TotalSeconds; }
        }

        public override void Activate()
        {
            // Returning while active keeps the per-second handler from being attached twice.
            if(IsActive)
            {
                return;
            }
            // For example, a 300-second duration restored with 120 seconds remaining resumes at
            // 120, and with 0 remaining it restarts at 300.
            if(RemainingSeconds <= 0)
            {
                _endTime = DateTime.Now.AddSeconds(DurationInSeconds);
            }

            JellyServiceLocator.CoroutineService.EachSecond += CoroutineService_EachSecond;
            base.Activate();
        }

        public virtual void Stop()
        {
            if(!IsActive)
            {
                return;
            }
            JellyServiceLocator.CoroutineService.EachSecond -= CoroutineService_EachSecond;
            IsActive = false;
            Stopped.SafeInvoke(Type);
        }

        private void CoroutineService_EachSecond()
        {
            if(RemainingSeconds <= 0)
            {
                Stop();
            }
        }


        public override void Dispose()
        {
            base.Dispose();
            // Detaching here keeps the coroutine service from calling into a disposed powerup.
            JellyServiceLocator.CoroutineService.EachSecond -= CoroutineService_EachSecond;
        }
    }
}
