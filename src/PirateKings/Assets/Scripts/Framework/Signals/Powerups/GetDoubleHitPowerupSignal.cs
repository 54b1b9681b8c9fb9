using strange.extensions.signal.impl;

namespace PirateKings.Assets.Scripts.Framework.Signals.Powerups
{
    public class GetDoubleHitPowerupSignal : Signal<BuyPowerupButtonClickSignalData> { }
}
