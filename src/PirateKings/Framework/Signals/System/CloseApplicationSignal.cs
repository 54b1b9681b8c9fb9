using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.System
{
    public class CloseApplicationSignal : Signal { }
}
