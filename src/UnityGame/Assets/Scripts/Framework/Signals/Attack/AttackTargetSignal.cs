/*
 * StrangeIoC signal dispatched with a single IslandItemType argument.
 */
using PirateKings.Utils;
using strange.extensions.signal.impl;

namespace PirateKings.Assets.Scripts.Framework.Signals.Attack
{
    public class AttackTargetSignal : Signal<IslandItemType> { }
}
