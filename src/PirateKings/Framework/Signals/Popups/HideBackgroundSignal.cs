using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class HideBackgroundSignal : Signal { }
}
