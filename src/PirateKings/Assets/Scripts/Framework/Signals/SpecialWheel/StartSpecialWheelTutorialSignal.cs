using strange.extensions.signal.impl;

namespace PirateKings.Assets.Scripts.Framework.Signals.SpecialWheel
{
    public class StartSpecialWheelTutorialSignal : Signal { }
}
