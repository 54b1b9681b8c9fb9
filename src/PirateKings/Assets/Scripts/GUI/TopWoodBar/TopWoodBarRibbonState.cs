namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    public enum TopWoodBarRibbonState
    {
        Close,
        Down
    }
}
