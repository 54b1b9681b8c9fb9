/*
 * Describes what other code may ask of the main menu. Events report the side menu's drag progress
 * as a float and its state changes as MainMenuState values. Read-only flags tell what is open or
 * visible. Methods switch pages, update the player data shown and drive the draggable slide.
 * WaitDraggableSlideOpen and WaitDraggableSlideClose return IEnumerator, so a caller can run them
 * or yield on them as coroutines.
 */
using System;
using System.Collections;
using PirateKings.GUI.MainMenu;
using PirateKings.GUI.Side_Menus;

namespace PirateKings.GUI
{
    public interface IMainMenuInteractionInterface
    {
        event Action<float> SideMenuSlideValueChanged;
        event Action<MainMenuState> SideMenuStateChanged;
        event Action<MainMenuState> SecondPageOpened;

        bool IsMenuOpened { get; }
        bool IsSideMenuOpen { get; }
        bool IsLeftMenuOpen { get; }
        bool IsTabVisible { get; }
        float CurrentDraggableSlideProgress { get; }
        float DragSlideTime { get; }
        bool IsDraggableUiOpen { get; }
        bool IsProfileActive { get; }
        bool IsActiveSelf { get; }
        string SelectedAvatarId { get; }

        void SetActive(bool isActive);
        void SwitchToEditProfile();
        void SwitchToSettings();
        void EnableOpenButtonColliders(bool isEnabled, float delay = 0.0f);
        IEnumerator WaitDraggableSlideOpen();
        IEnumerator WaitDraggableSlideClose();
        void SetPlayerName(string playerName);
        void UpdateStarsAmount(int starsAmount);
        void UpdatePlayerCash(long cashAmount);
        void Close();
        void OpenQuestsMenu();

        void ShowSideMenuTab(SideMenuType menuType = SideMenuType.All, bool sendClosedEvent = true);
        void HideSideMenuTab(bool animate, SideMenuType menuType = SideMenuType.All);
    }
}
