using PirateKings.GUI.MainMenu;
using strange.extensions.signal.impl;

namespace PirateKings.Framework.Signals
{
    public class SideMenuClosedSignal : Signal<MainMenuState> { }
}
