/*
 * StrangeIoC signal dispatched with a single string argument.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Gifting
{
    public class ClaimGiftSignal : Signal<string> { }
}
