namespace PirateKings.Assets.Framework.Views.Abstract
{
    public enum WoodBarDoableViewType
    {
        Left,
        Right
    }
}
