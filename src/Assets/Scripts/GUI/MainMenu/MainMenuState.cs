/*
 * Lists the main menu states; Closed is set to zero, so it is the default.
 */
namespace PirateKings.GUI.MainMenu
{
    public enum MainMenuState
    {
        Closed = 0, 
        BeginClose,
        TabHidden,
        SideMenuOpened,
        MyPirateAvatarsOpened,
        SettingsOpened
    }
}
