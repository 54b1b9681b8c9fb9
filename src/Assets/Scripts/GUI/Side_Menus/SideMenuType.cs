/*
 * Selects which side menu a show or hide call acts on; All is the default there.
 */
namespace PirateKings.GUI.Side_Menus
{
    public enum SideMenuType
    {
        MainMenu,
        Quests,
        All
    }
}
