/*
 * Holds a top wood bar button's label and whether the button is pressed.
 */
namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    public class TopWoodBarButtonData
    {
        public string Text { get; set; }
        public bool IsPressed { get; set; }
    }
}
