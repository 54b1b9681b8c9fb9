using PirateKings.Framework.DataTypes;
using PirateKings.GUI.Darkbackground;

namespace PirateKings.Framework.Services
{
    public interface IPopupManager
    {
        PopupNamesType LastOpenedPopup { get; }

        void ShowPopup<T>(PopupNamesType popupName, T popupData) where T : PopupData;

        void ShowPopup(PopupNamesType popupName);

        void RequestPopupClose(PopupNamesType popupName);

        void ShowBackground(StrangeUguiDarkBackgrounds.BackgroundType backgroundName, bool waitForPreviousBackgroundClose = true, bool isFxBackground = false);

        void HideBackground();

        void ShowLoader();

        void HideLoader();

        void ShowTextMessage(string message, bool disableInput, float showTime = 2);
    }
}
