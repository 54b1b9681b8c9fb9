/*
 * StrangeIoC signal with no arguments, dispatched by type alone.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.IncentiveReward
{
    public class ChestRewardAnimationStartedSignal : Signal { }
}
