using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class ShowTextMessageSignal : Signal<string, bool, float> { }
}
