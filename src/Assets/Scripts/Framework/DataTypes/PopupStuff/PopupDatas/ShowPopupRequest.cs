/*
 * Immutable request that pairs a popup name with the popup data to show it with.
 */
namespace PirateKings.Framework.DataTypes
{
    public class ShowPopupRequest
    {
        public ShowPopupRequest(PopupNamesType popupName, PopupData popupData)
        {
            PopupName = popupName;
            PopupData = popupData;
        }

        public PopupNamesType PopupName { get; private set; }
        public PopupData PopupData { get; private set; }
    }
}
