/*
 * An action popup whose PlayVideo fetches the incentive-video signal from the gameplay context,
 * sets it to the steal placement and the steal trigger, and dispatches it.
 */
using MideRel;
using PirateKings.Framework.Signals.IncentiveReward;
using PirateKings.Managers.Analytics;

public class RvStealPopup : AbstractActionPopup
{
    public void PlayVideo()
    {
        var playIncentiveVideoSignal = JellyServiceLocator.GameplayContext.GetInstance<PlayIncentiveVideoSignal>();
        playIncentiveVideoSignal.Placement = RewardedVideoPlacementType.StealRV;
        playIncentiveVideoSignal.Trigger = IncentiveTrigger.Steal;
        playIncentiveVideoSignal.Dispatch();
    }
}
