using PirateKings.GUI.Darkbackground;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals.Popups
{
    public class BackgroundClickedSignal : Signal<StrangeUguiDarkBackgrounds.BackgroundType> { }
}
