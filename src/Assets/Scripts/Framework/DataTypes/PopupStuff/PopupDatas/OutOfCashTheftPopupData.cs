/*
 * Popup payload wrapping one news item. The base constructor sets the other defaults, and this one
 * then sets the background request itself.
 */
using PirateKings.GUI.Darkbackground;

namespace PirateKings.Framework.DataTypes
{
    public class OutOfCashTheftPopupData : PopupData
    {
        public NewsItem NewsItem { get; private set; }

        public OutOfCashTheftPopupData(NewsItem newsItem)
        {
            NewsItem = newsItem;
            RequestedBackground = StrangeUguiDarkBackgrounds.BackgroundType.PopupBackground;
        }
    }
}
