/*
 * A strange signal whose single dispatch argument is a ChestsTriggerController.ChestPrizeType
 * value.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.IncentiveReward
{
    public class IncentiveClaimButtonClickedSignal : Signal<ChestsTriggerController.ChestPrizeType> {}
}
