/*
 * Parameterless StrangeIoC signal that also carries settable UI references: a slider, two
 * navigation buttons, a popup prefab and its container. Listeners can read them once they are
 * assigned.
 */
using strange.extensions.signal.impl;

namespace PirateKings.Assets.Scripts.Framework.Signals.Gameplay.Islands
{
    public class CompleteIslandSignal : Signal
    {
        public GUISlider TopRightMenuSlider { get; set; }
        public NavigationButton MapNavButton { get; set; }
        public NavigationButton SlotNavButton { get; set; }
        public NextIslandMapPopup NextIslandPopupPrefab { get; set; }
        public UnityEngine.Transform NextIslandPopupContainer { get; set; }
    }
}
