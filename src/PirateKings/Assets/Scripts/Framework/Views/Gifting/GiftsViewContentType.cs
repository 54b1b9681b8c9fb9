namespace PirateKings.Assets.Scripts.Framework.Views.Gifting
{
    public enum GiftsViewContentType
    {
        Send,
        Collect
    }
}
