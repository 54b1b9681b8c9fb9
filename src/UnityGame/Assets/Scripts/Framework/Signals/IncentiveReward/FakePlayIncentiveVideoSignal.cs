/*
 * Dispatches without arguments; listeners read the request details from its public fields and
 * properties instead. Nullable members can be left unset.
 */
using PirateKings.Managers.Analytics;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.IncentiveReward
{
    public class FakePlayIncentiveVideoSignal : Signal
    {
        public IncentiveTrigger Trigger;
        public RewardedVideoPlacementType Placement;
        public int? OutOfSpinFunnelIndex;
        public bool MakeRealRequest { get; set; }
        public ChestsTriggerController.ChestPrizeType PrizeType { get; set; }
        public int? Amount { get; set; }
        public string PirateAvatarId { get; set; }
        public int? PirateAvatarVersion { get; set; }
    }
}
