/*
 * StrangeIoC signal dispatched with a single string argument.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Assets.Scripts.Framework.Signals.FriendsConnect
{
    public class OpenFriendsConnectSignal : Signal<string>
    {
    }
}
