using strange.extensions.signal.impl;

namespace PirateKings.Assets.Scripts.Framework.Signals.PremiumStore
{
    public class ShowPremiumStoreSignal : Signal<ShowPremiumStoreSignalData> { }
}
