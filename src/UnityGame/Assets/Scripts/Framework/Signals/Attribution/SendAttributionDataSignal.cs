/*
 * StrangeIoC signal with no arguments, dispatched by type alone.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Attribution
{
    public class SendAttributionDataSignal : Signal { }
}
