/*
 * Gives the two directions a settings page can slide: left or right.
 */
namespace PirateKings.GUI.MainMenu
{
    public enum SettingsPageSlideDirectionType {
        Left,
        Right
    }
}
