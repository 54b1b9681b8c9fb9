/*
 * Parameterless signal with public fields for trigger, placement and an optional funnel index. The
 * funnel index may be null.
 */
using PirateKings.Managers.Analytics;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.IncentiveReward
{
    public class PlayIncentiveVideoSignal : Signal
    {
        public IncentiveTrigger Trigger;
        public RewardedVideoPlacementType Placement;
        public int? OutOfSpinFunnelIndex;    
    }
}
