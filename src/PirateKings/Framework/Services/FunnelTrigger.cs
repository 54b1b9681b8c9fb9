namespace PirateKings.Framework.Services
{
    public enum FunnelTrigger
    {
        Click,
        AutoSpin
    }
}
