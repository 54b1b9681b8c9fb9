namespace PirateKings.Assets.Scripts.GUI.TopWoodBar
{
    public enum TopWoodBarViewState
    {
        Closed,
        Opening,
        Open,
        Closing
    }
}
