using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.ShareGame
{
    public class ShareGameSignal : Signal
    {
        public ShareGameEvent ShareGameEvent { get; set; }
    }
}
