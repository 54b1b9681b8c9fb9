/*
 * Popup data with no fields of its own. Its three constructors pass nothing, an exists behaviour,
 * or an exists behaviour plus a background type on to PopupData.
 */
using PirateKings.GUI.Darkbackground;

namespace PirateKings.Framework.DataTypes
{
    public class EmptyPopupData: PopupData
    {
        public EmptyPopupData() : base() { }

        public EmptyPopupData(PopupExistsBehaviour existsBehaviour) : base(existsBehaviour)
        {
        }

        public EmptyPopupData(PopupExistsBehaviour existsBehaviour, StrangeUguiDarkBackgrounds.BackgroundType background) : base(existsBehaviour, background)
        {
        }
    }
}
