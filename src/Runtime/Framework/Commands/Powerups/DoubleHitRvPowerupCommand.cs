/*
 * Replaces the shop purchase with a rewarded video. PurchasePowerup subscribes to the gameplay
 * bus's watched event and dispatches the incentive video signal, set for the attack trigger and
 * the double-hit placement. When the event arrives, the handler unsubscribes itself. A successful
 * video plays the store purchase effect, whose completion reports success and releases, and a
 * failed video logs and releases.
 */
using Assets.Scripts.Utils;
using PirateKings.Assets.Scripts.Framework.DataTypes.Powerups;
using PirateKings.Assets.Scripts.Framework.Services;
using PirateKings.Assets.Scripts.Framework.Signals.Powerups;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Game.Events;
using PirateKings.Managers.Analytics;

namespace PirateKings.Assets.Scripts.Framework.Commands.Powerups
{
    public class DoubleHitRvPowerupCommand : BuyPowerupCommand
    {
        [Inject] public PlayIncentiveVideoSignal PlayIncentiveVideoSignal { get; set; }
        [Inject] public IPirateKingsGameplayEventBus GameplayEventBus { get; set; }

        public DoubleHitRvPowerupCommand(BuyPowerupButtonClickSignalData data) : base(data)
        {
        }

        protected override void PurchasePowerup(PowerupBase powerup)
        {
            // Removing before adding leaves at most one subscription if this runs again on the
            // same instance.
            GameplayEventBus.DoubleHitPowerupRvWatched -= OnDoubleHitPowerupRvWatched;
            GameplayEventBus.DoubleHitPowerupRvWatched += OnDoubleHitPowerupRvWatched;

            PlayIncentiveVideoSignal.Trigger = IncentiveTrigger.Attack;
            PlayIncentiveVideoSignal.Placement = RewardedVideoPlacementType.DoubleHitPowerupRV;
            PlayIncentiveVideoSignal.Dispatch();
        }

        void OnDoubleHitPowerupRvWatched(bool success)
        {
            GameplayEventBus.DoubleHitPowerupRvWatched -= OnDoubleHitPowerupRvWatched;

            if (success)
            {
                PowerupFxManager.PlayStorePowerupPurchasedFx(_powerupData.PowerupIcon, _powerupData.PowerupType, OnBottleAnimationOnReachedCenter, OnFxComplete);
            }
            else
            {
                // A failed video ends with Release rather than Fail, and no purchase-failed event
                // is reported; the base Release still hides the loader and unlocks input.
                Debugger.Log("Failed to purchase double hit powerup", Debugger.LogLevelType.Log);
                Release();
            }
        }
    }
}
