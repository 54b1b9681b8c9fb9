using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Tutorial
{
    public class ClaimEndTutorialRewardSignal : Signal { }
}
