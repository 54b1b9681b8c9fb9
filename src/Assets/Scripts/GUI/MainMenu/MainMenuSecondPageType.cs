/*
 * Names which second page of the main menu shows; Closed is zero, so it is the default.
 */
namespace PirateKings.GUI.MainMenu
{
    public enum MainMenuSecondPageType
    {
        Closed,
        MyPirateAvatars,
        Settings
    }
}
