using PirateKings.GUI.Darkbackground;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class ShowBackgroundSignal : Signal<StrangeUguiDarkBackgrounds.BackgroundType, bool, bool> { }
}
