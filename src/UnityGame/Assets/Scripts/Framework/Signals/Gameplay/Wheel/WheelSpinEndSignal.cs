/*
 * StrangeIoC signal dispatched with one WheelSegmentEconomy argument.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Gameplay.Wheel
{
    public class WheelSpinEndSignal : Signal<WheelSegmentEconomy> { }
}
