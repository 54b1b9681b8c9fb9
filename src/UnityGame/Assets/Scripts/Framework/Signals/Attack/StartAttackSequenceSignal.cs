/*
 * StrangeIoC signal dispatched with a SpinWheelResponse and a bool.
 */
using PirateKings.Framework.DataTypes.Tournaments;
using strange.extensions.signal.impl;

namespace PirateKings.Assets.Scripts.Framework.Signals.Attack
{
    public class StartAttackSequenceSignal : Signal<SpinWheelResponse, bool> { }
}
